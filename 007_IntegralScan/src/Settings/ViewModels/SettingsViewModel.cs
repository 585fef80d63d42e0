using IntegralScan.Settings.Models;
using RensaNia.ViewModels;
using Xamarin.Forms;

namespace IntegralScan.Settings.ViewModels
{
    /// <summary>
    /// Binds the settings page; IsOnline is set by the page that uses this view model.
    /// </summary>
    public class SettingsViewModel : ViewModelBase
    {
        SettingModel settingsM = new SettingModel();
        bool isOnline;

        public SettingsViewModel() { }

        #region Properties
        /// <summary>
        /// Replacing the whole model raises a change for SettingsM only, not for its inner
        /// properties.
        /// </summary>
        public SettingModel SettingsM
        {
            get { return settingsM; }
            set { SetProperty(ref settingsM, value); }
        }

        public bool IsOnline
        {
            get => isOnline;
            set => SetProperty(ref isOnline, value);
        }

        #endregion

    }
}
