/*
 * Splits a pipe-separated barcode into a new loop element, or returns null when the text is empty,
 * has no pipe or has fewer than four fields.
 */
using ElementCapture.Models;
using System;
using System.Linq;

namespace ElementCapture.Tools
{
    public class BarcodeChecker
    {
        public BarcodeChecker()
        {

        }

        public LoopElementModel GetData(string barcode)
        {
            LoopElementModel loopElement = new LoopElementModel();
            if (string.IsNullOrEmpty(barcode))
                return null;

            if (!barcode.Contains("|"))
                return null;

            // Field positions are fixed: for "A|B|C|D", Type is "A", ArticleNumber is "B" and
            // Serial is "D". The third field is not read, and fields after the fourth are ignored.
            string[] barcodeArray = barcode.Split('|');
            if (barcodeArray.Length < 4)
                return null;

            loopElement.Type = barcodeArray[0];
            loopElement.ArticleNumber = barcodeArray[1];

            loopElement.Serial = barcodeArray[3];
            // The scan time is stored in UTC.
            loopElement.Timestamp = DateTime.UtcNow;

            return loopElement;
        }
    }
}
