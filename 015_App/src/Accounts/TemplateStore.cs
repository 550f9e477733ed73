using System;
using System.IO;
using System.Xml;
using com.TalnoNor.Trading.util;

namespace Accounts
{
	/// <summary>
	/// The layout templates of the panels: the settings a panel is reset to. A template is an XML
	/// file named "default.&lt;panel type&gt;.&lt;kind&gt;", where the kind is AppTitles.Primary (the panel's
	/// own settings) or AppTitles.Secondary (its table's columns). The program's templates ship in the
	/// default workspaces folder; the user's are in the Layouts folder of the user's settings and win
	/// over the program's. A missing or unreadable template is null, and the panel keeps the defaults
	/// of its code.
	/// </summary>
	public partial class TemplateStore
	{
		private static readonly TemplateStore instance = new TemplateStore();

		public static TemplateStore Instance
		{
			get { return instance; }
		}

		/// <summary>The program's template of the panel's settings.</summary>
		public XmlElement GetDefaultLayout(string panelName)
		{
			return Load(Charting.Localization2.DefaultWorkspacesPath, panelName, Resources.AppTitles.Primary);
		}

		/// <summary>The user's template of the panel's settings, applied over the program's.</summary>
		public XmlElement GetAutoLayout(string panelName)
		{
			return Load(Charting.AppConfig.LayoutsFolder, panelName, Resources.AppTitles.Primary);
		}

		/// <summary>The panel's settings template: the user's when asked and present, else the program's.</summary>
		public XmlElement getProperty(string panelName, bool user)
		{
			return Find(panelName, Resources.AppTitles.Primary, user);
		}

		/// <summary>The template of the panel's table columns.</summary>
		public XmlElement getColumnsProperty(string panelName, bool user)
		{
			return Find(panelName, Resources.AppTitles.Secondary, user);
		}

		private static XmlElement Find(string panelName, string kind, bool user)
		{
			XmlElement element = user ? Load(Charting.AppConfig.LayoutsFolder, panelName, kind) : null;
			return element ?? Load(Charting.Localization2.DefaultWorkspacesPath, panelName, kind);
		}

		private static XmlElement Load(string folder, string panelName, string kind)
		{
			if (string.IsNullOrEmpty(folder) || string.IsNullOrEmpty(panelName))
			{
				return null;
			}
			string path = Path.Combine(folder, "default." + panelName + "." + kind);
			if (!File.Exists(path))
			{
				return null;
			}
			try
			{
				XmlDocument document = new XmlDocument();
				document.Load(path);
				return document.DocumentElement;
			}
			catch (Exception e)
			{
				Utils.LogException(e);
				return null;
			}
		}
	}
}
