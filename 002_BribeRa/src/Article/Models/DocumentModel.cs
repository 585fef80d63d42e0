/*
 * Represents one document row on the article detail page: id and title with change notification,
 * plus a command that opens a URL passed as its parameter.
 */
using BribeRa.ViewModels;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BribeRa.Article.Models
{
    public class DocumentModel : ViewModelBase
    {
        private string title = "";

        public string Title
        {
            get => title;
            set => SetProperty(ref title, value);
        }

        private string id = "";

        public string Id
        {
            get => id;
            set => SetProperty(ref id, value);
        }

        public ICommand ClickCommand
        {
            get
            {
                // A new Command is built on every read of ClickCommand. Its parameter must be an
                // absolute URI string, because new Uri throws on relative or null text.
                // TryOpenAsync's result is discarded.
                return new Command<string>((url) =>
                {
                    Launcher.TryOpenAsync(new System.Uri(url));
                });
            }
        }
    }
}
