using System.Xml;

namespace Preferences
{
    /// <summary>
    /// The user's display preferences as the main window saves them with the workspace: the theme and the language
    /// in use (one object for the program).
    /// </summary>
    public class DisplayPreferences
    {
        private static readonly DisplayPreferences current = new DisplayPreferences();

        public static DisplayPreferences Current()
        {
            return current;
        }

        /// <summary>The "DisplayPreferences" element: theme (its code) and language.</summary>
        public XmlNode ToXml()
        {
            XmlDocument document = new XmlDocument();
            XmlElement element = document.CreateElement("DisplayPreferences");
            element.SetAttribute("theme", ((int)AppContext2.Instance.GetTheme()).ToString());
            element.SetAttribute("language", global::Charting.Localization2.CurrentLocale ?? string.Empty);
            return element;
        }
    }
}
