/*
 * Holds a terminal's startup settings (data folder, the two branding values, an optional customer
 * id and a mode) and moves them to and from a small XML document. Load reads config.xml from a
 * folder, passes its text through CryptoHelper.DecryptTripleDes and parses the result. When the
 * mode is missing or unreadable, Load picks one from a flag file under the data folder, publishes
 * it to TerminalModeState and returns a new instance. Any failure yields null. ToXml writes the
 * element names that Load reads.
 */
namespace TradeHistory
{
    using com.TalnoNor.Trading;
    using App.Security;
    using System;
    using System.IO;
    using System.Text;
    using System.Xml;

    public class TerminalConfig
    {
        private const string AppDataPathKey = "appDataPath";
        private const string BrandingServerKey = "brendingServer";
        private const string BrandingKeyKey = "brendingKey";
        private const string CustomerIdKey = "customer_id";
        private const string AppModeKey = "appMode";
        private string brandingServer;
        private string brandingKey;
        private string appDataPath;
        private string customerId;
        private TerminalMode mode;

        public string BrandingServer
        {
            get { return this.brandingServer; }
            private set { this.brandingServer = value; }
        }

        public string BrandingKey
        {
            get { return this.brandingKey; }
            private set { this.brandingKey = value; }
        }

        public string AppDataPath
        {
            get { return this.appDataPath; }
            private set { this.appDataPath = value; }
        }

        public string CustomerId
        {
            get { return this.customerId; }
            private set { this.customerId = value; }
        }

        public TerminalMode Mode
        {
            get { return this.mode; }
            private set { this.mode = value; }
        }

        /// <summary>
        /// Stores the values exactly as given with no checks; Load passes null for any element the
        /// file lacks.
        /// </summary>
        public TerminalConfig(string defaultDir, string brandingServer, string brandingKey, string customerID, TerminalMode terminalMode)
        {
            this.AppDataPath = defaultDir;
            this.BrandingServer = brandingServer;
            this.BrandingKey = brandingKey;
            this.CustomerId = customerID;
            this.Mode = terminalMode;
        }

        /// <summary>
        /// True only when the data path and both branding values are non-null and non-empty;
        /// CustomerId and Mode play no part, so a config without a customer id still counts as
        /// configured.
        /// </summary>
        public bool IsConfigured() => 
            ((!string.IsNullOrEmpty(this.AppDataPath) && !string.IsNullOrEmpty(this.BrandingServer)) && !string.IsNullOrEmpty(this.BrandingKey));

        /// <summary>
        /// Values are XML-escaped, so a value containing '&lt;' or '&amp;'
        /// still produces text LoadXml accepts.
        /// </summary>
        public string ToXml()
        {
            // SecurityElement.Escape returns null for a null value, so an unset property is
            // written as an empty element, which Load then reads back as an empty string rather
            // than null.
            StringBuilder builder = new StringBuilder();
            builder.AppendLine("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
            builder.AppendLine("<config>");
            builder.AppendLine("  <appDataPath>" + System.Security.SecurityElement.Escape(this.AppDataPath) + "</appDataPath>");
            builder.AppendLine("  <brendingServer>" + System.Security.SecurityElement.Escape(this.BrandingServer) + "</brendingServer>");
            builder.AppendLine("  <brendingKey>" + System.Security.SecurityElement.Escape(this.BrandingKey) + "</brendingKey>");
            // The mode is written by its enum name, the form Enum.TryParse accepts in Load, and
            // needs no escaping.
            builder.AppendLine(string.Format("  <{0}>{1}</{2}>", "appMode", this.Mode, "appMode"));
            // An empty customer id is left out, and Load then keeps it as null.
            if (!string.IsNullOrEmpty(this.CustomerId))
            {
                builder.AppendLine("  <customer_id>" + System.Security.SecurityElement.Escape(this.CustomerId) + "</customer_id>");
            }
            builder.Append("</config>");
            return builder.ToString();
        }

        public static TerminalConfig Load(string dir, bool isTraderEvolution)
        {
            TerminalConfig config;
            try
            {
                // Every early exit and the catch below return null, and TerminalModeState changes
                // only when the read gets past parsing.
                if (string.IsNullOrEmpty(dir))
                {
                    return null;
                }
                string path = Path.Combine(dir, "config.xml");
                if (!File.Exists(path))
                {
                    return null;
                }
                string decrypted = CryptoHelper.DecryptTripleDes(File.ReadAllText(path), isTraderEvolution, false);
                XmlDocument document = new XmlDocument();
                // With no resolver, the parser fetches nothing that a DTD or entity in the file
                // refers to.
                document.XmlResolver = null;
                document.LoadXml(decrypted);
                // The XmlNodeList indexer returns null when nothing matched, so a document without
                // a config element ends in null rather than an exception.
                XmlNode node = document.GetElementsByTagName("config")[0];
                if (node == null)
                {
                    return null;
                }
                string appDataPath = null;
                string brandingKey = null;
                string brandingServer = null;
                string customerId = null;
                TerminalMode? mode = null;
                // Only direct children of the first config element are read; unknown names are
                // skipped, and when a name repeats, the last one wins.
                for (int i = 0; i < node.ChildNodes.Count; i++)
                {
                    switch (node.ChildNodes[i].Name)
                    {
                        case "brendingKey":
                            brandingKey = node.ChildNodes[i].InnerText;
                            break;

                        case "brendingServer":
                            brandingServer = node.ChildNodes[i].InnerText;
                            break;

                        case "appDataPath":
                            appDataPath = node.ChildNodes[i].InnerText;
                            break;

                        case "customer_id":
                            customerId = node.ChildNodes[i].InnerText;
                            break;

                        case "appMode":
                            TerminalMode parsedMode;
                            // TryParse here is case-sensitive and also accepts a numeric string;
                            // text it rejects leaves mode null, which takes the fallback below
                            // just as a missing element does.
                            if (Enum.TryParse<TerminalMode>(node.ChildNodes[i].InnerText, out parsedMode))
                            {
                                mode = new TerminalMode?(parsedMode);
                            }
                            break;
                    }
                }
                // For example, a file with no appMode and no appDataPath ends in Trade, because
                // IsDealerMode returns false for a null folder.
                if (!mode.HasValue)
                {
                    if (IsDealerMode(appDataPath))
                    {
                        mode = new TerminalMode?(TerminalMode.Dealer);
                    }
                    else
                    {
                        mode = new TerminalMode?(TerminalMode.Trade);
                    }
                }
                // The mode is published before the instance is built, so the shared state changes
                // even if the caller discards the returned config.
                TerminalModeState.SetMode(mode.Value);
                config = new TerminalConfig(appDataPath, brandingServer, brandingKey, customerId, mode.Value);
            }
            catch
            {
                return null;
            }
            return config;
        }

        private static bool IsDealerMode(string dir)
        {
            try
            {
                // Builds AppDataFolder/dir/branddef/dealerTerminalFlag.dat; a null dir makes
                // Path.Combine throw, which the catch turns into false, and a rooted dir replaces
                // AppDataFolder entirely.
                string path = Path.Combine(Path.Combine(Path.Combine(Charting.AppConfig.AppDataFolder, dir), "branddef"), "dealerTerminalFlag.dat");
                if (!File.Exists(path))
                {
                    return false;
                }
                // Surrounding whitespace is ignored, but the match is exact and case-sensitive, so
                // any other content, an empty file included, means not dealer.
                return (File.ReadAllText(path).Trim() == "dealerMode");
            }
            catch
            {
                return false;
            }
        }
    }
}
