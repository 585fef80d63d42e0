/*
 * Subclasses Button with an empty constructor and adds no behavior of its own.
 */
using Xamarin.Forms;

namespace BribeRa.Controls
{
  public class MyButton : Button
  {
    public MyButton()
    {
    }
  }
}
