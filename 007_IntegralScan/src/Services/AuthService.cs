/*
 * Static wrapper around an AuthHandler that mirrors its authentication state and gates login and
 * logout on stored settings. Start must run first: it creates the handler, subscribes to its
 * change event and sets Ready, and until then Login and Logout do nothing. Handler changes flow
 * through Auth_IsAuthenticatedChanged, which may persist the offline choice and then re-raises
 * IsAuthenticatedChanged for subscribers.
 */
using IntegralScan.Settings.Services;
using RensaNia;
using System;
using Xamarin.Forms;

namespace IntegralScan.Services
{
    public static class AuthService
    {
        static AuthHandler authData;

        public static bool IsAuthenticated;
        public static bool Ready;

        public delegate void IsAuthenticatedChangedHandler(EventArgs e);
        public static event IsAuthenticatedChangedHandler IsAuthenticatedChanged;

        private static void DoIsAuthenticatedChanged(EventArgs e)
        {
            IsAuthenticatedChanged?.Invoke(e);
        }

        static ContentPage cpage;

        public static void Start()
        {
            authData = new AuthHandler();
            authData.IsAuthenticatedChanged += Auth_IsAuthenticatedChanged;
            Ready = true;
        }

        /// <summary>
        /// Raises the public event only when the cached flag actually flips, so repeated handler
        /// notifications carrying the same state are absorbed.
        /// </summary>
        static void Auth_IsAuthenticatedChanged(object sender, EventArgs e)
        {
            if (authData.OfflinePreference)
            {
                SettingsService.Settings.UseOffline = authData.UseOffline;
                SettingsService.SaveSettings();
            }
            if (IsAuthenticated != authData.IsAuthenticated)
            {
                IsAuthenticated = authData.IsAuthenticated;
                DoIsAuthenticatedChanged(e);
            }
        }

        public static void Login(ContentPage page)
        {
            cpage = page;
            // With UseOffline set, no login is attempted at all.
            if (Ready && (SettingsService.Settings.UseOffline == false))
            {
                authData.DoLogin(page, false, SettingsService.Settings.SaveUserName, SettingsService.Settings.SaveLoginData);
            }
        }

        public static async void Logout(ContentPage page)
        {
            cpage = page;
            if (Ready && IsAuthenticated)
            {
                await authData.LogOut();
            }
        }

        public static bool IsAuthorized(string Name)
        {
            return authData.IsAuthorized(Name);
        }

        public static string GetAuthToken()
        {

            // Before Start has run, authData is null and an empty token is returned.
            string token = "";
            if (authData != null)
            {
                token = authData.AuthToken;
            }
            return token;
        }
    }


}
