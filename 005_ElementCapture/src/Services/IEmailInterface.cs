/*
 * Contract that reports whether mail can be sent, answered as a bool.
 */
namespace ElementCapture.Services
{
    public interface IEmailInterface
    {
        bool CanSendMail();
    }
}
