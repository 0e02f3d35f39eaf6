/*
 * Declares how callers check for package updates, install them, and register listeners for update
 * status changes.
 */
namespace MidaNo.Device.Package
{
    public interface IPackageManager
    {
        bool UpdateAvailable { get; }
        double NextPollingInterval { get; }

        void GetUpdatedPackageInformation();
        void Update();

        void AddStatusUpdater(UpdateStatusUpdater updateStatusUpdater);
        void RemoveStatusUpdater(UpdateStatusUpdater updateStatusUpdater);
    }
}
