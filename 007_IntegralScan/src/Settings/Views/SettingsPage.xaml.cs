/*
 * Shows the settings page: it binds a SettingsViewModel, reloads its settings from SettingsService
 * each time the page appears, and saves them when the page disappears and after each switch
 * toggle. While start is true, toggle handling is skipped, because switch changes made by data
 * binding during loading raise Toggled too.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using IntegralScan.Settings.ViewModels;
using IntegralScan.Settings.Services;

namespace IntegralScan.Settings.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsPage : ContentPage
    {
        #region vars
        /// <summary>
        /// Holds the last applied theme, so a toggle changes the theme only when the dark-mode
        /// setting really differs from it.
        /// </summary>
        bool themeModeDark;
        SettingsViewModel settingsViewM = new SettingsViewModel();
        bool start = true;
        #endregion

        #region constructor
        /// <summary>
        /// SettingsPage
        /// </summary>
        public SettingsPage()
        {
            InitializeComponent();

            // IsOnline is true only when the app runs as the IntegralScan app type.
            settingsViewM.IsOnline = App.AppType == AppTypeEnum.IntegralScan;

            BindingContext = settingsViewM;

            start = false;
        }
        #endregion

        #region event handlers
        /// <summary>
        /// ContentPage_Disappearing
        /// </summary>
        private void ContentPage_Disappearing(object sender, EventArgs e)
        {
            SettingsService.Settings = settingsViewM.SettingsM;

            // save settings
            SettingsService.SaveSettings();
        }

        /// <summary>
        /// ContentPage_Appearing
        /// </summary>
        private void ContentPage_Appearing(object sender, EventArgs e)
        {
            // Keeps toggle handling off while the bound switches take the reloaded values, so
            // loading neither saves nor changes the theme.
            start = true;

            settingsViewM.SettingsM = SettingsService.Settings;

            themeModeDark = settingsViewM.SettingsM.ThemeModeDark;

            start = false;
        }

        /// <summary>
        /// Switch_Toggled
        /// </summary>
        private void Switch_Toggled(object sender, ToggledEventArgs e)
        {
            if (!start)
            {
                // theme mode switch
                if ((themeModeDark != settingsViewM.SettingsM.ThemeModeDark) && (Device.RuntimePlatform != Device.iOS))
                {
                    // change theme
                    if (settingsViewM.SettingsM.ThemeModeDark)
                        App.ChangeTheme(App.THEME_DARK);
                    else
                        App.ChangeTheme(App.THEME_LIGHT);

                    themeModeDark = settingsViewM.SettingsM.ThemeModeDark;
                }

                // Any user toggle saves at once, not only the theme switch.
                SettingsService.Settings = settingsViewM.SettingsM;

                // save settings
                SettingsService.SaveSettings();
            }
        }
        #endregion
    }
}
