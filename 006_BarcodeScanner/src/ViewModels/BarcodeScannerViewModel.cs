/*
 * Holds the scanner screen's bindable state: whether scanning and frame analysis are active, torch
 * state, zoom level and two text fields. Each setter goes through SetProperty from ViewModelBase,
 * so listeners are notified only when the new value differs from the stored one.
 */
namespace BarcodeScanner.ViewModels {
    public class BarcodeScannerViewModel : ViewModelBase {
        /// <summary>
        /// Both flags start true, so a view bound at construction begins scanning and analyzing at
        /// once.
        /// </summary>
        private bool isAnalyzing = true;
        private bool isScanning = true;
        private bool isTorchOn;
        /// <summary>
        /// The page overwrites this starting value with the slider value cast to int.
        /// </summary>
        private int zoom = 4;
        private string errorMessage = "";
        private string topText = "";

        public bool IsTorchOn {
            get {
                return isTorchOn;
            }
            set {
                SetProperty(ref isTorchOn, value);
            }
        }
        public bool IsAnalyzing {
            get {
                return isAnalyzing;
            }
            set {
                SetProperty(ref isAnalyzing, value);
            }
        }
        public bool IsScanning {
            get {
                return isScanning;
            }
            set {
                SetProperty(ref isScanning, value);
            }
        }
        public int Zoom {
            get {
                return zoom;
            }
            set {
                SetProperty(ref zoom, value);
            }
        }
        public string ErrorMessage {
            get {
                return errorMessage;
            }
            set {
                SetProperty(ref errorMessage, value);
            }
        }
        public string TopText {
            get {
                return topText;
            }
            set {
                SetProperty(ref topText, value);
            }
        }
    }
}
