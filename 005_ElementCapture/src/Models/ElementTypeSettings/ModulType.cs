using System.Xml.Serialization;

namespace ElementCapture.Models.ElementTypeSettings
{
    /// <summary>
    /// A module type from the settings file, matched to a scanned module via SlaveType.
    /// </summary>
    [XmlRoot("ModulType")]
    public class ModulType
    {
        private string id = "";
        private int slaveType;
        private string name = "";
        /// <summary>
        /// 99 is kept when the FASType attribute is missing.
        /// </summary>
        private int fASType = 99;
        /// <summary>
        /// Null when the module type has no PositionList elements, so callers must check before
        /// iterating.
        /// </summary>
        private PositionList[] positionLists;

        /// <summary>
        /// GUID
        /// </summary>
        [XmlAttribute("id")]
        public string Id { get => id; set => id = value; }

        /// <summary>
        /// SlaveType
        /// 9000 bis 9100
        /// aus Bibliothek
        /// </summary>
        [XmlAttribute("SlaveType")]
        public int SlaveType { get => slaveType; set => slaveType = value; }

        /// <summary>
        /// ModulType Name
        /// </summary>
        [XmlAttribute("name")]
        public string Name { get => name; set => name = value; }

        /// <summary>
        /// FAS - Typ FUNCTIONAL DEVICE TYPE
        /// </summary>
        [XmlAttribute("FASType")]
        public int FASType { get => fASType; set => fASType = value; }

        /// <summary>
        /// Liste der Positionslisten abhänging von der Software
        /// IAC&OSMOS v1,v2
        /// </summary>
        [XmlElement("PositionList")]
        public PositionList[] PositionLists { get => positionLists; set => positionLists = value; }
    }
}
