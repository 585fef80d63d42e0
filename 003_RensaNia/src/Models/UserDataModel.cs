/*
 * Holds the login form state bound to the UI: user name, password, two-factor code, offline and
 * save-login flags, an input lock, a cancel flag and error display. Each setter goes through the
 * inherited SetProperty, which takes the field by reference.
 */
using RensaNia.ViewModels;

namespace RensaNia.Models
{
    using System.Runtime.CompilerServices;
    using Xamarin.Forms;
    
    using Services;

    
    public class UserDataModel: ViewModelBase
    {
        /// <summary>
        /// The text fields start as empty strings rather than null, so bound inputs and
        /// IsNullOrEmpty checks have a value from the start.
        /// </summary>
        private string user = "";
        private string password = "";
        private string tfaCode = "";
        private string errorText = "";
        /// <summary>
        /// Input starts enabled, and nothing in this class changes it, so callers toggle it
        /// themselves.
        /// </summary>
        private bool inputEnabled = true;
        private bool showErrorText = false;
        private bool useOffline = false;
        private bool saveLoginData = false;

        private bool cancel = false;

        public string User
        {
            get => user;
            set => SetProperty(ref user, value);
        }

        public string Password
        {
            get => password;
            set => SetProperty(ref password, value);
        }

        public string TfaCode
        {
            get => tfaCode;
            set => SetProperty(ref tfaCode, value);
        }

        public string ErrorText
        {
            get => errorText;
            set
            {
                SetProperty(ref errorText, value);
                // Keeps ShowErrorText in step with the message: null or "" hides it and any other
                // text shows it. For example, setting ErrorText to "Login failed" sets
                // ShowErrorText to true.
                ShowErrorText = !string.IsNullOrEmpty(value);
            }
        }

        public bool ShowErrorText
        {
            get => showErrorText;
            set => SetProperty(ref showErrorText, value);
        }
        
        public bool InputEnabled
        {
            get => inputEnabled;
            set => SetProperty(ref inputEnabled, value);
        }

        public bool UseOffline
        {
            get => useOffline;
            set => SetProperty(ref useOffline, value);
        }

        public bool SaveLoginData
        {
            get => saveLoginData;
            set => SetProperty(ref saveLoginData, value);
        }

        public bool Cancel
        {
            get => cancel;
            set => SetProperty(ref cancel, value);
        }
    }
}
