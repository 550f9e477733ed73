using System.Xml;

namespace Notifications
{
    /// <summary>
    /// The notices' settings: whether triggered events and the other reports open as dialogs instead of the
    /// notification strip (Screens.NotificationSettings).
    /// </summary>
    public class NotificationCenterSettings
    {
        /// <summary>The "NotificationSettings" element with the two switches.</summary>
        public XmlNode ToXml()
        {
            XmlDocument document = new XmlDocument();
            XmlElement element = document.CreateElement("NotificationSettings");
            element.SetAttribute("showEventDialogs", Screens.NotificationSettings.ShowEventDialogs.ToString());
            element.SetAttribute("showReportDialogs", Screens.NotificationSettings.ShowReportDialogs.ToString());
            return element;
        }
    }
}
