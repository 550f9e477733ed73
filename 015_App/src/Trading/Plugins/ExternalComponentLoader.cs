/*
 * Discovers, loads and hot-reloads plug-in panel assemblies from an install folder and a per-user
 * folder, keeping one LoadedComponent per component name. LoadPlugins loads both folders without
 * message boxes and starts file watchers. Watcher events only queue paths; RefreshChangedPanels
 * later reloads the queue through LoadAssemblies, flags the components it returned and has the
 * main form rebuild its menus. Each DLL is read into memory and accepted only if its simple name
 * is on a fixed list and its signing certificate equals the host's; it is then registered for
 * OnAssemblyResolve. Exported IExternalComponent types are instantiated at load time for their
 * name and icon, while GetComponent builds a fresh instance from the stored constructor for each
 * panel.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using com.TalnoNor.Trading.commons.external;
using com.TalnoNor.Trading.util;
using AccountPerformance;
using Actions;
using App.ConnectionSetup;
using App.Trading.Ui;
using AppPaths;
using BrokerModels;
using ControlLayout;
using TalnoNor.Workspaces;
using Translator = Localization.Localizer;
using ExternalComponentPanel = ExternalComponentPanels.ExternalComponentPanel;

namespace Trading.Plugins
{
    public class ExternalComponentLoader
    {
        /// <summary>
        /// Loaded components in load order. AddExternalComponent keeps at most one entry per
        /// case-insensitive name, which the SingleOrDefault in FindExternalComponent depends on.
        /// </summary>
        private List<LoadedComponent> components = new List<LoadedComponent>();

        /// <summary>
        /// Bookkeeping for one exported type: the constructor that makes new instances, the file it
        /// came from (matched when that file is deleted), the instance made at load time, and
        /// whether the last reload returned it.
        /// </summary>
        private class LoadedComponent
        {
            private ConstructorInfo linkCtor;
            private string fileName;
            private IExternalComponent externalComponent;
            private bool needRefresh;

            public ConstructorInfo Constructor { get => linkCtor; set => linkCtor = value; }
            public string FileName { get => fileName; set => fileName = value; }
            public IExternalComponent Component { get => externalComponent; set => externalComponent = value; }
            public bool IsRefreshNeeded { get => needRefresh; set => needRefresh = value; }

            public LoadedComponent(ConstructorInfo ctorInfo, string Filename, IExternalComponent externalComponent)
            {
                Constructor = ctorInfo;
                FileName = Filename;
                Component = externalComponent;
            }
        }

        #region singleton
        /// <summary>
        /// Protected, so instances normally come from Instance. The AssemblyResolve handler is
        /// hooked here so it is in place before the first plug-in assembly loads.
        /// </summary>
        protected ExternalComponentLoader()
        {
            components = new List<LoadedComponent>();
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(OnAssemblyResolve);
        }
        private static ExternalComponentLoader instance = null;

        /// <summary>
        /// Every accepted plug-in assembly, keyed by its full display name. It is static, and
        /// nothing here removes entries, not even when a file is deleted.
        /// </summary>
        private static Dictionary<string, Assembly> dynamicLoadedAssemblies = new Dictionary<string, Assembly>();

        /// <summary>
        /// Created lazily on first read and reused afterwards.
        /// </summary>
        public static ExternalComponentLoader Instance
        {
            get
            {
                if (instance != null)
                    return instance;
                return instance = new ExternalComponentLoader();
            }
        }
        #endregion

        /// <summary>
        /// Scratch folder inside the per-user plug-in folder, used to unpack archives during
        /// import. OnLibraryChanged ignores paths under it, so extraction does not queue reloads.
        /// </summary>
        private string ExternalExtensionTempFolder
        {
            get
            {
                return Path.Combine(Charting.AppConfig.MyPlugInsFolder, "UnzipFolder");
            }
        }

        /// <summary>
        /// Guards changedFiles, which watcher callbacks fill from their own threads and
        /// RefreshChangedPanels drains.
        /// </summary>
        private object syncLock = new object();
        /// <summary>
        /// A set, so repeated events for one file during a copy queue that file only once.
        /// </summary>
        private HashSet<string> changedFiles = new HashSet<string>();

        /// <summary>
        /// Compares references against the instances stored at load time; instances made later by
        /// GetComponent do not match.
        /// </summary>
        public bool HasComponentForControl(System.Windows.Forms.Control ctrl)
        {
            return components.Where(c => (object)c.Component == (object)ctrl).ToList().Count > 0;
        }
        /// <summary>
        /// Answers only when the requesting assembly was loaded by this class, and then only with
        /// another such assembly whose full name equals the requested name. This lets byte-loaded
        /// plug-ins find their sibling DLLs. Errors are logged, and returning null leaves
        /// resolution to the runtime's normal failure.
        /// </summary>
        private Assembly OnAssemblyResolve(object sender,
        ResolveEventArgs args)
        {
            try
            {
                if (args.RequestingAssembly != null)
                {
                    if (dynamicLoadedAssemblies.ContainsKey(args.RequestingAssembly.FullName))
                    {
                        Assembly retAssembly = null;
                        if (dynamicLoadedAssemblies.TryGetValue(args.Name, out retAssembly))
                            return retAssembly;
                    }
                }
            }
            catch (Exception e)
            {
                Utils.LogException(e);
            }

            return null;

        }

        internal void LoadPlugins()
        {
            // Install-time panels live in plug-ins\panels beside the entry executable. The
            // per-user folder is created if needed and loaded second; both loads run without
            // message boxes.
            var pluginDir = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "plug-ins\\panels");

            LoadFolder(pluginDir);
            SubscribeOnFileChangedEvents(pluginDir);

            Charting.AppConfig.EnsureDirectory(Charting.AppConfig.MyPlugInsFolder);
            LoadFolder(Charting.AppConfig.MyPlugInsFolder);
            SubscribeOnFileChangedEvents(Charting.AppConfig.MyPlugInsFolder);
        }

        internal void LoadFolder(string loadFolderName)
        {
            // A missing folder is skipped quietly. DLLs are collected from every subfolder.
            if (!Directory.Exists(loadFolderName))
                return;

            var fileNames = Directory.GetFiles(loadFolderName, "*.dll", SearchOption.AllDirectories);
            LoadAssemblies(fileNames, true);
        }

        /// <summary>
        /// Returns the component names produced in this call; a name already known only updates its
        /// constructor but is still returned. success becomes true for any path that no longer
        /// exists, or any assembly exposing an exportable IExternalComponent type. If neither
        /// happens and notifications are on, a single interface-not-implemented message is shown at
        /// the end.
        /// </summary>
        internal string[] LoadAssemblies(string[] fileNames, bool suppressNotification = false)
        {
            var success = false;

            List<string> result = new List<string>();
            for (var i = 0; i < fileNames.Length; i++)
            {
                Assembly asm = null;
                try
                {
                    // A vanished path means a deletion: only the first component recorded for that
                    // file is forgotten, and the pass counts as a success, so a removal never
                    // raises the error message.
                    if (!File.Exists(fileNames[i]))
                    {
                        success = true;
                        for (int j = 0; j < components.Count; j++)
                        {
                            if (components[j].FileName == fileNames[i])
                            {
                                components.RemoveAt(j);
                                break;
                            }
                        }
                        continue;
                    }
                    // Loaded from bytes rather than from the path, so the file on disk is not held
                    // open and can be overwritten later. A same-named .pdb is passed along as the
                    // symbol store.
                    var asmData = File.ReadAllBytes(fileNames[i]);
                    var pdbName = Path.ChangeExtension(fileNames[i], ".pdb");
                    if (File.Exists(pdbName))
                    {
                        var dbgData = File.ReadAllBytes(pdbName);
                        asm = Assembly.Load(asmData, dbgData);
                    }
                    else
                        asm = Assembly.Load(asmData);

                    // A rejected assembly is already loaded into the domain but is never
                    // registered. It is skipped with no message and leaves success unchanged.
                    if (!IsValidAssembly(asm, fileNames[i]))
                        continue;

                    // Registration makes the assembly visible to OnAssemblyResolve; a reload with
                    // the same full name replaces the entry.
                    dynamicLoadedAssemblies[asm.FullName] = asm;
                }
                catch (IOException e)
                {
                    // A read failure names the file in a message box unless suppressed, and the
                    // file is skipped.
                    Utils.Log(e.Message);
                    if (!suppressNotification)
                    {
                        OrderEntry2.AdvancedMessageBox.ShowWithFocus(Charting.Localization2.Translate("ExternalComponents.plugin.install.fail") + " " + Path.GetFileName(fileNames[i]), Charting.Localization2.Translate("ExternalComponents.infomessagebox.error.caption"));
                    }
                    continue;
                }
                catch (BadImageFormatException e)
                {
                    Utils.Log(e.Message);
                    if (!suppressNotification)
                    {
                        ShowExtensionLoadingError(fileNames[i], e.Message);
                    }
                    continue;
                }

                if (asm == null)
                if (!suppressNotification)
                    ShowExtensionLoadingError(fileNames[i], string.Empty);

                Type[] asmTypes = null;
                try
                {
                    // GetTypes fails as a whole when any type cannot load, and the whole file is
                    // then skipped.
                    asmTypes = asm?.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    Utils.Log(e.Message);
                    if (!suppressNotification)
                    {
                        ShowExtensionLoadingError(fileNames[i], e.Message);
                    }
                    continue;
                }

                if (asmTypes != null)
                {
                    // This check sets success from the attribute's presence alone. The loop below
                    // also needs the Exportable flag, so an assembly whose components are all
                    // marked non-exportable counts as a success yet adds nothing.
                    if (asmTypes.Any(t => System.Attribute.IsDefined(t, typeof(ExportableAttribute)) && t.GetInterface(typeof(IExternalComponent).ToString()) != null))
                    {
                        success = true;

                        foreach (Type t in asmTypes)
                        {
                            if (t.GetInterface(typeof(IExternalComponent).ToString()) != null &&
                                    System.Attribute.IsDefined(t, typeof(ExportableAttribute)) &&
                                    ((ExportableAttribute)t.GetCustomAttributes(typeof(ExportableAttribute), false)[0]).Exportable)
                            {
                                // Only a public parameterless constructor is looked up. Without
                                // one, ctorInfo is null, creation throws, and control ends in the
                                // catch below.
                                ConstructorInfo ctorInfo = t.GetConstructor(new System.Type[] { });
                                IExternalComponent linkCom = null;
                                try
                                {
                                    _ = AppContext.Instance;
                                    // Construction runs on the UI thread: through
                                    // MainInvokeControl.Invoke when the current thread is a
                                    // different one, directly otherwise.
                                    if (UiHelper.MainInvokeControl != null && UiHelper.MainInvokeControl.InvokeRequired)
                                        linkCom = UiHelper.MainInvokeControl.Invoke(new Func<ConstructorInfo, IExternalComponent>(GetComponentInstance), ctorInfo) as IExternalComponent;
                                    else
                                        linkCom = GetComponentInstance(ctorInfo);
                                }
                                catch (Exception e) 
                                {
                                    // A failing type reports its name and the error text unless
                                    // suppressed, and the loop moves on to the next type.
                                    if (!suppressNotification)
                                    {
                                        OrderEntry2.AdvancedMessageBox.ShowWithFocus(Charting.Localization2.Translate("ExternalComponents.plugin.install.fail") + " " + t.Name + e.Message, Charting.Localization2.Translate("ExternalComponents.infomessagebox.error.caption"));                                      
                                    }
                                    Utils.Log(e.Message);
                                }
                          
                                if (linkCom != null)
                                {
                                    // A known name keeps its entry and only gets the new
                                    // constructor. The name is returned either way, and
                                    // RefreshChangedPanels uses the returned names to mark
                                    // components for refresh.
                                    AddExternalComponent(linkCom, ctorInfo, fileNames[i]);
                                    result.Add(linkCom.ComponentName);
                                }

                            }
                        }
                    }
                }
            }
            if (!suppressNotification)
            {
                if (!success)
                    OrderEntry2.AdvancedMessageBox.ShowWithFocus(Charting.Localization2.Translate("ExternalComponents.infomessagebox.error.interfacenotimplemented"), Charting.Localization2.Translate("ExternalComponents.infomessagebox.error.caption"));
            }

            return result.ToArray();
        }

        /// <summary>
        /// Install-failure message with the file name and, after a comma, the error text.
        /// </summary>
        private static void ShowExtensionLoadingError(string fileName, string mess)
        {
            OrderEntry2.AdvancedMessageBox.ShowWithFocus(Charting.Localization2.Translate("ExternalComponents.plugin.install.fail") + " " + Path.GetFileName(fileName) + " , " + mess, Charting.Localization2.Translate("ExternalComponents.infomessagebox.error.caption"));
        }

        /// <summary>
        /// Watches the folder and its subfolders for created, changed and deleted DLLs; renames are
        /// not subscribed. The folder is ensured first because the watcher needs an existing path.
        /// </summary>
        private void SubscribeOnFileChangedEvents(string folder)
        {
            Charting.AppConfig.EnsureDirectory(folder);
            FileSystemWatcher externalLibrariesWatcher = new FileSystemWatcher()
            {
                Path = folder,
                IncludeSubdirectories = true,
            };
            externalLibrariesWatcher.Changed += new FileSystemEventHandler(OnLibraryChanged);
            externalLibrariesWatcher.Deleted += new FileSystemEventHandler(OnLibraryChanged);
            externalLibrariesWatcher.Created += new FileSystemEventHandler(OnLibraryChanged);
            externalLibrariesWatcher.Filter = "*.dll";
            externalLibrariesWatcher.EnableRaisingEvents = true;

        }

        /// <summary>
        /// Runs on a watcher thread and only queues the path; loading happens later in
        /// RefreshChangedPanels.
        /// </summary>
        private void OnLibraryChanged(object sender, FileSystemEventArgs e)
        {
            if (e.FullPath.StartsWith(ExternalExtensionTempFolder)) return;
            lock (syncLock)
            {
                changedFiles.Add(e.FullPath);
            }
        }

        /// <summary>
        /// Replaces an open plug-in panel with a new one built from a fresh instance of the
        /// same-named component. The new panel is added to the active workspace and keeps the old
        /// position when the old panel had one.
        /// </summary>
        private void UpdateForm(ExternalComponentPanel panel)
        {
            string formName = panel.ComponentName;
            Point formLocation = panel.Location;
            bool formHasLocation = panel.HasLocation;
            panel.Close();

            var newComponent = GetComponent(formName);
            panel = new ExternalComponentPanel(AppContext.Instance, newComponent);
            panel.populate();
            WorkspaceManager.Instance.ActiveWorkspace.AddPanel(panel, true, false);

            panel.HasLocation = true;
            if (formHasLocation)
                panel.Location = formLocation;
        }

        /// <summary>
        /// Keeps one entry per case-insensitive name. A repeat load swaps in the new constructor,
        /// so later GetComponent calls build the reloaded type, while the stored instance and file
        /// name stay from the first load.
        /// </summary>
        private void AddExternalComponent(IExternalComponent linkCom, ConstructorInfo ctorInfo, string Filename)
        {
            //update existing
            var existingComponentUpdated = FindExternalComponent(linkCom.ComponentName);
            if (existingComponentUpdated != null)
            {
                existingComponentUpdated.Constructor = ctorInfo;
                return;
            }
            components.Add(new LoadedComponent(ctorInfo, Filename, linkCom));

        }
        /// <summary>
        /// Each call creates a new object; nothing is cached.
        /// </summary>
        private IExternalComponent GetComponentInstance(ConstructorInfo ctorInfo)
        {
            return ctorInfo.Invoke(new object[] { }) as IExternalComponent;
        }

        /// <summary>
        /// Matches names case-insensitively via ToLower. SingleOrDefault throws if two entries
        /// match, which AddExternalComponent prevents. A null name throws, which is why
        /// IsExternalPanel checks for it first.
        /// </summary>
        private LoadedComponent FindExternalComponent(string name)
        {
            return components.SingleOrDefault(com => com.Component.ComponentName.ToLower() == name.ToLower());
        }
        /// <summary>
        /// Returns a new instance from the stored constructor rather than the one kept since load.
        /// An unknown name logs an error and returns null.
        /// </summary>
        internal IExternalComponent GetComponent(string componentName)
        {
            var component = FindExternalComponent(componentName);
            if (component == null)
            {
                Utils.Log("Fail to find external component " + componentName, OrderTypes.QuoteField2.Error);
                return null;
            }
            return GetComponentInstance(component.Constructor);
        }

        /// <summary>A plug-in panel of that name is loaded (the panel factory asks before its own panels run out).</summary>
        internal bool IsExternalPanel(string name)
        {
            return !string.IsNullOrEmpty(name) && FindExternalComponent(name) != null;
        }

        /// <summary>
        /// A new panel of the plug-in component of that name (the panel factory's CreateExternalPanel over a fresh
        /// instance of the component). The factory passes an empty string as the last argument; nothing is taken
        /// from it.
        /// </summary>
        internal ExternalComponentPanel CreateExternalPanel(string name, bool populate, bool show, string unused)
        {
            IExternalComponent component = GetComponent(name);
            // No panel when the name is unknown or no panel manager exists yet.
            if (component == null || PanelManager.Instance == null)
            {
                return null;
            }
            return PanelManager.Instance.CreateExternalPanel(component, populate, show);
        }

        /// <summary>
        /// Menu items for components without their own main-menu placement; components implementing
        /// IExternalComponentInMainMenu go through GetMainMenuComponents and BuildMenuItemsFor
        /// instead. Each value tells whether the last reload returned that component. A failure for
        /// one component is logged and drops only that item.
        /// </summary>
        internal Dictionary<ToolStripMenuItem, bool> BuildMainMenuItems()
        {
            Dictionary<ToolStripMenuItem, bool> dictionary = new Dictionary<ToolStripMenuItem, bool>();

            for (int i = 0; i < components.Count; i++)
            {
                try
                {
                    if (components[i].Component is IExternalComponentInMainMenu)
                        continue;
                    KeyValuePair<ToolStripMenuItem, bool> kv = AddComponetToMainMenu(components[i]);
                    dictionary.Add(kv.Key, kv.Value);
                }
                catch (Exception e)
                {
                    Utils.Log("Unable to add an external component to the main menu. Error {0}.", e.Message);
                }
            }

            return dictionary;
        }

        internal List<IExternalComponentInMainMenu> GetMainMenuComponents()
        {
            return components.Where(x => x.Component is IExternalComponentInMainMenu).Select(y => (IExternalComponentInMainMenu)y.Component).ToList();
        }

        /// <summary>
        /// The Tag carries the component so Item_Click can read its name. Without an icon, a
        /// built-in order image is used.
        /// </summary>
        private KeyValuePair<ToolStripMenuItem, bool> AddComponetToMainMenu(LoadedComponent component)
        {
            ToolStripMenuItem item = new ToolStripMenuItem();
            item.Text = component.Component.ComponentName;
            if (component.Component.IconImage != null)
                item.Image = component.Component.IconImage.ToBitmap();
            else
                item.Image = Translator.GetImage("resources.main.order.png");
            item.Click += Item_Click;
            item.Tag = component.Component;
            return new KeyValuePair<ToolStripMenuItem, bool>(item, component.IsRefreshNeeded);
        }

        /// <summary>
        /// Builds items only for stored components found in the given list, using the instances'
        /// Equals. Passing the objects returned by GetMainMenuComponents is what makes them match.
        /// </summary>
        internal Dictionary<ToolStripMenuItem, bool> BuildMenuItemsFor(List<IExternalComponentInMainMenu> external)
        {
            List<LoadedComponent> componentsConcreteType = components.Where(x => external.Contains<IExternalComponent>(x.Component)).ToList();
            Dictionary<ToolStripMenuItem, bool> dictionary = new Dictionary<ToolStripMenuItem, bool>();
            for (int i = 0; i < componentsConcreteType.Count; i++)
            {
                try
                {
                    KeyValuePair<ToolStripMenuItem, bool> kv = AddComponetToMainMenu(componentsConcreteType[i]);
                    dictionary.Add(kv.Key, kv.Value);
                }
                catch (Exception e)
                {
                    Utils.Log("Unable to add an external component to the main menu. Error {0}.", e.Message);
                }
            }

            return dictionary;
        }

        /// <summary>
        /// Returns "Externalpanels." plus the item's ToString() text when the translator knows that
        /// key, else the bare text. Example: an item showing Foo yields Externalpanels.Foo only if
        /// that key exists, otherwise Foo.
        /// </summary>
        internal string GetMenuItemKey(ToolStripMenuItem toolStripMenuItem)
        {
            if (Translator.HasKey("Externalpanels." + toolStripMenuItem.ToString()) == false)
                return toolStripMenuItem.ToString();
            return "Externalpanels." + toolStripMenuItem.ToString();
        }

        /// <summary>
        /// Resource names of the default icons for each picture kind; None and unlisted values
        /// return null.
        /// </summary>
        internal string GetMenuPicture(IExternalComponentInMainMenu externalComponent)
        {
            switch (externalComponent.MainMenuPicture)
            {
                case MainMenuPicture.Withdrawal: return "b_toolbar.menu.31_16x16_icon_withdrawal_default.png";
                case MainMenuPicture.Spread: return "b_toolbar.menu.91_16x16_icon_spread_panel_default.png";
                case MainMenuPicture.Statement: return "b_toolbar.menu.92_16x16_statement_panel_default.png";
                case MainMenuPicture.None: return null;
                default: return null;
            }
        }
        /// <summary>
        /// Hover counterparts of GetMenuPicture, with the same cases and the same null results.
        /// </summary>
        internal string GetHoverPicture(IExternalComponentInMainMenu externalComponent)
        {
            switch (externalComponent.MainMenuPicture)
            {
                case MainMenuPicture.Withdrawal: return "b_toolbar.menu.31_16x16_icon_withdrawal_hover.png";
                case MainMenuPicture.Spread: return "b_toolbar.menu.91_16x16_icon_spread_panel_hover.png";
                case MainMenuPicture.Statement: return "b_toolbar.menu.92_16x16_statement_panel_hover.png";
                case MainMenuPicture.None: return null;
                default: return null;
            }
        }

        /// <summary>
        /// The result depends on the ribbon command passed in. AfterTransfer and BeforeTransfer
        /// answer their own slot only for the command whose Id is ACCOUNT_TRANSFER. News answers
        /// BeforeTransfer only for PANELS_NEWS_BLOTTER_PANEL. Every other command gives Other,
        /// StartPositionn gives Start for any command, and unlisted positions give Default.
        /// </summary>
        internal MainMenuSlot GetMenuSlot(IExternalComponentInMainMenu externalComponent, AccountLookup.RibbonCommand tsa)
        {
            switch (externalComponent.MainMenuPosition)
            {
                case MainMenuPosition.StartPositionn: return MainMenuSlot.Start;
                case MainMenuPosition.AfterTransfer:
                    return tsa.Id == "ACCOUNT_TRANSFER" ? MainMenuSlot.AfterTransfer : MainMenuSlot.Other;
                case MainMenuPosition.BeforeTransfer:
                    return tsa.Id == "ACCOUNT_TRANSFER" ? MainMenuSlot.BeforeTransfer : MainMenuSlot.Other;
                case MainMenuPosition.News:
                    return tsa.Id == "PANELS_NEWS_BLOTTER_PANEL" ? MainMenuSlot.BeforeTransfer : MainMenuSlot.Other;
                default: return MainMenuSlot.Default;
            }
        }

        internal enum MainMenuSlot
        {
            Start = 0,
            Default = 1,
            BeforeTransfer = 2,
            AfterTransfer = 3,
            Other = 4
        }

        /// <summary>
        /// Copies user-picked plug-in files into the per-user folder. The watcher on that folder
        /// then queues them, so they load on a later RefreshChangedPanels pass rather than here.
        /// </summary>
        internal void ImportFromDialog()
        {
            var allUsersFolder = Charting.AppConfig.MyPlugInsFolder;
            // When the folder has to be created here, a watcher is started for it as well.
            if (!Directory.Exists(allUsersFolder))
            {
                Directory.CreateDirectory(allUsersFolder);
                SubscribeOnFileChangedEvents(allUsersFolder);
            }
            OpenFileDialog fileDialog = new OpenFileDialog();
            fileDialog.InitialDirectory = allUsersFolder;
            fileDialog.Multiselect = true;
            if (fileDialog.ShowDialog() == DialogResult.OK)
            {
                var tempFolder = ExternalExtensionTempFolder;
                try
                {
                    List<string> sourceFiles = fileDialog.FileNames.ToList();

                    List<string> copyingFiles = new List<string>();
                    for (int i = 0; i < sourceFiles.Count(); i++)
                    {
                        if (!File.Exists(sourceFiles[i]))
                            continue;
                        // The comparison is case-sensitive, so only a lower-case .zip extension is
                        // unpacked; anything else is copied as is.
                        if (Path.GetExtension(sourceFiles[i]) == ".zip")
                        {
                            //try unpacking, inside archive should have folder bin -> x86/x64 inside.
                            try
                            {
                                // Extraction errors are reported but do not stop the import; the
                                // layout check below decides what happens next.
                                System.IO.Compression.ZipFile.ExtractToDirectory(sourceFiles[i], tempFolder);
                            }
                            catch
                            {
                                OrderEntry2.AdvancedMessageBox.ShowWithFocus(Charting.Localization2.Translate("ExternalComponents.archiveextraction.fail") + " " + sourceFiles[i], Charting.Localization2.Translate("ExternalComponents.infomessagebox.error.caption"));
                            }
                            // Only the bin\x64 or bin\x86 folder matching the process bitness is
                            // used. An archive without files there is reported and skipped.
                            var deepFolder = Path.Combine(tempFolder, "bin", UiHelper.Is64Bit ? "x64" : "x86");
                            if (!Directory.Exists(deepFolder) || Directory.GetFiles(deepFolder).Count() == 0)
                            {        
                                OrderEntry2.AdvancedMessageBox.ShowWithFocus(Charting.Localization2.Translate("ExternalComponents.archiveextraction.fail.structure") + " " + sourceFiles[i], Charting.Localization2.Translate("ExternalComponents.infomessagebox.error.caption"));
                                continue;
                            }
                            // The archive is swapped for its extracted files. Removing it and
                            // stepping i back makes the next pass look at the element that moved
                            // into slot i, and the appended files are reached later. Example:
                            // [a.zip, b.dll] becomes [b.dll, x.dll], and the loop then visits
                            // b.dll and x.dll.
                            sourceFiles.RemoveAt(i);
                            sourceFiles.AddRange(Directory.GetFiles(deepFolder));
                            i--;
                            continue;
                        }
                        copyingFiles.Add(sourceFiles[i]);
                    }
                    // Each file lands in the folder root, overwriting a same-named file. Non-DLL
                    // files are copied too, but the watcher only reacts to *.dll.
                    foreach (var sourceFile in copyingFiles)
                    {
                        var destFile = Path.Combine(allUsersFolder, Path.GetFileName(sourceFile));
                        File.Copy(sourceFile, destFile, true);
                    }
                    
                }
                catch (IOException e)
                {
                    Utils.Log(e.Message);
                }
                // The scratch folder is also removed after a caught IOException.
                if (Directory.Exists(tempFolder))
                    Directory.Delete(tempFolder, true);
            }
        }

        /// <summary>
        /// The tag holds either the component itself or a ribbon command whose Id names it. Either
        /// way, a fresh instance is created by name and handed to AccessControl, if that exists, to
        /// open and show.
        /// </summary>
        private void Item_Click(object sender, EventArgs e)
        {
            var componentClicked = sender as ToolStripMenuItem;
            string panelName = null;
            if (componentClicked.Tag is IExternalComponent component)
            {
                panelName = component.ComponentName;
            }
            else if (componentClicked.Tag is AccountLookup.RibbonCommand tsa)
            {
                panelName = tsa.Id;
            }

            if (string.IsNullOrEmpty(panelName))
            {
                Utils.Log("External componets", "External component not found", OrderTypes.QuoteField2.Error);
                return;
            }
            var localExtComponent = GetComponent(panelName);
            App.Panels.AccessControl.Instance?.CreateExternalPanel(localExtComponent, true, true);
        }

        /// <summary>
        /// Each call adds one to timerTicks, and queued files are processed only once more than
        /// four calls have passed since the last processing, which batches bursts of watcher
        /// events. Example: after a reload resets the count to 0, calls one to four wait and the
        /// fifth, with files pending, reloads them. While the queue is empty the count keeps
        /// rising, so the first event after a quiet spell is handled on the next call.
        /// </summary>
        public void RefreshChangedPanels()
        {
            try
            {
                timerTicks++;
                if (changedFiles.Count > 0 && timerTicks > 4)
                {
                    string[] files = null;
                    timerTicks = 0;
                    lock (syncLock)
                    {
                        // The queue is swapped out under the lock, so events arriving during the
                        // reload start a new batch.
                        files = changedFiles.ToArray();
                        changedFiles.Clear();
                    }
                    // Reloads with message boxes enabled. Components whose names come back are
                    // flagged for refresh, and every other component is reset to false.
                    string[] forms = LoadAssemblies(files, false);
                    foreach (var component in components)
                    {
                        if (forms.Any(f => f == component.Component.ComponentName))
                            component.IsRefreshNeeded = true;
                        else
                            component.IsRefreshNeeded = false;
                    }
                    // Menus are rebuilt on the main form's thread. Any exception from this pass is
                    // swallowed, and files already taken from the queue are not queued again.
                    MainForm.Instance.Invoke(new Action(() => MainForm.RebuildExternalMenus()));
                }
            }
            catch
            {
            }
        }

        #region work
        /// <summary>
        /// Simple assembly names that IsValidAssembly accepts; any other name is rejected even when
        /// correctly signed.
        /// </summary>
        private static List<string> allowedSigned = new List<string>() { "SyntheticTradingTool", "MultiTimeAndSales", "IndicatePartner", "DepositExtension", "WebBrowser", "SpreadsTrading", "QuaneLio", "StatementReportPanel" };
        /// <summary>
        /// Calls to RefreshChangedPanels counted since its last reload.
        /// </summary>
        private int timerTicks;

        /// <summary>
        /// Both the name list and the certificate comparison must pass. A null assembly or any
        /// exception gives false.
        /// </summary>
        private bool IsValidAssembly(Assembly assembly, string path)
        {
            if (assembly != null)
            {
                try
                {
                    return allowedSigned.Contains(assembly.GetName()?.Name) && IsValidSignedPlugin(path);
                }
                catch
                {
                }
            }
            return false;
        }

        /// <summary>
        /// Compares the certificate that signed the plug-in file with the one that signed the
        /// executing assembly's file. An unsigned or unreadable file on either side gives false,
        /// and X509Certificate.Equals compares issuer and serial number.
        /// </summary>
        private bool IsValidSignedPlugin(string path)
        {
            X509Certificate plugCert = null;
            X509Certificate mainCert = null;

            if (path != null)
            {
                try
                {
                    plugCert = X509Certificate.CreateFromSignedFile(path);
                }
                catch
                {
                }
            }

            Assembly mainAssembly = Assembly.GetExecutingAssembly();

            if (plugCert != null && mainAssembly != null)
            {
                try
                {
                    // CodeBase is a URI, so it is converted to a local path first.
                    mainCert = X509Certificate.CreateFromSignedFile(new Uri(mainAssembly.CodeBase).LocalPath);
                }
                catch
                {
                }
            }

            if (mainCert == null || plugCert == null)
            {
                return false;
            }

            return plugCert.Equals(mainCert);

        }
        #endregion
    }
}
