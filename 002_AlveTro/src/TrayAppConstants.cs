/*
 * Reads the tray app's height and width from settings on each access.
 */
using AlveTro.Properties;

namespace AlveTro
{
    public static class TrayAppConstants
    {
        public static double Height => Settings.Default.TrayAppHeight;
        public static double Width => Settings.Default.TrayAppWidth;
    }
}
