/*
 * Carries one scan's decoded text to OnScanned handlers; it defaults to empty.
 */
using System;

namespace BarcodeScanner.Views {
    public class OnScanEventArgs : EventArgs {
        string scanResult = "";

        public string ScanResult {
            get { return scanResult; }
            set { scanResult = value; }
        }
    }
}
