/*
 * Carries a two-factor code for data-contract serialization under the member name tfaCode.
 */
using System.Runtime.Serialization;

namespace RensaNia.Models
{
    [DataContract]
    public class TfaCodeModel
    {
        private string tfaCode = "";

        [DataMember(Name = "tfaCode")] 
        public string TfaCode
        {
            get => tfaCode;
            set => tfaCode = value;
        }
    }
}
