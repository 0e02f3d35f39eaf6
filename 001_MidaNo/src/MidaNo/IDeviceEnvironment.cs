/*
 * Reports the host name, device type, serial number and OS details, and whether the minimum
 * Windows version and a network are available.
 */
namespace MidaNo
{
    public interface IDeviceEnvironment
    {
        string HostName { get; }

        string DeviceType { get; }

        string SerialNumber { get; }

        string OperatingSystemName { get; }

        string OperatingSystemVersion { get; }

        bool WindowsMinimumVersion();

        bool IsNetworkAvailable();
    }
}
