/*
 * A hidden form puts an icon in the system tray and shows a borderless, topmost popup that hosts a
 * web control. The constructor registers the notification activator, sets up logging, builds the
 * icon and its two-item menu (open the log folder, toggle detailed logging), and wires login and
 * update status callbacks into the icon state manager before starting the notification monitors.
 * At startup, a product flavor other than "full" with no logged-in user opens the popup at once;
 * otherwise status checks and the update timer start. The _windowActivated flag allows only one
 * popup at a time and is cleared when the popup loses focus or fails to open.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using MidaNo;
using MidaNo.Device.Package;
using MidaNo.Settings;
using Windows.Data.Xml.Dom;
using Windows.UI.Notifications;
using Microsoft.Toolkit.Uwp.Notifications;

namespace AlveTro
{
    public class SysTrayApp : Form
    {
        private Window _rootWindow;
        private bool _windowActivated = false;
        private NotifyIcon _trayIcon;
        private ContextMenuStrip _trayMenu;
        private NotifyMonitor _notifyMonitor;
        private IPackageManager _packageManager;
        private NotifyIconStateManager _trayIconManager;
        /// <summary>
        /// Read from persisted settings when the form is created and kept in step with them by
        /// setDetailedLogging.
        /// </summary>
        private bool _detailedLogging = AlveTro.Properties.Settings.Default.DetailedLogging;

        public SysTrayApp()
        {
            //Register the AUMID, COM server, and activator
            DesktopNotificationManagerCompat.RegisterAumidAndComServer<AldaNexNotificationActivator>("AldaNex.DesktopWindows");
            DesktopNotificationManagerCompat.RegisterActivator<AldaNexNotificationActivator>();

            // Logging is set up first so that device details and startup messages go to the tray
            // log file at the chosen level.
            initializeLogFile();
            logDeviceInfo();
            _trayIcon = new NotifyIcon();
            // The state manager receives LoggedIn and UpdateAvailable values from the callbacks
            // registered below.
            _trayIconManager = new NotifyIconStateManager(_trayIcon);
            _trayIcon.MouseClick += new System.Windows.Forms.MouseEventHandler(TrayIcon_MouseClick);
            _trayIcon.Visible = true;

            _trayMenu = new ContextMenuStrip();
            var LogFilesMenuItem = new ToolStripMenuItem(AlveTro.Properties.Labels.LogFilesMenuItem);
            LogFilesMenuItem.Click += new EventHandler(LogFilesMenuItem_Click);
            LogFilesMenuItem.ShortcutKeys = Keys.L | Keys.Control;
            _trayMenu.Items.Add(LogFilesMenuItem);
            var DetailedLoggingMenuItem = new ToolStripMenuItem(AlveTro.Properties.Labels.DetailedLoggingMenuItem);
            DetailedLoggingMenuItem.Click += new EventHandler(DetailedLoggingMenuItem_Click);
            DetailedLoggingMenuItem.Checked = _detailedLogging;
            DetailedLoggingMenuItem.ShortcutKeys = Keys.T | Keys.Control;
            _trayMenu.Items.Add(DetailedLoggingMenuItem);
            // The handler writes to Items[1], so the detailed logging item must stay second in
            // this menu.
            _trayMenu.Opening += TrayMenu_Opening;
            _trayIcon.ContextMenuStrip = _trayMenu;
            ILoginMonitor loginMonitor = new LoginMonitor();
            IUpdateSettings updateSettings = new UpdateSettings();
            _packageManager =  new PackageManager(updateSettings);
            _packageManager.AddStatusUpdater(UpdateAvailableStatusChanged);
            // Seeds the update state from the package manager directly instead of waiting for a
            // callback.
            _trayIconManager.UpdateAvailable = _packageManager.UpdateAvailable;
            loginMonitor.AddStatusUpdater(LoginStatusChanged);
            // The status callback is registered before this check, so any status the check reports
            // reaches the state manager.
            loginMonitor.CheckLoginStatus();
            _notifyMonitor = new NotifyMonitor(loginMonitor, _packageManager);
            _notifyMonitor.StartPasswordExpirationTimer();

            var productFlavor = new ProductSignature().ProductFlavor;
            Logger.Info($"Program start: productFlavor: {productFlavor}");
            // For example, a flavor other than "full" with no login shows the popup here;
            // ShowDialog then blocks until the popup closes, and CheckStatus and
            // RestartUpdateTimer are not called on this path.
            if (!productFlavor.Equals("full") && !loginMonitor.IsLoggedIn())
            {
                activateWindow();
            }
            else
            {
                _notifyMonitor.CheckStatus();
                _notifyMonitor.RestartUpdateTimer();
            }
            Logger.Info("End of startup");
        }

        private void UpdateAvailableStatusChanged(AvailableUpdatePackageResponse updatedPackageInformation)
        {
            // A null response or a null Available value both count as no update.
            _trayIconManager.UpdateAvailable = updatedPackageInformation?.Available ?? false;
        }

        private void TrayMenu_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            ((ToolStripMenuItem)_trayMenu.Items[1]).Checked = _detailedLogging;
        }

        private void DetailedLoggingMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // The new value is saved to settings and applied to the logger; a failure is
                // logged with only its message.
                setDetailedLogging(!_detailedLogging);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
            }
        }

        private void LogFilesMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // Opens the folder that holds the log file through the shell.
                Process.Start(Path.GetDirectoryName(Logger.LogFileName));
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
            }
        }

        private void TrayIcon_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Any button except the right one opens the popup; a right click leaves the context
            // menu to open.
            if (e.Button != MouseButtons.Right)
            {
                activateWindow();
            }
        }

        private void initializeLogFile()
        {
            Logger.SetLogger(Properties.Labels.TrayAppLogFileName);
            if (_detailedLogging)
            {
                Logger.SetLoggingLevel(Logger.LogLevel.DEBUG);
            }
            // The full assembly display name, including version, culture and public key token, is
            // logged.
            var version = Assembly.GetExecutingAssembly().GetName().ToString();
            Logger.InfoFormat("{0}: {1}", Properties.Labels.AldaNexProductName, version);
        }

        private void setDetailedLogging(bool logDetails)
        {
            _detailedLogging = logDetails;
            Properties.Settings.Default.DetailedLogging = _detailedLogging;
            // Saving makes the choice hold for the next start, when the field initializer reads it
            // again.
            Properties.Settings.Default.Save();
            // Turning detailed logging off sets INFO explicitly, whereas initializeLogFile leaves
            // the level unchanged when the setting is off.
            if (_detailedLogging)
            {
                Logger.SetLoggingLevel(Logger.LogLevel.DEBUG);
            }
            else
            {
                Logger.SetLoggingLevel(Logger.LogLevel.INFO);
            }
        }

        private void logDeviceInfo()
        {
            // A failure while reading device details is logged and does not stop startup.
            try
            {
                var deviceEnvironment = new DeviceEnvironment();
                var hostName = deviceEnvironment.HostName;
                var operatingSystemName = deviceEnvironment.OperatingSystemName;
                var operatingSystemVersion = deviceEnvironment.OperatingSystemVersion;
                var deviceType = deviceEnvironment.DeviceType;
                var deviceIdentifier = new DeviceIdentifier();
                var uniqueDeviceId = deviceIdentifier.GenerateUniqueId();
                Logger.Info(
                    $"Device host: {hostName} " +
                    $"OS: {operatingSystemName} " +
                    $"OS version: {operatingSystemVersion} " +
                    $"Manufacturer: {deviceType} " +
                    $"Device unique identifier: {uniqueDeviceId}"
                );
            }
            catch (Exception e)
            {
                Logger.Error(e.ToString());
            }
        }

        /// <summary>
        /// Call back for login status change.
        /// </summary>
        public void LoginStatusChanged(LoginStatusMessage message)
        {
            _trayIconManager.LoggedIn = message.loggedIn;
        }

        /// <summary>
        /// Loads new icon in system tray.
        /// </summary>
        /// <param name="iconName">Icon in assets folder.</param>
        private void loadIcon(string iconName)
        {
            try
            {
                string fullIconName = "AlveTro.Assets." + iconName;
                using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(fullIconName))
                {
                    _trayIcon.Icon = new System.Drawing.Icon(stream);
                }
            }
            catch (Exception e)
            {
                Logger.Error(e.ToString());
            }
        }

        /// <summary>
        /// User is asking to see the window from tray menu.
        /// </summary>
        private void activateWindow()
        {
            try
            {
                // The flag stops a second popup from opening while one is showing.
                // RootWindow_Deactivated clears it, as does a popup that fails to show.
                if (!_windowActivated)
                {
                    _windowActivated = true;
                    // showAppWindow does not return until the popup closes, because it uses
                    // ShowDialog.
                    showAppWindow();
                }
            }
            catch (Exception e)
            {
                Logger.Error(e.ToString());
            }
        }
        /// <summary>
        /// Displays main window.
        /// </summary>
        private void showAppWindow()
        {
            try
            {
                // A new window and web control are built on each opening; the previous window was
                // closed when it lost focus.
                _rootWindow = new Window();

                WebControl webControl = new WebControl(_packageManager);
                _rootWindow.Content = webControl;

                _rootWindow.ResizeMode = ResizeMode.NoResize;
                _rootWindow.WindowStyle = WindowStyle.None;
                _rootWindow.Width = TrayAppConstants.Width;
                _rootWindow.Height = TrayAppConstants.Height;

                _rootWindow.Deactivated += RootWindow_Deactivated;
                _rootWindow.Activated += RootWindow_Activated;
                _rootWindow.KeyUp += RootWindow_KeyUp;
                _rootWindow.SizeChanged += RootWindow_SizeChanged;

                var windowPosition = new WindowPosition(_rootWindow);
                // The start position is set before SizeToContent, after which the height follows
                // the content and each change raises SizeChanged.
                windowPosition.setStartingPosition();

                _rootWindow.ShowInTaskbar = false;
                _rootWindow.SizeToContent = SizeToContent.Height;
                _rootWindow.Topmost = true;

                // Modal call that returns once the window is closed; any exception clears the
                // guard so the next click can try again.
                _rootWindow.ShowDialog();
            }
            catch (Exception ex)
            {
                _windowActivated = false;
                Logger.Error(ex.ToString());
            }
        }

        private void RootWindow_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                // Escape minimizes the popup instead of closing it.
                _rootWindow.WindowState = System.Windows.WindowState.Minimized;
            }
        }

        private void RootWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (e.HeightChanged)
            {
                // The shift applies only when the working area is shorter than the primary screen
                // and begins at its top edge (Y == 0).
                var workingArea = System.Windows.Forms.Screen.GetWorkingArea(System.Windows.Forms.Screen.PrimaryScreen.Bounds);
                var screenHeight = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height;
                if (workingArea.Height != screenHeight && workingArea.Y == 0)
                {
                    /* MS shows the Start Menu if the taskbar is near the top -
                     * in this case we see if the task bar is visible and push the app down 
                     * if it is visible
                     */
                    (sender as Window).Top += e.PreviousSize.Height  > 0 ? (e.PreviousSize.Height - e.NewSize.Height) : (Properties.Settings.Default.TrayAppHeight - e.NewSize.Height);
                }
            }
        }
        
        private void RootWindow_Activated(object sender, EventArgs e)
        {
            (sender as Window).Activate();
        }

        private void RootWindow_Deactivated(object sender, EventArgs e)
        {
            // The guard is cleared before Close, so the next tray click can open a fresh popup
            // once ShowDialog returns.
            _windowActivated = false;
            (sender as Window).Close();
        }

        protected override void OnLoad(EventArgs e)
        {
            // The form stays invisible; it exists to own the tray icon and run the message loop.
            Visible = false; // Hide form window.
            ShowInTaskbar = false; // Remove from taskbar.

            base.OnLoad(e);
        }

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing)
            {
                _trayIcon.Dispose();
                _notifyMonitor.Dispose();
            }

            base.Dispose(isDisposing);
        }
    }
}
