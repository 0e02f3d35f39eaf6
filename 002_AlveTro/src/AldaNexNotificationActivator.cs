using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using Microsoft.QueryStringDotNET;
using Microsoft.Toolkit.Uwp.Notifications;
using MidaNo;
using MidaNo.Device.Package;

namespace AlveTro
{
    /// <summary>
    /// Windows starts this COM class when the user clicks a toast or one of its buttons. The
    /// arguments are the query strings that Toaster wrote.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("6F1B5A0E-3C4D-4E8B-9A27-5D2C8E1F4B73"), ComVisible(true)]
    public class AldaNexNotificationActivator : NotificationActivator
    {
        public override void OnActivated(string arguments, NotificationUserInput userInput, string appUserModelId)
        {
            try
            {
                var args = QueryString.Parse(arguments);
                switch (args[ActivatorConstants.ActionKey])
                {
                    case ActivatorConstants.ChangePasswordAction:
                        var url = args[ActivatorConstants.ChangePasswordUrlKey];
                        // Only addresses on the host domain are handed to the shell.
                        if (AldaNexUrl.Verify(url, new HostDomain().Domain))
                        {
                            Process.Start(new ProcessStartInfo(url));
                        }
                        else
                        {
                            Logger.Error($"Invalid URL: {url}");
                        }
                        break;
                    case ActivatorConstants.UpdateAction:
                        // Update checks the installer's signature before it runs it.
                        PackageManager.Update(args[ActivatorConstants.UpdateMSILocationKey], args[ActivatorConstants.UpdateHashKey]);
                        break;
                    default:
                        // Dismiss, and a click on the toast body ("nothing"), only close the toast.
                        break;
                }
            }
            catch (Exception e)
            {
                Logger.Error(e.ToString());
            }
        }
    }
}
