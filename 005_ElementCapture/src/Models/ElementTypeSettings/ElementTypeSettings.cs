/*
 * XML root of the element type settings. Its ModulList element's children deserialize into the
 * ModulType array.
 */
using System.Xml.Serialization;

namespace ElementCapture.Models.ElementTypeSettings
{
    [XmlRoot("ElementTypeSettings")]
    public class ElementTypeSettings
    {
        private ModulType[] modulList;

        /// <summary>
        /// Liste aller Modultypen
        /// </summary>
        [XmlArray("ModulList")]
        public ModulType[] ModulList { get => modulList; set => modulList = value; }
    }
}
