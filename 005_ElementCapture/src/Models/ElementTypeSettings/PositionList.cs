using System.Xml.Serialization;

namespace ElementCapture.Models.ElementTypeSettings
{
    /// <summary>
    /// Positions for one module function under one software version; a module type can hold several
    /// of these.
    /// </summary>
    [XmlRoot("PositionList")]
    public class PositionList
    {
        private ModulFunctionEnum function;
        /// <summary>
        /// A missing v1 attribute reads as false, which selects the v2 position list.
        /// </summary>
        private bool v1;
        private Position[] positions;

        /// <summary>
        /// Typ des Moduls
        /// DETECTOR, FIREDEMPER, INPUTOUTPUT, SPECIALDETECTOR
        /// </summary>
        [XmlAttribute("Function")]
        public ModulFunctionEnum Function { get => function; set => function = value; }

        /// <summary>
        /// Flag für IAC 8.4 (v1)
        /// true = v1, false = v2 Position
        /// </summary>
        [XmlAttribute("v1")]
        public bool V1 { get => v1; set => v1 = value; }

        /// <summary>
        /// Liste der Elemente-Postionen
        /// </summary>
        [XmlElement("Position")]
        public Position[] Positions { get => positions; set => positions = value; }
    }
}
