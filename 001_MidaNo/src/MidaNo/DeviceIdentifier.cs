/*
 * Provides two device identifiers. One formats the MAC address of the first Ethernet-type
 * interface as colon-separated pairs. The other delegates to HwInfo and wraps any failure in an
 * ApplicationException that carries the original exception text.
 */
using System;
using System.Net.NetworkInformation;
using System.Linq;

using MidaNo.Properties;

namespace MidaNo
{
    public class PrimaryLanCardMac : IDeviceIdentifier
    {
        public string GenerateUniqueId()
        {
            string macAddresses = "";
            string interfaceSignature = "_";

            foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
            {
                // Only the first interface of one of these three types is used, whatever its
                // operational status.
                if (nic.NetworkInterfaceType == NetworkInterfaceType.Ethernet ||
                    nic.NetworkInterfaceType == NetworkInterfaceType.FastEthernetFx ||
                    nic.NetworkInterfaceType == NetworkInterfaceType.FastEthernetT)
                {
                    macAddresses += nic.GetPhysicalAddress().ToString();
                    interfaceSignature += nic.Name;
                    break;
                }
            }

            if (!string.IsNullOrEmpty(macAddresses))
            {
                // A hex string such as 001A2B3C4D5E becomes 00:1A:2B:3C:4D:5E. Substring needs at
                // least 12 characters here, and when no Ethernet interface exists the empty string
                // is returned as is.
                return string.Join(":", Enumerable.Range(0, 6).Select(i => macAddresses.Substring(i * 2, 2)));
            }
            else
            {
                return macAddresses;
            }
        }
    }


    public class DeviceIdentifier : IDeviceIdentifier
    {
        public string GenerateUniqueId()
        {
            try
            {
                return HwInfo.GenerateUniqueMachineId();
            }
            catch (Exception ex)
            {
                throw new ApplicationException("MachineIdentifier: Unable to retrieve device details.\r\n" + ex.ToString());
            }
        }
    }
}
