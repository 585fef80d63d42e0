namespace RensaNia.Services
{
  using System;
  using System.Net;
  using System.Net.Http;
  using System.Net.Http.Headers;
  using System.Threading.Tasks;

  using RensaNia.Models;
  using System.Runtime.Serialization.Json;

  /// <summary>
  /// Interface definition for the REST client.
  /// </summary>
  public interface IS2APIClient
  {
    /// <summary>
    /// Initializes the REST client instance.
    /// </summary>
    /// <param name="baseUrl">Base API server URL.</param>
    /// <param name="proxyInfoProvider">Interface for getting proxy information (if any).</param>
    /// <param name="timeout">TimeSpan timeout.</param>
    void Init(string baseUrl, IProxyInfoProvider proxyInfoProvider, TimeSpan? timeout = null);
    
    /// <summary>
    /// Sets the bearer token used on later requests.
    /// </summary>
    void SetBearer(string token);
    
    /// <summary>
    /// Switches whether redirects are followed; GetLocationHeaderAsync reads the Location header of
    /// a 302, so it needs redirects left unfollowed.
    /// </summary>
    void SetAutoredirect(bool autoredirect);

    /// <summary>
    /// Replaces the cookie container used for later requests, such as a saved session restored.
    /// </summary>
    void SetCookies(CookieContainer container);

    /// <summary>
    /// Returns the current cookie container so a session can be kept and passed back to SetCookies.
    /// </summary>
    CookieContainer GetCookies();

    /// <summary>
    /// Performs HTTP POST operation.
    /// </summary>
    /// <param name="url">URL for the resource to use.</param>
    /// <param name="user">User name for login.</param>
    /// <param name="pw">Password for login.</param>
    /// <returns>Returns the response data object.</returns>
    Task<ResponseData> PostAsync(String url, String user, String pw);

    /// <summary>
    /// Performs HTTP POST operation.
    /// </summary>
    /// <typeparam name="TResult">Response item type.</typeparam>
    /// <param name="url">URL for the resource to use.</param>
    /// <param name="user">User name for login.</param>
    /// <param name="pw">Password for login.</param>
    /// <returns>Returns the response data object.</returns>
    Task<ResponseData> PostAsync<TResult>(string url, String user, String pw) where TResult : class, new();

    /// <summary>
    /// Performs HTTP POST operation.
    /// </summary>
    /// <param name="url">URL for the resource to use.</param>
    /// <param name="input">Body object.</param>>
    /// <returns>Returns the response data object.</returns>
    Task<ResponseData> PostAsync(string url, Object input);

    /// <summary>
    /// Performs HTTP POST operation.
    /// </summary>
    /// <typeparam name="TResult">Response item type.</typeparam>
    /// <param name="url">URL for the resource to use.</param>
    /// <param name="input">Body object.</param>>
    /// <returns>Returns the response data object.</returns>
    Task<ResponseData> PostAsync<TResult>(string url, Object input) where TResult : class, new();

    /// <summary>
    /// Performs HTTP GET operation.
    /// </summary>
    /// <typeparam name="TResult">Response item type.</typeparam>
    /// <param name="url">URL for the resource to use.</param>
    /// <returns>Returns the response object of type TResult.</returns>
    Task<TResult> GetAsync<TResult>(String url) where TResult : class, new();

    /// <summary>
    /// Performs HTTP GET operation.
    /// </summary>
    /// <param name="url">URL for the resource to use.</param>
    /// <returns>Returns the response body. This is normall in JSON format.</returns>
    Task<string> GetAsync(String url);

    /// <summary>
    /// Performs HTTP GET operation.
    /// </summary>
    /// <param name="url">URL for the resource to use.</param>
    /// <returns>Returns the 'Location' value in the header in case of a 302 status code or empty string if there is a different status.</returns>
    Task<String> GetLocationHeaderAsync(String url);
    
    /// <summary>
    /// Performs HTTP PUT operation.
    /// </summary>
    /// <param name="url">URL for the resource to use.</param>
    /// <param name="content">Body content.</param>
    /// <returns>Returns the response body. This is normall in JSON format.</returns>
    Task<string> PutAsync(String url, System.Net.Http.HttpContent content);

    /// <summary>
    /// Performs HTTP PUT operation.
    /// </summary>
    /// <param name="url">URL for the resource to use.</param>
    /// <param name="input">Body object.</param>
    /// <returns>Returns the response body. This is normall in JSON format.</returns>
    Task<string> PutAsync(String url, object input);

    /// <summary>
    /// Performs HTTP DELETE operation.
    /// </summary>
    /// <param name="url">URL for the resource to use.</param>
    /// <returns>Returns the response body. This is normall in JSON format.</returns>
    Task<string> DeleteAsync(String url);


    /// <summary>
    /// Releases the HTTP resources.
    /// </summary>
    void Dispose();
  }
}
