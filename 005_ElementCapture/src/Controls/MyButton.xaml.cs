/*
 * Subclasses the Xamarin.Forms Button without adding behaviour, which gives it a distinct type.
 */
using Xamarin.Forms;

namespace ElementCapture.Controls
{
    public class MyButton : Button
    {
        public MyButton()
        {

        }
    }
}
