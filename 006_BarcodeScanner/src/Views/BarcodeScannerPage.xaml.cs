/*
 * Hosts a ZXing scanner view limited to Data Matrix codes and passes each decoded text to
 * subscribers of OnScanned. The constructor binds the page to its view model and sets the scanner
 * options. Appearing and Disappearing restart or pause analysis and switch the torch off or back
 * on. Overlay events drive the torch and zoom. The page never sets FlashWasOn itself, so torch
 * restoration on reappearing depends on a caller setting it.
 */
using ZXing.Mobile;
using System;
using BarcodeScanner.ViewModels;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BarcodeScanner.Views {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BarcodeScannerPage : ContentPage {
        MobileBarcodeScanningOptions options;
        private BarcodeScannerViewModel barcodeScannerVM = new BarcodeScannerViewModel();
        private bool flashWasOn;

        public bool FlashWasOn {
            get { return flashWasOn; }
            set { flashWasOn = value; }
        }

        public BarcodeScannerViewModel BarcodeScannerVM {
            get { return barcodeScannerVM; }
            set { barcodeScannerVM = value; }
        }

        public delegate void OnScannedHandler(object sender, OnScanEventArgs e);
        public event OnScannedHandler OnScanned;

        protected virtual void DoOnScanned(OnScanEventArgs e) {
            OnScanned?.Invoke(this, e);
        }

        public BarcodeScannerPage() {
            InitializeComponent();

            // XAML bindings on this page resolve against this view model instance.
            BindingContext = BarcodeScannerVM;

            // Delays are in milliseconds: analysis waits 300 ms after the camera starts, then
            // examines a frame every 200 ms, and after a hit waits 1000 ms before reporting
            // another.
            options = new MobileBarcodeScanningOptions {
                PossibleFormats = new List<ZXing.BarcodeFormat>() {
                        ZXing.BarcodeFormat.DATA_MATRIX
                },
                DelayBetweenContinuousScans = 1000,
                InitialDelayBeforeAnalyzingFrames = 300,
                DelayBetweenAnalyzingFrames = 200,
                UseNativeScanning = true
            };

            BarcodeScanner.Options = options;

            BarcodeScannerVM.IsScanning = true;
            BarcodeScannerVM.IsAnalyzing = true;
        }

        private void ContentPage_Appearing(object sender, EventArgs e) {
            // Re-opened
            if (FlashWasOn && !BarcodeScanner.IsTorchOn) {
                // The torch is toggled only when it is currently off, so an already lit torch
                // stays on.
                BarcodeScanner.ToggleTorch();
            }

            BarcodeScannerVM.IsScanning = true;
            BarcodeScannerVM.IsAnalyzing = true;
        }

        private void ContentPage_Disappearing(object sender, EventArgs e) {
            // Shutting down
            if (BarcodeScanner.IsTorchOn) {
                // The torch is switched off here without recording its state, so a caller wanting
                // it restored must set FlashWasOn before the page disappears.
                BarcodeScanner.ToggleTorch();
            }

            // Only analysis stops and IsScanning stays true; Appearing sets both flags to true
            // again.
            BarcodeScannerVM.IsAnalyzing = false;
        }
        private void BarcodeScanner_OnScanResult(ZXing.Result result) {
            OnScanEventArgs scanArgs = new OnScanEventArgs();
            // Only the decoded text is passed on; the format and other result data are dropped.
            scanArgs.ScanResult = result.Text;
            DoOnScanned(scanArgs);
        }

        private void ZXingDefaultOverlay_FlashButtonClicked(Button sender, EventArgs e) {
            BarcodeScanner.IsTorchOn = !BarcodeScanner.IsTorchOn;
        }

        // This method is used to call ToggleTorch from an external class.
        public void ToggleTorch() {
            BarcodeScanner.ToggleTorch();
        }

        // This method is used to see if the torch is on or off.
        public bool IsTorchOn() {
            return BarcodeScanner.IsTorchOn;
        }

        // This method sets the top text in the scanner view.
        public void SetTopText(string text) {
            BarcodeScannerOverlay.TopText = text;
        }

        private void ZXingDefaultOverlay_ZoomChanged(Slider sender, EventArgs e) {
            // The cast truncates the slider value, for example 5.7 becomes zoom 5.
            BarcodeScannerVM.Zoom = (int)sender.Value;
        }
    }
}
