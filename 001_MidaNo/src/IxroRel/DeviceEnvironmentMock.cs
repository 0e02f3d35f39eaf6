/*
 * Supplies fixed device and operating system details, and a network check whose answer alternates
 * on each call.
 */
namespace IxroRel
{
    public class DeviceEnvironmentMock : MidaNo.IDeviceEnvironment
    {
        /// <summary>
        /// This field is static, so the alternation is shared by every instance. Starting from
        /// true, the first call returns false, the second true, the third false, and so on.
        /// </summary>
        static bool _networkAvailable = true;

        public string HostName
        {
            get
            {
                return "MyLaptop";
            }
        }

        public string DeviceType
        {
            get
            {
                return "Lenovo";
            }
        }

        public string SerialNumber
        {
            get
            {
                return "10.200.30.4";
            }
        }

        public string OperatingSystemName
        {
            get
            {
                return "Windows Desktop Pro";
            }
        }

        public string OperatingSystemVersion
        {
            get
            {
                return "10.0.0.0";
            }
        }

        /// <summary>
        /// Reports the minimum Windows version as met without checking anything.
        /// </summary>
        public bool WindowsMinimumVersion()
        {
            return true;
        }

        public bool IsNetworkAvailable()
        {
            _networkAvailable = !_networkAvailable;
            return _networkAvailable;
        }
    }
}
