/*
 * Hosts an embedded browser login flow inside a fixed-width control and shows one Grid page at a
 * time by toggling visibility. Construction creates a LoginModel as the binding context and wires
 * the buttons and browser events. Once the control is initialized, setInitialPage checks login
 * status on a worker thread and picks the certificate or welcome page. Login navigates to a
 * verified login URL, and each completed page load looks for a 'token' element whose data-jwt
 * value is handed to the login manager before the page choice is recomputed. External links open
 * in the shell browser only after domain verification.
 */
using Microsoft.Toolkit.Uwp.Notifications;
using mshtml;
using MidaNo;
using MidaNo.Device.Package;
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace AlveTro
{
    public partial class WebControl : UserControl
    {
        /// <summary>
        /// Login state operations go through this manager; its blocking calls are wrapped in
        /// Task.Run below so the UI thread stays free.
        /// </summary>
        private ILoginManager _loginManager = new LoginManager();
        private HostDomainUrl _hostDomainUrl = new HostDomainUrl();
        private HostDomain _hostDomain = new HostDomain();
        private readonly LoginModel _loginModel;
        private readonly IPackageManager _packageManager;
        /// <summary>
        /// Grid currently shown; ShowPage hides it before showing the next, so at most one page
        /// tracked here is visible.
        /// </summary>
        private Grid _currentGridPage;
        /// <summary>
        /// Defines DetectMutation: it observes the 'aldanex_login' element and passes its
        /// scrollHeight to window.external.WebBridgeCallback on every mutation batch. It does
        /// nothing until injected and invoked.
        /// </summary>
        private string scriptText = "function DetectMutation(){" +
            "   var target = document.getElementById('aldanex_login');" +
            "   var observer = new MutationObserver(function(mutations)" +
            "   {" +
            "       mutations.forEach(function(mutation) {" +
            "           var height = target.scrollHeight;" +
            "           window.external.WebBridgeCallback(height);" +
            "       });" +
            "   });" +
            "   var config = { attributes: true, childList: true, characterData: true, subtree: true };" +
            "   observer.observe(target, config);" +
            "}";

        public WebControl(IPackageManager packageManager)
        {
            // Setup runs in one try block; an exception is logged and construction still returns,
            // without the steps after the one that threw.
            try
            {
                _packageManager = packageManager;
                _loginModel = new LoginModel(packageManager);
                _loginModel.RegisterForUpdates();

                DataContext = _loginModel;
                Width = 400;

                // Subscribed before InitializeComponent so the handler is attached when
                // initialization completes and chooses the first page.
                Initialized += this.WebControl_Initialized;
                InitializeComponent();

                UpdateButton.Click += this.UpdateButton_Click;
                PortalButton.Click += this.PortalButton_Click;
                PasswordChangeButton.Click += this.ChangePasswordButton_Click;
                LoginButton.Click += this.LoginButton_Click;
                LogOutButton.Click += this.LogOutButton_Click;
                HelpButton.Click += this.HelpButton_Click;
                WebContainer.Navigated += this.WebContainer_Navigated;
                WebContainer.LoadCompleted += this.WebContainer_LoadCompleted;
                WebContainer.Unloaded += this.WebControl_Unloaded;
            } catch(Exception e) {
                Logger.Error(e.ToString());
            }
        }

        private void UpdateButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Logger.Info("Update requested from WebControl.");
                // Clears the update-available notifications from the toast history before starting
                // the update.
                DesktopNotificationManagerCompat.History.RemoveGroup(Toaster.UpdateAvailableGroup);
                _packageManager.Update();
            }
            catch(Exception e2)
            {
                Logger.Error(e2.ToString());
            }
        }

        private void WebControl_Initialized(object sender, EventArgs e)
        {
            this.setInitialPage();
        }

        /// <summary>
        /// Hides the current page and stops the LoginModel update registration made in the
        /// constructor.
        /// </summary>
        private void WebControl_Unloaded(object sender, EventArgs e)
        {
            this.ClosePage();

            _loginModel.UnregisterForUpdates();
        }

        private void WebContainer_Navigated(object sender, NavigationEventArgs e)
        {
            // Suppresses script error dialogs for the page just navigated to.
            this.HideScriptErrors(WebContainer, true);
        }

        private void OpenUrl(String url)
        {
            try
            {
                // Only URLs that pass verification against the host domain are launched through
                // the shell; others are logged and ignored.
                if (AldaNexUrl.Verify(url, _hostDomain.Domain))
                {
                    Process.Start(new ProcessStartInfo(url));
                } else
                {
                    Logger.Error($"Invalid URL: {url}");
                }
            } catch(Exception e)
            {
                Logger.Error(e.ToString());
            }
        }

        void PortalButton_Click(object sender, RoutedEventArgs e)
        {
            OpenUrl(_hostDomainUrl.Portal);
        }

        void ChangePasswordButton_Click(object sender, RoutedEventArgs e)
        {
            // An expired password sends the user to the portal rather than to the change-password
            // page.
            if (_loginModel.IsPasswordExpired())
            {
                OpenUrl(_hostDomainUrl.Portal);
            }
            else
            {
                OpenUrl(_hostDomainUrl.ChangePassword);
            }
        }

        void HelpButton_Click(object sender, RoutedEventArgs e)
        {
            OpenUrl(_hostDomainUrl.Support);
        }

        /// <summary>
        /// The logging-out page stays visible while Logout runs on the thread pool; afterwards the
        /// page is chosen again from the new login state.
        /// </summary>
        private async void LogOutButton_Click(object sender, RoutedEventArgs e)
        {
            Logger.Info("Logging out");

            ShowPage(LoggingOutPage);

            await Logout();

            Logger.Info("Logout complete");

            this.setInitialPage();
        }

        private async Task Logout()
        {
            await Task.Run(() => { _loginManager.Logout(); });
        }

        private void NavigateToLoginPage()
        {
            try
            {
                // Runs before the URL check, so it happens even when navigation is then refused.
                NativeMethods.EndBrowserSession();

                var url = _hostDomainUrl.Login;
                
                if (AldaNexUrl.Verify(url, _hostDomain.Domain))
                {
                    Logger.Info($"Logging in to: {url}");
                    WebContainer.Navigate(url);
                } else
                {
                    Logger.Error($"Cannot login.  Invalid url: {url}");
                }
            }
            catch (Exception e)
            {
                Logger.Error(e.ToString());
            }
        }

        void LoginButton_Click(object sender, EventArgs e)
        {
            NavigateToLoginPage();
        }

        /// <summary>
        /// IsLoggedIn is read before CheckStatus runs: a logged-in user sees UpdatingCertPage
        /// during the check and then HasCertificate, otherwise the check runs with the current page
        /// unchanged and WelcomeGrid follows. Being async void, callers resume before these page
        /// changes finish.
        /// </summary>
        private async void setInitialPage()
        {
            if (_loginManager.IsLoggedIn())
            {
                this.ShowPage(this.UpdatingCertPage);
                await CheckStatus();
                this.ShowPage(this.HasCertificate);
            }
            else
            {
                await CheckStatus();
                this.ShowPage(this.WelcomeGrid);
            }
        }

        private async Task CheckStatus()
        {
            // The value returned by CheckLoginStatus is discarded; only completion is awaited.
            await Task.Run(()=> { return _loginManager.CheckLoginStatus(); });
        }

        private async void WebContainer_LoadCompleted(object sender, NavigationEventArgs e)
        {
            try
            {
                // Runs after every completed load; a page carrying an element with id 'token' is
                // treated as the end of the login flow.
                var div = ((HTMLDocument)WebContainer.Document).getElementById("token") as HTMLDivElement;
                if (div != null)
                {
                    // The data-jwt attribute is taken as the grant token passed to Login.
                    var grantToken = div.getAttribute("data-jwt", 0).ToString();
                    ShowPage(this.UpdatingCertPage);
                    await Login(grantToken);
                    // setInitialPage is not awaited, so the IsLoggedIn check below runs right
                    // after Login, while the status check may still be in progress.
                    this.setInitialPage();
                    if (_loginManager.IsLoggedIn())
                    {
                        _packageManager.GetUpdatedPackageInformation();
                    }
                }
                else
                {
                    // Any loaded page without the token element is shown in the browser grid.
                    this.ShowPage(BrowserGrid);
                }
            }
            catch(Exception ex)
            {
                Logger.Error(ex.ToString());
            }
        }

        private async Task Login(string grantToken)
        {
            await Task.Run(() => { _loginManager.Login(grantToken); });
        }

        private void ShowPage(Grid gridPage)
        {
            // A null page is ignored, leaving the current page visible.
            if (gridPage != null)
            {
                ClosePage();
                gridPage.Visibility = Visibility.Visible;
                _currentGridPage = gridPage;
            }
        }

        private void ClosePage()
        {
            if (_currentGridPage != null)
            {
                // Hidden keeps the grid's layout space; the reference is kept, so GetCurrentPage
                // still returns this grid after unload.
                _currentGridPage.Visibility = Visibility.Hidden;
            }
        }

        public Grid GetCurrentPage()
        {
            return _currentGridPage;
        }

        /// <summary>
        /// Reaches the WPF WebBrowser's private ActiveX field by reflection and sets its COM Silent
        /// property, which suppresses script error dialogs. If the ActiveX object is not created
        /// yet, the call is repeated when the browser raises Loaded; if the field does not exist,
        /// nothing happens.
        /// </summary>
        public void HideScriptErrors(WebBrowser wb, bool hide)
        {
            var fiComWebBrowser = typeof(WebBrowser).GetField("_axIWebBrowser2", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            if (fiComWebBrowser == null)
                return;

            object objComWebBrowser = fiComWebBrowser.GetValue(wb);
            if (objComWebBrowser == null)
            {
                wb.Loaded += delegate (object o, RoutedEventArgs s) { HideScriptErrors(wb, hide); };
                return;
            }

            objComWebBrowser.GetType().InvokeMember("Silent", System.Reflection.BindingFlags.SetProperty, null, objComWebBrowser, new object[] { hide });
        }

        /// <summary>
        /// Installs the scripting bridge before adding the script so window.external exists when
        /// the observer calls WebBridgeCallback.
        /// </summary>
        private void detectMutation(HTMLDocument htmlDoc)
        {
            // ObjectForScripting property only supports components visible to COM (mark assembly with ComVisible attr)
            WebContainer.ObjectForScripting = new WebBridge(this);

            // inject the script
            var headTag = htmlDoc.getElementsByTagName("head").item(0);
            var scriptEl = (IHTMLScriptElement)htmlDoc.createElement("script");
            scriptEl.text = this.scriptText;
            headTag.AppendChild(scriptEl);

            // call the script to listen for mutations
            try
            {
                WebContainer.InvokeScript("DetectMutation");
            }
            catch (System.Runtime.InteropServices.COMException ce)
            {
                Logger.Error(ce.ToString());
            }
        }

        public void HandleMutation(int height)
        {
            // Keeps the control 100 units taller than the reported content height: a report of 300
            // sets Height to 400, and a later report of 300 while Height is 400 changes nothing.
            if (this.Height - 100 != height)
            {
                this.Height = height + 100;
            }
        }
    }
}
