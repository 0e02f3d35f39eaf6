/*
 * Drives the update cycle. It reports the installed build to the update service, downloads and
 * checks any newer installer, records it in update settings and finally launches it through
 * msiexec. GetUpdatedPackageInformation prepares an installer and tells registered status updaters
 * once one is on disk; Update does the same preparation and then runs whatever installer the
 * settings name. Settings keep the version, URL, temp file name and hash of the last good
 * download, and every later existence check and launch uses that file name and hash.
 */
namespace MidaNo.Device.Package
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Net.Http;
    using System.Reflection;
    using System.Security.Cryptography;
    using System.Security.Cryptography.X509Certificates;
    using MidaNo.Services;
    using MidaNo.Settings;

    public class PackageManager : IPackageManager
    {

        /// <summary>
        /// Guards _statusUpdaters. Both are static, so listeners added through one instance are
        /// notified by every instance.
        /// </summary>
        private static readonly object _lock = new object();
        private static List<UpdateStatusUpdater> _statusUpdaters = new List<UpdateStatusUpdater>();

        private readonly IHostDomain _hostDomain;
        private readonly IUpdateNotificationService _updateService;
        private readonly IUpdateSettings _updateSettings;
        private readonly IDeviceSignature _deviceSignature;
        private readonly IInstallerManager _installerManager;

        /// <summary>
        /// Polling delay in milliseconds (10 seconds), used when no future notification time is
        /// stored.
        /// </summary>
        public const int ImmediatePolling = 10000;

        /// <summary>
        /// True only while the file named in settings exists in temp with the stored hash; a null
        /// name or a changed file gives false.
        /// </summary>
        public bool UpdateAvailable { get => _installerManager.Exists(_updateSettings.DownloadedUpdateFileName, _updateSettings.DownloadedUpdateHash); }

        public DeviceInfo DeviceInfo { get; private set; }

        /// <summary>
        /// Change the polling interval for the logging monitor
        /// This is modified so that polling happens as soon as the previously set polling interval
        /// expires. This allows notification of package updates to the user.
        /// </summary>
        public double NextPollingInterval
        {
            get
            {
                DateTime now = DateTime.Now;
                // Uses local time. Example: a stored time 90 seconds ahead gives 90000 ms, while a
                // past or missing time gives 10000.
                if (_updateSettings.UpdateNextNotification == null || _updateSettings.UpdateNextNotification < now)
                {
                    return ImmediatePolling;
                }
                return (_updateSettings.UpdateNextNotification.Value - now).TotalMilliseconds;
            }
        }

        /// <summary>
        /// Constructs a PackageManager class, filling in default parameters for what is needed.
        /// </summary>
        /// <param name="autoUpdateApplicationSettings">An interface to read and write this application
        /// sepecificy update settings</param>
        public PackageManager(IUpdateSettings autoUpdateApplicationSettings)
        {
            // Builds the default collaborators itself; the second constructor takes them as
            // arguments so they can be replaced.
            _hostDomain = new HostDomain();
            _updateService = new UpdateNotificationService(_hostDomain, new HttpClient());
            _updateSettings = autoUpdateApplicationSettings;
            _deviceSignature = new DeviceSignature();
            _installerManager = new InstallerManager();

            // If no info comes back, DeviceInfo stays null and GetInstalledPackage throws a
            // NullReferenceException when it reads it.
            var info = _deviceSignature?.getDeviceInfo();
            if (info != null)
            {
                DeviceInfo = info;
            }
        }

        /// <summary>
        /// Constructs a PackageManager class
        /// This is primarily provied for testing, but also allows for instances where a non-default
        /// class might be desireable.
        /// </summary>
        /// <param name="hostDomain">Current host domain (for the device)</param>
        /// <param name="updateService">Interface for the update service class</param>
        /// <param name="deviceSignature">Interface for the device signature class</param>
        /// <param name="updateSettings">Interface for saving and retrievign update settings</param>
        /// <param name="installerManager">Interface for handling installer package files</param>
        public PackageManager(IHostDomain hostDomain, IUpdateNotificationService updateService,
                IDeviceSignature deviceSignature, IUpdateSettings updateSettings, IInstallerManager installerManager)
        {
            _hostDomain = hostDomain;
            _updateService = updateService;
            _deviceSignature = deviceSignature;
            _updateSettings = updateSettings;
            _installerManager = installerManager;

            var info = _deviceSignature?.getDeviceInfo();
            if (info != null)
            {
                DeviceInfo = info;
            }
        }

        /// <summary>
        /// Check for an update to the currently installed package and if available
        /// this will download and verify the available package. This does not execute the update.
        /// </summary>
        public void GetUpdatedPackageInformation()
        {
            try
            {
                Logger.Debug("Checking for updates...");
                InstalledPackage installed = GetInstalledPackage();
                // The service receives the installed build and returns the offered package or
                // null; a null or blank DownloadUrl means there is nothing to do.
                var updatePackage = _updateService.GetUpdatedPackage(installed);

                if (string.IsNullOrWhiteSpace(updatePackage?.DownloadUrl))
                {
                    // No updates available since download URL is empty
                    return;
                }

                // A version that does not parse ends the check without logging.
                if (!Version.TryParse(updatePackage?.Version, out var updateVersion))
                {
                    return;
                }

                var currentVersion = Assembly.GetExecutingAssembly().GetName().Version;
                if (currentVersion >= updateVersion)
                {
                    Logger.Warning("Update failed. The update version must be greater than the installed version. " +
                            $"Installed version: {currentVersion}; update version: {updateVersion}.");
                    return;
                }

                // Check if the update has been downloaded, Verify the installer, store the results in settings if successful
                // This should not update on the download count, since the user hasn't opted into the update yet.
                if (DownloadPackageIfRequired(updatePackage, updateVersion))
                {
                    // Rechecks the file that settings now name, so listeners are told only when an
                    // installer is actually in temp with the stored hash.
                    if (_installerManager.Exists(_updateSettings.DownloadedUpdateFileName, _updateSettings.DownloadedUpdateHash))
                    {
                        List<UpdateStatusUpdater> updaters;
                        lock (_lock)
                        {
                            // The list is copied under the lock and the callbacks run outside it,
                            // so a callback can add or remove updaters without blocking or
                            // changing the list mid-loop.
                            updaters = new List<UpdateStatusUpdater>(_statusUpdaters);
                        }
                        foreach (var updater in updaters)
                        {
                            updater(updatePackage);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure, including a service or download error, is only logged, so this
                // method never throws to its caller.
                Logger.Error(e.Message);
            }
        }

        /// <summary>
        /// Chedk if we need to download the package, do so, and then verify for a new package.
        /// </summary>
        /// <param name="updatePackage"></param>
        /// <param name="updateVersion"></param>
        private bool DownloadPackageIfRequired(AvailableUpdatePackageResponse updatePackage, Version updateVersion)
        {
            // We already should have ensured that the update version is valid before this method:
            Version.TryParse(_updateSettings.DownloadedUpdateVersion, out var downloadedVersion);

            // A download is needed when nothing is recorded, the offer is newer than what was
            // recorded, or the recorded file is gone or no longer matches its hash. A recorded
            // version that fails to parse leaves downloadedVersion null.
            bool newDownloadRequired = downloadedVersion == null || // No version downloaded
                    updateVersion > downloadedVersion || // New package with higher version
                    !_installerManager.Exists(_updateSettings.DownloadedUpdateFileName, _updateSettings.DownloadedUpdateHash); // No file of current update installed

            // With no new download, the existing file has just been found with its hash, so the
            // result starts as true.
            var packageAvailableAfterCheck = !newDownloadRequired;
            if (newDownloadRequired) // New Installer
            {
                Logger.Debug("Downloading installer...");
                byte[] installerBytes = _updateService.DownloadInstaller(updatePackage.DownloadUrl);
                // The new installer gets a fresh name, so the previous one stays on disk until the
                // new one has passed verification and been saved.
                var ret = VerifyAndSave(installerBytes, out var fileName, out var hash);
                if (ret == InstallerVerification.Valid)
                {
                    // The old file is removed only after the new one is saved. Settings then
                    // switch to the new version, URL, name and hash in one call.
                    _installerManager.Delete(_updateSettings.DownloadedUpdateFileName);
                    _updateSettings.SetUpdateFileInformation(updatePackage.Version, updatePackage.DownloadUrl, fileName, hash);
                    packageAvailableAfterCheck = true;
                }
                else
                {
                    Logger.Error($"Installer Verification Failed: {ret}");
                    // Settings are left unchanged on failure, so an earlier download stays
                    // recorded.
                    packageAvailableAfterCheck = false;
                }
            }

            return packageAvailableAfterCheck;
        }

        /// <summary>
        /// Verifies the installer and saves it under a new file name
        /// </summary>
        /// <param name="installerBytes"></param>
        /// <param name="fileName"></param>
        /// <param name="hash"></param>
        /// <returns></returns>
        private InstallerVerification VerifyAndSave(byte[] installerBytes, out string fileName, out string hash)
        {
            try
            {
                // Verify the certificate is valid and return file name and hash
                var verification = _installerManager.Verify(installerBytes);
                if (verification == InstallerVerification.Valid)
                {
                    // A random GUID file name avoids clashing with the installer currently
                    // recorded in settings.
                    fileName = Guid.NewGuid().ToString();
                    // When the save fails, the method returns FileNotFound, which here means a
                    // failed write rather than a missing file.
                    if (_installerManager.Save(fileName, installerBytes, out hash))
                    {
                        return verification;
                    }
                    else
                    {
                        // write file failed
                        return InstallerVerification.FileNotFound;
                    }
                }

                // verification failed
                hash = null;
                fileName = null;
                return verification;
            }
            catch (Exception e)
            {
                Logger.Error(e.Message);
            }

            hash = null;
            fileName = null;
            // Reached only when verification or saving threw; both outputs are cleared.
            return InstallerVerification.Unverifiable;
        }

        /// <summary>
        /// Checks for an update to the currently installed package and will launch an MSI to update it assuming
        /// there is an update and the installer can be downloaded and verified.
        /// </summary>
        public void Update()
        {
            Logger.Debug("Checking for updates...");
            InstalledPackage installed = GetInstalledPackage();
            // Unlike GetUpdatedPackageInformation, nothing here catches exceptions, so a service
            // or device info error reaches the caller.
            var updatePackage = _updateService.GetUpdatedPackage(installed);

            if (!string.IsNullOrWhiteSpace(updatePackage?.DownloadUrl)
                    && Version.TryParse(updatePackage?.Version, out var updateVersion))
            {
                var currentVersion = Assembly.GetExecutingAssembly().GetName().Version;
                if (currentVersion >= updateVersion)
                {
                    Logger.Warning("Update failed. The update version must be greater than the installed version. " +
                            $"Installed version: {currentVersion}; update version: {updateVersion}.");
                    return;
                }

                // Check if the update has been downloaded and verify the installer
                DownloadPackageIfRequired(updatePackage, updateVersion);
            }

            // Runs even when there was no offer or the download failed, so an installer downloaded
            // earlier can still be launched.
            Update(_updateSettings.DownloadedUpdateFileName, _updateSettings.DownloadedUpdateHash);
        }

        /// <summary>
        /// Updates the product with the package indicated by the file and hash. This will run the
        /// update.
        /// </summary>
        /// <param name="fileName">Filename of the MSI (file name only).</param>
        /// <param name="hash">Base64 encoded hash of the file to verify</param>
        public static void Update(string fileName, string hash)
        {
            // Before launch, the signature is checked again through verifyCertificate, on the file
            // as it is on disk now.
            if (InstallerManager.Exists(fileName, hash, out var filePath, true))
            {
                HostDomain hostDomain = new HostDomain();

                using (Process update = new Process())
                {
                    update.StartInfo.FileName = "msiexec.exe";
                    // Domain and subdomain are quoted MSI properties with inner quotes doubled,
                    // and AUTO_UPDATE is fixed to yes. Example: a subdomain a"b is passed as a""b.
                    update.StartInfo.Arguments = " /i \"" + filePath + "\" DOMAIN=\"" + EscapeQuotes(hostDomain.Domain) + "\" SUBDOMAIN=\"" + EscapeQuotes(hostDomain.Subdomain) + "\" AUTO_UPDATE=\"yes\"";
                    // The process is started and disposed without waiting, so this method returns
                    // while msiexec runs.
                    update.Start();
                }
            }
            else
            {
                Logger.Error("An error occurred while preparing the installation.");
            }
        }

        /// <summary>
        /// Doubles quotes so that a value stays inside its quoted installer property.
        /// </summary>
        private static string EscapeQuotes(string value)
        {
            // A null value stays null and ends up as an empty string in the concatenated
            // arguments.
            return value?.Replace("\"", "\"\"");
        }

        /// <summary>
        /// Populates the current information about the installed package from the available manifest which contains
        /// product name, version, etc.
        /// </summary>
        /// <returns>Populated <see cref="InstalledPackage" /></returns>
        private InstalledPackage GetInstalledPackage()
        {
            // Version comes from the executing assembly and Platform is fixed to x64; the other
            // fields read DeviceInfo, which must not be null.
            return new InstalledPackage()
            {
                DeviceId = DeviceInfo.identifier,
                ProductType = DeviceInfo.installation_type,
                Subdomain = _hostDomain.Subdomain,
                SystemVersion = DeviceInfo.os_version,
                Version = Assembly.GetExecutingAssembly().GetName().Version.ToString(),
                Platform = "x64"
            };
        }

        /// <summary>
        /// Registered callbacks receive the available package after GetUpdatedPackageInformation
        /// finds a verified installer on disk.
        /// </summary>
        public void AddStatusUpdater(UpdateStatusUpdater updateStatusUpdater)
        {
            lock (_lock)
            {
                _statusUpdaters.Add(updateStatusUpdater);
            }
        }
        public void RemoveStatusUpdater(UpdateStatusUpdater updateStatusUpdater)
        {
            lock (_lock)
            {
                // List.Remove drops only the first matching delegate, so a callback added twice
                // needs two removals.
                _statusUpdaters.Remove(updateStatusUpdater);
            }
        }
    }
}
