/*
 * Shows a document list bound to an ArticleInfoDetailPageViewModel and passes the Id of each
 * chosen document to that view model's StartDocumentLinkCommand.
 */
using BribeRa.Article.Models;
using BribeRa.Article.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BribeRa.Article.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DocumentListPage : ContentPage
    {
        public ArticleInfoDetailPageViewModel ArticleInfoDetailPageVM { get; set; } = new ArticleInfoDetailPageViewModel();

        /// <summary>
		/// Конструктор
		/// </summary>
		public DocumentListPage()
        {
            InitializeComponent();
            BindingContext = ArticleInfoDetailPageVM;
            // Only this constructor links the view model back to the page; the other constructor
            // leaves ArticlePage unset.
            ArticleInfoDetailPageVM.ArticlePage = this;
        }

        /// <summary>
		/// Конструктор с параметром
		/// </summary>
		/// <param name="articleInfo"></param>
		public DocumentListPage(ArticleInfoDetailPageViewModel articleInfo)
        {
            InitializeComponent();
            // Replaces the view model built by the property initializer before binding, so the
            // page binds to the caller's instance.
            ArticleInfoDetailPageVM = articleInfo;
            BindingContext = ArticleInfoDetailPageVM;
        }

        /// <summary>
		/// Событие при выборе элемента из списка
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            DocumentModel item = e.SelectedItem as DocumentModel;

            // Also catches the null selection that is raised again when the selection is cleared
            // below.
            if (item == null)
            {
                return;
            }

            // Clearing the selection lets the same row be chosen again.
            documentListView.SelectedItem = null;
            ArticleInfoDetailPageVM.StartDocumentLinkCommand.Execute(item.Id);
        }
    }
}
