/*
 * Runs the article search for the list page. LoadArticleDataCommand starts a thread-pool task that
 * reads articles for the current SearchString through an ArticleService created on first use,
 * shows any error as an alert on the page given to SetPage, and refills ArticleList on the main
 * thread. ListCount mirrors the list's size, and each change to it also notifies ListCountText,
 * which formats the count into a resource string. A search started while IsBusy is set returns at
 * once.
 */
using BribeRa.Article.Models;
using BribeRa.Article.Services;
using BribeRa.ViewModels;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BribeRa.Article.ViewModels
{
    public class ArticleInfoPageViewModel : ViewModelBase
    {
        public ArticleInfoPageViewModel()
        {
            LoadArticleDataCommand = new Xamarin.Forms.Command<string>(
                async (string query) => await ExecuteLoadArticleDataCommand(query)
            );
        }


        public Xamarin.Forms.Command LoadArticleDataCommand { get; set; }

        private ContentPage articlePage;
        /// <summary>
        /// Without a page, errors are not shown, but the search itself still runs.
        /// </summary>
        public void SetPage(ContentPage page)
        {
            articlePage = page;
        }

        private string searchString = "";

        public string SearchString
        {
            get => searchString;
            set => SetProperty(ref searchString, value);
        }


        private string authToken = "";

        public string AuthToken
        {
            get => authToken;
            set => authToken = value;
        }

        private bool authenticated = false;

        public bool Authenticated
        {
            get => authenticated;
            set => authenticated = value;
        }

        private ObservableCollection<ArticleDataModel> articleList = new ObservableCollection<ArticleDataModel>();

        public ObservableCollection<ArticleDataModel> ArticleList
        {
            get => articleList;
            set => SetProperty(ref articleList, value);
        }

        /// <summary>
        /// The service is created on the first search and reused, so it keeps the AuthToken value
        /// from that moment.
        /// </summary>
        private ArticleService articleService;

        private int listCount;

        public int ListCount
        {
            get => listCount;
            set
            {
                // ListCountText is raised only when SetProperty returns true, so both texts stay
                // in step.
                if (SetProperty(ref listCount, value))
                    OnPropertyChanged(nameof(ListCountText));
            }
        }

        /// <summary>
        /// The text is computed on every read from the ListCountText resource, with the count as
        /// the format argument.
        /// </summary>
        public string ListCountText => string.Format(Properties.Resources.ListCountText, ListCount.ToString());

        private async Task ExecuteLoadArticleDataCommand(string query)
        {
            await Task.Run(() => LoadArticleData(query));
        }

        private void LoadArticleData(string query)
        {
            if (IsBusy) return;

            IsBusy = true;

            try
            {
                if (articleService == null)
                {
                    articleService = new ArticleService(AuthToken);
                }

                ArticleModel articles = new ArticleModel();
                string authError = "";
                // The search text sent is the field behind SearchString. Request errors come back
                // through authError rather than as exceptions.
                articles = articleService.ReadArticles(searchString, out authError);

                if(!string.IsNullOrEmpty(authError) && articlePage != null)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        articlePage.DisplayAlert(Properties.Resources.ErrorConnection, Properties.Resources.ErrorConnectionServer + " (" + authError + ")", Properties.Resources.ButtonOk);
                    });
                }

                Device.BeginInvokeOnMainThread(() =>
                {
                    // Clearing happens before the null check, so a search without hits or a failed
                    // one empties the list, and ListCount follows it.
                    ArticleList.Clear();

                    if (articles.ArticleData != null)
                    {
                        foreach (ArticleDataModel article in articles.ArticleData)
                        {
                            ArticleList.Add(article);
                        }
                    }
                    // The count is taken after the refill, inside the same main-thread block, so
                    // it matches what the list shows.
                    ListCount = ArticleList.Count;
                });

            }
            catch (Exception ex)
            {
                // The inner exception's text is preferred when there is one, matching the message
                // choice in ArticleService.
                string error = ex.Message;
                if (ex.InnerException != null)
                {
                    error = ex.InnerException.Message;
                }

                if (articlePage != null)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        articlePage.DisplayAlert(Properties.Resources.ErrorConnection, Properties.Resources.ErrorConnectionServer + " (" + error + ")", Properties.Resources.ButtonOk);
                    });
                }
            }
            finally
            {
                // IsBusy is cleared as soon as the list update is queued, not when that update has
                // run on the main thread.
                IsBusy = false;
            }
        }
    }
}
