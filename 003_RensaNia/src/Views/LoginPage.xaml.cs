using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RensaNia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : ContentPage
    {
        private readonly ViewModels.LoginPageViewModel loginPageVM = new ViewModels.LoginPageViewModel();

        public LoginPage()
        {
            InitializeComponent();
            BindingContext = loginPageVM;
        }

        public LoginPage(string username)
        {
            InitializeComponent();
            BindingContext = loginPageVM;
            loginPageVM.UserData.User = username;
        }

        /// <summary>
        /// Display error text
        /// </summary>
        /// <param name="errorText">Text zu ausgabe</param>
        public void SetErrorText(string errorText)
        {
            loginPageVM.UserData.ErrorText = errorText;
            // Clearing the password on error forces the user to retype it before the next attempt.
            loginPageVM.UserData.Password = "";// Password loeschen bei fehler
        }

        /// <summary>
        /// Wenn aktiv Input deaktivieren und Progessbar starten
        /// </summary>
        /// <param name="activ">true wenn aktiv</param>
        public void SetIsBusy(bool activ)
        {
            loginPageVM.UserData.IsBusy = activ;
            loginPageVM.UserData.InputEnabled = !activ;
            // Progress changes and animation must run on the UI thread, since this method may be
            // called from the sign-in work.
            Device.BeginInvokeOnMainThread(() =>
            {
                LoginProgressBar.AbortAnimation("Progress");
                LoginProgressBar.Progress = 0;
                // While busy, the bar animates linearly from empty to full over 30 seconds, so it only
                // shows elapsed time, not real progress; reset to 0 first so each busy phase starts
                // from empty.
                if (activ) LoginProgressBar.ProgressTo(1, 30_000, Easing.Linear);
            });
        }

        /// <summary>
        /// Login erfolgt an DO über Event übergeben
        /// </summary>
        private void LoginButton_Clicked(object sender, EventArgs e)
        {
            // Both fields must be non-empty; otherwise nothing is sent and only the error text is
            // set.
            if (String.IsNullOrEmpty(loginPageVM.UserData.User) || String.IsNullOrEmpty(loginPageVM.UserData.Password))
            {
                loginPageVM.UserData.ErrorText = Properties.Resources.InvalidUser;
            }
            else {
                loginPageVM.UserData.ErrorText = "";
                MessagingCenter.Send(this, "DoLogin", loginPageVM.UserData);
            }
        }

        /// <summary>
        /// Offline starten
        /// </summary>
        private void Offline_Clicked(object sender, EventArgs e)
        {
            // Offline use skips the empty-field check and sends no name or password.
            MessagingCenter.Send(this, "DoLogin", new Models.UserDataModel { UseOffline=true });
        }

        private void ContentPage_Disappearing(object sender, EventArgs e)
        {
            // Leaving the page sends a cancel message on the same channel, so listeners must check
            // Cancel before UseOffline or credentials.
            MessagingCenter.Send(this, "DoLogin", new Models.UserDataModel { Cancel = true });
        }
    }
}
