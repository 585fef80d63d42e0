/*
 * Code-behind of the light theme; InitializeComponent loads the resources its XAML declares.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IntegralScan.Themes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LightTheme : Xamarin.Forms.ResourceDictionary
    {
        public LightTheme()
        {
            InitializeComponent();
        }
    }
}
