/*
 * Registered with the Xamarin.Forms dependency service, this email service always reports that
 * mail cannot be sent.
 */
using ElementCapture.Services;

[assembly: Xamarin.Forms.Dependency(typeof(ElementCapture.Droid.EmailClass))]

namespace ElementCapture.Droid {
    class EmailClass : IEmailInterface {
        public bool CanSendMail() {
            return false;
        }
    }
}
