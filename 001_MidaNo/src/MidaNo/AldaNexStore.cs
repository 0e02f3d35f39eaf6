/*
 * Holds one fixed store name as a constant.
 */
namespace MidaNo
{
    public static class AldaNexStore
    {
        public const string Name = "AldaNex";
    }
}
