/*
 * Small string helpers: splitting an element number of the form "number/subnumber", building a
 * display label from a localized element type title, and stripping a fixed set of punctuation
 * characters from a value.
 */
using System;
using System.Text;

namespace ElementCapture.Tools
{
    public static class Helper
    {
        /// <summary>
        /// Both outputs are always assigned. "12/3" gives "12" and "3", "12" gives "12" and "", and
        /// three or more parts such as "1/2/3" leave both empty, as do null or empty input.
        /// </summary>
        public static void ReformatElementNumber(string elementNumber, out string number, out string subNumber)
        {
            number = "";
            subNumber = "";
            if (!string.IsNullOrEmpty(elementNumber))
            {
                string[] values = elementNumber.Split('/');
                if(values != null && values.Length > 0)
                {
                    switch (values.Length)
                    {
                        case 1: number = values[0]; break;
                        case 2: number = values[0]; subNumber = values[1]; break;
                    }
                }
            }
        }

        /// <summary>
        /// The title is looked up under "ElementType_" plus elementType, and the numbers are
        /// appended after a space. For example, "5" and "2" give "&lt;title&gt; 5/2", only "5"
        /// gives "&lt;title&gt; 5", only "2" gives "&lt;title&gt; /2", and neither gives the title
        /// alone.
        /// </summary>
        public static string FormatElement(string elementType, string elementNumber, string subElementNumber)
        {
            string element = ElementCapture.Properties.Resources.ResourceManager.GetString("ElementType_" + elementType);
            if (string.IsNullOrEmpty(elementNumber) && string.IsNullOrEmpty(subElementNumber))
            {
                return element;
            }
            else if (string.IsNullOrEmpty(elementNumber) && !string.IsNullOrEmpty(subElementNumber))
            {
                return element + " " + "/" + subElementNumber;
            }
            else if (!string.IsNullOrEmpty(elementNumber) && string.IsNullOrEmpty(subElementNumber))
            {
                return element + " " + elementNumber;
            }
            else
            {
                return element + " " + elementNumber + "/" + subElementNumber;
            }
        }

        /// <summary>
        /// Returns true only when at least one of the twelve listed characters occurs, and newvalue
        /// then has all of them removed. For example, "a.b_c" becomes "abc" with true, and input
        /// without them is returned unchanged with false. A null data throws.
        /// </summary>
        public static bool RemoveSpecialChars(string data, out string newvalue)
        {
            bool result = false;
            newvalue = data;
            if (data.Contains(".") || data.Contains("/") || data.Contains("\\") || data.Contains(":")
                || data.Contains(";") || data.Contains(",") || data.Contains("-") || data.Contains("{")
                || data.Contains("}") || data.Contains("[") || data.Contains("]") || data.Contains("_"))
            {
                newvalue = newvalue.Replace(".", "");
                newvalue = newvalue.Replace("/", "");
                newvalue = newvalue.Replace("\\", "");
                newvalue = newvalue.Replace(":", "");
                newvalue = newvalue.Replace(";", "");
                newvalue = newvalue.Replace(",", "");
                newvalue = newvalue.Replace("-", "");
                newvalue = newvalue.Replace("{", "");
                newvalue = newvalue.Replace("}", "");
                newvalue = newvalue.Replace("[", "");
                newvalue = newvalue.Replace("]", "");
                newvalue = newvalue.Replace("_", "");
                result = true;
            }
            return result;
        }
    }
}
