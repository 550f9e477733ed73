/*
 * Implements IFileStore for XmlDocument: copy and existence checks go to System.IO.File, reading
 * goes to SettingsXmlStore.LoadDocument and writing goes to SettingsXmlStore.SaveEncrypted.
 */
using System.Xml;
using Charting;

namespace TradeHistory
{
    public class SettingsFileStore : IFileStore<XmlDocument>
    {
        public void CopyFile(string fileSource, string fileDest, bool overwrite)
        {
            System.IO.File.Copy(fileSource, fileDest, overwrite);
        }

        public bool FileExists(string path)
        {
            return System.IO.File.Exists(path);
        }

        public XmlDocument ReadFile(string filePath)
        {
            return SettingsXmlStore.LoadDocument(filePath);
        }

        /// <summary>
        /// The filePath argument is passed through unchanged, and is null when omitted.
        /// </summary>
        public bool WriteFile(XmlDocument file, string filePath = null)
        {
            return SettingsXmlStore.SaveEncrypted(file, filePath);
        }
    }
}
