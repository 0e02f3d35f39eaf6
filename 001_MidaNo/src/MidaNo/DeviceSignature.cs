/*
 * Builds the JSON bodies sent at device registration and gathers the DeviceInfo they carry. The
 * two signature generators differ in wrapper type and in whether the token goes into a token or a
 * jwt property. DeviceIdentifierTokenV2 sends only the identifier with the jwt. DeviceSignature
 * fills DeviceInfo from an identifier source, the environment and the product signature, any of
 * which can be passed in through the second constructor.
 */
using Newtonsoft.Json;

namespace MidaNo
{
    public static class DeviceSignatureToken
    {
        public static string generate(string token, DeviceInfo deviceInfo)
        {
            return JsonConvert.SerializeObject(new DeviceToken()
            {
                device = deviceInfo,
                token = token
            });
        }
    }

    // Same generation method used for both GrantToken and DeviceInformation.
    public static class DeviceSignatureTokenV2
    {
        public static string generate(string token, DeviceInfo deviceInfo)
        {
            return JsonConvert.SerializeObject(new DeviceTokenV2()
            {
                device = deviceInfo,
                jwt = token
            });
        }
    }

    public static class DeviceIdentifierTokenV2
    {
        public static string generate(string token, DeviceInfo deviceInfo)
        {
            return JsonConvert.SerializeObject(new DeviceIdentifierV2()
            {
                identifier = deviceInfo.identifier,
                jwt = token
            });
        }
    }

    public class DeviceSignature : IDeviceSignature
    {
        private IDeviceIdentifier _deviceIdentifier;
        private IDeviceEnvironment _deviceEnvironment;
        private IProductSignature _productSignature;

        public DeviceSignature()
        {
            _deviceEnvironment = new DeviceEnvironment();
            _deviceIdentifier = new DeviceIdentifier();
            _productSignature = new ProductSignature();
        }

        public DeviceSignature(IDeviceIdentifier deviceIdentifier, IDeviceEnvironment deviceEnvironment, IProductSignature productSignature)
        {
            _deviceIdentifier = deviceIdentifier;
            _deviceEnvironment = deviceEnvironment;
            _productSignature = productSignature;
        }

        public DeviceInfo getDeviceInfo()
        {
            // Each property read queries afresh, so one call reaches WMI, the registry and the
            // network interfaces several times. Exceptions from the identifier, DeviceType or
            // SerialNumber propagate to the caller.
            return new DeviceInfo()
            {
                identifier = _deviceIdentifier.GenerateUniqueId(),
                os = _deviceEnvironment.OperatingSystemName,
                os_version = _deviceEnvironment.OperatingSystemVersion,
                installation_type = _productSignature.ProductFlavor,
                device_type = _deviceEnvironment.DeviceType,
                serial_number = _deviceEnvironment.SerialNumber,
                reporter_name = _productSignature.AssemblyName,
                reporter_version = _productSignature.AssemblyVersion,
                hostname = _deviceEnvironment.HostName
            };
        }
    }
}
