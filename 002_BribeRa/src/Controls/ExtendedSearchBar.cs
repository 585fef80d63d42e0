/*
 * Subclasses SearchBar with an empty constructor and adds no behavior of its own.
 */
using Xamarin.Forms;

namespace BribeRa.Controls
{
  public class ExtendedSearchBar : SearchBar
  { 
    public ExtendedSearchBar()
    {

    }
  }
}
