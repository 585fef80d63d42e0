/*
 * Groups the documents of one type within an article's details: a type string plus the array under
 * "documents", which may be null. The detail view model turns each instance into a DocumentGroup,
 * whose Type setter derives the heading key.
 */
using BribeRa.ViewModels;
using System;
using System.Runtime.Serialization;

namespace BribeRa.Article.Models
{
    [DataContract]
    public class ArticleDocumentsModel
    {
        public ArticleDocumentsModel()
        {
        }

        private string type = "";

        [DataMember(Name = "type")]
        public string Type
        {
            get => type;
            set => type = value;
        }

        private ArticleDocumentModel[] documents;

        [DataMember(Name = "documents")]
        public ArticleDocumentModel[] Documents
        {
            get => documents;
            set => documents = value;
        }
    }
}
