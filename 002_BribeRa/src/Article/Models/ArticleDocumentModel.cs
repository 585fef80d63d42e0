/*
 * Describes one downloadable document inside a type group: its id and title. They are plain
 * properties without change notification. The detail view model copies both into a DocumentModel
 * for display.
 */
using BribeRa.ViewModels;
using System.Runtime.Serialization;

namespace BribeRa.Article.Models
{
    [DataContract]
    public class ArticleDocumentModel
    {
        public ArticleDocumentModel()
        {
        }

        private string id = "";

        [DataMember(Name = "id")]
        public string Id
        {
            get => id;
            set => id = value;
        }

        private string title = "";

        [DataMember(Name = "title")]
        public string Title
        {
            get => title;
            set => title = value;
        }
    }
}
