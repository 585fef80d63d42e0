/*
 * Shows a form for creating or editing a loop element and its list of sub-elements, and validates
 * the numbers and their uniqueness before handing the element on. The constructor fills the model
 * with list entries and type settings, takes an XML snapshot and binds the view model. Save runs
 * CheckForSaveData on a background task. When that check passes, it sets SaveChanges and pops the
 * page. ContentPage_Disappearing then either broadcasts the element through MessagingCenter or, if
 * the XML differs from the snapshot, warns that changes are discarded, while ContentPage_Appearing
 * clears SaveChanges again.
 */
using ElementCapture.Controls;
using ElementCapture.Models;
using ElementCapture.Models.ElementTypeSettings;
using ElementCapture.Properties;
using ElementCapture.Services;
using ElementCapture.Tools;
using ElementCapture.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ElementCapture.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewLoopElementPage : ContentPage
    {

        /// <summary>
        /// Bound as the BindingContext, and every handler reads and writes LoopElement through it,
        /// so replacing this instance after construction would detach the handlers from what the
        /// page shows.
        /// </summary>
        private NewLoopElementViewModel loopElementDetailsVM = new NewLoopElementViewModel();
        public NewLoopElementViewModel LoopElementDetailsVM { get => loopElementDetailsVM; set { loopElementDetailsVM = value; } }


        /// <summary>
        /// True when editing an existing element; here it only picks the edit or new title.
        /// </summary>
        private bool IsProjectChange = false;
        /// <summary>
        /// XML of the element as it stood after construction, compared against by CheckChanges.
        /// </summary>
        private string OldData = "";
        /// <summary>
        /// Set only after every check in CheckForSaveData passes, and read in
        /// ContentPage_Disappearing to choose between broadcasting the element and warning about
        /// discarded changes.
        /// </summary>
        private bool SaveChanges = false;

        /// <summary>
        /// The version flag is passed inverted to AddElementListEntries but unchanged to
        /// SetElementTypeSettings, matching what ChangeModulFunction_Clicked does later.
        /// </summary>
        public NewLoopElementPage(LoopElementModel LoopElementData, bool exists, bool isVersion2)
        {
            InitializeComponent();

            LoopElementDetailsVM.IsVersion2 = isVersion2;
            LoopElementDetailsVM.LoopElement = ElementTypeSettingsHandler.AddElementListEntries(LoopElementData, !isVersion2);

            IsProjectChange = exists;
            LoopElementDetailsVM.Title = IsProjectChange ? Properties.Resources.LoopElementEdit : Properties.Resources.LoopElementNew;

            AddSettingsData(LoopElementDetailsVM.LoopElement);

            // Guarantees a collection for the list binding and the save loop; an empty list still
            // fails the save with ErrorInvalidElementTitle.
            if (LoopElementDetailsVM.LoopElement.Elements == null)
                LoopElementDetailsVM.LoopElement.Elements = new System.Collections.ObjectModel.ObservableCollection<LoopElementInfoModel>();

            // The XML snapshot is taken after AddElementListEntries and the settings have run, so
            // CheckChanges sees only what the user changed.
            OldData = XMLSerilizer.GetXMLString(LoopElementData);

            LoopElementDetailsVM.SetFocusFirst();
            BindingContext = LoopElementDetailsVM;
        }

        /// <summary>
        /// Shared by the constructor and ChangeModulFunction_Clicked, so both apply type settings
        /// with the same version flag.
        /// </summary>
        private void AddSettingsData(LoopElementModel loopModul)
        {
            ElementTypeSettingsHandler.SetElementTypeSettings(loopModul, LoopElementDetailsVM.IsVersion2);
        }

        /// <summary>
        /// The check runs on a thread-pool task, which is why every alert and the navigation inside
        /// CheckForSaveData go through Device.BeginInvokeOnMainThread.
        /// </summary>
        private async void Save_Clicked(object sender, System.EventArgs e)
        {
            await System.Threading.Tasks.Task.Run(async () =>
            {
                await CheckForSaveData();
            });

        }


        /// <summary>
        /// errorMessage is still empty at the first test, so the branch depends only on the element
        /// and its list being present and non-empty.
        /// </summary>
        private async System.Threading.Tasks.Task CheckForSaveData()
        {
            LoopElementDetailsVM.IsBusy = true;

            string errorMessage = "";
            string uniqueErrorMessage = "";

            bool ValidNumber = true;
            bool ValidSubNumber = true;
            bool ElementUnique = true;
            if (errorMessage.Length == 0 && LoopElementDetailsVM.LoopElement != null && LoopElementDetailsVM.LoopElement.Elements != null
                && LoopElementDetailsVM.LoopElement.Elements.Count > 0)
            {
                foreach (var item in LoopElementDetailsVM.LoopElement.Elements)
                {
                    // The element type, looked up from the loop's type, module function, relative
                    // position and element type, decides whether a number and a sub-number apply
                    // to this row.
                    ElementType eType = ElementTypeSettingsHandler.GetElementType(LoopElementDetailsVM.LoopElement.Type, LoopElementDetailsVM.LoopElement.ModulFunction, item.RelPos, item.ElementType);

                    if (eType.HasNumber)
                    {
                        if (!DataValidator.ValidNumber(item.ElementNumber, DataValidator.MIN_ELEMENTNOVALUE, DataValidator.MAX_ELEMENTNOVALUE, true))
                        {
                            ValidNumber = false;
                        }
                        if (eType.HasSubNumber)
                        {
                            // Without an element number the sub-number must be empty, so number ""
                            // with sub-number "3" fails, while number "12" lets the sub-number be
                            // checked against its own range.
                            if (string.IsNullOrEmpty(item.ElementNumber))
                            {
                                if (!string.IsNullOrEmpty(item.SubElementNumber))
                                {
                                    ValidSubNumber = false;
                                }
                            }
                            else if (!DataValidator.ValidNumber(item.SubElementNumber, DataValidator.MIN_SUBELEMENTNOVALUE, DataValidator.MAX_SUBELEMENTNOVALUE, false))
                            {
                                ValidSubNumber = false;
                            }
                        }
                    }

                    // Every row is queried, even one with an invalid number. A record found with a
                    // different Id is a clash, the element's own stored record is skipped by the
                    // Id test, and uniqueErrorMessage keeps only the last clash found.
                    LoopElementModel loopElementModel = await LoopElementDetailsVM.LoopDataStore.GetItemAsync(item.ElementType, item.ElementNumber, item.SubElementNumber, LoopElementDetailsVM.LoopElement.ProjectId);
                    if (loopElementModel != null && loopElementModel.Id != LoopElementDetailsVM.LoopElement.Id)
                    {
                        uniqueErrorMessage = string.Format(Properties.Resources.WarningElementExists, loopElementModel.Serial, loopElementModel.Timestamp.ToLocalTime().ToString("f"));
                        ElementUnique = false;
                    }
                }
                // Errors are reported in a fixed order, number before sub-number before
                // uniqueness, and each one returns early, so only one alert appears per save.
                if (!ValidNumber)
                {
                    errorMessage = Properties.Resources.WarningElementNumber;
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await DisplayAlert(Properties.Resources.WarningTitle, errorMessage, Properties.Resources.ButtonOk);
                    });
                    LoopElementDetailsVM.IsBusy = false;
                    return;

                }
                if (!ValidSubNumber)
                {
                    errorMessage = Properties.Resources.WarningSubElementNumber;
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await DisplayAlert(Properties.Resources.WarningTitle, errorMessage, Properties.Resources.ButtonOk);
                    });
                    LoopElementDetailsVM.IsBusy = false;
                    return;
                }
                if (!ElementUnique)
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await DisplayAlert(Properties.Resources.WarningTitle, uniqueErrorMessage, Properties.Resources.ButtonOk);
                    });
                    LoopElementDetailsVM.IsBusy = false;
                    return;
                }


                // Must be set before PopAsync, because the pop raises ContentPage_Disappearing,
                // which reads this flag.
                SaveChanges = true;
                LoopElementDetailsVM.IsBusy = false;
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await Navigation.PopAsync();
                });


            }
            else
            {
                // Reached when the loop element or its list is null or empty; IsBusy is cleared at
                // the end of the method.
                errorMessage = Properties.Resources.ErrorInvalidElementTitle;
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayAlert(Properties.Resources.WarningTitle, errorMessage, Properties.Resources.ButtonOk);
                });
            }

            LoopElementDetailsVM.IsBusy = false;
        }

        private bool CheckChanges()
        {
            // Any difference in the serialized XML counts as a change; the snapshot already holds
            // what AddElementListEntries and SetElementTypeSettings set up in the constructor.
            if (XMLSerilizer.GetXMLString(LoopElementDetailsVM.LoopElement) != OldData)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// On a confirmed save the same element is sent twice, first as "SaveLoopItem" and then as
        /// "SavePreviousInfo"; otherwise the warning appears only when the XML differs from the
        /// constructor snapshot.
        /// </summary>
        private async void ContentPage_Disappearing(object sender, System.EventArgs e)
        {
            if (!SaveChanges)
            {
                if(CheckChanges())
                    await DisplayAlert(Properties.Resources.WarningTitle, Properties.Resources.WarningChangesDiscarded, Properties.Resources.ButtonOk);
            }
            else
            {
                MessagingCenter.Send(this, "SaveLoopItem", LoopElementDetailsVM.LoopElement);
                MessagingCenter.Send(this, "SavePreviousInfo", LoopElementDetailsVM.LoopElement);

            }
        }

        
        /// <summary>
        /// When RemoveSpecialChars returns true, focus moves to the sub-number entry inside the
        /// same parent. The cleaned value is then validated, with the old text kept for reverting.
        /// </summary>
        private void ElementNumberEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            Entry entry = sender as Entry;
            string value = e.NewTextValue;
            if (Helper.RemoveSpecialChars(value, out value))
            {
                var parent = entry.Parent;
                LoopElementDetailsVM.SetFocus(parent, "SubElementNumberEntry");
            }
            SetValidValue(entry, value, DataValidator.MIN_ELEMENTNOVALUE, DataValidator.MAX_ELEMENTNOVALUE, e.OldTextValue);
        }

        /// <summary>
        /// Pressing completion on the number entry moves to the sub-number entry in the same cell.
        /// </summary>
        private void ElementNumberEntry_Completed(object sender, System.EventArgs e)
        {
            var parent = (sender as MyEntry).Parent;
            LoopElementDetailsVM.SetFocus(parent, "SubElementNumberEntry");
        }

        /// <summary>
        /// The result of RemoveSpecialChars is ignored here, so focus stays on the sub-number
        /// entry.
        /// </summary>
        private void SubElementNumberEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            Entry entry = sender as Entry;
            string value = e.NewTextValue;
            Helper.RemoveSpecialChars(value, out value);
            SetValidValue(entry, value, DataValidator.MIN_SUBELEMENTNOVALUE, DataValidator.MAX_SUBELEMENTNOVALUE, e.OldTextValue);
        }

        /// <summary>
        /// Invalid input puts back the previous text, or "" if there was none, and then shows the
        /// allowed range. A valid non-empty value is parsed as ushort and written back, so "007"
        /// becomes "7". Assigning Text raises TextChanged again, and the loop stops once the
        /// written text equals the current text.
        /// </summary>
        private async void SetValidValue(Entry entry, string newvalue, int minValue, int maxValue, string oldValue)
        {
            if (!DataValidator.ValidNumber(newvalue, minValue, maxValue, true))
            {
                if (string.IsNullOrEmpty(oldValue))
                    entry.Text = "";
                else
                    entry.Text = oldValue;

                await DisplayAlert(Properties.Resources.ErrorInvalidElementTitle, string.Format(Properties.Resources.ErrorInvalidElement, minValue, maxValue), Properties.Resources.ButtonOk);
            }
            else if (!string.IsNullOrEmpty(newvalue))
            {
                entry.Text = System.String.Format("{0}", ushort.Parse(newvalue));

            }

        }

        /// <summary>
        /// Offers the non-empty titles from the row's ElementTypeSelectorList in an action sheet
        /// and assigns the first selector whose title equals the choice. Exceptions are swallowed,
        /// so a failure leaves the selection unchanged.
        /// </summary>
        private async void ChangeElementType_Clicked(object sender, System.EventArgs e)
        {
            Button button = sender as Button;
            if (button.CommandParameter != null)
            {
                try
                {
                    LoopElementInfoModel data = button.CommandParameter as LoopElementInfoModel;
                    if (data != null && data.ElementTypeSelectorList != null && data.ElementTypeSelectorList.Count > 0)
                    {
                        System.Collections.Generic.List<string> options = new System.Collections.Generic.List<string>();
                        foreach (var item in data.ElementTypeSelectorList)
                        {
                            if (!string.IsNullOrEmpty(item.Title))
                                options.Add(item.Title);
                        }
                        string newSelectedType = await DisplayActionSheet(Properties.Resources.SelectElementType, Properties.Resources.ButtonCancel, null, options.ToArray());
                        if (newSelectedType != Properties.Resources.ButtonCancel)
                        {
                            foreach (var item in data.ElementTypeSelectorList)
                            {
                                if (item.Title == newSelectedType)
                                {
                                    data.SelectedElementType = item;
                                    break;
                                }
                            }
                        }
                    }
                }
                catch (System.Exception)
                {
                }
            }
        }

        /// <summary>
        /// After a new module function is chosen, the element list and type settings are rebuilt
        /// for it, so rows and their number rules follow the new function. The rebuilt model is
        /// stored on the view model passed as CommandParameter.
        /// </summary>
        private async void ChangeModulFunction_Clicked(object sender, System.EventArgs e)
        {
            Button button = sender as Button;
            if (button.CommandParameter != null)
            {
                try
                {
                    NewLoopElementViewModel data = button.CommandParameter as NewLoopElementViewModel;
                    if (data != null && data.LoopElement.ModulFunctionSelectorList != null && data.LoopElement.ModulFunctionSelectorList.Count > 0)
                    {
                        System.Collections.Generic.List<string> options = new System.Collections.Generic.List<string>();
                        foreach (var item in data.LoopElement.ModulFunctionSelectorList)
                        {
                            if (!string.IsNullOrEmpty(item.Title))
                                options.Add(item.Title);
                        }
                        string newSelectedType = await DisplayActionSheet(Properties.Resources.SelectFunctionType, Properties.Resources.ButtonCancel, null, options.ToArray());
                        if (newSelectedType != Properties.Resources.ButtonCancel)
                        {
                            foreach (var item in data.LoopElement.ModulFunctionSelectorList)
                            {
                                if (item.Title == newSelectedType)
                                {
                                    data.LoopElement.SelectedModulFunction = item;
                                    data.LoopElement = ElementTypeSettingsHandler.AddElementListEntries(data.LoopElement, !LoopElementDetailsVM.IsVersion2);
                                    AddSettingsData(data.LoopElement);

                                    break;
                                }
                            }
                        }
                    }
                }
                catch (System.Exception)
                {
                }
            }
        }

        /// <summary>
        /// Puts focus on ElementNumberEntry inside each cell as it appears.
        /// </summary>
        private void ViewCell_Appearing(object sender, System.EventArgs e)
        {
            var parent = sender as Element;
            LoopElementDetailsVM.SetFocus(parent, "ElementNumberEntry");
        }

        /// <summary>
        /// Cleared on every appearance, so a page that returns to view needs a new successful save
        /// before ContentPage_Disappearing broadcasts the element again.
        /// </summary>
        private void ContentPage_Appearing(object sender, System.EventArgs e)
        {
            SaveChanges = false;
        }

    }
}
