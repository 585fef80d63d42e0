/*
 * Holds the loop element being edited on the new-element page, and moves keyboard focus to its
 * first info entry through that entry's SetFocus flag.
 */
using ElementCapture.Models;
using ElementCapture.SQL;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ElementCapture.ViewModels
{
    public class NewLoopElementViewModel : ViewModelBase
    {
        //Variables
        private LoopElementModel loopElement = new LoopElementModel();
        private string title = "";
        bool isVersion2 = false;

        //Properties
        public LoopElementModel LoopElement
        {
            get { return loopElement; }
            set { SetProperty(ref loopElement, value); }
        }
        public string Title
        {
            get => title;
            set => SetProperty(ref title, value);
        }
        public bool IsVersion2
        {
            get { return isVersion2; }
            set { SetProperty(ref isVersion2, value); }
        }

        public void SetFocusFirst()
        {
            if (LoopElement != null)
            {
                // Elements must be set. Only the first entry, if there is one, is marked to take
                // focus.
                var item = LoopElement.Elements.FirstOrDefault();
                if (item != null)
                    item.SetFocus = true;
            }
        }

        //Constructor
        public NewLoopElementViewModel()
        {

        }

        /// <summary>
        /// Focus is applied only if the named control's binding context is a LoopElementInfoModel
        /// flagged with SetFocus. Any other binding context type makes the cast throw. Focus is
        /// requested after a 500 ms delay. Because this method is async void, callers cannot await
        /// it.
        /// </summary>
        public async void SetFocus(Element element, string name)
        {
            var entry = element.FindByName<VisualElement>(name);
            if (entry != null && ((Models.LoopElementInfoModel)entry.BindingContext).SetFocus)
            {
                await Task.Delay(500);
                entry.Focus();
            }
        }
    }
}
