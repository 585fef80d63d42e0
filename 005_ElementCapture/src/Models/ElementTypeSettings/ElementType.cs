using System.Xml.Serialization;

namespace ElementCapture.Models.ElementTypeSettings
{    
    /// <summary>
    /// One element type allowed at a position, read from the settings XML.
    /// </summary>
    [XmlRoot("ElementType")]
    public class ElementType
    {
        /// <summary>
        /// Attributes left out of the XML keep these defaults: type Detector, a number but no sub
        /// number.
        /// </summary>
        private ElementTypeEnum type = ElementTypeEnum.Detector;
        private bool hasSubNumber;
        private bool hasNumber = true;

        /// <summary>
        /// Element Typ INPUT,OUTPUT,ZONE,Detektor,Feedback
        /// Erste Buchstabe
        /// </summary>
        [XmlAttribute("type")]
        public ElementTypeEnum Type
        {
            get { return type; }
            set { type = value; }
        }

        /// <summary>
        /// Flag: hat Elemnte eine SubAdresse
        /// Beispiel:
        /// 0102
        /// 01 = num
        /// 02 = subNum
        /// </summary>
        [XmlAttribute("hasSubNumber")]
        public bool HasSubNumber
        {
            get { return hasSubNumber; }
            set { hasSubNumber = value; }
        }

        /// <summary>
        /// Flag: hat Element eine Adresse
        /// </summary>
        [XmlAttribute("hasNumber")]
        public bool HasNumber
        {
            get { return hasNumber; }
            set { hasNumber = value; }
        }
    }
}
