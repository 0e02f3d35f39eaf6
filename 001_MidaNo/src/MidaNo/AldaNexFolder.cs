/*
 * Holds the fixed folder names for the install location, its newer variant, data and logs.
 */
namespace MidaNo
{
    public static class AldaNexFolder
    {
        public const string Install = "AldaNex";
        public const string Installv2 = "AldaNex, Inc";
        public const string Data = "AldaNex";
        public const string Logs = "Logs";
    }
}
