/*
 * Login result from the server: whether authentication is complete, and a redirect URL that
 * AuthenticationService keeps when it is not. These default to false and an empty string.
 */
using System.Runtime.Serialization;

namespace RensaNia.Models
{
    [DataContract]
    public class AuthResponseModel
    {

        [DataMember(Name = "fullyAuthenticated")]
        public bool FullyAuthenticated
        {
            get { return fullyAuthenticated; }
            set { fullyAuthenticated = value; }
        }
        private bool fullyAuthenticated;


        [DataMember(Name = "redirectUrl")]
        public string RedirectUrl
        {
            get { return redirectUrl; }
            set { redirectUrl = value; }
        }
        private string redirectUrl = "";

    }
}
