using System.Reflection;

namespace MidaNo
{
    public class ProductSignature : IProductSignature
    {
        public string ProductFlavor
        {
            get
            {
                var flavor = Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\AldaNex", "ProductFlavor", null) as string;
                return string.IsNullOrEmpty(flavor) ? "full" : flavor;
            }
        }

        public string AssemblyVersion
        {
            get { return Assembly.GetExecutingAssembly().GetName().Version.ToString(); }
        }

        public string AssemblyName
        {
            get { return Properties.Labels.ReporterName; }
        }
    }
}
