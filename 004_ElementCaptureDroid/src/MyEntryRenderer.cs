/*
 * Android renderer for the shared MyEntry control that colors the native text field's background,
 * the underline, with the entry's placeholder color. It does this when an element is attached and
 * again whenever PlaceholderColor changes, picking a tint or a color filter by API level.
 */
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(ElementCapture.Controls.MyEntry), typeof(ElementCapture.Droid.MyEntryRenderer))]

namespace ElementCapture.Droid {
    class MyEntryRenderer : EntryRenderer {
        public MyEntryRenderer(Android.Content.Context context) : base(context) {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e) {
            base.OnElementChanged(e);

            // Tinting is skipped while the native view is missing or while the renderer is being
            // detached and NewElement is null.
            if(Control != null && e.NewElement != null) {
                Entry entry = e.NewElement;
                // From API 21 the background is tinted through BackgroundTintList. Older versions
                // get a color filter on the background drawable instead.
                if((int)Android.OS.Build.VERSION.SdkInt >= 21) {
                    Control.BackgroundTintList = Android.Content.Res.ColorStateList.ValueOf(entry.PlaceholderColor.ToAndroid());
                } else {
                    // SrcAtop draws the color only where the drawable already has pixels, so the
                    // underline keeps its shape.
                    Control.Background.SetColorFilter(entry.PlaceholderColor.ToAndroid(), Android.Graphics.PorterDuff.Mode.SrcAtop);
                }
            }
        }

        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
            base.OnElementPropertyChanged(sender, e);
            // This path uses Control without a null check, so it depends on the native view having
            // been created in OnElementChanged.
            if(e.PropertyName == "PlaceholderColor") {
                Entry entry = (Entry)sender;
                if((int)Android.OS.Build.VERSION.SdkInt >= 21) {
                    Control.BackgroundTintList = Android.Content.Res.ColorStateList.ValueOf(entry.PlaceholderColor.ToAndroid());
                } else {
                    Control.Background.SetColorFilter(entry.PlaceholderColor.ToAndroid(), Android.Graphics.PorterDuff.Mode.SrcAtop);
                }
            }
        }
    }
}
