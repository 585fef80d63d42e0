/*
 * Persists the shared SettingModel in Xamarin.Forms Application.Current.Properties under the
 * string keys declared here. SaveSettings copies each setting into the properties dictionary and
 * then awaits SavePropertiesAsync to write them out. ReadSettings copies stored values back into
 * the model, so it needs Application.Current to exist, and any setting whose key is absent keeps
 * its model default.
 */
using IntegralScan.Settings.Models;
using System;
using Xamarin.Forms;

namespace IntegralScan.Settings.Services
{
    public static class SettingsService
    {
        public const string PROP_USE_OFFLINE = "UseOffline";
        public const string PROP_FIRST_START = "IsFirstStart";
        public const string PROP_V2_FIRST_START = "V2FirstStart";
        public const string PROP_SAVE_USERNAME = "SaveUserName";
        public const string PROP_USERNAME = "UserName";
        public const string PROP_SAVE_LOGINDATA = "SaveLoginData";
        public const string PROP_THEME_LIGHT_MODE = "ThemeLightMode";
        public const string PROP_ENABLE_PREVIEW_FEATURES = "EnablePreviewFeatures";

        /// <summary>
        /// Single shared instance that AuthService also reads and updates.
        /// </summary>
        public static SettingModel Settings = new SettingModel();

        public static async void SaveSettings()
        {
            Application.Current.Properties[PROP_USE_OFFLINE] = Settings.UseOffline;
            Application.Current.Properties[PROP_FIRST_START] = Settings.IsFirstStart;
            Application.Current.Properties[PROP_V2_FIRST_START] = Settings.V2FirstStart;
            Application.Current.Properties[PROP_SAVE_USERNAME] = Settings.SaveUserName;
            Application.Current.Properties[PROP_SAVE_LOGINDATA] = Settings.SaveLoginData;
            // ThemeModeDark is stored under the ThemeLightMode key, and ReadSettings reads that
            // same key back into ThemeModeDark, so the value round-trips unchanged.
            Application.Current.Properties[PROP_THEME_LIGHT_MODE] = Settings.ThemeModeDark;
            Application.Current.Properties[PROP_ENABLE_PREVIEW_FEATURES] = Settings.EnablePreviewFeatures;
            await Application.Current.SavePropertiesAsync();
        }

        public static void ReadSettings()
        {
            // An exception here stops the remaining reads and is discarded, leaving the later
            // settings at their current values.
            try
            {
                // Each key is read only if present, and the "as bool? == true" test maps any
                // stored non-bool or null to false instead of throwing: a stored string "yes"
                // gives null, null == true is false, so the setting becomes false.
                if (Xamarin.Forms.Application.Current.Properties.ContainsKey(PROP_USE_OFFLINE))
                    Settings.UseOffline = Xamarin.Forms.Application.Current.Properties[PROP_USE_OFFLINE] as bool? == true;
                if (Xamarin.Forms.Application.Current.Properties.ContainsKey(PROP_FIRST_START))
                    Settings.IsFirstStart = Xamarin.Forms.Application.Current.Properties[PROP_FIRST_START] as bool? == true;
                if (Xamarin.Forms.Application.Current.Properties.ContainsKey(PROP_V2_FIRST_START))
                    Settings.V2FirstStart = Xamarin.Forms.Application.Current.Properties[PROP_V2_FIRST_START] as bool? == true;
                if (Xamarin.Forms.Application.Current.Properties.ContainsKey(PROP_THEME_LIGHT_MODE))
                    Settings.ThemeModeDark = Xamarin.Forms.Application.Current.Properties[PROP_THEME_LIGHT_MODE] as bool? == true;
                if (Xamarin.Forms.Application.Current.Properties.ContainsKey(PROP_SAVE_USERNAME))
                    Settings.SaveUserName = Xamarin.Forms.Application.Current.Properties[PROP_SAVE_USERNAME] as bool? == true;
                if (Xamarin.Forms.Application.Current.Properties.ContainsKey(PROP_SAVE_LOGINDATA))
                    Settings.SaveLoginData = Xamarin.Forms.Application.Current.Properties[PROP_SAVE_LOGINDATA] as bool? == true;
                if (Xamarin.Forms.Application.Current.Properties.ContainsKey(PROP_ENABLE_PREVIEW_FEATURES))
                    Settings.EnablePreviewFeatures = Xamarin.Forms.Application.Current.Properties[PROP_ENABLE_PREVIEW_FEATURES] as bool? == true;

            }
            catch (Exception)
            {
            }
        }

    }
}
