using System;
using System.Collections;
using System.IO;
using System.Xml;
using com.TalnoNor.Trading.util;

namespace Charting
{
	/// <summary>
	/// The program's settings document (program.ini, an XML file in AppConfig.AppDataAppFolder).
	/// AppConfig.LoadSettings loads it into Document; the main window reads its parts by GetNode, and
	/// on exit puts the parts to save into Nodes (Clear, Add) for AppConfig.SaveSettingsOnExit. The
	/// document is also the factory of the XML elements the settings parts build.
	/// </summary>
	public partial class SettingsXmlStore
	{
		private static readonly XmlDocument document = SettingsXmlStore.NewDocument(SettingsTemplate.Default);

		private static readonly ArrayList nodes = new ArrayList();

		private static string filePath;

		protected SettingsXmlStore()
		{
		}

		public static XmlDocument XmlDocumentProvider
		{
			get
			{
				return SettingsXmlStore.document;
			}
		}

		/// <summary>
		/// The file Document was loaded from, and where it is saved.
		/// </summary>
		public static string FilePath
		{
			get
			{
				return SettingsXmlStore.filePath;
			}
			set
			{
				SettingsXmlStore.filePath = value;
			}
		}

		/// <summary>
		/// The parts to be written by the next save.
		/// </summary>
		public static ArrayList Nodes
		{
			get
			{
				return SettingsXmlStore.nodes;
			}
		}

		public static void Add(XmlNode node)
		{
			if (node != null)
			{
				SettingsXmlStore.nodes.Add(node);
			}
		}

		public static void Clear()
		{
			SettingsXmlStore.nodes.Clear();
		}

		/// <summary>
		/// The root's element of that name (the program's own section, e.g. its top-level
		/// properties, not a connection's), else the first element of that name in the loaded
		/// settings, or null.
		/// </summary>
		public static XmlNode GetNode(string name)
		{
			XmlNode top = SettingsXmlStore.document.DocumentElement?[name];
			if (top != null)
			{
				return top;
			}
			XmlNodeList list = SettingsXmlStore.document.GetElementsByTagName(name);
			return list.Count > 0 ? list[0] : null;
		}

		public static string GetTemplate(SettingsTemplate kind)
		{
			string root = kind == SettingsTemplate.Scheme ? "scheme" : "settings";
			// In the form XmlDocument.OuterXml gives back, so a file that still holds the empty
			// template can be told by comparing texts.
			return "<?xml version=\"1.0\" encoding=\"utf-8\"?><!--" + kind + "--><" + root + " />";
		}

		private static XmlDocument NewDocument(SettingsTemplate kind)
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(SettingsXmlStore.GetTemplate(kind));
			return doc;
		}

		/// <summary>
		/// Reads a settings file; one the program wrote encrypted (saveXmlWithEncrypt) is decrypted
		/// with the program's key first. A missing file throws FileNotFoundException (AppConfig.
		/// LoadSettings then falls back to the program's own copy); an unreadable one gives null.
		/// </summary>
		public static XmlDocument LoadDocument(string path)
		{
			if (string.IsNullOrEmpty(path) || !File.Exists(path))
			{
				throw new FileNotFoundException("Settings file not found", path);
			}
			try
			{
				string text = File.ReadAllText(path).Trim();
				if (!text.StartsWith("<"))
				{
					SettingsXmlStore.Decrypt(ref text);
				}
				XmlDocument doc = new XmlDocument();
				doc.LoadXml(text);
				return doc;
			}
			catch (Exception e)
			{
				Utils.LogException(e, "SettingsXmlStore.LoadDocument " + path);
				return null;
			}
		}

		public static bool SaveDocument(XmlDocument doc, string path)
		{
			try
			{
				string dir = Path.GetDirectoryName(path);
				if (!string.IsNullOrEmpty(dir))
				{
					Directory.CreateDirectory(dir);
				}
				doc.Save(path);
				return true;
			}
			catch (Exception e)
			{
				Utils.LogException(e, "SettingsXmlStore.SaveDocument " + path);
				return false;
			}
		}

		/// <summary>
		/// A settings file the program wrote encrypted, back to its XML (SettingsXmlStore.Encryption.cs).
		/// </summary>
		static partial void Decrypt(ref string text);

		/// <summary>
		/// Writes an empty settings file there.
		/// </summary>
		public static void CreateDefault(string path)
		{
			SettingsXmlStore.SaveDocument(SettingsXmlStore.NewDocument(SettingsTemplate.Default), path);
		}
	}
}
