/*
 * Returns the same fixed device identifier on every call, so all devices look alike.
 */
namespace IxroRel
{
    public class DeviceIdentifierMock : MidaNo.IDeviceIdentifier
    {
        public string GenerateUniqueId()
        {
            return "Device0123456789";
        }
    }
}
