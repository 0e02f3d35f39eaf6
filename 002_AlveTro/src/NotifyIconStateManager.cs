/*
 * Drives the tray icon and tooltip from two flags. Setting either flag redraws at once, even when
 * the value has not changed.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using MidaNo;
using AlveTro.Properties;

namespace AlveTro
{
    /// <summary>
    /// Shows the state in the tray: an available update outranks the login state.
    /// </summary>
    public class NotifyIconStateManager
    {
        private readonly NotifyIcon _notifyIcon;
        private bool _loggedIn;
        private bool _updateAvailable;

        public NotifyIconStateManager(NotifyIcon notifyIcon)
        {
            _notifyIcon = notifyIcon;
        }

        public bool LoggedIn
        {
            get => _loggedIn;
            set
            {
                _loggedIn = value;
                showState();
            }
        }

        public bool UpdateAvailable
        {
            get => _updateAvailable;
            set
            {
                _updateAvailable = value;
                showState();
            }
        }

        private void showState()
        {
            // For example, LoggedIn true with UpdateAvailable true shows the update icon, and
            // clearing UpdateAvailable then shows the logged-in icon.
            if (_updateAvailable)
            {
                show("tray_update.ico", Labels.TrayTextUpdateAvailable);
            }
            else if (_loggedIn)
            {
                show("tray_loggedin.ico", Labels.TrayTextLoggedIn);
            }
            else
            {
                show("tray_loggedout.ico", Labels.TrayTextLoggedOut);
            }
        }

        private void show(string iconName, string text)
        {
            try
            {
                // Icons are embedded resources named AlveTro.Assets followed by the file name; a
                // missing resource, or a tooltip that NotifyIcon rejects, is only logged.
                using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("AlveTro.Assets." + iconName))
                {
                    _notifyIcon.Icon = new System.Drawing.Icon(stream);
                }
                // The text is set after the icon, so if loading the icon fails the old text also
                // stays.
                _notifyIcon.Text = text;
            }
            catch (Exception e)
            {
                Logger.Error(e.ToString());
            }
        }
    }
}
