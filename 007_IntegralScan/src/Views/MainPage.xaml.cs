/*
 * Acts as the app's flyout shell: the constructor fills the menu for the given app type and
 * platform and routes menu selections to StartPage. StartPage closes the flyout, then either
 * pushes the settings page onto the current detail stack or replaces the detail with a new
 * navigation page colored from app resources. SetBarBackground reapplies those resource colors and
 * reports success.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BribeRa.Article.Views;
using IntegralScan.Settings.Views;
using IntegralScan.Services;
using ElementCapture.Views;
using IntegralScan.Settings.Models;
using IntegralScan.Settings.Services;

namespace IntegralScan.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage : MasterDetailPage
    {
        public bool IsAuthenticated = false;
        AppTypeEnum AppType;
        bool NewFeatures;

        public MainPage(int onlineMode, AppTypeEnum appType, bool newFeatures)
        {
            AppType = appType;
            NewFeatures = newFeatures;

            InitializeComponent();
            // The handler skips null selections, which StartPage itself causes by clearing the
            // list selection.
            MasterPage.ListView.ItemSelected += ListView_ItemSelected;

            switch (AppType)
            {
                case AppTypeEnum.IntegralScan:
                    MasterPage.mainPageVM.AddInfoPageIntegralMenu();
                    break;
                case AppTypeEnum.ZenriVikScan:
                    MasterPage.mainPageVM.AddInfoPageZenrivikMenu();
                    break;
            }
            // The settings entry appears for IntegralScan on every platform, and for other app
            // types only off iOS; for example, ZenriVikScan on iOS gets none.
            if ((AppType == AppTypeEnum.IntegralScan) || (Device.RuntimePlatform != Device.iOS))
            {
                MasterPage.mainPageVM.AddSettingsMenu();
            }
        }

        void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var item = e.SelectedItem as MainPageMenuItem;
            if (item == null)
            {
                return;
            }

            StartPage(item);
        }

        public async void StartPage(MainPageMenuItem item)
        {
            IsPresented = false;
            // Clearing the selection lets the same item be chosen again.
            MasterPage.ListView.SelectedItem = null;

            if (item.TargetType == typeof(SettingsPage))
            {
                // Settings is pushed onto the existing detail stack rather than replacing it, so
                // going back returns to the page that was showing.
                await (((FlyoutPage)Application.Current.MainPage).Detail as NavigationPage).PushAsync((Page)Activator.CreateInstance(item.TargetType));
            }
            else
            {
                Page page;
                if (item.TargetType == typeof(ArticleInfoPage))
                {
                    page = new ArticleInfoPage(AuthService.GetAuthToken());
                }
                else if (item.TargetType == typeof(ProjectListPage))
                { 
                    // The app type is passed as its integer value, along with the preview setting
                    // and the newFeatures flag.
                    page = new ProjectListPage((int)AppType, SettingsService.Settings.EnablePreviewFeatures, NewFeatures);
                }

                else {
                    // Any other target is built with its parameterless constructor.
                    page = ((Page)Activator.CreateInstance(item.TargetType));
                }
                page.Title = item.Title;

                Detail = new NavigationPage(page)
                {
                    BarBackgroundColor = (Color)Application.Current.Resources["menuHeaderbgColor"],
                    BarTextColor = (Color)Application.Current.Resources["menuHeadertextColor"]
                };
            }

        }
        public bool SetBarBackground()
        {
            bool ret = false;
            // Any failure, such as a detail that is not a NavigationPage or a missing color
            // resource, makes this return false.
            try
            {
                MasterPage.SetColors();
                var Nav = ((FlyoutPage)Application.Current.MainPage).Detail as NavigationPage;
                Nav.BarBackgroundColor = (Color)Application.Current.Resources["menuHeaderbgColor"];
                Nav.BarTextColor = (Color)Application.Current.Resources["menuHeadertextColor"];
                ret = true;
            }
            catch (Exception)
            {
            }
            return ret;
        }
    }
}
