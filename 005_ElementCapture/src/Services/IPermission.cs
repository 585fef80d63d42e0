/*
 * Contract for checking camera, external storage and internet permissions, each returning a bool.
 */
namespace ElementCapture.Services
{
    public interface IPermission
    {
        bool IsCameraAllowed();
        bool IsExternalStorageAllowed();
        bool IsInternetAllowed();

    }
}
