using IntegralScan.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IntegralScan.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StartPage : ContentPage
    {
        bool firstAppearing = true;

        public StartPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The first appearance starts the menu (and AuthService); every appearance asks for sign-in.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (firstAppearing)
            {
                firstAppearing = false;
                ((App)Application.Current).StartMenu();
            }

            AuthService.Login(this);
        }
    }
}
