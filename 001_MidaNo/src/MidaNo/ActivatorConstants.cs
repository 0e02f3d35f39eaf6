/*
 * Holds the fixed keys and values that name an activation action and its arguments, such as a
 * password-change URL, or an update installer and its hash.
 */
namespace MidaNo
{
    public static class ActivatorConstants
    {
        public const string ActionKey = "action";
        public const string ChangePasswordAction = "changepassword";
        public const string UpdateAction = "update";
        public const string DismissAction = "dismiss";
        public const string DoNothingAction = "nothing";
        public const string ChangePasswordUrlKey = "url";
        public const string UpdateMSILocationKey = "msi";
        public const string UpdateHashKey = "hash";
    }
}
