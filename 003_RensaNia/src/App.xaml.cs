/*
 * Starts the Xamarin.Forms application by loading its XAML-defined components; the start, sleep
 * and resume lifecycle hooks do nothing.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using RensaNia.Services;
using RensaNia.Views;

namespace RensaNia
{
    public partial class App : Application
    {
        public App()
        {
            InitializeComponent();
        }

        protected override void OnStart()
        {
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
            // Handle when your app resumes
        }
    }
}
