/*
 * Calls the article web API through IS2APIClient for a search list, a single article's details,
 * and its image. Each method gets the proxy settings through DependencyService, builds its
 * endpoint from a format string of WebServiceBase, initializes a client with the base URL and the
 * bearer token, blocks on the async request with .Result, and disposes the client afterwards. The
 * list and detail methods also add the current language to the request. None of the methods throws
 * on request errors: the list and detail methods return an empty model and report an exception
 * message or a non-OK status code through authError, and the image method returns false.
 */
using BribeRa.Article.Models;
using BribeRa.Models;
using BribeRa.Services;
using System;
using System.Net;
using System.Web;
using Xamarin.Forms;

namespace BribeRa.Article.Services
{
    public class ArticleService : WebServiceBase
    {

        /// <summary>
        /// Holds the image fetched by the last ReadArticleImage call; callers read it right after a
        /// true result.
        /// </summary>
        System.IO.MemoryStream articleImageStream = new System.IO.MemoryStream();

        /// <summary>
        /// The token is stored once and sent as the bearer on every request this instance makes.
        /// </summary>
        public ArticleService(string token)
        {
            Token = token;
        }

        public System.IO.MemoryStream ArticleImageStream
        {
            get => articleImageStream;
            set => articleImageStream = value;
        }

        /// <summary>
        /// Returns the reply only when the status is OK and it holds at least one entry; otherwise
        /// it returns an empty ArticleModel with null ArticleData. authError is left empty on
        /// success.
        /// </summary>
        public ArticleModel ReadArticles(string query, out string authError)
        {
            ArticleModel articles = new ArticleModel();
            authError = "";

            string lang = DependencyService.Get<ILocalesHandler>().GetLanguage();

            // Both the query and the language are URL-encoded before being placed into the
            // endpoint, so a "&" or a space in a search stays part of the value.
            string strEndpoint = string.Format(ENDPOINT_LIST_ARTICLES, HttpUtility.UrlEncode(query), HttpUtility.UrlEncode(lang));
            IProxyInfoProvider proxyInfoProvider = DependencyService.Get<IProxyInfoProvider>();
            IS2APIClient S2Client = DependencyService.Get<IS2APIClient>();
            S2Client.Init(ENDPOINT_BASEURL, proxyInfoProvider);
            S2Client.SetBearer(Token);

            ResponseData response = null;
            try
            {
                // .Result blocks this thread until the request ends and wraps any failure in an
                // AggregateException. For that reason the handler below prefers the inner
                // exception's message.
                response = S2Client.GetAsync<ArticleModel>(strEndpoint).Result;
            }
            catch (Exception ex)
            {
                string error = ex.Message;
                if (ex.InnerException != null)
                {
                    error = ex.InnerException.Message;
                }
                authError = error;
            }

            // Disposal comes after the try block, so the client is released whether or not the
            // request threw.
            S2Client.Dispose();

            // A null response, for example after an exception, returns the empty model with
            // whatever error was caught.
            if (response == null)
            {
                return articles;
            }

            if (response.StatusCode != HttpStatusCode.OK)
            {
                // The status is reported as its number, for example "401" for Unauthorized, and
                // the empty model is returned.
                authError = Convert.ToInt32(response.StatusCode).ToString();
            }
            else if (response.Data != null && ((ArticleModel)response.Data).ArticleData != null && ((ArticleModel)response.Data).ArticleData.Length > 0)
            {
                articles = ((ArticleModel)response.Data);
            }

            return articles;
        }

        public ArticleDetailModel ReadArticleDetails(string articleId, out string authError)
        {
            ArticleDetailModel article = new ArticleDetailModel();
            authError = "";

            // A null or empty id skips the request entirely and returns an empty model with no
            // error.
            if (!string.IsNullOrEmpty(articleId))
            {
                string lang = DependencyService.Get<ILocalesHandler>().GetLanguage();

                string strEndpoint = string.Format(ENDPOINT_GET_ARTICLE_BY_ID, HttpUtility.UrlEncode(articleId), HttpUtility.UrlEncode(lang));
                IProxyInfoProvider proxyInfoProvider = DependencyService.Get<IProxyInfoProvider>();
                IS2APIClient S2Client = DependencyService.Get<IS2APIClient>();
                S2Client.Init(ENDPOINT_BASEURL, proxyInfoProvider);
                S2Client.SetBearer(Token);

                ResponseData response = null;
                try
                {
                    response = S2Client.GetAsync<ArticleDetailModel>(strEndpoint).Result;
                }
                catch (Exception ex)
                {
                    string error = ex.Message;
                    if (ex.InnerException != null)
                    {
                        error = ex.InnerException.Message;
                    }
                    authError = error;
                }

                S2Client.Dispose();

                if (response == null)
                {
                    return article;
                }

                if (response.StatusCode != HttpStatusCode.OK)
                {
                    authError = Convert.ToInt32(response.StatusCode).ToString();
                }
                else if (response.Data != null && ((ArticleDetailModel)response.Data).ArticleDetail != null)
                {
                    article = ((ArticleDetailModel)response.Data);
                }
            }

            return article;
        }

        /// <summary>
        /// Stores the image in ArticleImageStream and reports success only; a reply without an image
        /// (e.g. 404) gives false and a null stream, any exception gives false and keeps the previous
        /// stream.
        /// </summary>
        public Boolean ReadArticleImage(string articleId)
        {
            string strEndpoint = string.Format(ENDPOINT_GET_ARTICLE_IMAGE_BY_ID, articleId, Token);
            Boolean success;
            IProxyInfoProvider proxyInfoProvider = DependencyService.Get<IProxyInfoProvider>();
            IS2APIClient S2Client = DependencyService.Get<IS2APIClient>();
            S2Client.Init(ENDPOINT_BASEURL, proxyInfoProvider);
            S2Client.SetBearer(Token);

            try
            {
                ArticleImageStream = S2Client.GetStreamAsync(strEndpoint).Result;
                success = ArticleImageStream != null;
            }
            catch (Exception)
            {
                success = false;
            }

            S2Client.Dispose();

            return success;
        }
    }
}
