/*
 * Model for one element at a position inside a scanned module. It is stored in SQLite and
 * serialized to XML as a Position element. Id, LoopElementId, RelPos, ElementType and both numbers
 * are data. The selector list, the selection, the visibility flag and the focus flag are UI state,
 * marked Ignore and XmlIgnore. Setting SelectedElementType copies its type into ElementType and
 * clears the sub-number when that type has none. Setting ElementTypeSelectorList decides whether
 * the picker shows. FormatedNumber and RelPosText are rebuilt on every read and raise no
 * notification of their own.
 */
using SQLite;
using System;
using System.Collections.ObjectModel;
using System.Xml.Serialization;
using ElementCapture.ViewModels;

namespace ElementCapture.Models
{
    [XmlRoot("Position")]
    public class LoopElementInfoModel: ViewModelBase
    {        
        /// <summary>
        /// Id is XmlIgnore, so an instance deserialized from XML keeps this newly generated key.
        /// </summary>
        private Guid id = Guid.NewGuid();
        /// <summary>
        /// LoopElementId is also XmlIgnore, so after XML loading it holds a random value that
        /// matches no module until it is assigned.
        /// </summary>
        private Guid loopElementId = Guid.NewGuid();        
        private ElementTypeEnum elementType;
        private string elementNumber = "";
        private string subElementNumber = "";        
        private int relPos;
        private bool elementTypeSelectorVisible;
        private bool setFocus;
        /// <summary>
        /// Starts as a default selector rather than null, so bindings to it have an object from the
        /// start.
        /// </summary>
        private ElementTypeSelectorModel selectedElementType = new ElementTypeSelectorModel();
        /// <summary>
        /// Starts empty, so the element type picker stays hidden until a list is assigned.
        /// </summary>
        private ObservableCollection<ElementTypeSelectorModel> elementTypeSelectorList = new ObservableCollection<ElementTypeSelectorModel>();

        /// <summary>
        /// SQLite PrimaryKey ID
        /// </summary>
        [PrimaryKey]
        [XmlIgnore]
        public Guid Id { get => id; set => SetProperty(ref this.id, value); }

        /// <summary>
        /// SQLite Index ID def. von loopElement
        /// </summary>
        [XmlIgnore]
        public Guid LoopElementId { get => loopElementId; set => SetProperty(ref this.loopElementId, value); }

        /// <summary>
        /// Pos von Element
        /// </summary>
        [XmlAttribute("relPos")]
        public int RelPos { get => this.relPos; set => SetProperty(ref this.relPos, value); }

        /// <summary>
        /// Melder, Eingang, Ausgang
        /// </summary>
        [XmlAttribute("Function")]
        public ElementTypeEnum ElementType { get => this.elementType; set => SetProperty(ref this.elementType, value); }

        /// <summary>
        /// ElementNumer = Elementnummer = IndividualAdd
        /// </summary>
        [XmlAttribute("ElementNumber")]
        public string ElementNumber { get => this.elementNumber; set => SetProperty(ref this.elementNumber, value); }

        /// <summary>
        /// IndicatorNummer = Melderkopf = AnzeigerNr.
        /// </summary>
        [XmlAttribute("IndicatorNumber")]
        public string SubElementNumber { get => this.subElementNumber; set => SetProperty(ref this.subElementNumber, value); }

        /// <summary>
        /// Flag ElementTyp Selector sichtbar
        /// </summary>
        [Ignore]
        [XmlIgnore]        
        public bool ElementTypeSelectorVisible { get => this.elementTypeSelectorVisible; set => SetProperty(ref this.elementTypeSelectorVisible, value); }

        /// <summary>
        /// ElementTyp-Selekted
        /// a,b
        /// </summary>
        [Ignore]
        [XmlIgnore]
        public ElementTypeSelectorModel SelectedElementType
        {
            get => this.selectedElementType;
            set
            {
                // Only a changed, non-null selection updates the data. Assigning null stores null
                // but leaves ElementType and SubElementNumber as they were.
                if(SetProperty(ref this.selectedElementType, value) && selectedElementType != null)
                {
                    ElementType = this.selectedElementType.ElementType;

                    // Example: switching to a type whose HasSubNumber is false while
                    // SubElementNumber is "02" resets it to "".
                    if(!this.selectedElementType.HasSubNumber)
                    {
                        SubElementNumber = "";
                    }
                }
            }
        }

        /// <summary>
        /// ElementTyp - Liste
        /// a,b
        /// </summary>
        [Ignore]
        [XmlIgnore]
        public ObservableCollection<ElementTypeSelectorModel> ElementTypeSelectorList 
        {
            get => this.elementTypeSelectorList;
            set
            {
                if(SetProperty(ref this.elementTypeSelectorList, value))
                {
                    // Visibility is worked out only when a different list instance is assigned.
                    // Adding or removing items in the current collection does not update it. Count
                    // 1 hides the picker and Count 2 shows it. Assigning null throws
                    // NullReferenceException here.
                    if(elementTypeSelectorList.Count > 1)
                    {
                        ElementTypeSelectorVisible = true;
                    }
                    else
                    {
                        ElementTypeSelectorVisible = false;
                    }
                }
            }
        }

        /// <summary>
        /// Formatirte Adresse
        /// </summary>
        [Ignore]
        [XmlIgnore]
        public string FormatedNumber { get => Tools.Helper.FormatElement(ElementType.ToString(), ElementNumber, SubElementNumber); }

        /// <summary>
        /// Textbaustein REL-POS: xx
        /// </summary>
        [Ignore]
        [XmlIgnore]
        public string RelPosText { get => string.Format(Properties.Resources.ModulPosition, RelPos.ToString()); }

        // *******************************************************      
        // Für UI
        // *******************************************************

        /// <summary>
        /// Set TextBox Focus
        /// (Async nach Save )
        /// </summary>
        [Ignore]
        [XmlIgnore]
        public bool SetFocus { get => setFocus; set => SetProperty(ref this.setFocus, value); }
    }
}
