/*
 * Produces a unique device identifier as a string.
 */
namespace MidaNo
{
    public interface IDeviceIdentifier
    {
        string GenerateUniqueId();
    }
}
