/*
 * Sets up the app's global mode, loads persisted settings, applies start-up rules that may force
 * offline use, builds the main page and applies the saved dark or light theme. The order matters:
 * settings are read before the start-up rules and theme choice use them, and MainPage is assigned
 * before ChangeTheme, which casts Current.MainPage. ChangeTheme swaps the whole resource
 * dictionary. It records AppTheme only when the main page reports that the bar background was set.
 * StartMenu opens the project list when offline and, for the IntegralScan type, starts
 * authentication.
 */
using IntegralScan.Properties;
using IntegralScan.Services;
using IntegralScan.Settings.Services;
using IntegralScan.Views;
using Xamarin.Forms;
using System.Reflection;

namespace IntegralScan
{
    public partial class App : Application
        {
        public bool IsAuthenticated = false;

        public const string THEME_DARK = "dark";

        public const string THEME_LIGHT = "light";

        public static AppTypeEnum AppType { get; set; }

        public static int IsOnlineMode { get; set; }

        // constructor
        public App(int onlineMode, int appType, bool newFeatures)
        {
            InitializeComponent();

            IsOnlineMode = onlineMode;
            // The int is cast without a range check, so a value outside the enum gives an AppType
            // that matches no named member.
            AppType = (AppTypeEnum)appType;
            
            // Must run before OnBoarding and the theme check, which both read
            // SettingsService.Settings.
            SettingsService.ReadSettings();
            OnBoarding();

            // Assigned before ChangeTheme because ChangeTheme casts Current.MainPage to MainPage.
            MainPage = new MainPage(
                IsOnlineMode,
                AppType,
                newFeatures
                );

            if (SettingsService.Settings.ThemeModeDark)
            {
                ChangeTheme(THEME_DARK);
            }
            else
            {
                ChangeTheme(THEME_LIGHT);
            }
        }

        private void OnBoarding()
        {
            // ZenriVikScan is forced to offline on every start, not only the first one.
            if (AppType == AppTypeEnum.ZenriVikScan)
            {
                SettingsService.Settings.UseOffline = true;
                SettingsService.SaveSettings();
            }

            // Clearing and saving the flag makes this block run only once. Offline is forced here
            // only when onlineMode is 0 and the type is IntegralScan.
            if (SettingsService.Settings.V2FirstStart)
            {
                if (IsOnlineMode == 0 && AppType == AppTypeEnum.IntegralScan)
                {
                    SettingsService.Settings.UseOffline = true;
                }
               
                SettingsService.Settings.V2FirstStart = false;
                SettingsService.SaveSettings();
            }
        }

        public static void ChangeTheme(string theme)
        {
            switch (theme)
            {
                case THEME_DARK:
                    Current.Resources = new Themes.DarkTheme();
                    break;
                case THEME_LIGHT:
                    Current.Resources = new Themes.LightTheme();
                    break;
                default:
                    Current.Resources = new Themes.LightTheme();
                    break;
            }

            try
            {
                // If the main page is not a MainPage the cast throws and the exception is
                // swallowed. The new resources stay applied, but AppTheme keeps its old value, as
                // it also does when SetBarBackground returns false.
                if (((MainPage)Current.MainPage).SetBarBackground())
                {
                    AppTheme = theme;
                }
            }
            catch(System.Exception)
            {

            }
        }

        public static string AppTheme { get; set; }

        public void StartMenu()
        {
            // The two checks are independent, so an offline IntegralScan app both opens the
            // project list and starts authentication.
            if (SettingsService.Settings.UseOffline)
            {
                StartElementCapture();
            }

            if (AppType == AppTypeEnum.IntegralScan)
            {
                AuthService.Start();
            }
        }

        /// <summary>
        /// Opens the project list as menu item 0, loading its icon from an embedded resource in the
        /// assembly that holds ImageResourceExtension.
        /// </summary>
        private void StartElementCapture()
        {
            ((MainPage)Current.MainPage).StartPage(
                new MainPageMenuItem() { Id = 0, Title = IntegralScan.Properties.Resources.MenuProjects, TargetType = typeof(ElementCapture.Views.ProjectListPage), Icon = Xamarin.Forms.ImageSource.FromResource(@"IntegralScan.Resources.ElementCapture.png", typeof(IntegralScan.Resources.ImageResourceExtension).GetTypeInfo().Assembly) }
                );
        }

        protected override void OnStart()
        {
            // Handle when your app starts
        }

        protected override void OnSleep()
        {
            // Handle when your app sleeps
        }

        protected override void OnResume()
        {
            // Handle when your app resumes
        }

        private void SetAndroidTheme()
        {
            // The theme is resolved through DependencyService before the platform check, so
            // IEnvironment is requested on every platform.
            Theme theme = DependencyService.Get<IEnvironment>().GetOperatingSystemTheme();

            if (Device.RuntimePlatform == Device.Android)
            {
                switch (theme)
                {
                    case Theme.Light:
                        ChangeTheme(THEME_LIGHT);
                        break;
                    case Theme.Dark:
                        ChangeTheme(THEME_DARK);
                        break;
                    // Any theme other than Light or Dark falls back to the light theme.
                    default:
                        ChangeTheme(THEME_LIGHT);
                        break;
                }
            }
        }
    }
}
