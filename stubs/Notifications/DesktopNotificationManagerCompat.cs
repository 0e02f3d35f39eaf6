// Stands for the Windows notification centre as reached through the toolkit's DesktopNotificationManagerCompat and NotificationActivator.
using System.Collections.Generic;
using System.Linq;
using Windows.UI.Notifications;

namespace Microsoft.Toolkit.Uwp.Notifications
{
    /// <summary>
    /// Windows calls OnActivated with the arguments of the toast or button that the user clicked.
    /// </summary>
    public abstract class NotificationActivator
    {
        public abstract void OnActivated(string arguments, NotificationUserInput userInput, string appUserModelId);
    }

    /// <summary>
    /// The text the user typed into a toast's inputs; the toasts here have none.
    /// </summary>
    public class NotificationUserInput
    {
    }

    public static class DesktopNotificationManagerCompat
    {
        /// <summary>
        /// Shown toasts, oldest first, as the notification centre keeps them.
        /// </summary>
        internal static readonly List<ToastNotification> Shown = new List<ToastNotification>();

        public static DesktopNotificationHistoryCompat History { get; } = new DesktopNotificationHistoryCompat();

        /// <summary>
        /// On Windows this registers the app id and the activator's COM server; nothing is
        /// registered here.
        /// </summary>
        public static void RegisterAumidAndComServer<T>(string aumid) where T : NotificationActivator
        {
        }

        public static void RegisterActivator<T>() where T : NotificationActivator
        {
        }

        public static ToastNotifier CreateToastNotifier()
        {
            return new ToastNotifier();
        }
    }

    public class DesktopNotificationHistoryCompat
    {
        public IReadOnlyList<ToastNotification> GetHistory()
        {
            lock (DesktopNotificationManagerCompat.Shown)
            {
                return DesktopNotificationManagerCompat.Shown.ToList();
            }
        }

        public void RemoveGroup(string group)
        {
            lock (DesktopNotificationManagerCompat.Shown)
            {
                DesktopNotificationManagerCompat.Shown.RemoveAll(toast => toast.Group == group);
            }
        }
    }
}
