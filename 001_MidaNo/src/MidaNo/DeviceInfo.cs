/*
 * Device description sent at registration, serialized with these snake-case property names when
 * wrapped into the signature JSON.
 */
namespace MidaNo
{
    public class DeviceInfo
    {
        public string identifier { get; set; }
        public string os { get; set; }
        public string os_version { get; set; }
        public string installation_type { get; set; }
        public string device_type { get; set; }
        public string serial_number { get; set; }
        public string reporter_name { get; set; }
        public string reporter_version { get; set; }
        public string hostname { get; set; }
    }
}
