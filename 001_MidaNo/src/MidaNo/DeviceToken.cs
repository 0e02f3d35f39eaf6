/*
 * Plain data holders for device token payloads and the registration answer; each pairs a
 * DeviceInfo or identifier with a token or jwt string.
 */
namespace MidaNo
{
    public class DeviceToken
    {
        public DeviceInfo device { get; set; }
        public string token { get; set; }
    }

    public class DeviceTokenV2
    {
        public DeviceInfo device { get; set; }
        public string jwt { get; set; }
    }

    public class DeviceIdentifierV2
    {
        public string identifier { get; set; }
        public string jwt { get; set; }
    }

    public class RegisterResponse
    {
        public string subdomain { get; set; }
    }
}
