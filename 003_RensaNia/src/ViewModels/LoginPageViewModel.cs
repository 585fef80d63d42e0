/*
 * Exposes a UserDataModel for the login page to bind to; assigning a different instance raises
 * PropertyChanged through ViewModelBase.
 */
using Xamarin.Forms;
using Xamarin.Essentials;
using RensaNia.Models;

namespace RensaNia.ViewModels
{
    public class LoginPageViewModel : ViewModelBase
    {

        public UserDataModel UserData
        {
            get => userData;
            set => SetProperty(ref userData, value);
        }
        private UserDataModel userData = new UserDataModel();

        public LoginPageViewModel()
        {

        }
    }


}
