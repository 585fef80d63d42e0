namespace BribeRa.Services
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
  }

  /// <summary>
  /// Supplies the device proxy for the REST client's Init.
  /// </summary>
  public interface IProxyInfoProvider
  {
    WebProxy GetProxySettings();
  }

  /// <summary>
  /// Supplies the device language for the article requests' lang parameter.
  /// </summary>
  public interface ILocalesHandler
  {
    string GetLanguage();
  }

  /// <summary>
  /// Supplies the version of the device's operating system.
  /// </summary>
  public interface INativeHelper
  {
    string GetOsVersion();
  }
}
