using System;
using System.Threading;
using System.IO.Compression;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Internals;
using Xamarin.Essentials;

using ElementCapture.Models;
using ElementCapture.ViewModels;
using ElementCapture.SQL;
using ElementCapture.Controls;
using ElementCapture.Tools;

namespace ElementCapture.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProjectListPage : ContentPage
    {
        ProjectListViewModel projectListViewM = new ProjectListViewModel();

        Timer timerSearch;
        /// <summary>
        /// Setting the bound Text during InitializeComponent can raise TextChanged before
        /// timerSearch exists; this flag suppresses the restart until the constructor finishes.
        /// </summary>
        bool onInit = true;


        public ProjectListPage(int AppType, bool EnablePreviewFeatures, bool newFeatures)
        {
            // Store values
            App.AppType = AppType;
            App.EnablePreviewFeatures = EnablePreviewFeatures;

            InitializeComponent();

            BindingContext = projectListViewM;

            // Not awaited, so the settings file may still be loading when the constructor returns.
            ReadSettings();

            // Both app types offer Version2, and type 0 also offers Version1; any other type
            // leaves the list empty.
            switch (AppType)
            {
                case 0:
                    projectListViewM.SwVersions.Add(SWVersionEnum.Version2);
                    projectListViewM.SwVersions.Add(SWVersionEnum.Version1);
                    break;
                case 1:
                    projectListViewM.SwVersions.Add(SWVersionEnum.Version2);
                    break;
            }


            // Created without a due time, so it never fires until the search text changes.
            timerSearch = new Timer(timerSearch_tick);  // Initialize timer.
            onInit = false;
        }


        /// <summary>
        /// Read settingsfile.
        /// </summary>
        private async void ReadSettings()
        {
            await ElementTypeSettingsHandler.ReadSettingsfile();
        }


        /// <summary>
        /// Refresh data when this view is shown.
        /// </summary>
        private void ContentPage_Appearing(object sender, EventArgs e)
        {
            // Runs on every appearance, also when returning from a detail or edit page, so changes
            // made there show up.
            projectListViewM.LoadItemsCommand.Execute(null);
        }


        /// <summary>
        /// Open ProjectDetail page.
        /// </summary>
        private async void OnItemSelected(object sender, SelectedItemChangedEventArgs args)
        {
            var item = args.SelectedItem as ProjectModel;

            if (item == null)
            {
                // If OnItemSelected is triggered by an Unselect event, then do nothing.
                return;
            }

            // Clearing the selection raises ItemSelected again with null, which the check above
            // ignores; it also lets the same row be tapped again.
            ProjectListView.SelectedItem = null;

            if (DbState.IsBusy)
            {
                await DisplayAlert(ElementCapture.Properties.Resources.WarningTitle, ElementCapture.Properties.Resources.ErrorDbBusy, ElementCapture.Properties.Resources.ButtonOk);
                return;
            }
            else
            {
                // Stamped before the save message is sent, so the stored project carries the new
                // view time.
                item.LastViewed = DateTime.UtcNow;

                // Subscribes before sending, otherwise the view model would not receive the
                // SaveProjectItem message.
                projectListViewM.SubscribeMessagesProjectList();
                MessagingCenter.Send(this, "SaveProjectItem", item);

                await Navigation.PushAsync(new LoopElementListPage(item));
            }
        }


        /// <summary>
        /// Open NewProject page.
        /// </summary>
        private void New_Clicked(object sender, EventArgs e)
        {
            projectListViewM.SubscribeMessagesNewProject();

            Navigation.PushAsync(new NewProjectPage(projectListViewM.SwVersions));
        }


        /// <summary>
        /// Open Edit page.
        /// </summary>
        private async void MenuEdit_Clicked(object sender, EventArgs e)
        {
            var menuItem = sender as MenuItem;
            var item = menuItem.CommandParameter as ProjectModel;

            if (item != null)
            {
                // Subscribes before the page is pushed so the view model receives what that page
                // sends back.
                projectListViewM.SubscribeMessagesNewProject();

                ProjectListView.SelectedItem = null;

                await Navigation.PushAsync(new NewProjectPage(item, projectListViewM.SwVersions));
            }
        }


        /// <summary>
        /// Called when delete button is pressed.
        /// </summary>
        private void MenuDelete_Clicked(object sender, EventArgs e)
        {
            var menuItem = sender as MenuItem;

            DeleteProject(menuItem);
        }


        /// <summary>
        /// Delete a project.
        /// </summary>
        private async void DeleteProject(MenuItem view)
        {
            // Ask confirmation before deleting ListItem
            if (await DisplayAlert(ElementCapture.Properties.Resources.DeleteProjectQuestionTitle, ElementCapture.Properties.Resources.DeleteProjectQuestion, ElementCapture.Properties.Resources.ButtonOk, ElementCapture.Properties.Resources.ButtonCancel))
            {
                var item = view.CommandParameter as ProjectModel;

                if (item != null)
                {
                    // The busy state is checked after the confirmation, since it may change while
                    // the dialog is open.
                    if (!DbState.IsBusy)
                    {
                        ProjectListView.SelectedItem = null;

                        // Remove project from viewmodel and delete in database
                        projectListViewM.DeleteProjectCommand.Execute(item);
                    }
                    else
                    {
                        await DisplayAlert(ElementCapture.Properties.Resources.WarningTitle, ElementCapture.Properties.Resources.ErrorDbBusy, ElementCapture.Properties.Resources.ButtonOk);
                    }
                }
            }
        }


        /// <summary>
        /// Called whenever text is changed in the searchbar. Start a timer for refreshing list.
        /// </summary>
        void SearchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Restart timer. If timer expires, the list is refreshed, with a delay to allow typing.
            if (!onInit)
            {
                timerSearch.Dispose();
                // Each keystroke replaces the timer, so the list reloads only 750 ms after the
                // last change. It has no period, so it fires once.
                timerSearch = new Timer(timerSearch_tick, null, 750, Timeout.Infinite);
            }
        }


        /// <summary>
        /// Runs on a thread-pool thread. While the view model is busy it restarts the 750 ms delay
        /// instead of loading, so a search never overlaps a running load.
        /// </summary>
        private void timerSearch_tick(System.Object stateinfo)
        {
            if (projectListViewM.IsBusy)
            {
                // Call function again
                SearchBar_TextChanged(this, new TextChangedEventArgs("", ""));
                return;
            }

            // Read database, with applied filter. Wait until previous database call is finished.
            projectListViewM.LoadItemsCommand.Execute(null);
        }
    }
}
