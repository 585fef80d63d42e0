using Android.App;
using Android.OS;
using Plugin.CurrentActivity;
using Xamarin.Forms.Platform.Android;

namespace IntegralScan.Droid
{
    /// <summary>
    /// The app's only activity. The intent's extras choose the build: OnlineMode (1 unless given), AppType
    /// (0 IntegralScan, 1 ZenriVikScan) and NewFeatures (false unless given).
    /// </summary>
    [Activity(Label = "IntegralScan", MainLauncher = true)]
    public class MainActivity : FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            Forms.Init(this, savedInstanceState);
            CrossCurrentActivity.Current.Init(this, savedInstanceState);
            // Loads ElementCapture.Droid so that its services and renderers are registered.
            ElementCapture.Droid.Platform.Init();
            new ElementCapture.Droid.Permission().CheckPermissions(this);

            int onlineMode = Intent.GetIntExtra("OnlineMode", 1);
            int appType = Intent.GetIntExtra("AppType", 0);
            bool newFeatures = Intent.GetBooleanExtra("NewFeatures", false);
            LoadApplication(new App(onlineMode, appType, newFeatures));
        }
    }
}
