using System;
using System.IO;
using System.Xml;
using Charting;
using com.TalnoNor.Trading.util;
using Xunit;

namespace Tests.Core018Facades
{
    public class LogAndSettingsTests
    {
        /// <summary>
        /// An exception the program logs lands in today's log file with the place it was caught.
        /// </summary>
        [Fact]
        public void LoggedExceptionIsWrittenToTodaysLogWithItsComment()
        {
            string marker = Guid.NewGuid().ToString("N");
            Utils.LogException(new InvalidOperationException(marker), "caught in " + marker);

            string text = File.ReadAllText(Utils.TraceFilePath);
            Assert.Contains("[ERROR] caught in " + marker + ": System.InvalidOperationException: " + marker, text);
        }

        /// <summary>
        /// The settings parts the main window hands over on exit are written as the program's
        /// settings file and found again by name when the file is loaded at the next start, a
        /// part of the file's own level before one of the same name inside another part.
        /// </summary>
        [Fact]
        public void SettingsPartsSavedOnExitAreFoundByNameAfterLoading()
        {
            string path = Path.Combine(Path.GetTempPath(), "core018-facades-" + Guid.NewGuid().ToString("N"), "program.ini");
            try
            {
                XmlElement connections = SettingsXmlStore.XmlDocumentProvider.CreateElement("connectionList");
                connections.SetAttribute("activeConnection", "demo");
                connections.AppendChild(SettingsXmlStore.XmlDocumentProvider.CreateElement("connection")).AppendChild(SettingsXmlStore.XmlDocumentProvider.CreateElement("properties"));
                XmlElement properties = SettingsXmlStore.XmlDocumentProvider.CreateElement("properties");
                properties.SetAttribute("owner", "main window");
                SettingsXmlStore.Clear();
                SettingsXmlStore.Add(connections);
                SettingsXmlStore.Add(properties);

                // as AppConfig.SaveSettingsOnExit builds the file
                XmlDocument file = new XmlDocument();
                file.LoadXml(SettingsXmlStore.GetTemplate(SettingsTemplate.Default));
                foreach (XmlNode node in SettingsXmlStore.Nodes)
                {
                    file.ChildNodes[2].AppendChild(file.ImportNode(node, true));
                }
                Assert.True(SettingsXmlStore.SaveDocument(file, path));

                // as AppConfig.LoadSettings reads it
                SettingsXmlStore.XmlDocumentProvider.LoadXml(SettingsXmlStore.LoadDocument(path).OuterXml);
                Assert.Equal("demo", SettingsXmlStore.GetNode("connectionList").Attributes["activeConnection"].Value);
                Assert.Null(SettingsXmlStore.GetNode("workspaseMgr"));
                // the main window's own properties, not the connection's written before them
                Assert.Equal("main window", SettingsXmlStore.GetNode("properties").Attributes["owner"]?.Value);
            }
            finally
            {
                SettingsXmlStore.Clear();
                try { Directory.Delete(Path.GetDirectoryName(path), true); } catch { }
            }
        }

        /// <summary>
        /// The connections the login screen saves (VendorConnection.SaveConnectionSettings) are written into a
        /// settings file that holds other parts but no connection list yet, so they are found at the next start.
        /// </summary>
        [Fact]
        public void ConnectionsAreSavedIntoSettingsThatHoldNoConnectionListYet()
        {
            TradeHistory.TradeApplication app = TradeHistory.TradeApplication.Instance ?? new TradeHistory.TradeApplication();
            if (app.Connections == null)
            {
                app.LoadConnections(null);
            }
            string path = Path.Combine(Path.GetTempPath(), "core018-facades-" + Guid.NewGuid().ToString("N"), "program.ini");
            string previous = SettingsXmlStore.FilePath;
            try
            {
                // the main window's own properties only, as AppConfig.SaveSettingsOnExit builds the file
                XmlDocument file = new XmlDocument();
                file.LoadXml(SettingsXmlStore.GetTemplate(SettingsTemplate.Default));
                XmlElement properties = file.CreateElement("properties");
                properties.SetAttribute("owner", "main window");
                file.DocumentElement.AppendChild(properties);
                Assert.True(SettingsXmlStore.SaveDocument(file, path));
                SettingsXmlStore.FilePath = path;

                Connections.VendorConnection.SaveConnectionSettings();

                XmlNode saved = SettingsXmlStore.LoadDocument(path).DocumentElement["connectionList"];
                Assert.NotNull(saved);
                XmlNode current = app.Connections.ConnectionsNode;
                Assert.Equal(current.Attributes["activeConnection"].Value, saved.Attributes["activeConnection"].Value);
                Assert.Equal(current.SelectNodes("connection").Count, saved.SelectNodes("connection").Count);
            }
            finally
            {
                SettingsXmlStore.FilePath = previous;
                try { Directory.Delete(Path.GetDirectoryName(path), true); } catch { }
            }
        }
    }
}
