/*
 * Code-behind for a Xamarin.Forms page whose layout comes from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IntegralScan.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InfoPageZenrivik : ContentPage
    {
        public InfoPageZenrivik()
        {
            // Builds the XAML-declared controls; without it the page is blank.
            InitializeComponent();
        }
    }
}
