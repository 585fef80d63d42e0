/*
 * Holds the API endpoints, plus the token and credential fields, shared by the web services.
 */
using System;
using System.Runtime.Serialization.Json;
using Xamarin.Forms;


namespace RensaNia.Services
{
  public class WebServiceBase
  {

    public const string ENDPOINT_BASEURL = "https://platform.example";
    public const string ENDPOINT_LOGIN = "auth/login";
    public const string ENDPOINT_TFA_LOGIN = "auth/api/tfa-login";
    /// <summary>
    /// response_type=token selects the OAuth implicit flow, which returns the token in the redirect
    /// URL.
    /// </summary>
    public string ENDPOINT_GET_TOKEN = "auth/oauth/authorize?redirect_uri=" + Uri.EscapeDataString(ENDPOINT_BASEURL) + "/&client_id=YOUR_CLIENT_ID&response_type=token";

    public string Token = "";

    public string UserName = "";
    public string Password = "";
  }

}
