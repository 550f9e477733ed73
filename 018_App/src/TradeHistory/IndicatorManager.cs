/*
 * Keeps a registry of script projects grouped by type, finds entries by key, base name, file name,
 * visible name or original path, and turns them into runnable indicator objects. Lookups read the
 * inherited per-type tables in itemsByType, keyed by the type's enum name. The Load methods pass
 * the found entry to the private LoadIndicator, which builds the object from the entry's document
 * and then applies line and window settings from its description XML through
 * LoadIndicatorSettings. The constructor registers library and script folders and, unless told not
 * to, starts file watchers on the script folders. Watcher callbacks drop entries for deleted
 * files, reload created or changed files through the inherited LoadFile, and report the outcome
 * through the IndicatorChanged, IndicatorCreated and IndicatorDeleted events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using com.TalnoNor.Trading.util;
using Bytecode;
using ProjectModel;
using ScriptHosting;
using Charting;
using Indicators;
using Runtime.Script;
using Runtime.Shared;

namespace TradeHistory
{
    /// <summary>
    /// Registry specialised for indicators: plain overloads default to ProjectType.Indicator, and
    /// GetItem returns a loaded indicator object rather than the raw registry entry.
    /// </summary>
    public class IndicatorManager : ProjectRegistry
    {
        /// <summary>
        /// Only Indicator names, sorted by the GetNamesOfType override below.
        /// </summary>
        public override string[] AllNames
        {
            get
            {
                return GetNamesOfType(ProjectType.Indicator);
            }
        }

        /// <summary>
        /// Turns a full path into one relative to pathToRemove; when the prefix is not found, the
        /// file name is kept and only leading backslashes are stripped.
        /// </summary>
        public static string RemovePathPrefix(string fileName, string pathToRemove)
        {
            string text;
            // The test uses current-culture, case-insensitive matching and succeeds wherever the
            // text occurs; the removal then drops the first pathToRemove.Length characters.
            // Example: "C:\Scripts\ma.pcm" with "c:\scripts" becomes "\ma.pcm", and the trim below
            // makes it "ma.pcm".
            if (fileName.IndexOf(pathToRemove, StringComparison.CurrentCultureIgnoreCase) > -1)
            {
                text = fileName.Remove(0, pathToRemove.Length);
            }
            else
            {
                text = fileName;
            }
            // Only backslashes are trimmed, so a path using forward slashes keeps its leading
            // separator.
            text = text.TrimStart(new char[]
            {
                '\\'
            });
            return text;
        }

        /// <summary>
        /// Copies per-line drawing settings from the project's description XML onto the indicator,
        /// then lets a C# script add its levels.
        /// </summary>
        public static ScriptIndicator LoadIndicatorSettings(XmlDocument xmlDoc, ScriptIndicator scriptIndicator)
        {
            object obj = ProjectRegistry.GetXmlValue(xmlDoc, "linesCount", true);
            if (obj != null)
            {
                // int.Parse is not guarded here, so a non-numeric count throws out of the method.
                // LinesCount is set before the loop, and the per-line arrays are then written at
                // indices 0 to num-1.
                int num = int.Parse((string)obj);
                scriptIndicator.LinesCount = num;
                // XML keys are 1-based while the arrays are 0-based: for example, "line2.Color"
                // goes to index 1. A key that is absent leaves that slot at its current value.
                for (int i = 1; i <= num; i++)
                {
                    obj = ProjectRegistry.GetXmlValue(xmlDoc, "line" + i.ToString() + ".Name", true);
                    if (obj != null)
                    {
                        scriptIndicator.LineNames[i - 1] = (string)obj;
                    }
                    obj = ProjectRegistry.GetXmlValue(xmlDoc, "line" + i.ToString() + ".Color", true);
                    if (obj != null)
                    {
                        scriptIndicator.SetLineColor(i - 1, int.Parse((string)obj));
                    }
                    obj = ProjectRegistry.GetXmlValue(xmlDoc, "line" + i.ToString() + ".Style", true);
                    if (obj != null)
                    {
                        scriptIndicator.LineStyles[i - 1] = int.Parse((string)obj);
                    }
                    obj = ProjectRegistry.GetXmlValue(xmlDoc, "line" + i.ToString() + ".Width", true);
                    if (obj != null)
                    {
                        scriptIndicator.SetLineWidth(i - 1, int.Parse((string)obj));
                    }
                    obj = ProjectRegistry.GetXmlValue(xmlDoc, "line" + i.ToString() + ".Symbol", true);
                    if (obj != null)
                    {
                        scriptIndicator.LineArrowCode[i - 1] = int.Parse((string)obj);
                    }
                    obj = ProjectRegistry.GetXmlValue(xmlDoc, "line" + i.ToString() + ".Visible", true);
                    if (obj != null)
                    {
                        scriptIndicator.ShowLines[i - 1] = bool.Parse((string)obj);
                    }
                }
                // separateWindow is read only inside this block, so it is ignored when linesCount
                // is missing.
                obj = ProjectRegistry.GetXmlValue(xmlDoc, "separateWindow", true);
                if (obj != null)
                {
                    scriptIndicator.SeparateWindow = bool.Parse((string)obj);
                }
            }
            // Runs even when no line settings were found. Failures are logged and swallowed, so
            // the caller still gets the indicator.
            try
            {
                CSharpIndicator csharpIndicator = scriptIndicator.Script as CSharpIndicator;
                if (csharpIndicator != null)
                {
                    csharpIndicator.PopulateLevels(scriptIndicator);
                }
            }
            catch (System.Exception ex)
            {
                Utils.LogException(ex);
            }
            // Returns the same instance that was passed in, now modified; callers may ignore the
            // return value.
            return scriptIndicator;
        }

        /// <summary>
        /// Returns the registry entry itself, not a loaded indicator; a null key gives null without
        /// touching the tables.
        /// </summary>
        public ProjectEntry FindByKey(string key, ProjectType projectType)
        {
            if (key == null)
            {
                return null;
            }
            // Calls base.GetItem on purpose, bypassing this class's override, which would load the
            // script and handle the built-in sentinel keys.
            return (ProjectEntry)base.GetItem(key, projectType);
        }

        public ProjectEntry FindByKey(string key)
        {
            return this.FindByKey(key, ProjectType.Indicator);
        }

        /// <summary>
        /// Linear search of one type's table by BaseName.
        /// </summary>
        public ProjectEntry FindByName(string name, ProjectType projectType)
        {
            string key = projectType.ToString();
            Hashtable hashtable = (Hashtable)this.itemsByType[key];
            if (hashtable == null)
            {
                return null;
            }
            // Values are copied to an array first, so the loop works on a snapshot of the table.
            ProjectEntry[] array = new ProjectEntry[hashtable.Count];
            hashtable.Values.CopyTo(array, 0);
            ProjectEntry[] array2 = array;
            for (int i = 0; i < array2.Length; i++)
            {
                ProjectEntry entry = array2[i];
                // Case-sensitive equality. If two entries share a name, the first one met in
                // hashtable order is returned, and that order is not defined.
                if (name == entry.BaseName)
                {
                    return entry;
                }
            }
            return null;
        }

        public ProjectEntry FindByName(string name)
        {
            return this.FindByName(name, ProjectType.Indicator);
        }

        /// <summary>
        /// Matches the file name without its extension. For example, "RSI" matches an entry whose
        /// FileName is "...\RSI.pcm".
        /// </summary>
        public ProjectEntry FindByFileName(string name, ProjectType projectType)
        {
            string key = projectType.ToString();
            Hashtable hashtable = (Hashtable)this.itemsByType[key];
            if (hashtable == null)
            {
                return null;
            }
            ProjectEntry[] array = new ProjectEntry[hashtable.Count];
            hashtable.Values.CopyTo(array, 0);
            ProjectEntry[] array2 = array;
            for (int i = 0; i < array2.Length; i++)
            {
                ProjectEntry entry = array2[i];
                string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(entry.FileName);
                // Custom columns may also be matched by ProjectName; other types match only on the
                // file name.
                if (name == fileNameWithoutExtension || (entry.ProjectName == name && projectType == ProjectType.CustomColumn))
                {
                    return entry;
                }
            }
            return null;
        }

        /// <summary>
        /// Searches by the entry's VisibleName.
        /// </summary>
        public ProjectEntry FindByComment(string comment, ProjectType projectType)
        {
            string key = projectType.ToString();
            Hashtable hashtable = (Hashtable)this.itemsByType[key];
            if (hashtable == null)
            {
                return null;
            }
            ProjectEntry[] array = new ProjectEntry[hashtable.Count];
            hashtable.Values.CopyTo(array, 0);
            foreach (ProjectEntry entry in array)
            {
                Path.GetFileNameWithoutExtension(entry.FileName);
                if (comment == entry.VisibleName)
                {
                    return entry;
                }
            }
            return null;
        }

        /// <summary>
        /// Resolves a key to a ready indicator object: either a built-in instance or a script
        /// loaded from its registry entry.
        /// </summary>
        public override object GetItem(string key, ProjectType projectType)
        {
            if (string.IsNullOrEmpty(key))
            {
                return null;
            }
            // Sentinel keys are checked before any table lookup and return a fresh built-in
            // indicator on every call, whatever projectType is.
            if (key == "$$MainPriceIndicator$$")
            {
                return new MainPriceIndicator();
            }
            if (key == "$$ValueIndicator$$")
            {
                return new ValueIndicator();
            }
            // Table indicators are registered under the Indicator table, so they are looked up
            // there and only built differently in LoadIndicator.
            ProjectEntry entry = (ProjectEntry)base.GetItem(key, (projectType == ProjectType.TableIndicator) ? ProjectType.Indicator : projectType);
            if (entry == null)
            {
                return null;
            }
            return this.LoadIndicator(entry, projectType);
        }

        public override object GetItem(string key)
        {
            return this.GetItem(key, ProjectType.Indicator);
        }

        /// <summary>
        /// Checks every type table in turn through the inherited FindItem and returns the first
        /// hit; when a key exists in several tables, the table order decides.
        /// </summary>
        public object LookupInAllTypes(string key)
        {
            foreach (Hashtable hashtable in this.itemsByType.Values)
            {
                object obj = this.FindItem(hashtable, key);
                if (obj != null)
                {
                    return obj;
                }
            }
            return null;
        }

        /// <summary>
        /// Builds the object for an entry according to the requested type. It returns null when the
        /// entry has no document, when loading fails, or for types not handled here.
        /// </summary>
        private ScriptIndicator LoadIndicator(ProjectEntry handler, ProjectType projectType)
        {
            object document = handler.Document;
            if (document == null)
            {
                return null;
            }
            if (projectType == ProjectType.Indicator || projectType == ProjectType.TableIndicator)
            {
                // The variable is typed as the base class, because LoadProject takes it by ref and
                // may assign it.
                ErrorReporter indicator;
                if (projectType == ProjectType.Indicator)
                {
                    indicator = new ScriptIndicator();
                }
                else
                {
                    indicator = new TableIndicator2();
                }
                // Only a Success result continues. Any other mode falls through to the final
                // return null.
                if (ErrorReporter.LoadProject(handler.FileName, document, ref indicator) == ConnectionMode.Success)
                {
                    ScriptIndicator scriptIndicator = (ScriptIndicator)indicator;
                    // The settings come from the entry's Description XML, not from the script
                    // document.
                    return LoadIndicatorSettings(handler.Description, scriptIndicator);
                }
            }
            else if (projectType == ProjectType.Strategy)
            {
                // Strategies are loaded through the custom-column factory, and no line settings
                // are applied to them.
                return CustomColumnFactory.Load(handler.FileName, document);
            }
            return null;
        }

        /// <summary>
        /// Wraps an already instantiated C# script as an indicator. Only ProjectType.Indicator is
        /// supported; any other type gives null.
        /// </summary>
        public ScriptIndicator CreateFromScript(ICSharpScript instance, ProjectType projectType)
        {
            if (instance == null)
            {
                return null;
            }

            if (projectType == ProjectType.Indicator)
            {
                ErrorReporter indicator = new ScriptIndicator();
                ErrorReporter.LoadScript(instance, ref indicator);
                // The settings XML is generated from the script instance itself. The return value
                // is not needed, because the same object is modified in place.
                LoadIndicatorSettings(ScriptHost.ParseGenInfo(instance), (ScriptIndicator)indicator);
                return (ScriptIndicator)indicator;
            }
            return null;
        }

        /// <summary>
        /// Loads an entry using its own Kind as the project type.
        /// </summary>
        public ScriptIndicator LoadIndicator(ProjectEntry handler)
        {
            if (handler == null)
            {
                return null;
            }
            return this.LoadIndicator(handler, handler.Kind);
        }

        /// <summary>
        /// Finds by file name without extension, then loads; null if not found.
        /// </summary>
        public ScriptIndicator LoadByFileName(string name, ProjectType projectType)
        {
            ProjectEntry entry = this.FindByFileName(name, projectType);
            if (entry == null)
            {
                return null;
            }
            return this.LoadIndicator(entry, projectType);
        }

        /// <summary>
        /// Finds by visible name, then loads; null if not found.
        /// </summary>
        public ScriptIndicator LoadByComment(string comment, ProjectType projectType)
        {
            ProjectEntry entry = this.FindByComment(comment, projectType);
            if (entry == null)
            {
                return null;
            }
            return this.LoadIndicator(entry, projectType);
        }

        /// <summary>
        /// Loads the first entry whose OriginalFileName equals the given path exactly, with
        /// case-sensitive comparison and no path normalisation.
        /// </summary>
        public ScriptIndicator LoadByFullName(string name, ProjectType projectType)
        {
            string key = projectType.ToString();
            Hashtable hashtable = (Hashtable)this.itemsByType[key];
            if (hashtable == null)
            {
                return null;
            }
            ProjectEntry[] array = new ProjectEntry[hashtable.Count];
            hashtable.Values.CopyTo(array, 0);
            ProjectEntry[] array2 = array;
            for (int i = 0; i < array2.Length; i++)
            {
                ProjectEntry entry = array2[i];
                string originalFileName = entry.OriginalFileName;
                if (name == originalFileName)
                {
                    return this.LoadIndicator(entry, projectType);
                }
            }
            return null;
        }

        public ScriptIndicator LoadByFileName(string name)
        {
            return this.LoadByFileName(name, ProjectType.Indicator);
        }

        public ScriptIndicator LoadByComment(string comment)
        {
            return this.LoadByComment(comment, ProjectType.Indicator);
        }

        /// <summary>
        /// Same search as FindByName, but returns the loaded indicator instead of the entry.
        /// </summary>
        public ScriptIndicator LoadByName(string name, ProjectType projectType)
        {
            string key = projectType.ToString();
            Hashtable hashtable = (Hashtable)this.itemsByType[key];
            if (hashtable == null)
            {
                return null;
            }
            ProjectEntry[] array = new ProjectEntry[hashtable.Count];
            hashtable.Values.CopyTo(array, 0);
            ProjectEntry[] array2 = array;
            for (int i = 0; i < array2.Length; i++)
            {
                ProjectEntry entry = array2[i];
                if (name == entry.BaseName)
                {
                    return this.LoadIndicator(entry, projectType);
                }
            }
            return null;
        }

        public ScriptIndicator LoadByName(string name)
        {
            return this.LoadByName(name, ProjectType.Indicator);
        }

        /// <summary>
        /// Sorts in place, and only for Indicator names; other types keep the base order.
        /// </summary>
        public override string[] GetNamesOfType(ProjectType projectType)
        {
            string[] array = base.GetNamesOfType(projectType);
            if (projectType == ProjectType.Indicator && array != null)
            {
                Array.Sort(array, new IndicatorManager.NameComparer(this));
            }
            return array;
        }

        /// <summary>
        /// Unsorted names for any type, including Indicator.
        /// </summary>
        public string[] GetNames(ProjectType projectType)
        {
            return base.GetNamesOfType(projectType);
        }

        /// <summary>
        /// The default constructor starts the file watchers.
        /// </summary>
        public IndicatorManager() : this(true)
        {
        }

        /// <summary>
        /// Pass false to skip the file watchers, for example for an instance that only loads
        /// projects and must not react to folder changes.
        /// </summary>
        public IndicatorManager(bool needInit)
        {
            if (needInit)
            {
                this.InitObserver();
            }
            // The packages folder is registered before the try, so it is set even if creating the
            // folders below fails.
            ErrorReporter.SetLibraryDirectory(AppConfig.PackagesFolder);
            try
            {
                // Missing load folders are created before they are registered. Any exception skips
                // the remaining registrations silently.
                if (!Directory.Exists(ScriptUtilities.GetLoadFolderPath(AppConfig.AppDataAppFolder, StepMode.Strategy)))
                {
                    Directory.CreateDirectory(ScriptUtilities.GetLoadFolderPath(AppConfig.AppDataAppFolder, StepMode.Strategy));
                }
                if (!Directory.Exists(ScriptUtilities.GetLoadFolderPath(AppConfig.AppDataAppFolder, StepMode.Indicator)))
                {
                    Directory.CreateDirectory(ScriptUtilities.GetLoadFolderPath(AppConfig.AppDataAppFolder, StepMode.Indicator));
                }
                ErrorReporter.SetLibraryDirectory(ScriptUtilities.GetLoadFolderPath(AppConfig.AppDataAppFolder, StepMode.Strategy));
                ErrorReporter.SetLibraryDirectory(ScriptUtilities.GetLoadFolderPath(AppConfig.AppDataAppFolder, StepMode.Indicator));
            }
            catch
            {
            }
            // Outside the try, so the script directory is always set.
            ErrorReporter.SetScriptDirectory(AppConfig.MyScriptsBinFolder);
        }

        /// <summary>
        /// Creates one recursive watcher per script folder and routes its events to the handlers
        /// for that kind.
        /// </summary>
        private void InitObserver()
        {
            this.watchers = new List<FileSystemWatcher>();
            try
            {
                Dictionary<string, string[]> dictionary = new Dictionary<string, string[]>();
                dictionary.Add("indicator", new string[]
                {
                    AppConfig.IndicatorsFolder,
                    AppConfig.MyScriptsIndicatorsFolder
                });
                // In scaled mode only the indicator folders are watched.
                if (!Utils.IsScaled)
                {
                    dictionary.Add("strategy", new string[]
                    {
                        AppConfig.StrategiesFolder,
                        AppConfig.MyScriptsStrategiesFolder
                    });
                    dictionary.Add("customColumn", new string[]
                    {
                        AppConfig.CustomColumnsFolder,
                        AppConfig.MyScriptsCustomColumnsFolder
                    });
                }
                foreach (string text in dictionary.Keys)
                {
                    string[] array = dictionary[text];
                    foreach (string text2 in array)
                    {
                        // Folders are created first, because a FileSystemWatcher cannot be built
                        // on a directory that does not exist.
                        if (!Directory.Exists(text2))
                        {
                            Directory.CreateDirectory(text2);
                        }
                        // Watches every file in the folder and its subfolders. Filtering by
                        // extension happens later, in LoadChangedFile.
                        FileSystemWatcher fileSystemWatcher = new FileSystemWatcher(text2);
                        fileSystemWatcher.IncludeSubdirectories = true;
                        fileSystemWatcher.Filter = "*.*";
                        fileSystemWatcher.EnableRaisingEvents = true;
                        // The dictionary key decides which set of handlers is attached.
                        if (text == "indicator")
                        {
                            fileSystemWatcher.Changed += new FileSystemEventHandler(this.OnIndicatorChanged);
                            fileSystemWatcher.Created += new FileSystemEventHandler(this.OnIndicatorCreated);
                            fileSystemWatcher.Deleted += new FileSystemEventHandler(this.OnIndicatorDeleted);
                        }
                        else if (text == "strategy")
                        {
                            fileSystemWatcher.Changed += new FileSystemEventHandler(this.OnStrategyChanged);
                            fileSystemWatcher.Created += new FileSystemEventHandler(this.OnStrategyCreated);
                            fileSystemWatcher.Deleted += new FileSystemEventHandler(this.OnStrategyDeleted);
                        }
                        else if (text == "macros")
                        {
                            fileSystemWatcher.Changed += new FileSystemEventHandler(this.OnMacrosChanged);
                            fileSystemWatcher.Created += new FileSystemEventHandler(this.OnMacrosCreated);
                            fileSystemWatcher.Deleted += new FileSystemEventHandler(this.OnMacrosDeleted);
                        }
                        else if (text == "customColumn")
                        {
                            fileSystemWatcher.Changed += new FileSystemEventHandler(this.OnCustomColumnChanged);
                            fileSystemWatcher.Created += new FileSystemEventHandler(this.OnCustomColumnCreated);
                            fileSystemWatcher.Deleted += new FileSystemEventHandler(this.OnCustomColumnDeleted);
                        }
                        // Watchers are kept in the list so that SetWatchersEnabled can switch them
                        // and so they stay referenced.
                        this.watchers.Add(fileSystemWatcher);
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Watchers created before the failure stay in the list and remain active.
                Utils.LogException(ex, "IndicatorManager::InitObserver()");
            }
        }

        /// <summary>
        /// Collects the LowerPath of every entry whose OriginalFileName equals fullName. Several
        /// entries can share one file.
        /// </summary>
        private List<string> GetKeysByFullName(Hashtable table, string fullName)
        {
            List<string> list = new List<string>();
            IEnumerator enumerator = table.Keys.GetEnumerator();
            {
                while (enumerator.MoveNext())
                {
                    object obj = enumerator.Current;
                    ProjectEntry entry = (ProjectEntry)table[obj];
                    if (entry.OriginalFileName == fullName)
                    {
                        list.Add(entry.LowerPath);
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Removes every entry of one type that came from the given file; errors are swallowed so a
        /// watcher callback never throws.
        /// </summary>
        private void RemoveByFullName(string projectType, string fullName)
        {
            try
            {
                Hashtable hashtable = this.itemsByType[projectType] as Hashtable;
                if (hashtable == null)
                {
                    return;
                }
                // Keys are gathered first, then removed, because changing a Hashtable while
                // enumerating it throws InvalidOperationException.
                List<string> list = this.GetKeysByFullName(hashtable, fullName);
                for (int i = 0; i < list.Count; i++)
                {
                    string text = list[i];
                    if (hashtable != null)
                    {
                        hashtable.Remove(text);
                    }
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Loads a newly appeared file after a pause. It returns the text produced by LoadFile, or
        /// null if loading threw.
        /// </summary>
        private string LoadFileDelayed(string fullName)
        {
            try
            {
                // Blocks the watcher's event thread for one second before the load.
                System.Threading.Thread.Sleep(1000);
                string result = "";
                this.LoadFile(fullName, true, out result);
                return result;
            }
            catch (System.Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// Pauses or resumes all file watchers; a no-op when the watchers were never created.
        /// </summary>
        public void SetWatchersEnabled(bool state)
        {
            try
            {
                if (this.watchers == null)
                {
                    return;
                }
                for (int i = 0; i < this.watchers.Count; i++)
                {
                    this.watchers[i].EnableRaisingEvents = state;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Reloads a changed file. It returns null for files that are missing, empty or not .pcm or
        /// .dll, and also when loading throws.
        /// </summary>
        private string LoadChangedFile(string projectType, string fullName)
        {
            try
            {
                FileInfo fileInfo = new FileInfo(fullName);
                if (!fileInfo.Exists || fileInfo.Length == 0L)
                {
                    return null;
                }
                // The extension check is case-sensitive, so ".PCM" or ".DLL" is rejected.
                if (fileInfo.Extension != ".pcm" && fileInfo.Extension != ".dll")
                {
                    return null;
                }
                string result = "";
                this.LoadFile(fullName, true, out result);
                return result;
            }
            catch (System.Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// The Deleted handlers drop the file's entries and raise IndicatorDeleted with e.Name, the
        /// path relative to the watched folder, not the full path.
        /// </summary>
        private void OnIndicatorDeleted(object sender, FileSystemEventArgs e)
        {
            this.RemoveByFullName("Indicator", e.FullPath);
            if (this.IndicatorDeleted != null)
            {
                this.IndicatorDeleted(ModuleMode.Indicator, e.Name, null);
            }
        }

        private void OnStrategyDeleted(object sender, FileSystemEventArgs e)
        {
            this.RemoveByFullName("Strategy", e.FullPath);
            if (this.IndicatorDeleted != null)
            {
                this.IndicatorDeleted(ModuleMode.Strategy, e.Name, null);
            }
        }

        private void OnMacrosDeleted(object sender, FileSystemEventArgs e)
        {
            this.RemoveByFullName("Macros", e.FullPath);
            if (this.IndicatorDeleted != null)
            {
                this.IndicatorDeleted(ModuleMode.Macros, e.Name, null);
            }
        }

        private void OnCustomColumnDeleted(object sender, FileSystemEventArgs e)
        {
            this.RemoveByFullName(ProjectType.CustomColumn.ToString(), e.FullPath);
            if (this.IndicatorDeleted != null)
            {
                this.IndicatorDeleted(ModuleMode.CustomColumn, e.Name, null);
            }
        }

        /// <summary>
        /// The loaded text is discarded, and the event carries null as its text, unlike the other
        /// Created handlers.
        /// </summary>
        private void OnIndicatorCreated(object sender, FileSystemEventArgs e)
        {
            this.LoadFileDelayed(e.FullPath);
            if (this.IndicatorCreated != null)
            {
                this.IndicatorCreated(ModuleMode.Indicator, e.FullPath, null);
            }
        }

        /// <summary>
        /// First tries an immediate load. If that yields text, the file is reported as changed
        /// rather than created; otherwise it falls back to the delayed load and raises
        /// IndicatorCreated.
        /// </summary>
        private void OnStrategyCreated(object sender, FileSystemEventArgs e)
        {
            string text = this.LoadChangedFile(ProjectType.Strategy.ToString(), e.FullPath);
            if (!string.IsNullOrEmpty(text))
            {
                if (this.IndicatorChanged != null)
                {
                    this.IndicatorChanged(ModuleMode.Strategy, e.FullPath, text);
                }
                return;
            }
            text = this.LoadFileDelayed(e.FullPath);
            if (this.IndicatorCreated != null)
            {
                this.IndicatorCreated(ModuleMode.Strategy, e.FullPath, text);
            }
        }

        private void OnMacrosCreated(object sender, FileSystemEventArgs e)
        {
            string text = this.LoadFileDelayed(e.FullPath);
            if (this.IndicatorCreated != null)
            {
                this.IndicatorCreated(ModuleMode.Macros, e.FullPath, text);
            }
        }

        private void OnCustomColumnCreated(object sender, FileSystemEventArgs e)
        {
            string text = this.LoadFileDelayed(e.FullPath);
            if (this.IndicatorCreated != null)
            {
                this.IndicatorCreated(ModuleMode.CustomColumn, e.FullPath, text);
            }
        }

        /// <summary>
        /// The Changed handlers raise an event only when the reload produced non-empty text;
        /// skipped or failed files are silent.
        /// </summary>
        private void OnIndicatorChanged(object sender, FileSystemEventArgs e)
        {
            string text = this.LoadChangedFile("Indicator", e.FullPath);
            if (string.IsNullOrEmpty(text))
            {
                return;
            }
            if (this.IndicatorChanged != null)
            {
                this.IndicatorChanged(ModuleMode.Indicator, e.FullPath, text);
            }
        }

        private void OnStrategyChanged(object sender, FileSystemEventArgs e)
        {
            string text = this.LoadChangedFile(ProjectType.Strategy.ToString(), e.FullPath);
            if (string.IsNullOrEmpty(text))
            {
                return;
            }
            if (this.IndicatorChanged != null)
            {
                this.IndicatorChanged(ModuleMode.Strategy, e.FullPath, text);
            }
        }

        private void OnMacrosChanged(object sender, FileSystemEventArgs e)
        {
            string text = this.LoadChangedFile(ProjectType.Macros.ToString(), e.FullPath);
            if (string.IsNullOrEmpty(text))
            {
                return;
            }
            if (this.IndicatorChanged != null)
            {
                this.IndicatorChanged(ModuleMode.Macros, e.FullPath, text);
            }
        }

        private void OnCustomColumnChanged(object sender, FileSystemEventArgs e)
        {
            string text = this.LoadChangedFile(ProjectType.CustomColumn.ToString(), e.FullPath);
            if (string.IsNullOrEmpty(text))
            {
                return;
            }
            if (this.IndicatorChanged != null)
            {
                this.IndicatorChanged(ModuleMode.CustomColumn, e.FullPath, text);
            }
        }

        /// <summary>
        /// Raised with the module kind, the file path and the load text. These events fire on the
        /// watcher's callback thread, not the caller's.
        /// </summary>
        public event ModeHandler IndicatorChanged;

        public event ModeHandler IndicatorCreated;

        public event ModeHandler IndicatorDeleted;

        /// <summary>
        /// Null until InitObserver runs, so it stays null when the constructor is given needInit
        /// false.
        /// </summary>
        private List<FileSystemWatcher> watchers;

        /// <summary>
        /// Orders indicator names for GetNamesOfType.
        /// </summary>
        private class NameComparer : IComparer
        {
            public NameComparer(IndicatorManager indManager)
            {
                this.indicatorManager = indManager;
            }

            public int Compare(object x, object y)
            {
                try
                {
                    // Uses case-sensitive, current-culture comparison. An element that is not a
                    // string makes the cast throw, and such pairs are treated as equal.
                    return string.Compare((string)x, (string)y);
                }
                catch
                {
                }
                return 0;
            }

            private IndicatorManager indicatorManager;
        }
    }
}
