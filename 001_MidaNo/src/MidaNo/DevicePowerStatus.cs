using System;
using System.Management;
using System.Windows.Forms;

namespace MidaNo
{
    public static class DevicePowerStatus
    {
        /// <summary>
        /// Returns false when the power status can't be read as well as when the line is offline or
        /// unknown.
        /// </summary>
        public static bool IsPluggedIn()
        {
            try
            {
                return SystemInformation.PowerStatus.PowerLineStatus == PowerLineStatus.Online;
            }
            catch (Exception ex)
            {
                Logger.Error(ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// True only when the reported charge fraction is above 0.10. BatteryLifePercent is a 0–1
        /// fraction, so 0.11 passes and 0.10 fails. Any error counts as insufficient.
        /// </summary>
        public static bool BatteryLevelSufficient
        {
            get
            {
                bool enoughBatteryPower = false;
                try
                {
                    var chargeStatus = SystemInformation.PowerStatus.BatteryChargeStatus.ToString();

                    Logger.Info("Battery status: " + chargeStatus);

                    // We can't check online/offline status on if the device is plugged in or not
                    // because there are pC's that are "connected" to an external power source through
                    // an external PSU or UPS battery backup.
                    float chargedPercentageRemaining = SystemInformation.PowerStatus.BatteryLifePercent;
                    Logger.Info($"Battery life percent remaining: {chargedPercentageRemaining}");

                    // The threshold is compared as a fraction, not as a percentage.
                    if (chargedPercentageRemaining > 0.10f)
                    {
                        enoughBatteryPower = true;
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error(ex.ToString());
                    enoughBatteryPower = false;
                }
                return enoughBatteryPower;
            }
        }
    }
}
