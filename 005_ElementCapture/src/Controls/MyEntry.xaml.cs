/*
 * Subclasses the Xamarin.Forms Entry, adding nothing beyond an empty constructor.
 */
using Xamarin.Forms;

namespace ElementCapture.Controls
{
    public class MyEntry : Entry
    {
        public MyEntry()
        {
        }
    }
}
