using System;
using System.Management;

namespace MidaNo
{
    public static class DeviceDisplay
    {
        // "DPI / DPI Scaling" refers to the operating system's text, navigation icons and apps scale
        // settings located under "Display" settings panel. A custom setting will write to the Windows
        // registry, otherwise it will use the device's default DPI which may be "recommended" by the
        // device's manufacturer or picked automatically by Windows.
        // We only need to know if the user is using the OS's "DPI Scaling" feature. Failing to do so
        // will result in login screen UI issues. In order to capture the correct UI screen size,
        // we need to check for the OS UI scaling factor.
        public static double ScalingFactor
        {
            get
            {
                // Defaults to 1.0 (no scaling) when custom scaling is off or the registry can't be
                // read.
                double ret = 1.0;
                try
                {
                    // The cast throws if the value is missing under a key that is absent (GetValue
                    // returns null). In that case the catch keeps 1.0.
                    int useCustomScaling = (int)Microsoft.Win32.Registry.GetValue(@"HKEY_CURRENT_USER\Control Panel\Desktop", "Win8DpiScaling", 0);

                    Logger.Debug("Custom scaling set: " + ((useCustomScaling == 1) ? "True" : "False"));

                    if (useCustomScaling == 1)
                    {
                        int logpixels = (int)Microsoft.Win32.Registry.GetValue(@"HKEY_CURRENT_USER\Control Panel\Desktop", "LogPixels", 96);

                        Logger.Debug("Logical pixels: " + logpixels);

                        // 96 DPI is 100%. For example, LogPixels 144 gives 144 / 96 = 1.5.
                        ret = logpixels / 96.0;
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error(ex.ToString());
                }
                return ret;
            }
        }

        /// <summary>
        /// Returns an empty string for a property that is null, so the log lines never print
        /// "null".
        /// </summary>
        private static string deviceAttribute(ManagementObject mo, string keyword)
        {
            var ret = "";
            var obj = mo[keyword];
            if (obj != null)
            {
                ret = obj.ToString();
            }
            return ret;
        }

        public static void LogMonitorInfo()
        {
            try
            {

                // https://msdn.microsoft.com/en-us/library/aa394122(v=vs.85).aspx
                var monitorphysicalqry = new ManagementObjectSearcher("SELECT * FROM Win32_DesktopMonitor");
                var monitorphysicalobj = monitorphysicalqry.Get();
                // Numbering starts at 1 so that the log lines match the user-facing monitor order.
                var monitorCount = 1;
                foreach (ManagementObject monitorphysicalprop in monitorphysicalobj)
                {
                    var MonitorManufacturer = deviceAttribute(monitorphysicalprop, "MonitorManufacturer");
                    var MonitorType = deviceAttribute(monitorphysicalprop, "MonitorType");
                    var DisplayType = deviceAttribute(monitorphysicalprop, "DisplayType");
                    var Name = deviceAttribute(monitorphysicalprop, "Name");

                    Logger.Debug($"Monitor {monitorCount} MonitorManufacturer: { MonitorManufacturer }, MonitorType: { MonitorType }, DisplayType: { DisplayType } Name: { Name }");

                    var ScreenHeight = deviceAttribute(monitorphysicalprop, "ScreenHeight");
                    var ScreenWidth = deviceAttribute(monitorphysicalprop, "ScreenWidth");
                    var PixelsPerXLogicalInch = deviceAttribute(monitorphysicalprop, "PixelsPerXLogicalInch");
                    var PixelsPerYLogicalInch = deviceAttribute(monitorphysicalprop, "PixelsPerYLogicalInch");

                    Logger.Debug($"Monitor {monitorCount} ScreenHeight: { ScreenHeight }, ScreenWidth: { ScreenWidth }, PixelsPerXLogicalInch: { PixelsPerXLogicalInch }, PixelsPerYLogicalInch: { PixelsPerYLogicalInch }");

                    monitorCount++;
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex.ToString());
            }
        }

        /// <summary>
        /// Logs every video controller's name and current resolution, one line each, at debug
        /// level.
        /// </summary>
        public static void LogGraphicsInfo()
        {
            try
            {
                // https://www.microsoft.com/en-us/download/details.aspx?id=40784
                var videoControllerQuery = new ManagementObjectSearcher("SELECT * FROM CIM_VideoController");
                var videoControllers = videoControllerQuery.Get();
                var VCount = 1;
                foreach (ManagementObject videoController in videoControllers)
                {

                    var Name = deviceAttribute(videoController, "Name");
                    var Description = deviceAttribute(videoController, "Description");
                    var CurrentHorizontalResolution = deviceAttribute(videoController, "CurrentHorizontalResolution");
                    var CurrentVerticalResolution = deviceAttribute(videoController, "CurrentVerticalResolution");

                    Logger.Debug($"VideoController: {VCount} Name: { Name }, Description: { Description }, CurrentHorizontalResolution: { CurrentHorizontalResolution }, CurrentVerticalResolution: { CurrentVerticalResolution }");

                    VCount++;
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex.ToString());
            }
        }
    }
}
