/*
 * Drives one project's list of loop elements. Init stores the project and navigation and creates
 * the commands, so it must run before any command or message handler is used. Loading and
 * generation run on a worker thread behind the shared IsBusy guard and refill the bound list on
 * the main thread. Scanned barcodes and manual entries are turned into LoopElementModel objects
 * for the current project and checked against stored serials. A new element is prefilled from the
 * last saved one. Each MessagingCenter subscription removes itself on its first message, so every
 * save needs a new Subscribe call.
 */
using ElementCapture.Models;
using ElementCapture.Models.ElementTypeSettings;
using ElementCapture.Properties;
using BarcodeScanner.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ElementCapture.ViewModels
{
    public class LoopElementListViewModel : ViewModelBase
    {
        //Variables
        private string searchString = "";
        /// <summary>
        /// Bound to the page. Init replaces it, and the load path clears and refills it only on the
        /// main thread.
        /// </summary>
        private ObservableCollection<LoopElementModel> loopElementList;
        ProjectModel project = new ProjectModel();
        OrderTypeEnum orderType = OrderTypeEnum.time;
        /// <summary>
        /// The last element received with "SavePreviousInfo". GetPreviousData copies its first
        /// element and sub-element numbers into the next new element.
        /// </summary>
        public LoopElementModel previousLoopElement = new LoopElementModel();
        int listCount = 0;

        //Properties
        public ObservableCollection<LoopElementModel> LoopElementList
        {
            get => loopElementList;
            set => SetProperty(ref loopElementList, value);
        }
        public string SearchString
        {
            get => searchString;
            set => SetProperty(ref searchString, value);
        }
        public ProjectModel Project
        {
            get => project;
            set => SetProperty(ref project, value);
        }
        public INavigation Navigation { get; set; }

        public int ListCount
        {
            get => listCount;
            set
            {
                // SetProperty returns true only when the count actually changed, so the derived
                // text is re-announced only then.
                if (SetProperty(ref listCount, value))
                {
                    OnPropertyChanged("ListCountText");
                }
            }
        }
        public string ListCountText
        {
            // The count is inserted into the localized resource format string.
            get { return string.Format(ElementCapture.Properties.Resources.ListCountText, ListCount.ToString()); }
        }

        //Commands
        public Command SortOrderCommand { get; set; }
        public Command LoadItemsCommand { get; set; }
        public Command GenerateElementsCommand { get; set; }


        //Constructor
        public LoopElementListViewModel()
        {

        }

        /// <summary>
        /// All commands are created here, not in the constructor. Until Init runs, LoadItemsCommand
        /// is null, so handlers that call LoadItemsCommand.Execute would throw.
        /// </summary>
        public void Init(ProjectModel project, INavigation navigation)
        {
            Navigation = navigation;
            Project = project;
            LoopElementList = new ObservableCollection<LoopElementModel>();

            LoadItemsCommand = new Command(async () => await ExecuteLoadItemsCommand());
            SortOrderCommand = new Command<string>((orderType) => { ExecuteSortOrderCommand(orderType); });

            GenerateElementsCommand = new Command(async () => await ExecuteGenerateElementsCommand());            
        }

        public void SubscribeSaveLoopItem()
        {
            // The handler first unsubscribes, so only one save is handled per subscription. It
            // then deletes the stored info rows for item.Id, saves the loop element, saves each
            // info row after linking it to the element, and finally reloads the list.
            MessagingCenter.Subscribe<Views.NewLoopElementPage, LoopElementModel>(this, "SaveLoopItem", async (obj, item) =>
            {
                UnsubscribeSaveLoopItem();

                await LoopElementInfoDataStore.DeleteItemsAsync(item.Id);
                await LoopDataStore.SaveItemAsync(item);
                foreach (var element in item.Elements)
                {
                    // Each info row is pointed at its parent before it is saved, so the rows can
                    // be found by that element's Id.
                    element.LoopElementId = item.Id;
                    await LoopElementInfoDataStore.SaveItemAsync(element);
                }
                LoadItemsCommand.Execute(null);
            });            
        }

        public void UnsubscribeSaveLoopItem()
        {
            MessagingCenter.Unsubscribe<Views.NewLoopElementPage, LoopElementModel>(this, "SaveLoopItem");
        }

        /// <summary>
        /// The element is removed from the bound list and the count is updated before the store
        /// delete is awaited.
        /// </summary>
        public async Task DeleteItem(LoopElementModel item)
        {
            LoopElementList.Remove(item);
            ListCount = LoopElementList.Count;
            await LoopDataStore.DeleteItemAsync(item.Id);
        }

        async Task ExecuteLoadItemsCommand()
        {
            // Runs the load on the thread pool. This is why LoadData marshals list changes back to
            // the main thread.
            await Task.Run(async () => await LoadData());
        }

        async Task LoadData()
        {
            // A load requested while another load or GenerateElements is running is dropped, not
            // queued.
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                var items = await LoopDataStore.GetItemsAsync(SearchString, Project.Id, orderType);
                // IsBusy is cleared inside the main-thread callback, so the guard stays set until
                // the list has been refilled.
                Device.BeginInvokeOnMainThread(() =>
                {
                    LoopElementList.Clear();
                    if (items != null)
                    {
                        foreach (var item in items)
                        {
                            LoopElementList.Add(item);
                        }
                    }
                    ListCount = LoopElementList.Count;
                    IsBusy = false;
                });
            }
            catch (Exception ex)
            {
                // On a failure the guard is released so later loads can run. The exception itself
                // is not reported.
                IsBusy = false;
            }
        }

        private void ExecuteSortOrderCommand(string order)
        {
            // While busy, a sort request is ignored and the current order is kept.
            if (IsBusy)
                return;

            // Any string other than "time" or "element", including null, falls back to time order.
            switch (order)
            {
                case "time":
                    orderType = OrderTypeEnum.time;
                    break;
                case "element":
                    orderType = OrderTypeEnum.element;
                    break;
                default:
                    orderType = OrderTypeEnum.time;
                    break;
            }
            LoadItemsCommand.Execute(null);
        }

        async Task ExecuteGenerateElementsCommand()
        {
            await Task.Run(async () => await GenerateElements());
        }

        /// <summary>
        /// Walks the settings from module, to position list, to position, to element type. For
        /// every element type it creates and saves one loop element and one info row.
        /// </summary>
        async Task GenerateElements()
        {
            if (IsBusy)
                return;

            IsBusy = true;

            var elementSettings = Tools.ElementTypeSettingsHandler.GetAllSettings();

            if (elementSettings != null)
            {
                // The counter runs 1, 2, 3 and so on across all modules. It supplies both the
                // element number and the serial suffix.
                int counter = 0;
                foreach (ModulType modulType in elementSettings.ModulList)
                {
                    if (modulType.PositionLists != null)
                    {
                        foreach (PositionList posList in modulType.PositionLists)
                        {
                            if (posList.Positions != null)
                            {
                                foreach(Position pos in posList.Positions)
                                {
                                    if (pos.ElementTypes != null)
                                    {
                                        foreach (ElementType eleType in pos.ElementTypes)
                                        {
                                            counter += 1;
                                            LoopElementModel loopElement = new LoopElementModel();
                                            loopElement.ProjectId = Project.Id;
                                            loopElement.ArticleNumber = "30-5000003-01-05";
                                            // The suffix is zero-padded to three digits: counter 7
                                            // gives a suffix of "007". From counter 1000 on, the
                                            // suffix has four digits.
                                            loopElement.Serial = "2174712" + counter.ToString("000");
                                            loopElement.SlaveType = modulType.SlaveType;
                                            loopElement.Type = modulType.Id;
                                            loopElement.ModulFunction = posList.Function;

                                            LoopElementInfoModel loopElementInfo = new LoopElementInfoModel();
                                            // Detectors get an element number and sub-element "1".
                                            // Inputs, outputs and zones get only the element
                                            // number. Unknown types get no numbers.
                                            switch (eleType.Type)
                                            {
                                                case ElementTypeEnum.Detector:
                                                    loopElementInfo.ElementNumber = counter.ToString();
                                                    loopElementInfo.SubElementNumber = "1";
                                                    break;
                                                case ElementTypeEnum.Input:
                                                    loopElementInfo.ElementNumber = counter.ToString();
                                                    break;
                                                case ElementTypeEnum.Output:
                                                    loopElementInfo.ElementNumber = counter.ToString();
                                                    break;
                                                case ElementTypeEnum.Zone:
                                                    loopElementInfo.ElementNumber = counter.ToString();
                                                    break;
                                                case ElementTypeEnum.Unknown:
                                                    break;
                                                default:
                                                    break;
                                            }

                                            // The info row takes the position and element type,
                                            // and links to the generated element through
                                            // loopElement.Id.
                                            loopElementInfo.RelPos = pos.RelPos;
                                            loopElementInfo.ElementType = eleType.Type;
                                            loopElementInfo.LoopElementId = loopElement.Id;
                                            await LoopDataStore.SaveItemAsync(loopElement);
                                            await LoopElementInfoDataStore.SaveItemAsync(loopElementInfo);
                                        }
                                    }
                                }
                            }
                        }                        
                    }
                }                
            }            
            // The guard is cleared before reloading. Otherwise LoadData would see IsBusy still set
            // and return without refreshing.
            IsBusy = false;
            LoadItemsCommand.Execute(null);
        }

        /// <summary>
        /// Pauses analysis and turns the torch off, remembering whether it was on. It then parses
        /// the code and completes the element for this project. A serial already stored in the
        /// project shows an error with the stored number and time, resumes scanning, restores the
        /// torch and returns null. An unparsable code shows the invalid-code text, resumes scanning
        /// and returns null. A new serial returns the element prefilled from the previous one.
        /// </summary>
        public async Task<LoopElementModel> CheckScannedData(string codeData, BarcodeScannerPage barcodeScanner)
        {
            barcodeScanner.BarcodeScannerVM.IsAnalyzing = false;

            barcodeScanner.FlashWasOn = barcodeScanner.BarcodeScannerVM.IsTorchOn;
            if (barcodeScanner.BarcodeScannerVM.IsTorchOn)
                barcodeScanner.ToggleTorch();

            barcodeScanner.SetTopText("");

            Tools.BarcodeChecker barcodeChecker = new Tools.BarcodeChecker();
            var loopElementData = barcodeChecker.GetData(codeData);
            LoopElementModel loopElementScanned = AddLoopElementData(loopElementData);

            if (loopElementScanned != null)
            {
                // Duplicates are detected by serial within the current project only.
                var loopElementStored = await LoopDataStore.GetItemAsync(loopElementScanned.Serial, loopElementScanned.ProjectId);

                if (loopElementStored != null)
                {
                    // The stored Id, elements and timestamp replace the scanned values, so the
                    // error message shows what was saved earlier.
                    loopElementScanned.Id = loopElementStored.Id;
                    loopElementScanned.Elements = loopElementStored.Elements;
                    loopElementScanned.Timestamp = loopElementStored.Timestamp;

                    string elementNumber = "";
                    if (loopElementScanned.Elements != null && loopElementScanned.Elements.Count > 0)
                    {
                        elementNumber = loopElementScanned.Elements[0].FormatedNumber;
                    }

                    // The stored UTC timestamp is shown in local time using the "f" pattern (full
                    // date, short time).
                    barcodeScanner.SetTopText(string.Format(Properties.Resources.BarcodeScannerError, elementNumber, loopElementScanned.Timestamp.ToLocalTime().ToString("f")));
                    barcodeScanner.BarcodeScannerVM.IsAnalyzing = true;

                    if (barcodeScanner.FlashWasOn && !barcodeScanner.IsTorchOn())
                        barcodeScanner.ToggleTorch();

                    return null;
                }
                else
                {
                    return GetPreviousData(loopElementScanned);
                }
            }
            else
            {
                barcodeScanner.SetTopText(string.Format(Properties.Resources.BarcodeScannerInvalidCode));
                barcodeScanner.BarcodeScannerVM.IsAnalyzing = true;
                return null;
            }
        }

        /// <summary>
        /// A null input passes through as null. Otherwise the element gets the project's Id and an
        /// empty element list. ElementTypeSettingsHandler then fills that list, with the flag set
        /// to true only when the project is SWVersionEnum.Version1.
        /// </summary>
        private LoopElementModel AddLoopElementData(LoopElementModel loopElement)
        {
            if (loopElement == null)
                return null;

            loopElement.ProjectId = Project.Id;
            loopElement.Elements = new ObservableCollection<LoopElementInfoModel>();

            return Tools.ElementTypeSettingsHandler.AddElementListEntries(loopElement, Project.SwVersion == SWVersionEnum.Version1);
        }

        /// <summary>
        /// Prefills only when a previous element with a serial exists and both elements have at
        /// least one entry. The first element number is copied as is. The sub-element number is the
        /// previous value plus one, kept only if the result stays at or below
        /// MAX_SUBELEMENTNOVALUE.
        /// </summary>
        private LoopElementModel GetPreviousData(LoopElementModel loopElement)
        {
            if (previousLoopElement != null && !string.IsNullOrEmpty(previousLoopElement.Serial))
            {
                if (previousLoopElement.Elements != null && previousLoopElement.Elements.Count > 0 && loopElement.Elements.Count > 0)
                {
                    loopElement.Elements[0].ElementNumber = previousLoopElement.Elements[0].ElementNumber;
                    if (!string.IsNullOrEmpty(previousLoopElement.Elements[0].SubElementNumber))
                    {
                        int previousSubNumber = 0;
                        // Example: previous "5" gives "6". Previous "63" gives 64, which is over
                        // the limit, so the new entry keeps its own value. Non-numeric text is
                        // skipped.
                        if (int.TryParse(previousLoopElement.Elements[0].SubElementNumber, out previousSubNumber))
                        {
                            previousSubNumber += 1;
                            if (previousSubNumber <= Tools.DataValidator.MAX_SUBELEMENTNOVALUE)
                            {
                                loopElement.Elements[0].SubElementNumber = previousSubNumber.ToString();
                            }
                        }
                    }
                }
            }

            return loopElement;
        }

        public void SubscribePreviousInfo()
        {
            // One-shot subscription that only records the element. Nothing is saved here.
            MessagingCenter.Subscribe<Views.NewLoopElementPage, LoopElementModel>(this, "SavePreviousInfo", (obj, item) =>
            {
                UnsubscribePreviousInfo();

                previousLoopElement = item;
            });
        }

        public void UnsubscribePreviousInfo()
        {
            MessagingCenter.Unsubscribe<Views.NewLoopElementPage, LoopElementModel>(this, "SavePreviousInfo");
        }

        /// <summary>
        /// The subscription is registered for the given page, not for this view model.
        /// </summary>
        public void SubscribeMessagesManualAddElement(Page page)
        {
            MessagingCenter.Subscribe<Views.ManualAddLoopElementPage, ManualAddLoopElementViewModel>(page, "ManualAddElement", async (obj, item) =>
            {
                // Clears the database cancel flag before the manual element is processed.
                SQL.DbState.Cancel = false;
                LoopElementModel loopElement = new LoopElementModel();
                loopElement.Serial = item.Serial;
                loopElement.Type = item.SelectedModuleType.Name;
                loopElement.Timestamp = DateTime.Now;
                loopElement = AddLoopElementData(loopElement);

                // Null means ElementTypeSettingsHandler returned no element for the chosen module
                // type. The sending page then shows the invalid-element title.
                if (loopElement != null)
                {
                    var loopElementStored = await LoopDataStore.GetItemAsync(loopElement.Serial, loopElement.ProjectId);
                    // A duplicate serial leaves the subscription in place, so the user can correct
                    // the input on the same page and submit again.
                    if (loopElementStored != null)
                    {
                        loopElement.Id = loopElementStored.Id;
                        loopElement.Elements = loopElementStored.Elements;
                        loopElement.Timestamp = loopElementStored.Timestamp;

                        string elementNumber = "";
                        if (loopElement.Elements != null && loopElement.Elements.Count > 0)
                        {
                            elementNumber = loopElement.Elements[0].FormatedNumber;
                        }

                        obj.SetErrorText(string.Format(Properties.Resources.BarcodeScannerError, elementNumber, loopElement.Timestamp.ToLocalTime().ToString("f")));
                        return;
                    }

                    // From this point the element is new. It is prefilled, the manual-add
                    // subscription is dropped, and the two one-shot handlers for the edit page are
                    // registered before navigating.
                    loopElement = GetPreviousData(loopElement);

                    MessagingCenter.Unsubscribe<Views.ManualAddLoopElementPage, ManualAddLoopElementViewModel>(obj, "ManualAddElement");

                    SubscribePreviousInfo();
                    SubscribeSaveLoopItem();

                    // The flag is copied now, so the main-thread callback uses the value from this
                    // message.
                    bool isVersion2 = item.IsVersion2;
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        // Pop then push replaces the manual-entry page with the edit page, instead
                        // of stacking the edit page on top of it.
                        await Navigation.PopAsync();
                        await Navigation.PushAsync(new Views.NewLoopElementPage(loopElement, false, isVersion2));
                    });
                }
                else
                {
                    obj.SetErrorText(Properties.Resources.ErrorInvalidElementTitle);
                }

            });
        }

    }
}
