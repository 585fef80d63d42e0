/*
 * Holds the user settings as properties, each backed by a field that carries its default: offline
 * use off, both first-start flags on, saving of user name and login data off, dark theme on and
 * preview features off. SettingsService keeps one shared instance that it fills from and writes
 * back to the application properties.
 */
using IntegralScan.Services;
using RensaNia.ViewModels;

namespace IntegralScan.Settings.Models
{
    public class SettingModel : ViewModelBase
    {
        bool useOffline = false;
        bool isFirstStart = true;
        bool v2FirstStart = true;
        bool saveUserName = false;
        bool saveLoginData = false;
        /// <summary>
        /// Defaults to dark, so a device with no stored theme value starts dark.
        /// </summary>
        bool themeModeDark = true;
        bool enablePreviewFeatures = false;

        public bool UseOffline
        {
            get { return useOffline; }
            set
            {
                // Skips SetProperty entirely when the value is unchanged.
                if (useOffline != value)
                {
                    SetProperty(ref useOffline, value);
                }

            }
        }

        public bool IsFirstStart
        {
            get { return isFirstStart; }
            set { SetProperty(ref isFirstStart, value); }
        }
        public bool V2FirstStart
        {
            get { return v2FirstStart; }
            set { SetProperty(ref v2FirstStart, value); }
        }

        public bool SaveUserName
        {
            get { return saveUserName; }
            set { SetProperty(ref saveUserName, value); }
        }

        public bool SaveLoginData
        {
            get { return saveLoginData; }
            set { SetProperty(ref saveLoginData, value); }
        }

        public bool ThemeModeDark
        {
            get { return themeModeDark; }
            set { SetProperty(ref themeModeDark, value); }
        }

        public bool EnablePreviewFeatures
        {
            get { return enablePreviewFeatures; }
            set { SetProperty(ref enablePreviewFeatures, value); }
        }

    }
}
