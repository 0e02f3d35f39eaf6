/*
 * Reports fixed product flavor, version and assembly name values, with no lookup of the running
 * assembly.
 */
namespace IxroRel
{
	public class ProductSignatureMock : MidaNo.IProductSignature
	{
	    public string ProductFlavor
	    {
	        get { return "full"; }
	    }

	    public string AssemblyVersion
	    {
	        get { return "3.2.1.0"; }
	    }

        public string AssemblyName
		{
		   get { return "Windows AldaNex Desktop"; }
		}
	}
}
