/*
 * Stores panel layouts as XML files, reading and writing theme-specific "layout" entries and one
 * shared "common" entry under a "layouts" root. Default and factory files per panel type are
 * resolved by GetLayoutFilePath from the terminal mode, while named layouts live in a per-theme
 * folder listed through the watcher set up in Instance. Readers load a file through GetNodes,
 * which returns the root's matching children and the loaded document. Writers reuse that document,
 * edit or append a node and save it back. Layouts match the current theme by comparing the "theme"
 * attribute, parsed by LayoutInfo, with ThemeManager's current code.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using __nace610bb5dc23c8bbc321a66;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.util;
// The workspace's folder watcher (a file list kept up to date for a folder and pattern).
using FileWatcher = TalnoNor.Workspaces.FileWatcher;

namespace OrderEntry
{
    public partial class LayoutStore
    {
        #region Constants ***************************************************************************
        /// <summary>
        /// Skeleton written to new files: an XML declaration plus an empty root, which GetNodes
        /// reads as a file with zero entries.
        /// </summary>
        public const string EmptyLayoutXml = "<?xml version=\"1.0\"?><layouts xmlns=\"VeldeLix\"></layouts>";

        /// <summary>
        /// Prefixes are joined as prefix.panelType.ttp by GetLayoutFilePath, e.g. "default" and
        /// panel "Ticket" give "default.Ticket.ttp".
        /// </summary>
        public const string DefaultPrefix = "default";  // default layout file name prefix
        public const string FactoryPrefix = "factory";  // factory layout file name prefix

        public const string DealerDefaultPrefix = "dealer.default";  // dealer's default layout file name
        public const string DealerFactoryPrefix = "dealer.factory";  // dealer's layout file name shipped with release 

        public const string PortfolioDefaultPrefix = "portfolio.default"; // portfolio's default layout file name
        public const string PortfolioFactoryPrefix = "portfolio.factory"; // portfolio's layout file name shipped with release 

        private const string RootNodeName = "layouts"; // root node name
        private const string LayoutNodeName = "layout"; // layout node name
        private const string CommonNodeName = "common"; // common node name
        private const string FileExtension = ".ttp";
        /// <summary>
        /// Expands to "*.ttp" and is the pattern the watcher in Instance uses.
        /// </summary>
        private const string FilePattern = "*" + FileExtension;
        #endregion

        #region Properties *************************************************************************
        private static LayoutStore instance;
        public static LayoutStore Instance
        {
            get
            {
                // Migration runs only when the singleton is first created, before any caller can
                // list layouts.
                if (instance == null)
                {
                    instance = new LayoutStore();
                    MigrateLayouts();
                }

                // Runs on every access, so the watched folder is LayoutsDirectory for whichever
                // theme is active at that call.
                directoryWatcher = new FileWatcher(LayoutsDirectory, FilePattern, NotifyFilters.FileName);
                return instance;
            }
        }
        #endregion

        public XmlElement GetDefaultLayout(string panelType)
        {
            // Tries the user's default file first and falls back to the factory file when the
            // default has no common entry or does not exist.
            var ele = FindCommonLayout(panelType, false);
            if (ele == null) ele = FindCommonLayout(panelType, true);

            return ele;
        }

        public XmlElement GetFactoryLayout(string panelType)
        {
            // Despite the name, this first looks for a theme-matching layout in the default file
            // and only then in the factory file.
            var ele = FindLayout(panelType, false);
            if (ele == null) ele = FindLayout(panelType, true);

            return ele;
        }

        public XmlElement GetDefaultLayoutContent(string panelType)
        {
            // Takes the first child of whatever GetDefaultLayout returned, or null when no layout
            // was found.
            return GetDefaultLayout(panelType)?.FirstChild as XmlElement;
        }

        public XmlElement GetFactoryLayoutContent(string panelType)
        {
            return GetFactoryLayout(panelType)?.FirstChild as XmlElement;
        }

        public XmlElement FindLayout(string panelType, bool isFactory)
        {
            XmlDocument xmlDoc;

            if (!isFactory)
            {
                // For the default file the first child of the matching layout is returned;
                // WriteStyle makes the saved style element that single child.
                var comp = GetNodes(GetLayoutFilePath(panelType, true, false), "layout", out xmlDoc);

                for (int i = 0; i < comp.Count; i++)
                {
                    if (new LayoutInfo(comp[i], false).Theme == ThemeManager.GetInstance().GetThemeCode())
                    {
                        return comp[i].FirstChild as XmlElement;
                    }
                }
            }

            {
                // Reached when isFactory is true or the default file held no layout for the
                // current theme; here the layout element itself is returned.
                var comp = GetNodes(GetLayoutFilePath(panelType, false, false), "layout", out xmlDoc);

                for (int i = 0; i < comp.Count; i++)
                {
                    // A layout with no "theme" attribute keeps ThemeCode's zero value, so it
                    // matches only the theme whose code is 0.
                    if (new LayoutInfo(comp[i], false).Theme == ThemeManager.GetInstance().GetThemeCode())
                    {
                        return comp[i] as XmlElement;
                    }
                }
                
            }

            return null;
        }

        public XmlElement FindLayout(string path)
        {
            // Any exception, such as malformed XML or an unparsable attribute, is swallowed and
            // yields null.
            try
            {
                var comp = GetNodes(path, "layout", out var xmlDoc);

                for (int i = 0; i < comp.Count; i++)
                {
                    if (new LayoutInfo(comp[i], false).Theme == ThemeManager.GetInstance().GetThemeCode())
                    {
                        return comp[i] as XmlElement;
                    }
                }
            }
            catch { }

            return null;
        }

        public XmlElement FindCommonLayout(string panelType, bool isFactory)
        {
            // Non-factory requests read the default file (isDefault is the negation of isFactory)
            // and return the common node's first child; factory requests return the common node
            // itself.
            var comp = GetNodes(GetLayoutFilePath(panelType, !isFactory, false), "common", out var xmlDoc);

            if (comp != null && comp.Count > 0)
            {
                if (!isFactory)
                {
                    return comp[0].FirstChild as XmlElement;
                }
                else
                {
                    return comp[0] as XmlElement;
                }
            }

            return null;
        }

        public XmlElement FindCommonLayout(string path)
        {
            try
            {
                var comp = GetNodes(path, "common", out var xmlDoc);

                if (comp != null && comp.Count > 0)
                {
                    // Only the first common node is used if a file holds several.
                    return comp[0] as XmlElement;
                }
            }
            catch { }

            return null;
        }

        public void SaveLayout(string panelType, XmlElement commonXml, XmlElement styleXml)
        {
            // Either part may be null; each is saved on its own, and failures are logged inside
            // SaveCommon and SaveStyle rather than thrown.
            if (commonXml != null)
                SaveCommon(panelType, commonXml);

            if (styleXml != null)
                SaveStyle(panelType, styleXml);
        }

        private static string GetLayoutFilePath(string panelType, bool isDefault, bool createIfNotExist)
        {
            // The directory is created even when only a read path is wanted.
            if (!Directory.Exists(global::Charting.Localization2.DefaultWorkspacesPath))
            {
                Directory.CreateDirectory(global::Charting.Localization2.DefaultWorkspacesPath);
            }

            string fileName;
            // Dealer mode is checked before portfolio mode, so it wins if both flags are set.
            if (TradeHistory.TerminalModeState.IsDealer)
            {
                fileName = isDefault ? DealerDefaultPrefix : DealerFactoryPrefix;
                fileName = fileName + "." + panelType + FileExtension;
                fileName = Path.Combine(global::Charting.Localization2.DefaultWorkspacesPath, fileName);
            }
            else if (TradeHistory.TerminalModeState.IsPortfolioManagement)
            {
                fileName = isDefault ? PortfolioDefaultPrefix : PortfolioFactoryPrefix;
                fileName = fileName + "." + panelType + FileExtension;
                fileName = Path.Combine(global::Charting.Localization2.DefaultWorkspacesPath, fileName);
            }
            else
            {
                fileName = isDefault ? DefaultPrefix : FactoryPrefix;
                fileName = fileName + "." + panelType + FileExtension;
                fileName = Path.Combine(global::Charting.Localization2.DefaultWorkspacesPath, fileName);
            }

            // Only write paths pass createIfNotExist, so reads never create files.
            if (createIfNotExist && !File.Exists(fileName))
            {
                File.WriteAllText(fileName, EmptyLayoutXml);
            }

            return fileName;
        }

        private static void SaveStyle(string panelType, XmlElement layoutXml)
        {
            try
            {
                WriteStyle(GetLayoutFilePath(panelType, true, true), styleXml: layoutXml);
            }
            catch(Exception ex)
            {
                Utils.LogException(ex);
            }
        }
        private static void WriteStyle(string fileName, XmlElement styleXml)
        {
            var comp = GetNodes(fileName, LayoutNodeName, out var xmlDoc);

            // Server time as ticks; LayoutInfo turns this back into a DateTime with new
            // DateTime(ticks).
            string modified = Utils.ServerTime.Ticks.ToString();

            for (int i = 0; i < comp.Count; i++)
            {
                if (new LayoutInfo(comp[i], false).Theme == ThemeManager.GetInstance().GetThemeCode())
                {
                    ((XmlElement)comp[i]).SetAttribute("modified", modified);
                    ((XmlElement)comp[i]).SetAttribute("theme", ((int)ThemeManager.GetInstance().GetThemeCode()).ToString());
                    // Replacing InnerXml makes the style element the layout's only child; the
                    // return stops at the first layout for the current theme.
                    comp[i].InnerXml = styleXml.OuterXml;
                    xmlDoc.Save(fileName);
                    return;
                }
            }

            // No layout for the current theme exists yet, so a new one is appended to the root
            // with the same attributes.
            XmlElement ele = xmlDoc.CreateElement(LayoutNodeName);
            ele.SetAttribute("modified", modified);
            ele.SetAttribute("theme", ((int)ThemeManager.GetInstance().GetThemeCode()).ToString());
            ele.InnerXml = styleXml.OuterXml;

            var node = FindChild(xmlDoc, RootNodeName);
            // If the root is missing the element is not attached, yet the document is still saved.
            if (node != null)
            {
                node.AppendChild(ele);
            }

            xmlDoc.Save(fileName);
        }

        private static void SaveCommon(string panelType, XmlElement commonXml)
        {
            try
            {
                WriteCommon(GetLayoutFilePath(panelType, true, true), commonXml);
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }
        }

        private static void WriteCommon(string file, XmlElement commonXml)
        {
            // Nothing is written when the file is absent; callers create it first, via
            // GetLayoutFilePath or CreateLayout.
            if (File.Exists(file))
            {
                XmlDocument xmlDoc;
                var comp = GetNodes(file, CommonNodeName, out xmlDoc);
                if (comp != null && comp.Count > 0)
                {
                    // An existing common node has its content replaced, while its "modified"
                    // attribute is left as it was.
                    comp[0].InnerXml = commonXml.OuterXml;
                }
                else
                {
                    // have to create new node
                    XmlElement ele = xmlDoc.CreateElement(CommonNodeName);
                    ele.SetAttribute("modified", Utils.ServerTime.Ticks.ToString());
                    ele.InnerXml = commonXml.OuterXml;

                    var node = FindChild(xmlDoc, RootNodeName);
                    if (node != null)
                    {
                        node.AppendChild(ele);
                    }
                }
                xmlDoc.Save(file);
            }
        }

        private static List<XmlNode> GetNodes(string file, string name, out XmlDocument xmlDoc)
        {
            var result = new List<XmlNode>();

            // Stays null when the file is absent, in which case an empty list is returned.
            xmlDoc = null;

            if (File.Exists(file))
            {
                XmlDocument XMLDoc = new XmlDocument();
                XMLDoc.LoadXml(File.ReadAllText(file));

                xmlDoc = XMLDoc;

                // FindChild scans only top-level nodes, passing over the XML declaration to reach
                // the root.
                var node = FindChild(XMLDoc, RootNodeName);
                if (node != null)
                {
                    for (int i = 0; i < node.ChildNodes.Count; i++)
                    {
                        // Matches on the qualified name only, so nodes in the "VeldeLix" default
                        // namespace still match "layout" and "common".
                        if (node.ChildNodes[i].Name == name)
                        {
                            result.Add(node.ChildNodes[i]);
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the first top-level node whose qualified name equals the given name, or null.
        /// </summary>
        private static XmlNode FindChild(XmlDocument doc, string name)
        {
            for (var i = 0; i < doc.ChildNodes.Count; i++)
            {
                if (doc.ChildNodes[i].Name == name)
                {
                    return doc.ChildNodes[i];
                }
            }

            return null;
        }

        public List<LayoutEntry> LayoutEntries
        {
            get
            {
                var list = new List<LayoutEntry>();

                // Entries come from the watcher's current file list for the active theme folder.
                foreach (string file in directoryWatcher.GetFilePaths())
                {
                    string name = Path.GetFileNameWithoutExtension(file);
                    var info = new LayoutEntry(name, file);
                    list.Add(info);
                }

                // Sorted by name with string.CompareTo, which is culture-sensitive rather than
                // ordinal.
                list.Sort((x, y) => { return x.Name.CompareTo(y.Name); });

                return list;
            }
        }

        /// <summary>
        /// fileName has no extension; ".ttp" is appended and the file is placed in the active
        /// theme's folder.
        /// </summary>
        public void CreateLayout(string fileName, XmlElement commonXml, XmlElement styleXml)
        {
            try
            {
                string file = Path.Combine(LayoutsDirectory, fileName + FileExtension);

                // Any existing file of that name is overwritten with the empty skeleton before the
                // parts are written.
                File.WriteAllText(file, EmptyLayoutXml);

                if (commonXml != null)
                    WriteCommon(file, commonXml);

                if (styleXml != null)
                    WriteStyle(file, styleXml);
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }
        }

        private static void MigrateLayouts()
        {
            string path = Charting.AppConfig.LayoutsFolder;

            // Loose .ttp files in the layouts root are moved into a "dark" subfolder, the
            // per-theme layout used by LayoutsDirectory.
            string dir = Path.Combine(path, "dark");

            // CreateDirectory does nothing when the folder already exists.
            Directory.CreateDirectory(dir);

            var files = Directory.GetFiles(path, "*.ttp");
            try
            {
                foreach (string file in files)
                {
                    // File.Move throws if the target exists; the loop then stops and the remaining
                    // files stay where they were.
                    File.Move(file, Path.Combine(dir, Path.GetFileName(file)));
                }
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }
        }

        public void DeleteLayout(string fileName)
        {
            try
            {
                string file = Path.Combine(LayoutsDirectory, fileName + FileExtension);
                // A missing file is not an error; the call simply does nothing.
                if (File.Exists(file)) File.Delete(file);
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }
        }

        /// <summary>
        /// Note the argument order: the new name comes first.
        /// </summary>
        public void RenameLayout(string newName, string oldName)
        {
            try
            {
                string sourceFilePath = Path.Combine(LayoutsDirectory, oldName + FileExtension);
                string destinationFilePath = Path.Combine(LayoutsDirectory, newName + FileExtension);

                if (File.Exists(sourceFilePath))
                {
                    // File.Move throws if a layout with the new name already exists; that
                    // exception is logged and the old file is kept.
                    File.Move(sourceFilePath, destinationFilePath);
                }
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }
        }


        /// <summary>
        /// Layouts are kept per theme, in a subfolder named after the active theme.
        /// </summary>
        private static string LayoutsDirectory => Path.Combine(Charting.AppConfig.LayoutsFolder, ThemeManager.GetInstance().ActiveTheme.Name);
    }

    /// <summary>
    /// Metadata parsed from a layout node's attributes; absent attributes leave Modified at
    /// DateTime.MinValue and Theme at its zero value.
    /// </summary>
    public class LayoutInfo
    {
        public DateTime Modified;
        public bool IsFactory;
        public ThemeCode Theme;

        public LayoutInfo(XmlNode layoutNode, bool isFactory)
        {
            Load(layoutNode, this);
            IsFactory = isFactory;
        }

        private static void Load(XmlNode layoutNode, LayoutInfo info)
        {
            if (layoutNode.Attributes["modified"] != null)
            {
                // long.Parse throws on a non-numeric value, so a malformed attribute makes the
                // constructor throw.
                info.Modified = new DateTime(long.Parse(layoutNode.Attributes["modified"].Value));
            }

            if (layoutNode.Attributes["theme"] != null)
            {
                info.Theme = (ThemeCode)int.Parse(layoutNode.Attributes["theme"].Value);
            }
        }
    }

    /// <summary>
    /// Pairs a layout's display name, its file name without extension, with its full path.
    /// </summary>
    public struct LayoutEntry
    {
        public string Name;
        public string Path;

        public LayoutEntry(string name, string path)
        {
            Name = name;
            Path = path;
        }
    }
}
