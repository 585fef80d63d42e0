/*
 * Defines a Xamarin.Forms page whose content comes entirely from its compiled XAML, with no logic
 * of its own.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IntegralScan.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InfoPageIntegral : ContentPage
    {
        #region Private Properties

        #endregion
    
        #region Constructors and Destructors
        public InfoPageIntegral()
        {
            // Builds the controls declared in the XAML; without this call the page stays empty.
            InitializeComponent();
        }
        #endregion
    }
}
