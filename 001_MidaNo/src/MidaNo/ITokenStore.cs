/*
 * Holds an assigned token and stores it, optionally for a given user SID; it can also retrieve,
 * remove and validate the token.
 */
namespace MidaNo
{
    using System.Security.Principal;

    public interface ITokenStore
    {
        void AssignToken(string token);

        void Store(SecurityIdentifier userSID = null);

        void Remove();

        string Retrieve();

        bool IsValid();
    }
}
