/*
 * Holds the full details of one article, as found under "data" in the article-by-id reply. It
 * inherits id and number from ArticleDataLinkModel and adds descriptions, type, status, lock
 * reason, documents grouped by type, and links to the next, previous and latest articles. Setting
 * ArticleStatus also stores a resource key in ArticleStatusText, and the getter passes that key to
 * TranslateExtension on every read. ArticleInfoDetailPageViewModel uses Type as the page title and
 * turns Documents into DocumentGroup lists.
 */
using BribeRa.ViewModels;
using System;
using System.Runtime.Serialization;
using Xamarin.Forms;

namespace BribeRa.Article.Models
{
    [DataContract]
    public class ArticleDetailDataModel : ArticleDataLinkModel
    {
        public ArticleDetailDataModel()
        {
        }


        private string description = "";

        [DataMember(Name = "description")]
        public string Description
        {
            get => description;
            set => SetProperty(ref description, value);
        }

        private string type = "";

        [DataMember(Name = "type")]
        public string Type
        {
            get => type;
            set => SetProperty(ref type, value);
        }

        private string description2 = "";

        [DataMember(Name = "description2")]
        public string Description2
        {
            get => description2;
            set => SetProperty(ref description2, value);
        }

        /// <summary>
        /// Each entry is one document type with its documents. The value stays null when the reply
        /// has no such key, and the detail view model then treats it as an empty list.
        /// </summary>
        private ArticleDocumentsModel[] documents;

        [DataMember(Name = "documents")]
        public ArticleDocumentsModel[] Documents
        {
            get => documents;
            set => SetProperty(ref documents, value);
        }

        private ArticleDataLinkModel nextArticle;

        [DataMember(Name = "nextArticle")]
        public ArticleDataLinkModel NextArticle
        {
            get => nextArticle;
            set => SetProperty(ref nextArticle, value);
        }

        private ArticleDataLinkModel previousArticle;

        [DataMember(Name = "previousArticle")]
        public ArticleDataLinkModel PreviousArticle
        {
            get => previousArticle;
            set => SetProperty(ref previousArticle, value);
        }

        private ArticleDataLinkModel latestArticle;

        [DataMember(Name = "latestArticle")]
        public ArticleDataLinkModel LatestArticle
        {
            get => latestArticle;
            set => SetProperty(ref latestArticle, value);
        }

        private string articleStatus = "";

        [DataMember(Name = "articleStatus")]
        public string ArticleStatus
        {
            get => articleStatus;
            set
            {
                if (articleStatus != value)
                {
                    // Example: a status of "open" stores the key "ArticleStatus_open". The key is
                    // set before the status itself, so listeners see ArticleStatusText change
                    // first. An unchanged value leaves the key as it was.
                    ArticleStatusText = "ArticleStatus_" + value;
                }
                SetProperty(ref articleStatus, value);
            }
        }

        private string articleStatusText = "";

        /// <summary>
        /// Not part of the serialized data; it is derived only from ArticleStatus. The getter
        /// builds a new TranslateExtension from the trimmed key on each read and returns the string
        /// form of ProvideValue's result, so nothing is cached.
        /// </summary>
        [IgnoreDataMember]
        public string ArticleStatusText
        {
            get
            {
                var translateExtension = new TranslateExtension { Text = articleStatusText.Trim() };
                return translateExtension.ProvideValue(null).ToString();

            }
            set => SetProperty(ref articleStatusText, value);
        }

        private string lockReason = "";
        [DataMember(Name = "lockReason")]
        public string LockReason
        {
            get => lockReason;
            set => SetProperty(ref lockReason, value);
        }
    }
}
