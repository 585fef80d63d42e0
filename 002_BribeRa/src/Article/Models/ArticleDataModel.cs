/*
 * Represents one entry of an article search reply: article number, status, id, type designation
 * and description. Each is a string that starts empty and is mapped to the data-contract name in
 * its attribute, and each setter goes through ViewModelBase.SetProperty. ArticleModel carries an
 * array of these under "data", and ArticleInfoPageViewModel copies the entries one by one into its
 * bound ArticleList.
 */
using BribeRa.ViewModels;
using System.Runtime.Serialization;

namespace BribeRa.Article.Models
{
    [DataContract]
    public class ArticleDataModel : ViewModelBase
    {
        public ArticleDataModel()
        {
        }

        private string articleNumber = "";

        [DataMember(Name = "articleNumber")]
        public string ArticleNumber
        {
            get => articleNumber;
            set => SetProperty(ref articleNumber, value);
        }

        private string articleStatus = "";

        [DataMember(Name = "articleStatus")]
        public string ArticleStatus
        {
            get => articleStatus;
            set => SetProperty(ref articleStatus, value);
        }

        private string id = "";

        [DataMember(Name = "id")]
        public string Id
        {
            get => id;
            set => SetProperty(ref id, value);
        }

        private string typeDesignation = "";

        [DataMember(Name = "typeDesignation")]
        public string TypeDesignation
        {
            get => typeDesignation;
            set => SetProperty(ref typeDesignation, value);
        }

        private string description = "";

        [DataMember(Name = "description")]
        public string Description
        {
            get => description;
            set => SetProperty(ref description, value);
        }
    }
}
