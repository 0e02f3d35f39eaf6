/*
 * Builds and shows Windows desktop toast notifications for two cases: a prompt to change the
 * password and a notice that an update is available. Each static factory puts button arguments
 * into query strings, adds a shared visual and returns a Toaster tagged with a group name.
 * MakeToast turns that content into XML, clears any earlier toast of the same group from history,
 * then shows the new one. If building fails, the factory logs the error and returns a Toaster with
 * null content, which MakeToast skips without showing anything. Callers create a Toaster through a
 * factory and then call MakeToast.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.QueryStringDotNET;
using Microsoft.Toolkit.Uwp.Notifications;
using MidaNo;
using AlveTro.Properties;
using Windows.Data.Xml.Dom;
using Windows.UI.Notifications;

namespace AlveTro
{
    public class Toaster
    {
        /// <summary>
        /// Each group name is set on the toast and also used to clear history, so at most one toast
        /// of each kind stays visible.
        /// </summary>
        internal const string ChangePasswordGroup = "CHANGEPWD";
        internal const string UpdateAvailableGroup = "UPDATE";

        public ToastContent ToastContent { get; private set; }

        /// <summary>
        /// Content may be null; it marks a toast that failed to build and must not be shown.
        /// </summary>
        private Toaster(ToastContent toastContent)
        {
            ToastContent = toastContent;
        }

        /// <summary>
        /// Set only in the factory initializers; on the failure path it stays null, but MakeToast
        /// never reaches it because the content is null too.
        /// </summary>
        string ToastNotificationGroup { get; set; }

        public static Toaster CreateChangePasswordToaster(string message)
        {
            // Computed outside the try, so any exception while building the URL reaches the caller
            // instead of being logged.
            var changePasswordUrl = new HostDomainUrl().ChangePassword;

            try
            {
                // Every button argument carries the action key, so the activation handler can tell
                // the buttons apart; Change also passes the URL to open. Foreground activation
                // brings the app forward to handle the click.
                var toastActions = new ToastActionsCustom
                {
                    Buttons =
                    {
                        new ToastButton("Change", new QueryString
                        {
                            { ActivatorConstants.ActionKey, ActivatorConstants.ChangePasswordAction },
                            { ActivatorConstants.ChangePasswordUrlKey, changePasswordUrl }
                        }.ToString())
                        {
                            ActivationType = ToastActivationType.Foreground
                        },
                        new ToastButton("Later", new QueryString
                        {
                            { ActivatorConstants.ActionKey, ActivatorConstants.DismissAction },
                        }.ToString())
                        {
                            ActivationType = ToastActivationType.Foreground
                        }
                    }
                };
                return new Toaster(CreateToastContent(Labels.CompanyName, message, toastActions)) { ToastNotificationGroup = ChangePasswordGroup };
            }
            catch (Exception ex)
            {
                Logger.Error("MakeChangePasswordToast: " + ex.Message);
                return new Toaster(null);
            }
        }

        /// <summary>
        /// The msi location and hash go into the Update button's arguments as given, so the
        /// activation handler receives exactly these values.
        /// </summary>
        public static Toaster CreateUpdateAvailableToast(string msi, string hash)
        {
            try
            {
                var toastActions = new ToastActionsCustom
                {
                    Buttons =
                    {
                        new ToastButton("Update", new QueryString
                        {
                            { ActivatorConstants.ActionKey, ActivatorConstants.UpdateAction },
                            { ActivatorConstants.UpdateMSILocationKey, msi },
                            { ActivatorConstants.UpdateHashKey, hash }
                        }.ToString())
                        {
                            ActivationType = ToastActivationType.Foreground
                        },
                        new ToastButton("Later", new QueryString
                        {
                            { ActivatorConstants.ActionKey, ActivatorConstants.DismissAction },
                        }.ToString())
                        {
                            ActivationType = ToastActivationType.Foreground
                        }
                    }
                };
                return new Toaster(CreateToastContent(Labels.UpdateAvailable, Labels.UpdateAvailableMessage, toastActions)) { ToastNotificationGroup = UpdateAvailableGroup };
            }
            catch (Exception ex)
            {
                Logger.Error("MakeUpdateAvailableToast: " + ex.Message);
                return new Toaster(null);
            }
        }

        /// <summary>
        /// Errors from XML loading or display are logged and not rethrown, so a failed toast never
        /// stops the caller.
        /// </summary>
        public void MakeToast()
        {
            try
            {
                if (ToastContent != null)
                {
                    var doc = new XmlDocument();
                    doc.LoadXml(ToastContent.GetContent());
                    var toast = new Windows.UI.Notifications.ToastNotification(doc);
                    toast.Group = ToastNotificationGroup;

                    // Removing the group before Show makes a repeated call replace the earlier
                    // toast instead of stacking a second one.
                    DesktopNotificationManagerCompat.History.RemoveGroup(ToastNotificationGroup);
                    DesktopNotificationManagerCompat.CreateToastNotifier().Show(toast);
                }
            }
            catch (Exception ex)
            {
                Logger.Error("MakeToast: " + ex.Message);
            }
        }

        private static ToastContent CreateToastContent(string title, string message, IToastActions toastActions)
        {
            // Launch arguments apply when the toast body is clicked rather than a button; the
            // action key has no value here, so a body click asks for no action.
            var toast = new ToastContent()
            {
                Launch = new QueryString
                {
                    { ActivatorConstants.ActionKey, null },
                    { "nothing", null }
                }.ToString(),
                Visual = CreateToastVisual(title, message),
                Actions = toastActions
            };

            return toast;
        }

        private static ToastVisual CreateToastVisual(string title, string message)
        {
            // The logo file is expected in the folder of the running assembly.
            var logoPath = System.IO.Path.Combine(Directory.GetParent(Assembly.GetExecutingAssembly().Location).ToString(), "aldanex_toast.ico");
            var visual = new ToastVisual()
            {
                BindingGeneric = new ToastBindingGeneric()
                {
                    AppLogoOverride = new ToastGenericAppLogo()
                    {
                        Source = logoPath,
                        HintCrop = ToastGenericAppLogoCrop.Circle
                    },
                    Children =
                    {
                        new AdaptiveText()
                        {
                            // The first text element is shown as the title line and the second as
                            // the body.
                            Text = title
                        },
                        new AdaptiveText()
                        {
                            Text = message
                        }
                    }
                }
            };

            return visual;
        }
    }
}
