/*
 * Registers the device with an install token, or with a grant token after login, returning a
 * string; it can also unregister the device.
 */
namespace MidaNo
{
    public interface IDeviceManager
    {
        string RegisterDevice(string installToken, DeviceInfo deviceInfo);

        string RegisterDeviceAfterLogin(string grantToken, DeviceInfo deviceInfo);

        void UnregisterDevice();
    }
}
