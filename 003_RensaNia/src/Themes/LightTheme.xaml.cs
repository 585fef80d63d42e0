/*
 * Code-behind for the light theme; InitializeComponent loads the resource entries declared in its
 * XAML.
 */
using Xamarin.Forms.Xaml;

namespace RensaNia.Themes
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
