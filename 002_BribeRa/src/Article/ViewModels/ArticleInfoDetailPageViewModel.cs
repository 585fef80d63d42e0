/*
 * Loads one article for the detail page and handles the page's actions: loading the article,
 * opening one of its documents, and opening another article. Each command runs its work on a
 * thread-pool task. The work methods share the IsBusy flag under busyLock, so while one runs, the
 * others return at once. Data comes from an ArticleService created on first use with AuthToken,
 * and every change to bound data or navigation is posted to the main thread. ArticlePage is used
 * for alerts and navigation, and AuthToken for requests; both are set from outside.
 */
using BribeRa.Article.Models;
using BribeRa.Article.Services;
using BribeRa.Article.Views;
using BribeRa.Services;
using BribeRa.ViewModels;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BribeRa.Article.ViewModels
{
    public class ArticleInfoDetailPageViewModel : ViewModelBase
    {
        public ArticleInfoDetailPageViewModel()
        {
            // Every command takes a string: an article id for loading and for opening another
            // article, and a document id for the document link.
            LoadArticleDataCommand = new Xamarin.Forms.Command<string>(
                async (string articleId) => await ExecuteLoadArticleDataCommand(articleId)
            );

            StartDocumentLinkCommand = new Xamarin.Forms.Command<string>(
                async (string id) => await ExecuteStartDocumentLinkCommand(id)
            );

            StartArticleCommand = new Xamarin.Forms.Command<string>(
                async (string id) => await ExecuteStartArticleCommand(id)
            );
        }

        private string title = "";

        public string Title
        {
            get => title;
            set => SetProperty(ref title, value);
        }

        public Xamarin.Forms.Command LoadArticleDataCommand { get; set; }
        public Xamarin.Forms.Command StartDocumentLinkCommand { get; set; }
        public Xamarin.Forms.Command StartArticleCommand { get; set; }

        private ArticleDetailModel articleDetail = new ArticleDetailModel();

        public ArticleDetailModel ArticleDetail
        {
            get => articleDetail;
            set => SetProperty(ref articleDetail, value);
        }

        private ImageSource articlePic;

        public ImageSource ArticlePic
        {
            get => articlePic;
            set => SetProperty(ref articlePic, value);
        }

        /// <summary>
        /// Alerts are skipped while ArticlePage is null, but document and article navigation need
        /// it to be set.
        /// </summary>
        public ContentPage ArticlePage;

        private ObservableCollection<DocumentGroup> documentsList = new ObservableCollection<DocumentGroup>();

        public ObservableCollection<DocumentGroup> DocumentsList
        {
            get => documentsList;
            set => documentsList = value;
        }

        /// <summary>
        /// The token is passed on to the document download and to each new detail page opened from
        /// here.
        /// </summary>
        private string authToken = "";

        public string AuthToken
        {
            get => authToken;
            set => authToken = value;
        }

        /// <summary>
        /// The service is created on the first load and reused, so it keeps the AuthToken value
        /// from that moment.
        /// </summary>
        private ArticleService articleService;

        // Makes the IsBusy check and set one step, so two commands started at once on worker
        // threads cannot both pass it.
        private readonly object busyLock = new object();

        /// <summary>
        /// Task.Run keeps the blocking web calls in LoadArticleData off the caller's thread. The
        /// returned task ends when loading ends.
        /// </summary>
        private async Task ExecuteLoadArticleDataCommand(string articleId)
        {
            await Task.Run(() => LoadArticleData(articleId));
        }

        private void LoadArticleData(string articleId)
        {
            lock (busyLock)
            {
                // A load started while another action is running is dropped, not queued.
                if (IsBusy) return;

                IsBusy = true;
            }

            try
            {
                if(articleService == null)
                {
                    articleService = new ArticleService(AuthToken);
                }

                string authError = "";
                // Blocks until the details request finishes. On any failure it returns an empty
                // model and fills authError instead of throwing.
                ArticleDetailModel articleDet = articleService.ReadArticleDetails(articleId, out authError);

                // A non-empty authError is shown as an alert, but processing continues. Since
                // failures return an empty model, the null check below then ends the load.
                if (!string.IsNullOrEmpty(authError) && ArticlePage != null)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        ArticlePage.DisplayAlert(Properties.Resources.ErrorConnection, Properties.Resources.ErrorConnectionServer + " (" + authError + ")", Properties.Resources.ButtonOk);
                    });
                }

                // An empty model, from a failed request or an empty id, leaves the page's current
                // data untouched.
                if (articleDet == null || articleDet.ArticleDetail == null)
                {
                    IsBusy = false;
                    return;
                }

                Title = articleDet.ArticleDetail.Type;

                // The detail and DocumentsList are changed on the main thread because both are
                // bound. This block is only queued here, so the image request below may start
                // before it runs.
                Device.BeginInvokeOnMainThread(() =>
                {
                    ArticleDetail = articleDet;

                    if(ArticleDetail.ArticleDetail != null)
                    {
                        // Documents may be null in the response; a missing list counts as empty, since
                        // a throw here on the main thread would be outside this try block.
                        foreach(ArticleDocumentsModel documents in ArticleDetail.ArticleDetail.Documents ?? new ArticleDocumentsModel[0])
                        {
                            // One DocumentGroup is created per document type, in reply order, and
                            // each document in it becomes a DocumentModel with its id and title
                            // copied.
                            DocumentGroup documentsGroup = new DocumentGroup();

                            // Setting Type also sets the group's heading key in TypeText.
                            documentsGroup.Type = documents.Type;

                            foreach(ArticleDocumentModel document in documents.Documents ?? new ArticleDocumentModel[0])
                            {
                                DocumentModel newDocument = new DocumentModel();

                                newDocument.Id = document.Id;
                                newDocument.Title = document.Title;

                                documentsGroup.Add(newDocument);
                            }

                            DocumentsList.Add(documentsGroup);
                        }
                    }
                });

                // The image stays null when none came back, and the assignment below then clears
                // ArticlePic, so an earlier picture does not remain.
                ImageSource image = null;

                // The image is requested only after the details are queued, so the text and
                // documents can appear before the picture.
                if (articleService.ReadArticleImage(articleId))
                {
                    // The factory returns a fresh stream over the same bytes each time it is called,
                    // so a second read starts at the beginning.
                    byte[] imageBytes = articleService.ArticleImageStream.ToArray();
                    image = ImageSource.FromStream(() => new System.IO.MemoryStream(imageBytes));
                }

                Device.BeginInvokeOnMainThread(() =>
                {
                    ArticlePic = image;
                });
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
            finally
            {
                // Runs on every path, including the early return and caught errors, so the next
                // command can start. The main-thread blocks queued above may still be pending at
                // this point.
                IsBusy = false;
            }
        }

        /// <summary>
        /// Shows a load or download error on the article page, if there is one.
        /// </summary>
        private void ShowError(Exception ex)
        {
            // The inner exception's message is preferred, since failures rethrown by .Result calls
            // arrive wrapped in an AggregateException.
            string error = ex.Message;
            if(ex.InnerException != null)
            {
                error = ex.InnerException.Message;
            }

            if (ArticlePage != null)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    ArticlePage.DisplayAlert(Properties.Resources.ErrorConnection, Properties.Resources.ErrorConnectionServer + " (" + error + ")", Properties.Resources.ButtonOk);
                });
            }
        }

        private async Task ExecuteStartDocumentLinkCommand(string id)
        {
            await Task.Run(() => StartDocumentLink(id));
        }

        /// <summary>
        /// Downloads the document with the given id to a local file, then shows it either in the
        /// in-app PDF page or through the system launcher.
        /// </summary>
        private void StartDocumentLink(string id)
        {
            lock (busyLock)
            {
                if (IsBusy) return;

                IsBusy = true;
            }

            try
            {
                string filePath;
                string fileName;

                // A new download service is created for each request, carrying the current
                // AuthToken.
                var downloadCenterService = new DownloadCenterService
                {
                    Token = AuthToken
                };

                fileName = "";
                filePath = downloadCenterService.DownloadDocumentById(id, out fileName);

                // An empty path means no file came (e.g. the server refused the document); it is
                // reported like any other download failure below.
                if (string.IsNullOrEmpty(filePath))
                {
                    throw new System.IO.FileNotFoundException();
                }

                // The MIME type is derived from the file path, and it decides how the file is
                // opened.
                string mimeFileType = MimeTypes.GetMimeType(filePath);
                
                string osVersion = DependencyService.Get<INativeHelper>().GetOsVersion();

                // A PDF on iOS whose OS version string does not start with "12" opens in a
                // PDFViewPage pushed onto the article page. Every other case, for example a PDF on
                // Android, goes to Launcher.OpenAsync with the MIME type and the document's file
                // name as the title.
                if (mimeFileType.ToLower() == "application/pdf" && Device.RuntimePlatform == "iOS" && !osVersion.StartsWith("12"))
                {
                    Device.BeginInvokeOnMainThread(
                        async () =>
                        {
                            ContentPage pdfViewPage = new PDFViewPage(filePath, fileName);
                            await ArticlePage.Navigation.PushAsync(pdfViewPage);
                        }
                    );
                }
                else
                {
                    Device.BeginInvokeOnMainThread(
                        async () =>
                        {
                            await Launcher.OpenAsync(new OpenFileRequest()
                            {
                                File = new ReadOnlyFile(filePath, mimeFileType),
                                Title = fileName
                            });
                        }
                    );
                }

            }
            catch (Exception ex)
            {
                // Download failures are shown like load errors; IsBusy is still reset in finally.
                ShowError(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }

        private async Task ExecuteStartArticleCommand(string id)
        {
            await Task.Run(() => StartArticle(id));
        }

        /// <summary>
        /// Opens the article with the given id in a new ArticleInfoDetailPage that carries the same
        /// token.
        /// </summary>
        private void StartArticle(string id)
        {
            lock (busyLock)
            {
                if (IsBusy) return;

                IsBusy = true;
            }

            try
            {
                // Only the queuing happens inside try. The push runs later on the main thread, so
                // IsBusy is cleared right after queuing, and errors from the push are not caught
                // here.
                Device.BeginInvokeOnMainThread(
                    () =>
                    {
                        ArticlePage.Navigation.PushAsync(new ArticleInfoDetailPage(id, true, AuthToken));
                    }
                );

            }
            catch (Exception)
            {
                return;
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
