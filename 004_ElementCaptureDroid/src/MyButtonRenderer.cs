/*
 * Android renderer for the shared MyButton control that gives the native button a fixed gray
 * background and black text once it has been created.
 */
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Graphics;

[assembly: ExportRenderer(typeof(ElementCapture.Controls.MyButton), typeof(ElementCapture.Droid.MyButtonRenderer))]

namespace ElementCapture.Droid {
    public class MyButtonRenderer : ButtonRenderer {
        public MyButtonRenderer(Context context) : base(context) {
        }
        protected override void OnDraw(Android.Graphics.Canvas canvas) {
            base.OnDraw(canvas);
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Button> e) {
            base.OnElementChanged(e);
            // Control is null until the native button exists, so the colors are set only after the
            // base renderer has built it.
            if(Control != null) {
                // Each Rgb component runs from 0 to 255, so 158, 158, 166 gives a mid gray with a
                // slight blue tint.
                Control.SetBackgroundColor(Android.Graphics.Color.Rgb(158, 158, 166));
                Control.SetTextColor(Android.Graphics.Color.Rgb(0, 0, 0));
            }
        }
    }
}
