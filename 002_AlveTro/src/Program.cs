/*
 * Runs the tray application as a single instance and lets page script report a height to the web
 * control. Main takes a named mutex, and only the process that creates it runs the SysTrayApp
 * message loop, with logging closed on application exit. Errors during startup or the run are
 * logged, and the mutex is released and disposed on the way out.
 */
using System;
using System.Windows.Forms;
using System.Threading;
using MidaNo.Settings;
using MidaNo;

namespace AlveTro
{
    [System.Runtime.InteropServices.ComVisible(true)]
    public class WebBridge
    {
        private WebControl control;
        public WebBridge(WebControl control)
        {
            this.control = control;
        }
        // Need to call this function from JavaScript.
        [System.Runtime.InteropServices.ComVisible(true)]
        public void WebBridgeCallback(int height)
        {
            // Passes the height reported by script straight to the web control.
            control.HandleMutation(height);
        }
    }

    public class Program
    {
        static Mutex _startupMutex;
        [STAThread]
        public static void Main()
        {
            bool startedApp = false;
            try
            {
                // Ownership is granted only when this call creates the mutex, so a second launch
                // gets startedApp false and returns without showing a tray icon.
                _startupMutex = new Mutex(true, "AlveTro", out startedApp);
                if (startedApp)
                {
                    Application.ApplicationExit += Application_ApplicationExit;
                    Application.Run(new SysTrayApp());
                }
            }
            catch (Exception e)
            {
                Logger.Error(e.ToString());
            }
            finally
            {
                // Release mutex if owned and dispose regardless
                if (startedApp)
                {
                    // Only the owning process may release, which is why the release is tied to
                    // startedApp.
                    _startupMutex.ReleaseMutex();
                }
                _startupMutex?.Dispose();
            }
        }

        private static void Application_ApplicationExit(object sender, EventArgs e)
        {
            stopLogging();
        }

        private static void stopLogging()
        {
            Logger.Close();
        }
    }
}
