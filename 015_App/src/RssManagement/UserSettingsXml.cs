using System.Xml;

namespace RssManagement
{
	/// <summary>
	/// The user's tool settings as the main window saves them with its settings: the chart tools' cache
	/// ("ToolsCache", ToolManager.ToolsXml) and the instrument alerts' defaults ("InstrumentAlertSettings"), in one
	/// "UserSettings" element. The main window reads both back by their names when it starts.
	/// </summary>
	public class UserSettingsXml
	{
		public XmlElement ToXml()
		{
			XmlDocument document = new XmlDocument();
			XmlElement root = document.CreateElement("UserSettings");
			Append(root, ChartTools.ToolManager.Instance.ToolsXml);
			Append(root, AlertManagement.AlertManager.Instance.DefaultSettings.XmlSettings);
			return root;
		}

		private static void Append(XmlElement root, XmlNode node)
		{
			if (node != null)
			{
				root.AppendChild(root.OwnerDocument.ImportNode(node, true));
			}
		}
	}
}
