/*
 * Platform hook for showing a long or short alert message.
 */
namespace IntegralScan.Services
{
    public interface IMessage
    {
        void LongAlert(string message);
        void ShortAlert(string message);
    }
}
