/*
 * One entry of a position list in the settings XML. It holds the relative position number from the
 * relPos attribute and the element types listed for it under an ElementTypes array element.
 */
using System.Xml.Serialization;

namespace ElementCapture.Models.ElementTypeSettings
{
    [XmlRoot("Position")]
    public class Position
    {
        private int relPos;
        private ElementType[] elementTypes;

        /// <summary>
        /// PositionsNUmmer
        /// 0,1,2
        /// </summary>
        [XmlAttribute("relPos")]
        public int RelPos { get => relPos; set => relPos = value; }

        /// <summary>
        /// Liste der ElementTypen
        /// </summary>
        [XmlArray("ElementTypes")]
        public ElementType[] ElementTypes { get => elementTypes; set => elementTypes = value; }
    }
}
