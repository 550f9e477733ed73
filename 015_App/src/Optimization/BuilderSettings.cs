using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using AccountPerformance;
using Bindings2;
using com.TalnoNor.Trading.util;
using ProjectModel;
using ProjectWizard;
using Resources;
using Runtime.Shared;
using ScriptCompilerServices.NET;
using ScriptPlatform;
using TableItems;

namespace Optimization
{
    using IPlatformSpecific = Scripting2.IScriptHost;
    using IProjectInfo = App.Scripting.IModuleInfo;
    using IEditableProjectInfo = App.Scripting.IProjectInfo;
    using IScriptInformer = Trading.Platform.BuildSettings;
    internal class BuilderSettings : IPropertyProvider, IScriptInformer
    {
        private readonly Dictionary<ProjectType, string> outputDirectories;
        private string instanceId;
        private string entryDirectory;
        private string lastFolder;
        private string lastProject;
        private bool addScriptDataToWatch;
        private bool useFolding;
        private string favoriteFunctions;
        private int maxRecentItems;
        private FrameworkVersion frameworkVersion;
        private string pcmMethod;
        private Font font;
        private EncodingInfo[] encodings;
        private EncodingInfo defaultEncoding;
        private bool stopOnException;
        private bool profileEnabled;

        internal BuilderSettings()
        {
            outputDirectories = new Dictionary<ProjectType, string>();

            Assembly entryAssembly = Assembly.GetEntryAssembly();
            if (entryAssembly != null)
                entryDirectory = Path.GetDirectoryName(entryAssembly.Location);

            outputDirectories[ProjectType.Indicator] = ProjectPaths.MyScriptsIndicatorsFolder;
            outputDirectories[ProjectType.Strategy] = ProjectPaths.MyScriptsStrategiesFolder;
            // The program's other project types (macros, packages, custom columns) build into
            // their own folders under My scripts (ProjectPaths.GetProjectFolder).
            outputDirectories[ProjectType.Macros] = ProjectPaths.GetProjectFolder(ProjectType.Macros);
            outputDirectories[ProjectType.Package] = ProjectPaths.GetProjectFolder(ProjectType.Package);
            outputDirectories[ProjectType.CustomColumn] = ProjectPaths.GetProjectFolder(ProjectType.CustomColumn);

            instanceId = ProjectPaths.AppDataAppFolder;
            maxRecentItems = 10;
            favoriteFunctions = "";
            useFolding = true;
            pcmMethod = "ZIP";
            frameworkVersion = FrameworkVersion.v40;
            Font = new Font("Consolas", 13, FontStyle.Regular, GraphicsUnit.Pixel, 1);

            List<string> prefferedEncodingsInOrder = new List<string> {"utf-8", "utf-7",
                "ASMO-708", "DOS-720", "iso-8859-6", "windows-1256", // arabic
                "iso-8859-4", "windows-1257", // baltic
                "ibm852", "iso-8859-2", "windows-1250", // central europe
                "GB18030", "hz-gb-2312", // simplified chinese
                "big5", // traditional chinese
                "cp866", "iso-8859-5", "koi8-r", "koi8-u", "windows-1251", // cyrillic
                "iso-8859-7", "windows-1253", // greek
                "DOS-862", "iso-8859-8-i", "iso-8859-8", "windows-1255", // hebrew
                "euc-jp", "iso-2022-jp", "csISO2022JP", "shift_jis", // japanese
                "ks_c_5601-1987", "euc-kr", "iso-2022-kr", // korean
                "iso-8859-3", // latin 3
                "windows-874", // thai
                "windows-1254", // turkish
                "windows-1258", // vietnamese
                "Windows-1252"}; // ansi latin 1

            EncodingInfo[] allEncodings = Encoding.GetEncodings();
            // Encodings keep the order of the preferred list, not the order Encoding.GetEncodings
            // returns; names the platform does not know are dropped silently, so the array can be
            // shorter than the list.
            encodings = prefferedEncodingsInOrder.Select(y =>
                                                                  allEncodings.Where(x => x.Name == y).FirstOrDefault()
                                                                  ).Where(x => x != null).ToArray();

            // Fallback chain: UTF-8 first, then the system ANSI code page, then the first
            // surviving entry. encodings[0] throws if none of the preferred names exist on the
            // machine.
            defaultEncoding = encodings.Where(x => x.Name == Encoding.UTF8.BodyName).FirstOrDefault();
            if (defaultEncoding == null)
            {
                defaultEncoding = encodings.Where(x => x.Name == Encoding.Default.BodyName).FirstOrDefault();
            }
            if (defaultEncoding == null)
            {
                defaultEncoding = encodings[0];
            }
        }

        public static string PeriodToLabel(ModellingScheme algoType)
        {
            switch (algoType)
            {
                case ModellingScheme.ALTSpan1mClose:
                    // Labels use non-breaking spaces (U+00A0), so ParsePeriod and PeriodToFormat
                    // must compare against the same characters; a plain space falls through to the
                    // default case.
                    return "1m\u00A0-\u00A0Close";
                case ModellingScheme.ALTSpan1mOpen:
                    return "1m\u00A0-\u00A0Open";
                case ModellingScheme.ALTSpan1mHLCO:
                    return "1m\u00A0-\u00A0O\u00A0H\u00A0L\u00A0C";
                case ModellingScheme.ALTSpan1DClose:
                    return "1D\u00A0-\u00A0Close";
                case ModellingScheme.ALTSpan1DOpen:
                    return "1D\u00A0-\u00A0Open";
                case ModellingScheme.ALTSpan1DHLCO:
                    return "1D\u00A0-\u00A0O\u00A0H\u00A0L\u00A0C";
                case ModellingScheme.ALTSpanTick:
                    return "Tick";
                default:
                    // Unknown schemes show as the 1m OHLC label, matching the default in
                    // ParsePeriod, so a label and parse round trip never fails.
                    return "1m\u00A0-\u00A0O\u00A0H\u00A0L\u00A0C";
            }
        }

        public static ModellingScheme ParsePeriod(string val)
        {
            switch (val)
            {
                case "1m\u00A0-\u00A0Close":
                    return ModellingScheme.ALTSpan1mClose;
                case "1m\u00A0-\u00A0Open":
                    return ModellingScheme.ALTSpan1mOpen;
                case "1m\u00A0-\u00A0O\u00A0H\u00A0L\u00A0C":
                    return ModellingScheme.ALTSpan1mHLCO;
                case "1D\u00A0-\u00A0Close":
                    return ModellingScheme.ALTSpan1DClose;
                case "1D\u00A0-\u00A0Open":
                    return ModellingScheme.ALTSpan1DOpen;
                case "1D\u00A0-\u00A0O\u00A0H\u00A0L\u00A0C":
                    return ModellingScheme.ALTSpan1DHLCO;
                case "Tick":
                    return ModellingScheme.ALTSpanTick;
                default:
                    // Any unrecognised label, including null, maps to 1m OHLC instead of throwing.
                    return ModellingScheme.ALTSpan1mHLCO;
            }
        }

        public static string PeriodToFormat(string val)
        {
            switch (val)
            {
                case "1m\u00A0-\u00A0Close":
                    return "C";
                case "1m\u00A0-\u00A0Open":
                    return "O";
                case "1m\u00A0-\u00A0O\u00A0H\u00A0L\u00A0C":
                    return "O H L C";
                // These two labels have no matching case in PeriodToLabel or ParsePeriod, so they
                // only match text that came from somewhere else.
                case "1m\u00A0-\u00A0O\u00A0H\u00A0M\u00A0L\u00A0C":
                    return "O H M L C";
                case "1m\u00A0-\u00A0O\u00A0OH/2\u00A0H\u00A0HL/2\u00A0L\u00A0LC/2\u00A0C":
                    return "O OH/2 H HL/2 L LC/2 C";
                case "1D\u00A0-\u00A0Close":
                    return "C";
                case "1D\u00A0-\u00A0Open":
                    return "O";
                case "1D\u00A0-\u00A0O\u00A0H\u00A0L\u00A0C":
                    return "O H L C";
                case "Tick":
                    return "C";
                default:
                    return "O H L C";
            }
        }

        public static int RangeToDays(RangeType range)
        {
            switch (range)
            {
                case RangeType.ATTRange1:
                    return 1;
                case RangeType.ATTRange3:
                    return 3;
                case RangeType.ATTRange5:
                    return 5;
                case RangeType.ATTRange10:
                    return 10;
                case RangeType.ATTRange15:
                    return 15;
                case RangeType.ATTRange20:
                    return 20;
                case RangeType.ATTRange30:
                    return 30;
                case RangeType.ATTRange60:
                    return 60;
                case RangeType.ATTRange90:
                    return 90;
                case RangeType.ATTRange180:
                    return 180;
                case RangeType.ATTRange365:
                    return 365;
                case RangeType.ATTRange1825:
                    return 1825;
                case RangeType.ATTRange3650:
                    return 3650;
                default:
                    // Unlisted range values give 0 days; callers must treat 0 as having no range.
                    return 0;
            }
        }

        public string GetAbstractPath(string path)
        {
            return Utils.CollapsePath(path);
        }

        public string GetRealPath(string path)
        {
            return Utils.ResolvePath(path);
        }

        public string GetOutputDirectory(ProjectType projectType)
        {
            // Project types without a registered folder fall back to the executable's folder,
            // which is null when there is no entry assembly.
            if (!outputDirectories.ContainsKey(projectType))
                return entryDirectory;

            return outputDirectories[projectType];
        }

        internal void SetOutputDirectory(ProjectType projectType, string path)
        {
            // Failure to create the folder is ignored, and the path is stored anyway, so the
            // stored folder may not exist.
            if (!Directory.Exists(path))
            {
                try
                {
                    Directory.CreateDirectory(path);
                }
                catch (Exception)
                {
                    // ignored
                }
            }

            outputDirectories[projectType] = path;
        }

        public void Log(string s)
        {
            Utils.Log(s);
        }

        internal string EntryDirectory
        {
            get { return entryDirectory; }
        }

        internal string LastFolder
        {
            get { return lastFolder; }
            set { lastFolder = value; }
        }

        /// <summary>
        /// The folder whose numbered copies of scripts (name.cs.1, ...) the script explorer lists as backups. The builder
        /// writes no backups itself and sets none, so by default no folder is one.
        /// </summary>
        internal string BackupDirectory { get; set; }

        internal string LastProject
        {
            get { return lastProject; }
            set { lastProject = value; }
        }

        internal bool AddScriptDataToWatch
        {
            get { return addScriptDataToWatch; }
        }


        public bool UseFolding
        {
            get
            {
                return useFolding;
            }

            set
            {
                useFolding = value;
            }
        }

        public string FavoriteFunctions
        {
            get { return favoriteFunctions; }
            set { favoriteFunctions = value; }
        }

        internal int HistoryLength
        {
            get
            {
                return maxRecentItems;
            }

            set
            {
                // Negative values are ignored and keep the previous length; 0 is accepted.
                if (value < 0)
                    return;

                maxRecentItems = value;
            }
        }

        internal static string ShortenPath(string origFileName, int length)
        {
            string sep = "\\";
            string fn = origFileName;

            // Drops one leading path segment per pass until the text fits in length minus three,
            // keeping room for the "..." that may be added later. Example: "C:\a\bb\file.txt" with
            // length 12 loses "\a", then "\bb", giving "C:\file.txt".
            while (fn.Length > length - 3)
            {
                int sepFirst = fn.IndexOf(sep);
                int sepSecond = fn.IndexOf(sep, sepFirst + 1);

                // Stops when fewer than two separators remain, so a single long file name is
                // returned longer than requested rather than being cut.
                if (sepFirst == -1 || sepSecond == -1)
                    break;

                // The separator after the removed segment stays in place, so the string always
                // keeps a separator at the cut point.
                fn = fn.Remove(sepFirst, sepSecond - sepFirst);
            }

            // add triple dot if the string has been abbreviated
            if (fn != origFileName)
                fn = fn.Replace(":" + sep, ":" + sep + "..." + sep);

            return fn;
        }

        #region IPropertyProvider Members

        public ArrayList Properties
        {
            get
            {
                ArrayList propList = new ArrayList();
                PropertyItem prop = null;
                string cat = "property.Scripts";

                prop = new PropertyItem("builder.LastProject", lastProject, 17, "property.hidden");
                propList.Add(prop);

                prop = new PropertyItem("builder.LastFolder", lastFolder, 170, "property.hidden");
                prop.SelectorType = FileFolderSelectorType.Folder;
                propList.Add(prop);

                prop = new PropertyItem("property.builder.UseFolding", useFolding, 4, "property.hidden");
                propList.Add(prop);

                // The debugging options are only offered in debug mode (Utils.IsDebug); callBack
                // still accepts them whenever they are present.
                if (Utils.IsDebug)
                {
                    prop = new PropertyItem("builder.AddScriptDataToWatch", addScriptDataToWatch, 4, cat);
                    prop.SortIndex = 101;
                    propList.Add(prop);

                    prop = new PropertyItem("builder.StopOnException", stopOnException, 4, cat);
                    prop.SortIndex = 102;
                    propList.Add(prop);

                    // View log: whether the strategies write their trade actions to their journals
                    // (the program's strategy flag, Indicators.CustomColumnFactory.IsLogEnabled).
                    prop = new PropertyItem("property.builder.ViewLog", Indicators.CustomColumnFactory.IsLogEnabled, 4, cat);
                    prop.SortIndex = 106;
                    propList.Add(prop);
                }

                prop = new PropertyItem("builder.FavoriteFunctions", favoriteFunctions, 3, "property.hidden");
                propList.Add(prop);

                // Project-creation defaults are stored as hidden builder properties, so they are
                // saved and restored with these settings.
                propList.Add(new PropertyItem("builder.LastAuthor", CreateProjectForm.Author, 3, "property.hidden"));
                propList.Add(new PropertyItem("builder.LastComment", CreateProjectForm.Comments, 3, "property.hidden"));
                propList.Add(new PropertyItem("builder.LastCompany", CreateProjectForm.Company, 3, "property.hidden"));
                propList.Add(new PropertyItem("builder.LastCopyright", CreateProjectForm.Copyright, 3, "property.hidden"));

                return propList;
            }
        }

        public void callBack(ArrayList v)
        {
            // The instance id is read again before values are applied, so it follows the current
            // paths rather than the one from construction.
            instanceId = ProjectPaths.AppDataAppFolder;

            foreach (PropertyItem p in v)
            {
                switch (p.Name)
                {
                    case "builder.LastProject":
                        // Each value is cast to the type it was published with in Properties; a
                        // changed type in stored data throws InvalidCastException here.
                        lastProject = (String)p.Value;
                        break;

                    case "builder.LastFolder":
                        lastFolder = (String)p.Value;
                        break;

                    case "property.builder.UseFolding":
                        UseFolding = (bool)p.Value;
                        break;

                    case "builder.AddScriptDataToWatch":
                        addScriptDataToWatch = (bool)p.Value;
                        break;

                    case "builder.FavoriteFunctions":
                        // ToString is used instead of a cast, so this entry accepts any non-null
                        // value but throws on null.
                        favoriteFunctions = p.Value.ToString();
                        break;

                    case "builder.LastAuthor":
                        CreateProjectForm.Author = (String)p.Value;
                        break;

                    case "builder.LastComment":
                        CreateProjectForm.Comments = (String)p.Value;
                        break;

                    case "builder.LastCompany":
                        CreateProjectForm.Company = (String)p.Value;
                        break;

                    case "builder.LastCopyright":
                        CreateProjectForm.Copyright = (String)p.Value;
                        break;
                    case "builder.StopOnException":
                        stopOnException = (bool)p.Value;
                        break;

                    case "property.builder.ViewLog":
                        Indicators.CustomColumnFactory.IsLogEnabled = (bool)p.Value;
                        break;
                }
            }
        }

        #endregion
        public FrameworkVersion FrameworkVersion
        {
            get
            {
                return frameworkVersion;
            }
        }

        internal static bool ReadProjectInfo(IProjectInfo getInfo, IEditableProjectInfo setInfo)
        {
            ArrayList pp = new ArrayList();
            PropertyItem prop = null;

            prop = new PropertyItem("Name", getInfo.Name, 3, "property.appearance");
            prop.SetSummary(Charting.Localization2.Translate("builder.mainform.name"));
            pp.Add(prop);
            prop = new PropertyItem("Version", getInfo.Version, 3, "property.appearance");
            prop.SetSummary(Charting.Localization2.Translate("builder.mainform.version"));
            pp.Add(prop);
            prop = new PropertyItem("property.Author", getInfo.Author, 3, "property.appearance");
            prop.SetSummary(Charting.Localization2.Translate("builder.mainform.author"));
            pp.Add(prop);
            prop = new PropertyItem("property.Company", getInfo.Company, 3, "property.appearance");
            prop.SetSummary(Charting.Localization2.Translate("builder.mainform.company"));
            pp.Add(prop);
            prop = new PropertyItem("Comments", getInfo.Comments, 3, "property.appearance");
            prop.SetSummary(Charting.Localization2.Translate("builder.mainform.comments"));
            pp.Add(prop);
            prop = new PropertyItem("Copyright", getInfo.Copyright, 3, "property.appearance");
            prop.SetSummary(Charting.Localization2.Translate("builder.mainform.copyrights"));
            pp.Add(prop);
            PropertyBag pe = new PropertyBag(pp);

            // The program's settings dialog (PropertiesForm, modal; Normal: the changes are applied
            // on OK). Values are copied back only when the editor is confirmed; on cancel setInfo
            // is left untouched and false is returned.
            if (App.Binding.PropertiesForm.ShowModal(new ControlLayout.ButtonBarInfo(pp, pe, ControlLayout.FormMode.Normal)))
            {
                foreach (PropertyItem v in pe.Properties)
                {
                    switch (v.Name)
                    {
                        // Each field shown in the editor is written back by its name.
                        case "Name":
                            setInfo.Name = (string)v.Value;
                            break;

                        case "Version":
                            setInfo.Version = (string)v.Value;
                            break;

                        case "property.Author":
                            setInfo.Author = (string)v.Value;
                            break;

                        case "property.Company":
                            setInfo.Company = (string)v.Value;
                            break;

                        case "Comments":
                            setInfo.Comments = (string)v.Value;
                            break;

                        case "Copyright":
                            setInfo.Copyright = (string)v.Value;
                            break;
                    }
                }
                return true;
            }
            return false;
        }

        public string PCMMethod
        {
            get
            {
                return pcmMethod;
            }

            set
            {
                pcmMethod = value;
            }
        }

        public string PATH_PROGRAM_FOLDER
        {
            get
            {
                return "[%PROGRAM%]";
            }
        }

        public string PATH_APPLICATION_DATA_SCRIPTS
        {
            get
            {
                return "[%APP_DATA%]\\Scripts";
            }
        }

        public string PATH_MY_SCRIPTS
        {
            get
            {
                return ProjectPaths.MyScriptsFolder;
            }
        }

        public object GetCSharpClass()
        {
            return new Runtime.Script.CSharpScript();
        }

        public IPlatformSpecific GetPlatformClass()
        {
            // The program's platform functions for scripts (account, orders, quotes): a fresh
            // proxy with no running script, read by the builder for its function catalog.
            return new Indicators.VendorScriptProxy();
        }

        public Font Font
        {
            get { return font; }
            private set { font = value; }
        }

        internal static string EncodingDisplayName(EncodingInfo encoding)
        {
            // Display names are also the lookup key in FindEncodingByDisplayName, so any change in
            // this format must be made in both places.
            return $"{encoding.DisplayName} ({encoding.Name})";
        }

        /// <summary>The same name for an Encoding (a module's own): its EncodingName and WebName are the info's DisplayName and Name.</summary>
        internal static string EncodingDisplayName(Encoding encoding)
        {
            return $"{encoding.EncodingName} ({encoding.WebName})";
        }

        public List<string> GetEncodingNames()
        {
            return encodings.Select(x => EncodingDisplayName(x)).ToList();
        }

        public EncodingInfo FindEncodingByDisplayName(string name)
        {
            // Returns null when no display name matches.
            return encodings.Where(x => EncodingDisplayName(x) == name).FirstOrDefault();
        }

        public EncodingInfo DefaultEncoding
        {
            get => defaultEncoding;
            set
            {
                // The event fires only on a real change, and before the field is updated, so
                // handlers still see the old value through DefaultEncoding.
                if (defaultEncoding == value)
                {
                    return;
                }

                EncodingChanging?.Invoke(value);
                defaultEncoding = value;
            }
        }

        public event Action<EncodingInfo> EncodingChanging;

        public bool StopOnException
        {
            get { return stopOnException; }
            set { stopOnException = value; }
        }

        /// <summary>
        /// The connection settings the tester's connections take: those the terminal's server gave
        /// its data cache (the chart periods and history types it allows), in the form a connection
        /// hands them to a data cache. Null while the terminal has no data cache.
        /// </summary>
        internal Hashtable ConnectionSettings
        {
            get
            {
                var source = TradeHistory.TradeApplication.Instance?.TradeManager?.DCache;
                if (source == null)
                    return null;
                Hashtable settings = source.AllowedPeriods.ToHashtable();
                settings["AllowedHistoryTypes"] = new List<int>(source.AllowedHistoryTypeIds);
                return settings;
            }
        }

        public bool ProfileEnabled
        {
            get { return profileEnabled; }
            set { profileEnabled = value; }
        }

        private string GetFrameworkString(FrameworkVersion version)
        {
            if (version == FrameworkVersion.v40)
            {
                // v40 is written as the combined text "v40-v45"; GetFrameworkVersion maps that
                // text back, so the two must stay in step.
                return "v40-v45";
            }
            else
            {
                return version.ToString();
            }
        }

        private FrameworkVersion GetFrameworkVersion(string version)
        {
            if (version == "v40-v45")
            {
                return FrameworkVersion.v40;
            }
            else
            {
                // Other values are parsed ignoring case; unknown text throws ArgumentException.
                return (FrameworkVersion)Enum.Parse(typeof(FrameworkVersion), version, true);
            }
        }
    }
}
