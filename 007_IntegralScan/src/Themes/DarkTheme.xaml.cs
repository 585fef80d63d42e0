/*
 * Code-behind of the dark theme; InitializeComponent loads the resources its XAML declares.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IntegralScan.Themes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DarkTheme : Xamarin.Forms.ResourceDictionary
    {
        public DarkTheme()
        {
            InitializeComponent();
        }
    }
}
