/*
 * Reports the product flavor from the machine-wide registry (full when missing or empty), this
 * library's assembly version and a name taken from resources.
 */
using System.Reflection;

namespace MidaNo
{
    public class ProductSignature : IProductSignature
    {
        public string ProductFlavor
        {
            get { return HostDomain.Read("ProductFlavor", "full"); }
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
