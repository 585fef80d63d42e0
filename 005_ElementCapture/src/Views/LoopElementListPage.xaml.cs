/*
 * Lists a project's loop elements and opens them for viewing, editing, manual adding or
 * barcode-scanned adding, and exports them as a file. The view model handles loading, message
 * subscriptions, scan checking and deletion, while this page handles navigation, a debounced
 * search reload and the export. The export runs off the UI thread and uses the view model's IsBusy
 * flag as a guard that every completed path clears again. Leaving the page sets DbState.Cancel,
 * and each scan clears it before checking the scanned data.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ElementCapture.SQL;
using ElementCapture.Models;
using ElementCapture.Services;
using BarcodeScanner.Views;
using ElementCapture.ViewModels;
using ElementCapture.Tools;
using ElementCapture.Properties;
using Xamarin.Essentials;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace ElementCapture.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoopElementListPage : ContentPage
    {
        /// <summary>
        /// Debounce timer for the search bar, replaced on each text change.
        /// </summary>
        Timer timerSearch;
        private LoopElementListViewModel loopElementListViewM = new LoopElementListViewModel();
        private BarcodeScannerPage barcodeScanner;
        private ManualAddLoopElementPage manualAddPage;
        /// <summary>
        /// True until the constructor finishes, so text changes raised while the page is built do
        /// not touch timerSearch before it exists.
        /// </summary>
        private bool onInit = true;

        public LoopElementListPage(ProjectModel Project)
        {
            InitializeComponent();
            // Init must come before LoadItemsCommand so the view model has the project and
            // navigation when it loads.
            loopElementListViewM.Init(Project, Navigation);
            if (App.EnablePreviewFeatures)
                ToolbarItems.Add(new ToolbarItem { Text = "Generate elements", Order = ToolbarItemOrder.Secondary, Command = loopElementListViewM.GenerateElementsCommand });
            loopElementListViewM.LoadItemsCommand.Execute(null);
            BindingContext = loopElementListViewM;

            // Built with no due time, so it never fires; it only gives SearchBar_TextChanged a
            // timer to dispose on the first change.
            timerSearch = new Timer(new TimerCallback(timerSearch_tick));
            onInit = false;

        }
        async void OnItemSelected(object sender, SelectedItemChangedEventArgs args)
        {
            if (!(args.SelectedItem is LoopElementModel Item))
                return;

            // Clearing the selection lets the same row be tapped again, since ItemSelected is only
            // raised when the selection changes.
            LoopElementListView.SelectedItem = null;
            // Subscribes before the edit page opens so its save message reaches the view model.
            loopElementListViewM.SubscribeSaveLoopItem();
            bool isVersion2 = loopElementListViewM.Project.SwVersion == SWVersionEnum.Version2;

            // true opens the existing item, where a scanned item is opened with false.
            await Navigation.PushAsync(new NewLoopElementPage(Item, true, isVersion2));
        }
        void New_Clicked(object sender, EventArgs e)
        {
            // One manual-add page is created lazily and reused on later clicks.
            if (manualAddPage == null)
            {
                manualAddPage = new ManualAddLoopElementPage();
            }

            // Init runs on every click because the project's software version decides the page's
            // mode.
            manualAddPage.Init(loopElementListViewM.Project.SwVersion == SWVersionEnum.Version2);
            loopElementListViewM.SubscribeMessagesManualAddElement(manualAddPage);
            Navigation.PushAsync(manualAddPage);

        }
        void Scan_Clicked(object sender, EventArgs e)
        {
            StartScanner();

        }
        void StartScanner()
        {
            // Without camera permission an alert is shown and no scanner is opened.
            if (!DependencyService.Get<IPermission>().IsCameraAllowed())
            {
                DisplayAlert(Properties.Resources.ErrorPermissionTitle, Properties.Resources.ErrorCameraText, Properties.Resources.ButtonOk);
                return;
            }
            // A new scanner page is created for each scan, and the field keeps it so the scan
            // handler can pass it to CheckScannedData.
            barcodeScanner = new BarcodeScannerPage();
            barcodeScanner.OnScanned += BarcodeScanner_OnScanned;
            Navigation.PushAsync(barcodeScanner);
        }
        private void BarcodeScanner_OnScanned(object sender, OnScanEventArgs e)
        {
            // Clears the cancel flag that ContentPage_Disappearing sets when the scanner page
            // covers this one.
            DbState.Cancel = false;
            // Result blocks until the check finishes; a null result means the scan produced no
            // element to open.
            LoopElementModel loopElement = loopElementListViewM.CheckScannedData(e.ScanResult, barcodeScanner).Result;
            if (loopElement != null)
            {
                loopElementListViewM.SubscribePreviousInfo();
                loopElementListViewM.SubscribeSaveLoopItem();
                bool isVersion2 = loopElementListViewM.Project.SwVersion == SWVersionEnum.Version2;

                // The push is marshalled to the main thread, since navigation is a UI operation.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await Navigation.PushAsync(new NewLoopElementPage(loopElement, false, isVersion2));
                });
            }
        }

        async void MenuEdit_Clicked(object sender, EventArgs e)
        {
            // The context menu item carries its row's element as CommandParameter.
            var menuItem = sender as MenuItem;
            var loopElement = menuItem.CommandParameter as LoopElementModel;
            if (loopElement != null)
            {
                loopElementListViewM.SubscribeSaveLoopItem();
                bool isVersion2 = loopElementListViewM.Project.SwVersion == SWVersionEnum.Version2;

                LoopElementListView.SelectedItem = null;
                await Navigation.PushAsync(new NewLoopElementPage(loopElement, true, isVersion2));
            }
        }
        async void MenuDelete_Clicked(object sender, EventArgs e)
        {
            var menuItem = sender as MenuItem;
            var loopElement = menuItem.CommandParameter as LoopElementModel;
            if (loopElement != null)
            {
                // Deletion is done by the view model; the selection is cleared only after it
                // finishes.
                await loopElementListViewM.DeleteItem(loopElement);
                LoopElementListView.SelectedItem = null;
            }

        }
        /// <summary>
        /// Each change disposes the running timer and starts a new one that fires once, so only
        /// the last change within 750 ms triggers a reload.
        /// </summary>
        private void SearchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!onInit)
            {
                timerSearch.Dispose();
                timerSearch = new Timer(new TimerCallback(timerSearch_tick), null, 750, Timeout.Infinite);
            }

        }
        private void timerSearch_tick(object stateinfo)
        {
            // While a load is running, the reload is pushed back another 750 ms by restarting the
            // timer instead of being dropped.
            if (loopElementListViewM.IsBusy)
            {
                SearchBar_TextChanged(this, new TextChangedEventArgs("", ""));
                return;
            }
            // The timer fires once, so nothing is disposed here; timerSearch may already be the
            // timer of a newer input.
            loopElementListViewM.LoadItemsCommand.Execute(null);

        }


        async void Mail_Clicked(object sender, EventArgs e)
        {
            // Runs the export on a thread pool thread; every UI call inside SendMail is marshalled
            // back to the main thread.
            await Task.Run(async () => await SendMail());

        }

        async Task SendMail()
        {
            // A second click during an export, or while the list is loading, does nothing.
            if (loopElementListViewM.IsBusy)
                return;

            loopElementListViewM.IsBusy = true;

            if (!DependencyService.Get<IPermission>().IsExternalStorageAllowed())
            {
                Device.BeginInvokeOnMainThread(async () =>
                    await DisplayAlert(Properties.Resources.ErrorPermissionTitle, Properties.Resources.ErrorExternalStorageText, Properties.Resources.ButtonOk)
                );
                loopElementListViewM.IsBusy = false;
                return;
            }


            // Reads every element of the project straight from the data store with an empty filter
            // and no ordering, not from the filtered list on screen.
            IEnumerable<LoopElementModel> LoopElementList = await loopElementListViewM.LoopDataStore.GetItemsAsync("", loopElementListViewM.Project.Id, OrderTypeEnum.none);
            ObservableCollection<LoopElementModel> Items = new ObservableCollection<LoopElementModel>();
            foreach (var loopElement in LoopElementList)
            {
                Items.Add(loopElement);
            }
            string projectNumber = loopElementListViewM.Project.Number;
            // The out value replaces the raw project number with the cleaned one used in the file
            // name.
            Helper.RemoveSpecialChars(loopElementListViewM.Project.Number, out projectNumber);
            string fileName = "";
            string content = "";
            var sfg = new ScannerFileGenerator();

            // Version1 writes a text file built with the project, Version2 an XML file; any other
            // version leaves content empty and ends in the no-content alert.
            switch (loopElementListViewM.Project.SwVersion)
            {
                case SWVersionEnum.Version1:
                    // Name is the project number, a hyphen and the local time as
                    // year-month-day_hour_minute_second with a 12-hour hour field.
                    fileName = (projectNumber + "-" + DateTime.Now.ToString("yyyy-MM-dd_hh_mm_ss") + ".txt").Trim();
                    content = sfg.GenerateScannerFileContent(Items, loopElementListViewM.Project);
                    break;
                case SWVersionEnum.Version2:
                    fileName = (projectNumber + "-" + DateTime.Now.ToString("yyyy-MM-dd_hh_mm_ss") + ".xml").Trim();
                    content = sfg.GenerateScannerFileXML(Items);
                    break;
            }
            var App_Name = AppInfo.Name;

            if (!String.IsNullOrEmpty(content))
            {
                if (!String.IsNullOrEmpty(fileName))
                {
                    // The file goes to the app cache directory so the mail or share target can
                    // attach it by path.
                    string fullpath = Path.Combine(FileSystem.CacheDirectory, fileName);
                    File.WriteAllText(fullpath, content);

                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        // If mail cannot be sent, Sent starts false and the code goes straight to
                        // the share sheet.
                        bool Sent = DependencyService.Get<IEmailInterface>().CanSendMail();
                        if (Sent)
                        {
                            try
                            {
                                // Any exception from composing counts as not sent and falls
                                // through to sharing the same file.
                                await Email.ComposeAsync(new EmailMessage
                                {
                                    Subject = App_Name + " " + String.Format(Properties.Resources.EmailSubject, loopElementListViewM.Project.Name),
                                    Body = String.Format(Properties.Resources.EmailMessage, loopElementListViewM.Project.Name),
                                    Attachments = { new EmailAttachment(fullpath) }
                                });
                                Sent = true;
                            }
                            catch (FeatureNotSupportedException)
                            {
                                Sent = false;
                            }
                            catch (Exception)
                            {
                                Sent = false;
                            }

                        }
                        if (!Sent)
                        {
                            try
                            {
                                List<ShareFile> shareFiles = new List<ShareFile>();
                                shareFiles.Add(new ShareFile(fullpath));
                                // The share sheet is the fallback; its failure is shown to the
                                // user with the exception message.
                                await Share.RequestAsync(new ShareMultipleFilesRequest
                                {
                                    Title = App_Name + " " + String.Format(Properties.Resources.EmailSubject, loopElementListViewM.Project.Name),
                                    Files = shareFiles
                                }
                                );
                            }
                            catch (Exception e)
                            {
                                Device.BeginInvokeOnMainThread(async () =>
                                {
                                    await DisplayAlert(Properties.Resources.ErrorNoContentTitle, e.Message, Properties.Resources.ButtonOk);
                                });
                            }
                        }
                        // On this path IsBusy is cleared only here, after mail or share has
                        // finished, so no new export starts while one is still being handed off.
                        loopElementListViewM.IsBusy = false;
                        return;

                    });

                }
            }
            else
            {
                // Empty content, such as a version with no generator, ends with an alert instead
                // of writing a file.
                Device.BeginInvokeOnMainThread(async () =>
                   await DisplayAlert(Properties.Resources.ErrorNoContentTitle, Properties.Resources.ErrorNoContentText, Properties.Resources.ButtonOk)
               );
                loopElementListViewM.IsBusy = false;
                return;

            }
        }

        private void ContentPage_Disappearing(object sender, EventArgs e)
        {
            // Sets the shared cancel flag when the page is hidden; pushing the scanner also hides
            // it, which is why the scan handler clears it again.
            DbState.Cancel = true;

        }
    }
}
