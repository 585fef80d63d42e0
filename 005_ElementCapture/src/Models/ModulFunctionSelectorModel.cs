/*
 * Bindable option for a module function picker. It pairs a display title with the
 * ModulFunctionEnum value it selects, and both raise change notification through SetProperty.
 */
using ElementCapture.ViewModels;

namespace ElementCapture.Models
{
    public class ModulFunctionSelectorModel: ViewModelBase
    {
        private string title = "";
        private ModulFunctionEnum modulFunction;

        public string Title
        {
            get { return title; }
            set { this.SetProperty(ref title, value); }
        }

        public ModulFunctionEnum ModulFunction
        {
            get { return modulFunction; }
            set { this.SetProperty(ref this.modulFunction, value); }
        }
    }
}
