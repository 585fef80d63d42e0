/*
 * Bindable option for an element type picker: a display title, the element type it selects, and
 * flags for whether that type takes a number and a sub-number. Title, ElementType and both flags
 * raise change notification through SetProperty. PlaceHolderNo is a plain property and raises
 * none.
 */
namespace ElementCapture.Models
{
    public class ElementTypeSelectorModel : ElementCapture.ViewModels.ViewModelBase
    {
        private string title = "";        
        private ElementTypeEnum elementType;
        private bool hasSubNumber;
        private bool hasNumber;
        private string placeHolderNo = "";

        public string Title
        {
            get { return this.title; }
            set { this.SetProperty(ref this.title, value); }
        }

        public ElementTypeEnum ElementType
        {
            get { return this.elementType; }
            set { this.SetProperty(ref this.elementType, value); }
        }

        public bool HasSubNumber
        {
            get { return this.hasSubNumber; }
            set { this.SetProperty(ref this.hasSubNumber, value); }
        }

        public bool HasNumber
        {
            get { return this.hasNumber; }
            set { this.SetProperty(ref this.hasNumber, value); }
        }

        public string PlaceHolderNo { get => placeHolderNo; set => placeHolderNo = value; }
    }
}
