/*
 * Holds an empty constructor and an Init method; calling Init has no effect.
 */
#region

using Android.App;
using Android.Content;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

#endregion

namespace ElementCapture.Droid {
    public class Platform {
        public Platform() {
        }

        public static void Init() {

        }
    }
}
