namespace RensaNia.Services
{
  using System.Net;
  
  /// <summary>
  /// Platform hook that maps a file name to a path in local storage.
  /// </summary>
  public interface IFileHandler
  {
    string GetLocalFilePath(string filename);
  }  

  public interface IPermission
  {
    // Are camera access permissions granted?
    bool IsCameraAllowed();

    // Are external storage access permissions granted?
    bool IsExternalStorageAllowed();
    
    // Are internet access permissions granted?
    bool IsInternetAllowed();
  }

  /// <summary>
  /// Supplies the device proxy for the REST client's Init.
  /// </summary>
  public interface IProxyInfoProvider
  {
    WebProxy GetProxySettings();  
  }  
}
