/*
 * Holds the flyout's menu items and keeps the Products entry in step with the sign-in state, using
 * AuthService's static event. The constructor applies the current state once, and each later
 * change re-runs ShowProducts on the main thread. The Add methods append the info and settings
 * entries at the end of the list.
 */
using System;
using System.Collections.ObjectModel;
using System.Reflection;
using BribeRa.Article.Views;
using ElementCapture.Views;
using IntegralScan.Services;
using IntegralScan.Settings.Views;
using IntegralScan.Views;
using Xamarin.Forms;

namespace IntegralScan.ViewModels
{
    /// <summary>
    /// The flyout's menu: Projects first, Products while signed in, then the pages MainPage adds.
    /// </summary>
    public class MainPageMasterViewModel
    {
        public ObservableCollection<MainPageMenuItem> MenuItems { get; set; }

        /// <summary>
        /// One instance is reused so that Contains and Remove find it by reference;
        /// MainPageMenuItem does not override Equals.
        /// </summary>
        MainPageMenuItem productsItem = new MainPageMenuItem() { Id = 1, Title = Properties.Resources.MenuProducts, TargetType = typeof(ArticleInfoPage) };

        public MainPageMasterViewModel()
        {
            // Projects stays first, so the preview toggle reopens it with FirstOrDefault.
            MenuItems = new ObservableCollection<MainPageMenuItem>()
            {
                new MainPageMenuItem() { Id = 0, Title = Properties.Resources.MenuProjects, TargetType = typeof(ProjectListPage), Icon = ImageSource.FromResource(@"IntegralScan.Resources.ElementCapture.png", typeof(IntegralScan.Resources.ImageResourceExtension).GetTypeInfo().Assembly) }
            };

            AuthService.IsAuthenticatedChanged += AuthService_IsAuthenticatedChanged;
            ShowProducts(AuthService.IsAuthenticated);
        }

        public void AddInfoPageIntegralMenu()
        {
            MenuItems.Add(new MainPageMenuItem() { Id = 2, Title = Properties.Resources.MenuInfo, TargetType = typeof(InfoPageIntegral) });
        }

        public void AddInfoPageZenrivikMenu()
        {
            MenuItems.Add(new MainPageMenuItem() { Id = 2, Title = Properties.Resources.MenuInfo, TargetType = typeof(InfoPageZenrivik) });
        }

        public void AddSettingsMenu()
        {
            MenuItems.Add(new MainPageMenuItem() { Id = 3, Title = Properties.Resources.MenuSettings, TargetType = typeof(SettingsPage) });
        }

        /// <summary>
        /// Raised off the UI thread, so the menu is changed on the main thread.
        /// </summary>
        void AuthService_IsAuthenticatedChanged(EventArgs e)
        {
            Device.BeginInvokeOnMainThread(() => ShowProducts(AuthService.IsAuthenticated));
        }

        void ShowProducts(bool show)
        {
            if (show && !MenuItems.Contains(productsItem))
            {
                // Index 1 puts Products right after Projects, even when other entries are already
                // appended: [Projects, Info, Settings] becomes [Projects, Products, Info,
                // Settings]. The Contains check stops a repeated true from adding it twice, and
                // Remove on an absent item does nothing.
                MenuItems.Insert(1, productsItem);
            }
            else if (!show)
            {
                MenuItems.Remove(productsItem);
            }
        }
    }
}
