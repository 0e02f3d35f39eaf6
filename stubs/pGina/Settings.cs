// Stand-in for pGina.Shared.Settings: a plug-in's settings, encrypted, in the registry under its id.
using System;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Win32;

namespace pGina.Shared.Settings
{
    public class pGinaDynamicSettings
    {
        private readonly string _keyPath;

        public pGinaDynamicSettings(Guid pluginId)
        {
            _keyPath = @"SOFTWARE\pGina3\Plugins\" + pluginId.ToString("B");
        }

        public void SetEncryptedSetting(string name, string value)
        {
            using (var key = Registry.LocalMachine.CreateSubKey(_keyPath))
            {
                key.SetValue(name, Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(value), null, DataProtectionScope.LocalMachine)));
            }
        }

        public string GetEncryptedSetting(string name)
        {
            using (var key = Registry.LocalMachine.OpenSubKey(_keyPath))
            {
                var value = (string)key.GetValue(name);
                return Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(value), null, DataProtectionScope.LocalMachine));
            }
        }
    }
}
