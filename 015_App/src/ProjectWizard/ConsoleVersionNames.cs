using System.Collections;
using System.IO;
using System.Text;
using System.Xml;
using Runtime.Shared;

namespace ProjectWizard
{
    /// <summary>
    /// What the console version of a strategy is exported with:
    /// - SettingsSerializer.Serialize(out text, properties, ...): the strategy's settings as the program keeps a
    ///   script's settings, a "properties" element of each setting's XML (DynProperty.ToXmlNode; settings not to be
    ///   saved are left out). The four switches of the call are not read: what they select can't be told;
    /// - session.GetQuotesDao().LoadProjectBacktesting(scriptPath, kind): the built project of a script given as a
    ///   source file (kind Source): the assembly of the same name beside it, when there is one; null otherwise (the
    ///   script path itself is then the project);
    /// - UserSession.WriteConnectionSettings(file): the program's connection list (the connectionList element its
    ///   settings keep) written to that file;
    /// - context.GetLoginService().GetTradingSchema(): the vendor of the connection in use (the session's data
    ///   manager's VendorName), whose external libraries go with the export.
    /// </summary>
    internal static class ConsoleVersionNames
    {
        extension(Serialization.SettingsSerializer)
        {
            public static void Serialize(out StringBuilder text, ArrayList properties, bool option1, bool option2, bool option3, bool option4)
            {
                XmlDocument document = new XmlDocument();
                XmlElement root = document.CreateElement("properties");
                document.AppendChild(root);
                if (properties != null)
                {
                    foreach (object item in properties)
                    {
                        XmlNode node = (item as Charting.DynProperty)?.ToXmlNode();
                        if (node != null)
                            root.AppendChild(document.ImportNode(node, true));
                    }
                }
                text = new StringBuilder(document.OuterXml);
            }
        }

        extension(Charting.UserSession session)
        {
            public Charting.UserSession GetQuotesDao()
            {
                return session;
            }

            public BacktestingProject LoadProjectBacktesting(string scriptPath, ProjectType projectType)
            {
                if (projectType != ProjectType.Source || string.IsNullOrEmpty(scriptPath))
                    return null;
                if (string.Equals(Path.GetExtension(scriptPath), ".dll", System.StringComparison.OrdinalIgnoreCase))
                    return null;
                string assembly = Path.ChangeExtension(scriptPath, ".dll");
                return File.Exists(assembly) ? new BacktestingProject(assembly) : null;
            }

            public string GetTradingSchema()
            {
                return session.Manager?.VendorName ?? string.Empty;
            }
        }

        extension(Charting.UserSession)
        {
            public static void WriteConnectionSettings(string fileName)
            {
                XmlNode node = TradeHistory.TradeApplication.Instance?.Connections?.ConnectionsNode;
                if (node != null)
                    File.WriteAllText(fileName, node.OuterXml, Encoding.UTF8);
            }
        }

        extension(Charting.AppContext context)
        {
        }
    }
}
