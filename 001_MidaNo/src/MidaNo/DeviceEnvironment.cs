/*
 * Collects facts about the host for device registration: the OS product name from the registry,
 * the OS version, manufacturer and BIOS serial from WMI, the machine name, and whether a real
 * network interface is up. WindowsMinimumVersion builds on OperatingSystemVersion by reading its
 * major number. OperatingSystemVersion, WindowsMinimumVersion and IsNetworkAvailable log failures
 * and fall back. OperatingSystemName, DeviceType and SerialNumber let exceptions reach the caller.
 */
using System;
using System.Linq;
using System.Management;
using System.Net.NetworkInformation;

namespace MidaNo
{
    public class DeviceEnvironment : IDeviceEnvironment
    {
        public DeviceEnvironment()
        {

        }

        public string OperatingSystemName
        {
            get
            {
                // A missing value yields the empty default, but if the key itself is missing
                // GetValue returns null and ToString throws.
                return Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion",
                              "ProductName", "").ToString();
            }
        }

        public string OperatingSystemVersion
        {
            get
            {
                var windowsVersion = "";
                try
                {
                    using (var searcher = new ManagementObjectSearcher("SELECT * FROM Win32_OperatingSystem"))
                    using (var results = searcher.Get())
                    foreach (ManagementObject os in results)
                    {
                        // Only the first Win32_OperatingSystem instance is read. The version is a
                        // dotted string such as 10.0.19045.
                        windowsVersion = os["Version"].ToString();
                        break;
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error(ex.ToString());
                }

                return windowsVersion;
            }
        }

        public bool WindowsMinimumVersion()
        {
            int majorVersion = 0;
            try
            {
                // For 10.0.19045, the element 10 gives true, while 6.3.9600 gives 6 and false. An
                // empty version makes Convert.ToInt32 throw, which is logged and leaves 0, so the
                // result is false.
                string[] elements = OperatingSystemVersion.Split('.');
                if (elements.Length > 0)
                {
                    majorVersion = Convert.ToInt32(elements[0]);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex.ToString());
            }
            return majorVersion >= 10;
        }

        public string HostName
        {
            get
            {
                return Environment.MachineName;
            }
        }

        public string DeviceType
        {
            get
            {
                string manufacturer = "";
                using (ManagementClass mc = new ManagementClass("Win32_ComputerSystem"))
                using (var instances = mc.GetInstances())
                if (instances.Count != 0)
                {
                    // With several instances the loop keeps the last one's manufacturer. An empty
                    // result means no instances.
                    foreach (ManagementObject mo in instances)
                        manufacturer = mo["Manufacturer"].ToString();
                }
                return manufacturer;
            }
        }

        public string SerialNumber
        {
            get
            {
                string serialNumber = "";
                using (ManagementClass mc = new ManagementClass("Win32_bios"))
                using (var instances = mc.GetInstances())
                if (instances.Count != 0)
                {
                    // As with DeviceType, the last BIOS instance's serial number wins.
                    foreach (ManagementObject mo in instances)
                        serialNumber = mo["serialnumber"].ToString();
                }
                return serialNumber;
            }
        }

        public bool IsNetworkAvailable()
        {
            bool networkUp = false;
            try
            {
                foreach (NetworkInterface n in NetworkInterface.GetAllNetworkInterfaces())
                {
                    // An interface counts only if it is not loopback, has "virtual" in neither its
                    // name nor its description in any letter case, and is up. The first such
                    // interface ends the search.
                    if (n.NetworkInterfaceType != NetworkInterfaceType.Loopback &&
                        !n.Name.ToLower().Contains("virtual") &&
                        !n.Description.ToLower().Contains("virtual") &&
                        n.OperationalStatus == OperationalStatus.Up)
                    {
                        Logger.Debug("Connected to network via: " + n.Name);
                        networkUp = true;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex.ToString());
                networkUp = false;
            }
            return networkUp;
        }
    }
}
