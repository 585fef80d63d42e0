/*
 * Subclasses the Xamarin.Forms Entry text field without adding members or behavior.
 */
using Xamarin.Forms;

namespace RensaNia.Controls
{
    public class MyEntry : Xamarin.Forms.Entry
    {
        public MyEntry()
        {
        }
    }
}
