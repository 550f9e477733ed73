using System;
using System.IO;
using System.Xml;
using App.Security;
using com.TalnoNor.Trading.util;

namespace Charting
{
	/// <summary>
	/// The settings files the program keeps encrypted with its key (CryptoHelper).
	/// </summary>
	public partial class SettingsXmlStore
	{
		static partial void Decrypt(ref string text)
		{
			text = CryptoHelper.DecryptTripleDes(text, true, false);
		}

		/// <summary>
		/// Writes the document encrypted with the program's key (null path: FilePath).
		/// </summary>
		public static bool SaveEncrypted(XmlDocument doc, string path)
		{
			try
			{
				path = path ?? SettingsXmlStore.filePath;
				string dir = Path.GetDirectoryName(path);
				if (!string.IsNullOrEmpty(dir))
				{
					Directory.CreateDirectory(dir);
				}
				File.WriteAllText(path, CryptoHelper.EncryptTripleDes(doc.OuterXml, true));
				return true;
			}
			catch (Exception e)
			{
				Utils.LogException(e, "SettingsXmlStore.SaveEncrypted " + path);
				return false;
			}
		}
	}
}
