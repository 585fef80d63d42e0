/*
 * Produces scanner export data from loop elements: a semicolon-separated text with at most one
 * line per loop element, or an XML string. The XML path first writes the configured slave type and
 * module function onto each element through ElementTypeSettingsHandler. That call changes the
 * caller's objects and only has an effect once the settings have been read.
 */
using System;
using System.Collections.ObjectModel;
using ElementCapture.Models;
using ElementCapture.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace ElementCapture.Tools
{
    public class ScannerFileGenerator
    {
        public ScannerFileGenerator()
        { 
        }

        /// <summary>
        /// Only the first element of each loop entry that has an element number or subnumber is
        /// written, because of the break. Entries with no numbered element produce no line, and an
        /// empty list yields "".
        /// </summary>
        public string GenerateScannerFileContent(ObservableCollection<LoopElementModel> loopElementList, ProjectModel project)
        {
            string result = "";

            foreach (var item in loopElementList)
            {
                string proNr = ReplaceCharsCSV(project.Number);
                string artNr = item.ArticleNumber;
                string serialNr = item.Serial;
                if (item.Elements != null)
                {
                    foreach (var element in item.Elements)
                    {
                        if (!string.IsNullOrEmpty(element.ElementNumber) || !string.IsNullOrEmpty(element.SubElementNumber))
                        {
                            string relpos =  element.ElementNumber + "/" + element.SubElementNumber;
                            string timestamp = item.Timestamp.ToString("yyyyMMddTHHmmss");
                            // The 8 counts the line's semicolons, so internNr is a run of '1' that
                            // pads the line, excluding the newline, to 55 characters. For example,
                            // lengths 5+10+8+2+15 plus 8 make 48, giving seven '1's. At 55 or more
                            // a single "1" is used and the line is longer.
                            int length = proNr.Length+ artNr.Length+ serialNr.Length+ relpos.Length+ timestamp.Length+8;
                            string internNr = "1";
                            if(length < 55)
                            {
                                int calc = 55 - length;
                                internNr = new string('1', calc);
                            }

                            // Field order is project, padding number, article, serial,
                            // "number/subnumber", two empty fields and timestamp. The line ends
                            // with a semicolon before the newline.
                            string line = proNr + ";" + internNr + ";" + artNr + ";" + serialNr + ";" + relpos + ";;;" + timestamp + ";" + Environment.NewLine;
                            result += line;
                            break;
                        }
                    }
                }
            }

            return result;
        }

        public string GenerateScannerFileXML(ObservableCollection<LoopElementModel> loopElementList)
        {
            foreach (var item in loopElementList)
            {
                ElementTypeSettingsHandler.SetConfigDataToElement(item);
            }
            return XMLSerilizer.GetXMLString(new ScannerXMLRoot() { LoopElementList = loopElementList });
        }

        /// <summary>
        /// Replaces semicolons and double quotes with '-' so the project number cannot add or quote
        /// a field in the semicolon-separated line. A null value throws.
        /// </summary>
        private string ReplaceCharsCSV(string data)
        {
            return data.Replace(';', '-').Replace('"', '-');
        }
    }
}
