/*
 * Hides verifying, saving, finding by name and hash, and deleting installer files behind one
 * interface, so the update flow can run against a test implementation.
 */
namespace MidaNo.Device.Package
{
    public interface IInstallerManager
    {
        InstallerVerification Verify(byte[] installer);

        bool Save(string fileName, byte[] installerBytes, out string hash);

        bool Exists(string fileName, string hash);

        void Delete(string fileName);
    }
}
