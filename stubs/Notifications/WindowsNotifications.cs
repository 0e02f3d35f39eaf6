// Stands for the Windows Runtime's Windows.Data.Xml.Dom.XmlDocument and Windows.UI.Notifications' ToastNotification and ToastNotifier.
using Microsoft.Toolkit.Uwp.Notifications;

namespace Windows.Data.Xml.Dom
{
    public sealed class XmlDocument
    {
        private string _xml;

        /// <summary>
        /// Throws on text that is not well-formed XML, as the Windows document does.
        /// </summary>
        public void LoadXml(string xml)
        {
            new System.Xml.XmlDocument().LoadXml(xml);
            _xml = xml;
        }

        public string GetXml()
        {
            return _xml;
        }
    }
}

namespace Windows.UI.Notifications
{
    using Windows.Data.Xml.Dom;

    public sealed class ToastNotification
    {
        public ToastNotification(XmlDocument content)
        {
            Content = content;
        }

        public XmlDocument Content { get; }

        public string Group { get; set; }
    }

    public sealed class ToastNotifier
    {
        public void Show(ToastNotification notification)
        {
            lock (DesktopNotificationManagerCompat.Shown)
            {
                DesktopNotificationManagerCompat.Shown.Add(notification);
            }
        }
    }
}
