/*
 * Platform hook reporting whether internet, camera and external storage are allowed.
 */
namespace IntegralScan.Services
{
    public interface IPermission
    {
        bool IsInternetAllowed();
        bool IsCameraAllowed();
        bool IsExternalStorageAllowed();
    }
}
