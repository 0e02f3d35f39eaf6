/*
 * Logs in with a grant token, logs out, and reports login state.
 */
namespace MidaNo
{
    public interface ILoginManager
    {
        void Login(string grantToken);

        void Logout();

        bool IsLoggedIn();

        bool CheckLoginStatus();
    }
}
