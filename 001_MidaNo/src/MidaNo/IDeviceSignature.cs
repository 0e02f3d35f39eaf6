/*
 * Supplies the DeviceInfo that PackageManager uses to describe the install.
 */
namespace MidaNo
{
    public interface IDeviceSignature
    {
        DeviceInfo getDeviceInfo();
    }
}
