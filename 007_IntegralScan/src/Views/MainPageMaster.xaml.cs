/*
 * Menu page whose list and title tap handler feed the main page: it binds to its own view model,
 * exposes the menu list publicly, and turns every third title tap into a toggle of the saved
 * preview-features setting.
 */
using System;
using System.Linq;
using IntegralScan.Services;
using IntegralScan.Settings.Services;
using IntegralScan.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IntegralScan.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPageMaster : ContentPage
    {
        public ListView ListView;

        /// <summary>
        /// Counts title taps since the last toggle; reset to zero at three, so taps 3, 6, 9 each
        /// toggle.
        /// </summary>
        int tappedTitleCounter = 0;

        public MainPageMaster()
        {
            InitializeComponent();

            // The field initializer has already run before this body, so the view model is never
            // null here.
            BindingContext = mainPageVM;
            ListView = MenuItemsListView;
        }

        public MainPageMasterViewModel mainPageVM = new MainPageMasterViewModel();

        public void SetColors()
        {
            Console.WriteLine("SetColors");
        }

        void TapGestureRecognizer_Tapped(object sender, System.EventArgs e)
        {
            tappedTitleCounter++;
            if(tappedTitleCounter >= 3)
            {
                tappedTitleCounter = 0;
                SettingsService.Settings.EnablePreviewFeatures = !SettingsService.Settings.EnablePreviewFeatures;
                // Persisted before the page restarts on the first menu item.
                SettingsService.SaveSettings();

                ((MainPage)Application.Current.MainPage).StartPage(mainPageVM.MenuItems.FirstOrDefault());

                string message = "Preview features enabled";
                // Checked after the toggle, so the alert reports the new state.
                if (!SettingsService.Settings.EnablePreviewFeatures)
                {
                    message = "Preview features disabled";
                }
                DependencyService.Get<IMessage>().ShortAlert(message);
            }
        }
    }
}
