/*
 * Form state for entering a loop element by hand. The whole view model is sent as the payload of
 * the "ManualAddElement" message, which is read for the serial, the chosen module type and the
 * version flag.
 */
using ElementCapture.Models;
using ElementCapture.Models.ElementTypeSettings;

namespace ElementCapture.ViewModels
{
    public class ManualAddLoopElementViewModel : ViewModelBase
    {
        //Variables
        private ModulType selectedModuleType = new ModulType();
        private ModulType previousModuleType = new ModulType();
        private string serial = "";
        private string title = "";
        private string errorText = "";
        private bool showErrorText = false;
        private bool isVersion2 = false;

        //Properties
        public ModulType SelectedModuleType
        {
            get { return selectedModuleType; }
            set
            {
                // The setter acts only on a real change. Changing the module type clears any error
                // shown for the previous input.
                if (selectedModuleType != value)
                {
                    SetProperty(ref selectedModuleType, value);
                    ErrorText = "";
                }
            }
        }
        public ModulType PreviousModuleType
        {
            get { return previousModuleType; }
            set { SetProperty(ref previousModuleType, value); }
        }
        public string Serial
        {
            get { return serial; }
            set
            {
                // As with the module type, editing the serial clears the current error text.
                if (serial != value)
                {
                    SetProperty(ref serial, value);
                    ErrorText = "";
                }
            }
        }
        public string Title
        {
            get => title;
            set => SetProperty(ref title, value);
        }
        public string ErrorText
        {
            get { return errorText; }
            set
            {
                // Every assignment also updates ShowErrorText: any non-empty text shows the error,
                // and "" or null hides it.
                SetProperty(ref errorText, value);
                ShowErrorText = !string.IsNullOrEmpty(value);
            }
        }
        public bool ShowErrorText
        {
            get { return showErrorText; }
            set { SetProperty(ref showErrorText, value); }
        }

        public bool IsVersion2
        {
            get { return isVersion2; }
            set { SetProperty(ref isVersion2, value); }
        }

        //Constructor
        public ManualAddLoopElementViewModel()
        {

        }
    }
}
