/*
 * Lets the user enter a loop element by hand. The constructor preselects a default module type and
 * binds the view model, and Init clears the entry fields before the page is shown again. Save
 * checks the serial and module type, then either shows a warning or broadcasts the view model
 * under "ManualAddElement". The type button opens an action sheet of configured type names, and
 * Disappearing drops this page's subscription to that message.
 */
using ElementCapture.Models;
using ElementCapture.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ElementCapture.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ManualAddLoopElementPage : ContentPage
    {
        public ManualAddLoopElementViewModel AddLoopElementDetailsVM { get => addLoopElementDetailsVM; set => addLoopElementDetailsVM = value; }
        private ManualAddLoopElementViewModel addLoopElementDetailsVM = new ManualAddLoopElementViewModel();
        private LoopElementModel PreviousData = new LoopElementModel();

        public ManualAddLoopElementPage()
        {
            InitializeComponent();
            // Lookup by display name. If it finds nothing, SelectedModuleType stays null and Save
            // reports an invalid element until a type is picked.
            AddLoopElementDetailsVM.SelectedModuleType = Tools.ElementTypeSettingsHandler.GetModulTypeSettingByName("MCP 535X");
            BindingContext = AddLoopElementDetailsVM;
        }

        /// <summary>
        /// Resets serial, error text, title and version flag. SelectedModuleType is left alone, so
        /// the last chosen type carries over to the next entry.
        /// </summary>
        public void Init(bool isVersion2)
        {
            SetErrorText("");
            AddLoopElementDetailsVM.IsVersion2 = isVersion2;
            AddLoopElementDetailsVM.Title = Properties.Resources.LoopElementNew;
            AddLoopElementDetailsVM.Serial = "";
        }

        public void SetErrorText(string ErrorText)
        {
            AddLoopElementDetailsVM.ErrorText = ErrorText;
        }

        private async void Save_Clicked(object sender, System.EventArgs e)
        {
            string ErrorMessage = "";
            if (string.IsNullOrEmpty(AddLoopElementDetailsVM.Serial))
            {
                ErrorMessage = Properties.Resources.WarningSerial;
            }
            // Checked after the serial, so it overwrites that message. With an empty serial and no
            // type, only the invalid-element warning is shown.
            if (AddLoopElementDetailsVM.SelectedModuleType == null || string.IsNullOrEmpty(AddLoopElementDetailsVM.SelectedModuleType.Id))
            {
                ErrorMessage = Properties.Resources.ErrorInvalidElementTitle;
            }

            if (!string.IsNullOrEmpty(ErrorMessage))
            {
                await DisplayAlert(Properties.Resources.WarningTitle, ErrorMessage, Properties.Resources.ButtonOk);
            }
            else
            {
                // The saved type is stored as PreviousModuleType before sending, so the receiver
                // sees it already set on the view model.
                AddLoopElementDetailsVM.PreviousModuleType = AddLoopElementDetailsVM.SelectedModuleType;
                MessagingCenter.Send(this, "ManualAddElement", AddLoopElementDetailsVM);
            }
        }

        private async void ChangeElementType_Clicked(object sender, System.EventArgs e)
        {
            // Only buttons that carry a CommandParameter open the type picker.
            if ((sender as Button).CommandParameter != null)
            {
                try
                {
                    var allSettings = Tools.ElementTypeSettingsHandler.GetModulTypeSettings(App.AppType, true);
                    if (allSettings!=null && allSettings.Count>0)
                    {
                        System.Collections.Generic.List<string> allSettingsNames = new System.Collections.Generic.List<string>();
                        foreach (var setting in allSettings)
                        {
                            // Settings without a name are skipped, so the sheet lists no blank
                            // entries.
                            if (!string.IsNullOrEmpty(setting.Name))
                            {
                                allSettingsNames.Add(setting.Name);
                            }
                        }
                        string result = await DisplayActionSheet(Properties.Resources.SelectElementType, Properties.Resources.ButtonCancel, null, allSettingsNames.ToArray());
                        // Any result other than the cancel text is resolved back to a setting by
                        // name.
                        if (result != Properties.Resources.ButtonCancel)
                        {
                            AddLoopElementDetailsVM.SelectedModuleType = Tools.ElementTypeSettingsHandler.GetModulTypeSettingByName(result);
                        }
                    }

                }
                catch (System.Exception)
                {
                }
            }
        }

        private void ContentPage_Disappearing(object sender, System.EventArgs e)
        {
            // Removes any "ManualAddElement" subscription this page holds for messages sent by
            // this page type.
            MessagingCenter.Unsubscribe<ManualAddLoopElementPage, ManualAddLoopElementViewModel>(this, "ManualAddElement");
        }

    }
}
