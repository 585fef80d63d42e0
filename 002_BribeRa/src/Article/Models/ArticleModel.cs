/*
 * Wrapper of the article search reply, with the matching entries as an array under "data".
 * ReadArticles returns a fresh instance, with null ArticleData, when the reply gives nothing
 * usable.
 */
using BribeRa.ViewModels;
using System.Runtime.Serialization;

namespace BribeRa.Article.Models
{
    [DataContract]
    public class ArticleModel
    {
        public ArticleModel()
        {
        }

        private ArticleDataModel[] articleData;

        [DataMember(Name = "data")]
        public ArticleDataModel[] ArticleData
        {
            get => articleData;
            set => articleData = value;
        }
    }
}
