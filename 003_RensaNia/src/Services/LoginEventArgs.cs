/*
 * Carries a login event's error text. It is empty by default, which AuthenticationService reads as
 * no error.
 */
using System;
using Xamarin.Forms;

using RensaNia.Properties;

namespace RensaNia.Services
{
  public class LoginEventArgs : EventArgs
  {
    public string ErrorMessage
    {
      get { return errorMessage; }
      set { errorMessage = value; }
    }
    private string errorMessage = "";
  }

}
