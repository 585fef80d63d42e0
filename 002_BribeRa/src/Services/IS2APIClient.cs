namespace BribeRa.Services
{
  using System;
  using System.IO;
  using System.Threading.Tasks;

  using BribeRa.Models;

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
    /// Performs HTTP GET operation.
    /// </summary>
    /// <typeparam name="TResult">Response item type.</typeparam>
    /// <param name="url">URL for the resource to use.</param>
    /// <returns>Returns the response data object; its Data is the body read as TResult.</returns>
    Task<ResponseData> GetAsync<TResult>(String url) where TResult : class, new();

    /// <summary>
    /// Performs HTTP GET operation.
    /// </summary>
    /// <param name="url">URL for the resource to use.</param>
    /// <returns>Returns the response data object; its Data is the response body as text.</returns>
    Task<ResponseData> GetAsync(String url);

    /// <summary>
    /// Performs HTTP GET operation.
    /// </summary>
    /// <param name="url">URL for the resource to use.</param>
    /// <returns>Returns the response body as a stream.</returns>
    Task<MemoryStream> GetStreamAsync(String url);

    /// <summary>
    /// Performs HTTP GET operation for a file download.
    /// </summary>
    /// <param name="url">URL for the resource to use.</param>
    /// <returns>Returns the response data object; its FileName is taken from the Content-Disposition
    /// header and its Data is the file content as a MemoryStream.</returns>
    Task<ResponseData> GetDownloadFileAsync(String url);

    /// <summary>
    /// Releases the HTTP resources.
    /// </summary>
    void Dispose();
  }
}
