/*
 * Reports login state and password expiry, and keeps LoginStatusUpdater callbacks that can be
 * added and removed.
 */
namespace MidaNo
{
    public interface ILoginMonitor
    {
        bool IsLoggedIn();

        bool CheckLoginStatus();

        PasswordExpiry PasswordExpirationRequest();

        void AddStatusUpdater(LoginStatusUpdater loginStatusUpdater);

        void RemoveStatusUpdater(LoginStatusUpdater loginStatusUpdater);
    }
}
