/*
 * Holds a link to an article as an id and an article number, mapped to the data-contract names
 * "id" and "number". Setters go through ViewModelBase.SetProperty. ArticleDetailDataModel builds
 * on this type, and uses it for its next, previous and latest article links.
 */
using BribeRa.ViewModels;
using System.Runtime.Serialization;

namespace BribeRa.Article.Models
{
    [DataContract]
    public class ArticleDataLinkModel : ViewModelBase
    {
        public ArticleDataLinkModel()
        {
        }

        private string id = "";

        [DataMember(Name = "id")]
        public string Id
        {
            get => id;
            set => SetProperty(ref id, value);
        }

        private string number = "";

        [DataMember(Name = "number")]
        public string Number
        {
            get => number;
            set => SetProperty(ref number, value);
        }
    }
}
