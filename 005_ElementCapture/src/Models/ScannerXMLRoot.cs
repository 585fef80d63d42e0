/*
 * XML root SlaveElements. Each Element child deserializes into a LoopElementModel collected in
 * LoopElementList.
 */
using System.Collections.ObjectModel;
using System.Xml.Serialization;

namespace ElementCapture.Models
{
    [XmlRoot("SlaveElements")]
    public class ScannerXMLRoot
    {
        private ObservableCollection<LoopElementModel> loopElementList;

        [XmlElement("Element")]
        public ObservableCollection<LoopElementModel> LoopElementList { get => loopElementList; set => loopElementList = value; }
    }
}
