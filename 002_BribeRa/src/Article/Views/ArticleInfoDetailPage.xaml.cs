/*
 * Shows one article's details by binding the page to its own view model and asking that model to
 * load the article by id. Each constructor makes the model the binding context and gives it a
 * back-reference to the page; the argument-taking ones also hand over the token and start loading.
 */
using BribeRa.Article.Models;
using BribeRa.Article.Services;
using BribeRa.Article.ViewModels;
using BribeRa.Controls;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BribeRa.Article.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ArticleInfoDetailPage : ContentPage
    {
        public ArticleInfoDetailPageViewModel ArticleInfoDetailPageVM { get; set; } = new ArticleInfoDetailPageViewModel();

        public ArticleInfoDetailPage()
        {
            InitializeComponent();
            BindingContext = ArticleInfoDetailPageVM;
            ArticleInfoDetailPageVM.ArticlePage = this;
        }

        public ArticleInfoDetailPage(string articleId, bool IsAuthenticated, string AuthToken)
        {
            InitializeComponent();
            // Only Id is filled in, because LoadData reads nothing else from the article.
            ArticleDataModel item = new ArticleDataModel();
            item.Id = articleId;
            LoadData(item, AuthToken);
        }

        public ArticleInfoDetailPage(ArticleDataModel article, bool IsAuthenticated, string AuthToken)
        {
            InitializeComponent();
            LoadData(article, AuthToken);
        }

        
        void LoadData(ArticleDataModel article, string AuthToken)
        {
           BindingContext = ArticleInfoDetailPageVM;
            ArticleInfoDetailPageVM.ArticlePage = this;
            // The token is assigned before the load command runs, so it is already in place when
            // loading starts.
            ArticleInfoDetailPageVM.AuthToken = AuthToken;
            ArticleInfoDetailPageVM.LoadArticleDataCommand.Execute(article.Id);
        }

        

        async void ShowDocuments_Clicked(object sender, EventArgs e)
        {
            // The list page receives this same view model instance, so both pages share one state.
            await Navigation.PushAsync(new DocumentListPage(ArticleInfoDetailPageVM));
        }
    }
}
