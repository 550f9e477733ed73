using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using com.TalnoNor.Trading.util;

namespace Accounts
{
	/// <summary>
	/// The chart templates the user saves from a chart's template menu: one XML file a template in the
	/// chart templates folder, named after the template. The file holds the chart's main settings under
	/// &lt;Main&gt; and its instruments' settings under &lt;Instruments&gt;; the menu applies the first child of
	/// each.
	/// </summary>
	public partial class TemplateStore
	{
		private const string TemplateExtension = ".xml";

		/// <summary>The saved chart templates, by name.</summary>
		public IEnumerable<ChartTemplates.TemplateDescription> Templates
		{
			get
			{
				List<ChartTemplates.TemplateDescription> templates = new List<ChartTemplates.TemplateDescription>();
				string folder = Charting.AppConfig.ChartTemplatesFolder;
				if (!Directory.Exists(folder))
				{
					return templates;
				}
				string[] files = Directory.GetFiles(folder, "*" + TemplateExtension);
				Array.Sort(files, StringComparer.OrdinalIgnoreCase);
				foreach (string file in files)
				{
					templates.Add(new ChartTemplates.TemplateDescription { name = Path.GetFileNameWithoutExtension(file), path = file });
				}
				return templates;
			}
		}

		/// <summary>The chart's main settings of the template at that path; null when missing or unreadable.</summary>
		public XmlElement LoadMainSettings(string path)
		{
			return LoadPart(path, "Main");
		}

		/// <summary>The instruments' settings of the template at that path; null when missing or unreadable.</summary>
		public XmlElement LoadInstrumentsSettings(string path)
		{
			return LoadPart(path, "Instruments");
		}

		/// <summary>
		/// The common settings that the panel settings screen's set as default saved under the panel's name (the
		/// first child of its main part); for the factory reset, or when none was saved, the program's default.
		/// </summary>
		public XmlElement GetCommonTemplate(string panelName, bool isFactory)
		{
			return (isFactory ? null : LoadMainSettings(TemplatePath(panelName))?.FirstChild as XmlElement) ?? getColumnsProperty(panelName, !isFactory);
		}

		/// <summary>The panel's other settings saved with them (the instruments part), as GetCommonTemplate.</summary>
		public XmlElement GetTemplate(string panelName, bool isFactory)
		{
			return (isFactory ? null : LoadInstrumentsSettings(TemplatePath(panelName))?.FirstChild as XmlElement) ?? getProperty(panelName, !isFactory);
		}

		/// <summary>Saves the template under that name, over a template of the same name.</summary>
		public void SaveTemplate(string name, XmlElement main, XmlElement instruments)
		{
			try
			{
				Directory.CreateDirectory(Charting.AppConfig.ChartTemplatesFolder);
				XmlDocument document = new XmlDocument();
				XmlElement root = document.CreateElement("Template");
				document.AppendChild(root);
				AppendPart(document, root, "Main", main);
				AppendPart(document, root, "Instruments", instruments);
				document.Save(TemplatePath(name));
			}
			catch (Exception e)
			{
				Utils.LogException(e);
			}
		}

		public void RenameTemplate(string newName, string oldName)
		{
			try
			{
				string oldPath = TemplatePath(oldName);
				if (File.Exists(oldPath))
				{
					File.Move(oldPath, TemplatePath(newName));
				}
			}
			catch (Exception e)
			{
				Utils.LogException(e);
			}
		}

		public void RemoveTemplate(string name)
		{
			try
			{
				string path = TemplatePath(name);
				if (File.Exists(path))
				{
					File.Delete(path);
				}
			}
			catch (Exception e)
			{
				Utils.LogException(e);
			}
		}

		private static string TemplatePath(string name)
		{
			return Path.Combine(Charting.AppConfig.ChartTemplatesFolder, name + TemplateExtension);
		}

		private static void AppendPart(XmlDocument document, XmlElement root, string partName, XmlElement settings)
		{
			XmlElement part = document.CreateElement(partName);
			if (settings != null)
			{
				part.AppendChild(document.ImportNode(settings, true));
			}
			root.AppendChild(part);
		}

		private static XmlElement LoadPart(string path, string partName)
		{
			if (string.IsNullOrEmpty(path) || !File.Exists(path))
			{
				return null;
			}
			try
			{
				XmlDocument document = new XmlDocument();
				document.Load(path);
				XmlElement part = document.DocumentElement?[partName];
				return part != null && part.FirstChild is XmlElement ? part : null;
			}
			catch (Exception e)
			{
				Utils.LogException(e);
				return null;
			}
		}
	}
}
