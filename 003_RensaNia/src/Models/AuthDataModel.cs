/*
 * Wraps the login response, whose fields sit under a top-level "data" JSON member, starting as an
 * empty inner object.
 */
using System.Runtime.Serialization;

namespace RensaNia.Models
{
    [DataContract]
    public class AuthDataModel
    {
        [DataMember(Name = "data")]
        public AuthResponseModel Data
        {
            get { return data; }
            set { data = value; }
        }

        private AuthResponseModel data = new AuthResponseModel();
    }
}
