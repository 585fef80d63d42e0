/*
 * Stores and reads the OAuth access token in platform secure storage under one fixed key.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Essentials;
using System.Threading.Tasks;

namespace RensaNia.Services
{
  public static class TokenService
  {
    private const string TokenBlobId = "oauth_token";

    /// <summary>
    /// The write finishes after this returns, and failures are only logged.
    /// </summary>
    public static async void SaveTokenSecure(string token)
    {
      try
      {
        await SecureStorage.SetAsync(TokenBlobId, token);
      }
      catch (Exception e)
      {
        Console.Out.WriteLine("Problem saving the token: " + e.GetType().ToString());
      }
    }

    /// <summary>
    /// Gives an empty string when no token is stored or the read fails.
    /// </summary>
    public static async Task<string> ReadTokenSecure()
    {
      try
      {

        var result = await SecureStorage.GetAsync(TokenBlobId);
        if (result != null)
        {
          return result.ToString();
        }
        else
        {
          return "";
        }

      }
      catch (Exception e)
      {
        Console.Out.WriteLine("Problem reading token from disk: " + e.GetType().ToString());
        return "";
      }
    }
  }
}
