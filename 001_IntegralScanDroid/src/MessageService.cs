/*
 * Shows a message as an Android toast, long or short, on the application context, for shared code
 * that reaches it through the DependencyService registration.
 */
using Android.App;
using Android.Widget;
using IntegralScan.Services;

[assembly: Xamarin.Forms.Dependency(typeof(IntegralScan.Droid.MessageService))]

namespace IntegralScan.Droid
{
    /// <summary>
    /// Short and long messages as toasts.
    /// </summary>
    public class MessageService : IMessage
    {
        public void LongAlert(string message)
        {
            Toast.MakeText(Application.Context, message, ToastLength.Long).Show();
        }

        public void ShortAlert(string message)
        {
            Toast.MakeText(Application.Context, message, ToastLength.Short).Show();
        }
    }
}
