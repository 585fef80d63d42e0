/*
 * Subclasses the Xamarin.Forms Button without adding members or behavior.
 */
using Xamarin.Forms;

namespace RensaNia.Controls
{
    public class MyButton : Xamarin.Forms.Button
    {
        public MyButton()
        {
        }
    }
}
