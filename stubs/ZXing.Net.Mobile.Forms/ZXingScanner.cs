// Stand-in for ZXing.Net.Mobile.Forms, which is not served: the scanner view and its overlay with
// the members the scanner page uses. A camera frame handed to ScanFrame is decoded by ZXing.Net with
// the options' PossibleFormats; a result is raised on a worker thread while IsScanning and
// IsAnalyzing, as the camera's analysis thread does.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using ZXing.Mobile;

namespace ZXing.Mobile
{
    public class MobileBarcodeScanningOptions
    {
        public List<BarcodeFormat> PossibleFormats { get; set; } = new List<BarcodeFormat>();
        /// <summary>
        /// This stub stores the delays and UseNativeScanning but never reads them, while the
        /// library waits between analysed frames and between continuous scans.
        /// </summary>
        public int DelayBetweenContinuousScans { get; set; }
        public int InitialDelayBeforeAnalyzingFrames { get; set; }
        public int DelayBetweenAnalyzingFrames { get; set; }
        public bool UseNativeScanning { get; set; }
    }
}

namespace ZXing.Net.Mobile.Forms
{
    public delegate void ScanResultDelegate(Result result);

    public class ZXingScannerView : View
    {
        public static readonly BindableProperty IsTorchOnProperty = BindableProperty.Create(nameof(IsTorchOn), typeof(bool), typeof(ZXingScannerView), false, BindingMode.TwoWay);
        public static readonly BindableProperty IsAnalyzingProperty = BindableProperty.Create(nameof(IsAnalyzing), typeof(bool), typeof(ZXingScannerView), true);
        public static readonly BindableProperty IsScanningProperty = BindableProperty.Create(nameof(IsScanning), typeof(bool), typeof(ZXingScannerView), false);
        public static readonly BindableProperty ZoomProperty = BindableProperty.Create(nameof(Zoom), typeof(int), typeof(ZXingScannerView), 0);

        public event ScanResultDelegate OnScanResult;

        public MobileBarcodeScanningOptions Options { get; set; } = new MobileBarcodeScanningOptions();

        public bool IsTorchOn { get => (bool)GetValue(IsTorchOnProperty); set => SetValue(IsTorchOnProperty, value); }
        public bool IsAnalyzing { get => (bool)GetValue(IsAnalyzingProperty); set => SetValue(IsAnalyzingProperty, value); }
        public bool IsScanning { get => (bool)GetValue(IsScanningProperty); set => SetValue(IsScanningProperty, value); }
        public int Zoom { get => (int)GetValue(ZoomProperty); set => SetValue(ZoomProperty, value); }

        public void ToggleTorch() => IsTorchOn = !IsTorchOn;

        /// <summary>
        /// One camera frame: decoded only while scanning and analyzing; a result is raised on a
        /// worker thread. Returns the task that raises it, or null when nothing was decoded.
        /// </summary>
        public Task ScanFrame(LuminanceSource frame)
        {
            if (!IsScanning || !IsAnalyzing)
                return null;
            var reader = new BarcodeReaderGeneric();
            reader.Options.PossibleFormats = Options.PossibleFormats;
            // This stub always turns TryHarder on, unlike the library, whose options carry their
            // own TryHarder setting. A null return covers two cases: the view is not scanning or
            // analysing, or the frame held no code of the listed formats.
            reader.Options.TryHarder = true;
            Result result = reader.Decode(frame);
            return result == null ? null : Task.Run(() => OnScanResult?.Invoke(result));
        }
    }

    public delegate void FlashButtonClickedDelegate(Button sender, EventArgs e);
    public delegate void ZoomChangedDelegate(Slider sender, EventArgs e);

    public class ZXingDefaultOverlay : Grid
    {
        public static readonly BindableProperty TopTextProperty = BindableProperty.Create(nameof(TopText), typeof(string), typeof(ZXingDefaultOverlay), string.Empty);
        public static readonly BindableProperty ShowFlashButtonProperty = BindableProperty.Create(nameof(ShowFlashButton), typeof(bool), typeof(ZXingDefaultOverlay), false);

        public event FlashButtonClickedDelegate FlashButtonClicked;
        public event ZoomChangedDelegate ZoomChanged;

        public ZXingDefaultOverlay()
        {
            var topText = new Label();
            topText.SetBinding(Label.TextProperty, new Binding(nameof(TopText), source: this));
            var flash = new Button { Text = "Torch" };
            flash.SetBinding(IsVisibleProperty, new Binding(nameof(ShowFlashButton), source: this));
            flash.Clicked += (s, e) => FlashButtonClicked?.Invoke(flash, e);
            var zoom = new Slider(1, 10, 1);
            zoom.ValueChanged += (s, e) => ZoomChanged?.Invoke(zoom, e);
            Children.Add(new StackLayout { Children = { topText, flash, zoom } });
        }

        public string TopText { get => (string)GetValue(TopTextProperty); set => SetValue(TopTextProperty, value); }
        public bool ShowFlashButton { get => (bool)GetValue(ShowFlashButtonProperty); set => SetValue(ShowFlashButtonProperty, value); }
    }
}
