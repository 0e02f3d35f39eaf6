/*
 * Produces a CertPackage through its single Generate method.
 */
namespace MidaNo
{
    public interface ICertGenerator
    {
        CertPackage Generate();
    }
}
