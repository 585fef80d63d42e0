using System;
using BribeRa.Models;
using Xamarin.Forms;


namespace BribeRa.Services
{
  public class DownloadCenterService : WebServiceBase
  {
    public DownloadCenterService()
    {
    }

    /// <summary>
    /// Blocks on the download task until it finishes. Returns the local path, or "" when the server
    /// gives no usable file name; fileName gets the cleaned name. Throws when the file cannot be
    /// written.
    /// </summary>
    public string DownloadDocumentById(string id, out string fileName)
    {
      string localFilePath="";
      fileName = "";
      string address = String.Format(ENDPOINT_GET_DOCUMENT_BY_ID, id);
      IProxyInfoProvider proxyInfo = DependencyService.Get<IProxyInfoProvider>();
      IS2APIClient client = DependencyService.Get<IS2APIClient>();

      client.Init(ENDPOINT_BASEURL, proxyInfo);
      client.SetBearer(Token);
      ResponseData response = client.GetDownloadFileAsync(address).Result;
      // The server may wrap the name in quotes; stripping them and any directory part keeps the
      // file inside the local folder.
      fileName = GetPlainFileName(response.FileName.Trim('"'));
      if (!String.IsNullOrEmpty(fileName))
      {
        string errLog;
        localFilePath = DependencyService.Get<IFileHandler>().GetLocalFilePath(fileName);
        // A failed copy throws with its error text, so no path to a missing or partial file is
        // returned.
        if (!utils.CopyStreamToFile((System.IO.MemoryStream)response.Data, localFilePath, DateTime.Now, out errLog))
        {
          client.Dispose();
          throw new System.IO.IOException(errLog);
        }
      }
      client.Dispose();

      return localFilePath;
    }

    private static string GetPlainFileName(string name)
    {
      // Backslashes become slashes first so Windows-style paths also lose their directory part,
      // e.g. "a\\b\\x.pdf" gives "x.pdf".
      string plain = System.IO.Path.GetFileName(name.Replace('\\', '/'));
      if (plain == "." || plain == "..")
        return "";
      return plain;
    }
  }
}
