/*
 * Base for the service classes. It holds the endpoint path templates, token and credential fields
 * and the base URL. On construction it fetches a backend version string that prefixes every
 * endpoint path. The endpoint properties read that version on each access, so they reflect
 * whatever the fetch stored.
 */
using System;
using BribeRa.Models;
using Xamarin.Forms;

namespace BribeRa.Services
{
  public class WebServiceBase
  {
    public string ENDPOINT_GET_DOCUMENT_BY_ID
    {
      // For example, with version "v2" and id 7, String.Format gives "v2/query/download-center/7".
      // If the fetch stored nothing, the path starts with "/query".
      get { return BackendVersion + "/query/download-center/{0}"; }
    }

    public string ENDPOINT_LIST_ARTICLES
    {
      get { return BackendVersion + "/article?pageLength=20&page=1&q={0}&lang={1}"; }
    }
    
    public string ENDPOINT_GET_ARTICLE_BY_ID
    {
      get { return BackendVersion + "/article/{0}?lang={1}"; }
    }

    public string ENDPOINT_GET_ARTICLE_IMAGE_BY_ID
    {
      get { return BackendVersion + "/query/article/{0}/image?access_token={1}"; }
    }

    public string Token = "";
    public string ENDPOINT_BASEURL = "https://platform.example";
    public string userName = "";
    public string password = "";

    string BackendVersion = "";

    public WebServiceBase()
    {
      GetBackendVersion();
    }

    public void GetBackendVersion()
    {
      // The fetch runs only while the version is empty, so a later call does no network work after
      // a success but retries after a failure.
      if (String.IsNullOrEmpty(BackendVersion))
      {
        IProxyInfoProvider proxyInfo = DependencyService.Get<IProxyInfoProvider>();

        IS2APIClient client = DependencyService.Get<IS2APIClient>();
        client.Init(ENDPOINT_BASEURL, proxyInfo);

        // This blocks the calling thread, so constructing any service waits on this request.
        ResponseData response = client.GetAsync("app01.dat").Result;
        if (response.Data != null && !String.IsNullOrEmpty(response.Data.ToString()))
        {
          // The version is trimmed so a trailing newline in the response does not end up inside
          // the URLs.
          BackendVersion = response.Data.ToString().Trim();
          Console.WriteLine("Backend Version: {0}", BackendVersion);
        }
        client.Dispose();
      }
    }
  }
}
