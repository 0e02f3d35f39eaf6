/*
 * Exposes the product flavor and the assembly's version and name as strings.
 */
namespace MidaNo
{
    public interface IProductSignature
    {
        string ProductFlavor { get; }

        string AssemblyVersion { get; }

        string AssemblyName { get; }
    }
}
