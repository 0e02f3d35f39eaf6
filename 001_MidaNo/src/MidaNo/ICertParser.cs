/*
 * Turns a string of data into a CertResponse.
 */
namespace MidaNo
{
    public interface ICertParser
    {
        CertResponse Parse(string data);
    }
}
