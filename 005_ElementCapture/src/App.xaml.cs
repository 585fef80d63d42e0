/*
 * Xamarin.Forms application root that builds its paired XAML markup on construction and keeps two
 * static values shared across the app.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ElementCapture
{
    public partial class App : Application
    {
        /// <summary>
        /// Static, so code can read these values without holding an App instance.
        /// </summary>
        public static int AppType;
        public static bool EnablePreviewFeatures;

        public App()
        {
            InitializeComponent();
        }

        protected override void OnStart()
        {
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }
    }
}
