/*
 * Model for one scanned module. It is stored in SQLite under a project and serialized to XML as an
 * Element, with its positions as child Position elements. The Elements list is XML-only, because
 * it is marked Ignore for SQLite. The three First* integers are scratch values kept out of both
 * stores. FormatedNumber builds a label from the first element that has a number or is Feedback.
 * The module function selector works like the element type selector: the chosen option copies its
 * ModulFunction into the data, and the list size at assignment decides visibility.
 */
using System.Collections.ObjectModel;
using System.Xml.Serialization;
using SQLite;
using ElementCapture.ViewModels;
using System;
using System.Linq;

namespace ElementCapture.Models
{
    [XmlRoot("Element")]
    public class LoopElementModel: ViewModelBase
    {
        /// <summary>
        /// Id is XmlIgnore, so a module deserialized from XML keeps this newly generated key.
        /// </summary>
        private Guid id = Guid.NewGuid();
        /// <summary>
        /// Starts as Guid.Empty, so the module belongs to no project until ProjectId is assigned.
        /// </summary>
        private Guid projectId = Guid.Empty;                
        private ModulFunctionEnum modulFunction;
        private string serial = "";
        private string articleNumber = "";
        private string type = "";
        /// <summary>
        /// SlaveType and the three First* values are set directly, without SetProperty, so bindings
        /// get no change notification for them.
        /// </summary>
        private int slaveType;
        private int firstElementType;
        private int firstElementNumber;
        private int firstSubElementNumber;        
        /// <summary>
        /// Starts empty, so HasNoElements is true for a newly created module.
        /// </summary>
        private ObservableCollection<LoopElementInfoModel> elements = new ObservableCollection<LoopElementInfoModel>();        
        /// <summary>
        /// Capture time defaults to the UTC moment the instance is created.
        /// </summary>
        private DateTime timestamp = DateTime.UtcNow;
        private bool modulFunctionSelectorVisible;
        /// <summary>
        /// Starts as a default selector rather than null, and the list below starts empty, so the
        /// function picker is hidden at first.
        /// </summary>
        private ModulFunctionSelectorModel selectedModulFunction = new ModulFunctionSelectorModel();
        private ObservableCollection<ModulFunctionSelectorModel> modulFunctionSelectorList = new ObservableCollection<ModulFunctionSelectorModel>();

        // *******************************************************
        // Daten aus Barcode
        // *******************************************************

        /// <summary>
        /// Projectelement-SQLLite Beziehung
        /// </summary>
        [PrimaryKey]
        [XmlIgnore]
        public Guid Id { get => this.id; set => SetProperty(ref this.id, value); }

        /// <summary>
        /// SQLLite Rel. zu Projekt
        /// </summary>
        [XmlIgnore]
        public Guid ProjectId { get => this.projectId; set => SetProperty(ref this.projectId, value); }

        /// <summary>
        /// Function = Modulfunktion
        /// </summary>
        [XmlAttribute("Function")]
        public ModulFunctionEnum ModulFunction { get => this.modulFunction; set => SetProperty(ref this.modulFunction, value); }

        /// <summary>
        /// Seriennummer
        /// </summary>
        [XmlAttribute("SerialNumber")]
        public string Serial { get => this.serial; set => SetProperty(ref this.serial, value); }

        /// <summary>
        /// Slavetype Name vorbereitet für lokalasierung
        /// </summary>
        [XmlAttribute("SlaveType")]
        public string Type { get => this.type; set => SetProperty(ref this.type, value); }

        /// <summary>
        /// SlaveType
        /// für ElementTypenZuordung
        /// </summary>
        [XmlAttribute("SlaveTypeId")]
        public int SlaveType { get => this.slaveType; set => this.slaveType = value; }

        /// <summary>
        /// Modul-Type
        /// </summary>
        [XmlAttribute("ArticleNumber")]
        public string ArticleNumber { get => this.articleNumber; set => SetProperty(ref this.articleNumber, value); }

        /// <summary>
        /// Aufnahmezeitpunkt
        /// </summary>
        [XmlAttribute("Time")]
        public DateTime Timestamp { get => this.timestamp; set => SetProperty(ref this.timestamp, value); }

        /// <summary>
        /// Liste aller Elemente
        /// Pos,ElType, Adr
        /// </summary>
        [Ignore]
        [XmlElement("Position")]
        public ObservableCollection<LoopElementInfoModel> Elements { get => this.elements; set => SetProperty(ref this.elements, value); }

        /// <summary>
        /// FirstElementType
        /// Zwischenspeicher für AnzeigenZuordnung
        /// </summary>
        [Ignore]
        [XmlIgnore]
        public int FirstElementType { get => this.firstElementType; set => this.firstElementType = value; }

        /// <summary>
        /// FirstElementNumber
        /// Zwischenspeicher für AnzeigenZuordnung
        /// </summary>
        [Ignore]
        [XmlIgnore]
        public int FirstElementNumber { get => this.firstElementNumber; set => this.firstElementNumber = value; }

        /// <summary>
        /// FirstSubElementNumber
        /// Zwischenspeicher für AnzeigenZuordnung
        /// </summary>
        [Ignore]
        [XmlIgnore]
        public int FirstSubElementNumber { get => this.firstSubElementNumber; set => this.firstSubElementNumber = value; }     
       
        /// <summary>
        /// Formatirtes Erstelement
        /// 0102
        /// </summary>
        [Ignore]
        [XmlIgnore]
        public string FormatedNumber
        {
            get
            {
                string result = "";

                // A null or empty list gives "". HasNoElements, by contrast, reads Count with no
                // null check.
                if(Elements != null && Elements.Count > 0)
                {
                    // Takes the first element in list order that has an element number or is
                    // Feedback. A Feedback element qualifies even without a number. Example:
                    // positions [Detector "", Input "03"/"01"] pick the Input element.
                    LoopElementInfoModel el = Elements.FirstOrDefault(x => !string.IsNullOrEmpty(x.ElementNumber) || x.ElementType == ElementTypeEnum.Feedback);

                    if(el != null)
                    {
                        // A Feedback element is formatted with empty numbers, so any number it
                        // carries is left out of the label.
                        if(el.ElementType == ElementTypeEnum.Feedback)
                        {
                            result = Tools.Helper.FormatElement(el.ElementType.ToString(), "", "");
                        }
                        else
                        {
                            // Example: Input with "03" and "01" calls FormatElement("Input", "03",
                            // "01"), using the enum member name as the type text.
                            result = Tools.Helper.FormatElement(el.ElementType.ToString(), el.ElementNumber, el.SubElementNumber);
                        }
                    }
                }
                // Stays "" when no element qualifies. The value is computed on every read and
                // raises no notification of its own.
                return result;
            }
        }

        /// <summary>
        /// Flag Element hat keine zugeordneten Elemente
        /// true = keine Elemente Zugeordnet
        /// false = Elemente vorhanden
        /// </summary>
        [Ignore]
        [XmlIgnore]
        public bool HasNoElements { get => Elements.Count < 1; }

        /// <summary>
        /// Flag ModuleFunctionSelector-Element sichtbar
        /// </summary>
        [Ignore]
        [XmlIgnore]
        public bool ModulFunctionSelectorVisible { get => this.modulFunctionSelectorVisible; set => SetProperty(ref this.modulFunctionSelectorVisible, value); }

        /// <summary>
        /// ModulFunction - selektiert
        /// </summary>
        [Ignore]
        [XmlIgnore]
        public ModulFunctionSelectorModel SelectedModulFunction
        {
            get => this.selectedModulFunction;
            set
            {
                // Only a changed, non-null selection updates ModulFunction. Assigning null stores
                // null and leaves the function unchanged.
                if(SetProperty(ref this.selectedModulFunction, value) && selectedModulFunction != null)
                {
                    ModulFunction = this.selectedModulFunction.ModulFunction;                    
                }
            }
        }

        /// <summary>
        /// ModulFunction - Liste
        /// </summary>
        [Ignore]
        [XmlIgnore]
        public ObservableCollection<ModulFunctionSelectorModel> ModulFunctionSelectorList
        {
            get => this.modulFunctionSelectorList;
            set
            {
                if(SetProperty(ref this.modulFunctionSelectorList, value))
                {
                    // Visibility follows Count at assignment time: one option hides the picker,
                    // two or more show it. Later adds to the same collection do not recompute it,
                    // and a null list throws NullReferenceException here.
                    ModulFunctionSelectorVisible = modulFunctionSelectorList.Count > 1;
                }
            }
        }
    }
}
