/*
 * Lists the expiry states a value can report, from Expired to Normal.
 */
namespace MidaNo
{
    public enum ExpirationStatus
    {
        Expired,
        Today,
        Tomorrow,
        Soon,
        VerySoon,
        Normal
    }
}
