/*
 * Enrolls a device for a user with a grant token, and revokes a login or queries password expiry
 * with a bearer token.
 */
namespace MidaNo
{
    public interface ILoginServiceRequest
    {
        AuthTokens EnrollDeviceWithUser(string grantToken, DeviceInfo deviceInfo);

        void RevokeLogin(string bearerToken);

        PasswordExpiry PasswordExpiryStatus(string bearerToken);
    }
}
