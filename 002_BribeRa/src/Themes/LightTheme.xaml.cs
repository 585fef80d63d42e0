/*
 * Code-behind for a compiled XAML resource dictionary; the constructor loads its resources.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BribeRa.Themes
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class LightTheme : ResourceDictionary
  {
    public LightTheme()
    {
      InitializeComponent();
    }
  }
}
