using ElementCapture.Services;

namespace ElementCapture.Droid {
    /// <summary>
    /// Always reports that mail cannot be sent, so callers must offer another way to share.
    /// </summary>
    class EmailClass : IEmailInterface {
        public bool CanSendMail() {
            return false;
        }
    }
}
