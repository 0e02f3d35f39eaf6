/*
 * Returns results set by the test for the update service: a preset update offer, preset installer
 * bytes, and a counted echo of UpdatePackageVersion calls.
 */
namespace MidaNo.Mocks
{
    using MidaNo.Device.Package;
    using MidaNo.Services;
    using System;
    using System.Reflection;

    public class UpdateNotificationsServiceMock : IUpdateNotificationService
    {
        public Action<InstalledPackage> UpdatePackageVersionResponseModification { get; set; }

        public int UpdatePackageVersionEndpointTimesCalled { get; set; }

        public byte[] InstallerBytes { get; set; }

        /// <summary>
        /// The default offer passes Validate, since NextCheck is 30 days ahead, but its version
        /// equals this assembly's, so PackageManager built into the same assembly stops at its
        /// version check before downloading.
        /// </summary>
        public AvailableUpdatePackageResponse AvailableUpdatedPackageInformation { get; set; } = new AvailableUpdatePackageResponse()
        {
            Available = true,
            DownloadUrl = "https://downloads.example/something.msi",
            Name = "Test Desktop Package",
            NextCheck = DateTime.Now.AddDays(30),
            Version = Assembly.GetExecutingAssembly().GetName().Version.ToString()
        };

        public byte[] DownloadInstaller(string downloadUrl)
        {
            return InstallerBytes;
        }

        public AvailableUpdatePackageResponse GetUpdatedPackage(InstalledPackage installedPackage)
        {
            return AvailableUpdatedPackageInformation;
        }

        public InstalledPackage UpdatePackageVersion(InstalledPackage installedPackage)
        {
            UpdatePackageVersionEndpointTimesCalled++;
            // The optional hook lets a test change the package, and the same object is then
            // returned.
            UpdatePackageVersionResponseModification?.Invoke(installedPackage);
            return installedPackage;
        }
    }
}
