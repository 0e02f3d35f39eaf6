/*
 * Declares how to ask an update service for a newer package and download installer bytes.
 */
using MidaNo.Device.Package;

namespace MidaNo.Services
{
    public interface IUpdateNotificationService
    {
        AvailableUpdatePackageResponse GetUpdatedPackage(InstalledPackage installedPackage);

        byte[] DownloadInstaller(string downloadUrl);
    }
}
