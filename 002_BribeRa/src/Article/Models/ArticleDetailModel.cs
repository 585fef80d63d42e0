/*
 * Outer wrapper of the article-by-id reply, with the article itself under the "data" key.
 * ReadArticleDetails treats a null ArticleDetail as no result and returns a fresh, empty instance
 * instead.
 */
using BribeRa.ViewModels;
using System.Runtime.Serialization;

namespace BribeRa.Article.Models
{
    [DataContract]
    public class ArticleDetailModel : ViewModelBase
    {
        public ArticleDetailModel()
        {
        }

        private ArticleDetailDataModel articleDetail;

        [DataMember(Name = "data")]
        public ArticleDetailDataModel ArticleDetail
        {
            get => articleDetail;
            set => SetProperty(ref articleDetail, value);
        }
    }
}
