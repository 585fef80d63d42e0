/*
 * Page for entering a two-factor code that binds to its own LoginPageViewModel, takes error and
 * busy state from callers, and publishes the entered UserData through MessagingCenter as
 * "DoTFALogin".
 */
using RensaNia.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RensaNia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TwoFactorView : ContentPage
    {
        private LoginPageViewModel twoFactorPageVM = new LoginPageViewModel();
        public TwoFactorView()
        {
            InitializeComponent();
            BindingContext = twoFactorPageVM;
        }

        public void SetErrorText(string errorText)
        {
            twoFactorPageVM.UserData.ErrorText = errorText;
            // Clearing the code after an error makes the user type a new one.
            twoFactorPageVM.UserData.TfaCode = "";
        }
        public void SetIsBusy(bool activ)
        {

            twoFactorPageVM.UserData.IsBusy = activ;
            // Input is enabled exactly when not busy.
            twoFactorPageVM.UserData.InputEnabled = !activ;
        }

        void LoginButton_Clicked(object sender, EventArgs e)
        {
            // The page only publishes; any handling happens in a subscriber.
            MessagingCenter.Send(this, "DoTFALogin", twoFactorPageVM.UserData);
        }
    }
}
