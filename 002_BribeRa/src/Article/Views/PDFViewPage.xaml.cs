using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BribeRa.Article.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PDFViewPage : ContentPage
    {
        public PDFViewPage(string filePath, string title)
        {
            InitializeComponent();

            // Builds a file URL from the local download path so the web view loads the document
            // straight from device storage.
            PDFView.Source = "file://" + filePath;

            Title = title;
        }
    }
}
