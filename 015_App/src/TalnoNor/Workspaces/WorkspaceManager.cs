using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml;
using AccountPerformance;
using App.PanelAccess;
using App.ConnectionSetup;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.controls.element;
using com.TalnoNor.Trading.util;
using App.Trading.Ui;
using AppPaths;
using Forms2;
using GridCellEditors;
using TradePanel = App.Panels.ApplicationPanelBase;
using WorkspaceForm = RssManagement.WorkspaceForm;
using PanelGroup = App.Panels.GridPanel;
using QuickTable = QuickTableControls.QuickTable;
using CloseReason = App.Panels.CloseReason;


namespace TalnoNor.Workspaces
{
    public partial class WorkspaceManager
    {
        private const int kMaxWorkspaceCount = 10;
        private static WorkspaceManager instance;
        private Workspace activeWorkspace;
        private Form ownerForm;
        private bool isLoadingSettings;
        private Thread updateThread;
        private XmlNode savedSettings;
        private List<Workspace> workspaces;
        private bool isUpdatingData;
        private bool panelsPendingPopulate;
        private bool isTrayMode;
        private bool isInitialized;

        private  bool IsWorkspaceLimitReached { get { return Workspaces.Count >= kMaxWorkspaceCount; } }

        public static WorkspaceManager Instance
        {
            get
            {
                if (instance == null)
                    instance = new WorkspaceManager();
                return instance;
            }
        }

        public XmlNode SavedSettings
        {
            get { return savedSettings; }
            set { savedSettings = value; }
        }

        public TradePanel CurrentPanel
        {
            get { return currentPanel; }
            set { currentPanel = value; }
        }

        public List<Workspace> Workspaces
        {
            get { return workspaces; }
            private set { workspaces = value; }
        }

        public Workspace ActiveWorkspace
        {
            get { return activeWorkspace; }

            set
            {
                try
                {
                    FormHandler(false);

                    activeWorkspace = value;
                    FormHandler(true);

                    if (isLoadingSettings)
                        return;

                    for (int i = 0; i < Workspaces.Count; i++)
                    {
                        if (!Workspaces[i].Equals(activeWorkspace) && Workspaces[i].IsVisible)
                            Workspaces[i].IsVisible = false;
                    }

                    Screens.MainForm par = Screens.MainForm.Instance;

                    par.RefreshPanelBounds();

                    if (activeWorkspace != null)
                    {
                        activeWorkspace.IsVisible = true;

                        if (!activeWorkspace.HostForm.Visible && par.WorkspacesVisible && par.WindowState != FormWindowState.Minimized)
                            activeWorkspace.HostForm.Show();

                        activeWorkspace.HostForm.BringToFront();

                        foreach (Workspace item in Workspaces)
                        {
                            foreach (TradePanel each in item.ShownPanels)
                            {
                                each.Visible = item.Equals(activeWorkspace) && par.WorkspacesVisible;
                            }
                        }

                        AdvancedTabItem workSpaceTabItem = par.WorkspaceTabs.TabItems.FirstOrDefault(tabItem => tabItem.Tag == activeWorkspace);
                        par.WorkspaceTabs.SelectedTabItem = workSpaceTabItem;
                    }
                    ConfirmationScreen.RefreshOwners();
                }
                catch (Exception ex)
                {
                    Utils.LogException(ex);
                }
            }
        }
        
        public bool IsUpdatingData
        {
            get { return isUpdatingData; }
            private set { isUpdatingData = value; }
        }

        public bool PanelsPendingPopulate
        {
            get { return panelsPendingPopulate; }
            set { panelsPendingPopulate = value; }
        }

        public bool IsTrayMode
        {
            get { return isTrayMode; }
            set { isTrayMode = value; }
        }

        public bool IsInitialized
        {
            get { return isInitialized; }
            private set { isInitialized = value; }
        }

        public XmlNode WorkspaceSettings
        {
            get
            {
                XmlNode workSpaceMgrNode = Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("workspaseMgr");

                workSpaceMgrNode.AppendChild(new ConnectionField("countMAX", kMaxWorkspaceCount, 0, "property.hidden").ToXmlNode());
                workSpaceMgrNode.AppendChild(new ConnectionField("selectedWS", ActiveWorkspace.Name, 3, "property.hidden").ToXmlNode());
                workSpaceMgrNode.AppendChild(new ConnectionField("countCUR", Workspaces.Count, 0, "property.hidden").ToXmlNode());

                List<Workspace> refreshedListWorkspaces = new List<Workspace>();
                AdvancedTabStrip workspaceTabs = Screens.MainForm.Instance.WorkspaceTabs;
                for (int i = 0; i < workspaceTabs.TabItems.Count; i++)
                {
                    Workspace registeredWorkspace = workspaceTabs.TabItems[i].Tag as Workspace;
                    if (registeredWorkspace != null)
                        refreshedListWorkspaces.Add(registeredWorkspace);
                }

                // Any other, unregistered workspace
                for (int i = 0; i < Workspaces.Count; i++)
                    if (!refreshedListWorkspaces.Contains(Workspaces[i]))
                        refreshedListWorkspaces.Add(Workspaces[i]);

                int index = 0;
                foreach (var wks in refreshedListWorkspaces)
                {
                    if (wks.FilePath != "")
                        workSpaceMgrNode.AppendChild(new ConnectionField("file" + index++.ToString(), wks.FilePath, 3, "property.hidden").ToXmlNode());
                }

                return workSpaceMgrNode;
            }
            set
            {
                Dictionary<string, ConnectionField> listDefaultValues = new Dictionary<string, ConnectionField>();
                foreach (XmlNode xn in value.ChildNodes)
                {
                    ConnectionField @field = new ConnectionField(xn);
                    listDefaultValues[@field.Name] = @field;
                }

                try
                {
                    isLoadingSettings = true;

                    int mgrWrkCounter = (int)listDefaultValues["countCUR"].Value;
                    for (int iter = 0; iter < mgrWrkCounter && iter < kMaxWorkspaceCount; iter++)
                    {
                        if (listDefaultValues.ContainsKey("file" + iter.ToString()))
                        {
                            string wrkName = (string)listDefaultValues["file" + iter.ToString()].Value;
                            string fileName = Utils.ResolvePath(wrkName);

                            // Load from [%PROGRAM%] folder 
                            if (wrkName.Contains("[%PROGRAM%]"))
                                CopyDefaultWorkspace(Path.GetFileName(fileName), true);
                            else
                                LoadWorkspace(wrkName, false);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Utils.LogError("WorkSpaceMgr::callBack() Reading filenames Exception {0} ", ex.Message);
                }
                finally
                {
                    isLoadingSettings = false;
                }

                if (Workspaces.Count == 0)
                    AddNewWorkspace();

                try
                {
                    string selectedWs = (string)listDefaultValues["selectedWS"].Value;
                    ActiveWorkspace = Workspaces.FirstOrDefault(wrk => wrk.Name == selectedWs) ?? Workspaces.FirstOrDefault();
                    Workspaces.Where(wrk => !wrk.Equals(ActiveWorkspace)).ToList().ForEach(wrk => wrk.IsVisible = false);
                }
                catch (Exception ex)
                {
                    Utils.LogError("WorkSpaceMgr::callBack() Reading selectedWS Exception {0} ", ex.Message);
                }
            }
        }

        public List<string> WorkspaceFileNames
        {
            get
            {
                var listUsedWorkspaces = new List<string>();

                listUsedWorkspaces.AddRange(workspaceWatcher.GetFileNames());
                foreach (Workspace item in Workspaces)
                {
                    if (!listUsedWorkspaces.Contains(item.Name))
                        listUsedWorkspaces.Add(item.Name);
                }

                return listUsedWorkspaces;
            }
        }

        private WorkspaceManager()
        {
            workspaces = new List<Workspace>();

            workspaceWatcher = new FileWatcher(Charting.AppConfig.CurrentWorkspaceFolder, "*.wrk", NotifyFilters.FileName);
        }

        public void StartUpdateThread()
        {
            if (updateThread == null)
            {
                updateThread = new Thread(UpdateItems);
                updateThread.Name = "UpdateItemsProcessor";
                updateThread.IsBackground = true;
                updateThread.Start();
            }
        }

        public void PopulateAllPanels()
        {
            if (!PanelsPendingPopulate)
                return;

            Dictionary<string,int> DictSaveCount =new Dictionary<string,int>();
            List<TradePanel> listPanels = new List<TradePanel>();

            foreach (Workspace ws in Instance.Workspaces)
            {
                foreach (object panelTag in ws.PanelList)
                {
                    if (panelTag is PanelGroup)
                    {
                        PanelGroup iPanel = panelTag as PanelGroup;

                        if (iPanel.ChildPanels != null)
                        {
                            foreach (TradePanel panel in iPanel.ChildPanels)
                            {
                                listPanels.Add(panel);
                            }
                        }
                    }
                    else
                    {
                        listPanels.Add((TradePanel)panelTag);
                    }
                }
            }

            foreach (TradePanel panel in listPanels)
            {
                try
                {
                    string panelName=panel.ToString();

                    if (!DictSaveCount.ContainsKey(panelName))
                        DictSaveCount.Add(panelName,0);

                    if(!IsPanelCountExceeded(panelName,DictSaveCount[panelName]))
                        panel.SetPanelMode(FormActivation.PanelState.Throttled);

                    DictSaveCount[panelName]++;

                }
                catch (Exception ex)
                {
                    Utils.LogError("TradePanel populate all panels. Error " + ex.Message);
                }
            }

            PanelsPendingPopulate = false;
        }

        public void AssignOwnerForm(TradePanel panel)
        {
            if (ownerForm != null && panel.Owner == null && !panel.IsDetached)
                panel.Owner = ownerForm;
        }

        public void BroadcastModifierKey(Keys key, bool isKeyDown)
        {
            foreach (Workspace item in Workspaces)
            {
                foreach (object obj in item.PanelCollection)
                    ((TradePanel)obj).OnModifierKeyPressed(key, isKeyDown);
            }
        }

        public void RefreshData(TradeHistory.DataCache2 dataCache)
        {
            IsUpdatingData = true;
            for (int i = 0; i < Workspaces.Count; i++)
                Workspaces[i].PopulateAllPanels(dataCache);
            IsUpdatingData = false;
        }

        public void AddNewWorkspace()
        {
            if (IsWorkspaceLimitReached)
            {
                ShowWorkspaceLimitMessage();
                return;
            }
            Workspace wrk = CreateWorkspace(null);
            wrk.IsEmpty = true;
            SaveWorkspace(wrk, true);

            ActiveWorkspace = wrk;
        }

        public void CloseWorkspace(Workspace ws, bool isExit)
        {
            if (!ws.IsEmpty)
            {
                if (string.IsNullOrEmpty(ws.FilePath))
                {
                    var result = OrderEntry2.AdvancedMessageBox.ShowWithFocus(
                        Localization.Localizer.GetString("workspace.save_ask", new string[] { ws.Name }, null),
                        Charting.Localization2.Translate("workspace.close_wsp"), MessageBoxButtons.YesNoCancel, AdvancedMessageBoxIcon.Question);

                    if (result == DialogResult.Yes)
                        SaveWorkspace(ws, false);

                    if (result == DialogResult.Cancel)
                        return;
                }
                else
                {
                    SaveWorkspace(ws, false);
                }
                DeleteWorkspace(ws);

            }
            else
            {
                DeleteWorkspace(ws);
                DeleteWorkspaceFile(ws.FilePath);
            }

            if (!isExit && Workspaces.Count == 0)
                AddNewWorkspace();
        }

        public void RestoreWorkspaces()
        {
            if (!string.IsNullOrEmpty(Charting.AppContext.StartupWorkspaceFile))
            {
                LoadWorkspace(Charting.AppContext.StartupWorkspaceFile, false);
                Charting.AppContext.StartupWorkspaceFile = null;
            }
            else
            {
                try
                {
                    if (SavedSettings != null)
                        WorkspaceSettings = SavedSettings;

                   string[] files = GetFiles();

                    if (files != null && files.Length > 0)
                    {
                        for (int i = 0; i < files.Length; i++)
                            CopyDefaultWorkspace(files[i], false);
                    }

                    if (Workspaces.Count == 0)
                        AddNewWorkspace();
                }
                catch (Exception)
                {
                    AddNewWorkspace();
                }
            }

            IsInitialized = true;
            StartUpdateThread();
        }

        public bool HasSavedFile(Workspace workSpace)
        {
            return File.Exists(Path.Combine(global::Charting.Localization2.DefaultWorkspacesPath, Path.GetFileName(workSpace.FilePath)));
        }

        public void ResetWorkspaceToDefault(Workspace workSpace)
        {
            string origLocation = workSpace.FilePath;
            string targetLocation = Path.GetFileName(origLocation);

            if (File.Exists(Path.Combine(global::Charting.Localization2.DefaultWorkspacesPath, targetLocation)))
            {
                var message = Charting.Localization2.Translate("workspace.ResetToDefault");

                if (OrderEntry2.AdvancedMessageBox.ShowWithFocus(Charting.Localization2.Translate("workspace.ResetToDefault.Confirmation"), message, MessageBoxButtons.YesNo, AdvancedMessageBoxIcon.Question) != DialogResult.Yes)
                    return;

                // if ok then reset and reload
                DeleteWorkspace(workSpace);
                DeleteWorkspaceFile(origLocation);
                CopyDefaultWorkspace(targetLocation, false);
                LoadWorkspace(origLocation, true);
            }
        }

        public void DuplicateWorkspace(Workspace workspace, bool quiteMode)
        {
            try
            {
                string dirName;

                if (SaveWorkspace(workspace, quiteMode))
                {
                    dirName = System.IO.Path.GetFileNameWithoutExtension(workspace.FilePath);

                    int i = 1;
                    string tempName;
                    do
                    {
                        tempName = Path.Combine(Charting.AppConfig.CurrentWorkspaceFolder, string.Format("{0}-{1}{2}", dirName, i, ".wrk"));
                        i++;
                    } while (File.Exists(tempName));

                    File.Copy(workspace.FilePath, tempName);
                    UpdateWorkspaceNameProperty(tempName);
                    LoadWorkspace(tempName, true);
                }
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }
        }

        public void CloseAllWorkspaces(bool isExit)
        {
            for (int i = Workspaces.Count - 1; i >= 0; i--)
            {
                if (isExit && Workspaces[i].IsEmpty)
                {
                    CloseWorkspace(Workspaces[i], isExit);
                }
                else
                {
                    SaveWorkspace(Workspaces[i], true);
                }
            }
        }

        public Task CloseAllWorkspacesAsync(bool isExit)
        {
            // The workspaces' forms and tab strip are reached on the UI thread; a start without a main
            // window (the script agent) has none and closes them on the task.
            return Task.Run(() =>
            {
                Control uiThread = Bindings2.ComboBoxHelper.UiThreadControl;
                if (uiThread != null)
                    uiThread.Invoke(new Action(() => CloseAllWorkspaces(isExit)));
                else
                    CloseAllWorkspaces(isExit);
            });
        }

        public void UpdateAllSettings()
        {
            for (int i = 0; i < Workspaces.Count; i++)
                Workspaces[i].UpdateSettings();
        }

        public List<T> GetItemsOfType<T>()
        {
            var resultList = new List<T>();

            foreach (Workspace item in Workspaces)
            {
                foreach (object obj in item.PanelCollection)
                {
                    if (obj is T)
                        resultList.Add((T)obj);
                }
            }

            return resultList;
        }

        public AdvancedTabItem FindTabItem(Workspace ws)
        {
            foreach (AdvancedTabItem tabItem in Screens.MainForm.Instance.WorkspaceTabs.TabItems)
            {
                if (tabItem.Tag == ws)
                    return tabItem;
            }
            return null;
        }

        public void SetTrayState(bool state)
        {
            foreach (Workspace item in Workspaces)
            {
                if (state || item == activeWorkspace)
                {
                    for (int i = 0; i < item.PanelList.Count; i++)
                    {
                        ((TradePanel)item.PanelList[i]).InTray(state);
                    }
                }
            }
        }

        public void AttachWorkspaceForm(Workspace workSpace)
        {
            WorkspaceForm mainForm = workSpace.HostForm;

            Bindings2.ComboBoxHelper.OwnerForm = mainForm;
            if (mainForm == null || mainForm == ownerForm)
                return;

            foreach (TradePanel form in workSpace.ShownPanels)
            {
                if (form.Owner == null && !form.IsDetached)
                    form.Owner = mainForm;
            }

            ownerForm = mainForm;
        }

        public void ShowWorkspaceSelector(Control parent, Action OnCloseHandler)
        {
            List<string> wrkFiles = workspaceWatcher.GetFilePaths();

            wrkFiles.AddRange(Workspaces
                .Where(wrk => !wrkFiles.Contains(wrk.FilePath))
                .Select(wrk => wrk.FilePath));

            Screens.WorkspaceStorageForm.ShowAt(parent, wrkFiles, (object sender, string workspaceFileName) =>
            {
                var result = OrderEntry2.AdvancedMessageBox.ShowWithFocus(
                                Charting.Localization2.Translate("workspace.deleteConfirmation"),
                                Charting.Localization2.Translate("workspace.information"), MessageBoxButtons.OKCancel);

                if (result != DialogResult.OK)
                    return;

                bool deletingFromAvailableList = false;
                for (int i = 0; i < Workspaces.Count; i++)
                {
                    if (Workspaces[i].FilePath.Equals(workspaceFileName))
                    {
                        deletingFromAvailableList = Workspaces[i].IsEmpty;
                        CloseWorkspace(Workspaces[i], false);
                        break;
                    }
                }

                if (!deletingFromAvailableList)
                    DeleteWorkspaceFile(workspaceFileName);
            }, (object sender, string workspaceFileName) =>
            {
                if (IsWorkspaceLimitReached)
                {
                    ShowWorkspaceLimitMessage();
                    return;
                }

                for (int i = 0; i < Workspaces.Count; i++)
                {
                    if (string.Equals(Workspaces[i].FilePath, workspaceFileName))
                    {
                        DuplicateWorkspace(Workspaces[i], true);
                        return;
                    }
                }

                LoadWorkspace(workspaceFileName, true);
            }, OnCloseHandler);
        }

        private Workspace CreateWorkspace(string wrkFileName)
        {
            Workspace wrk = new Workspace();
            wrk.PanelSettings = Workspace.DefaultSettings;
            var mainForm = Screens.MainForm.Instance;

            WorkspaceForm wsForm = new WorkspaceForm(wrk,this);
            wsForm.Owner = mainForm;
            wsForm.Icon = mainForm.Icon;
            wrk.HostForm = wsForm;

            Workspaces.Add(wrk);

            int j = 0;

            // Check if file name is specified. If not, generate the next available workspace name
            if (string.IsNullOrEmpty(wrkFileName))
            {
                List<string> usedNames = WorkspaceFileNames;
                string defaultName = Charting.Localization2.Translate("workspace.DefaultNameSpace");
                for (; usedNames.Contains(string.Format("{0}{1}", defaultName, j)); j++) ;

                wrk.Name = string.Format("{0}{1}", defaultName, j);
                wrk.FilePath = Path.Combine(Charting.AppConfig.CurrentWorkspaceFolder, wrk.Name + ".wrk");
            }
            else
            {
                wrk.FilePath = wrkFileName;
                wrk.Name = Path.GetFileNameWithoutExtension(wrkFileName);
            }

            AdvancedTabItem wsp = new AdvancedTabItem(wrk.Name);
            wsp.Tag = wrk;
            wsp.AllowActionButton = !WorkspaceManager.IsEmbeddedMode && !Localization.Localizer.IsTranslationNotFound("workspace.ActionTab.Tooltip");
            wsp.AllowMoreActionsButton = !WorkspaceManager.IsEmbeddedMode && !Localization.Localizer.IsTranslationNotFound("workspace.MoreTab.Tooltip");
            wsp.AllowClose = !WorkspaceManager.IsEmbeddedMode && !Localization.Localizer.IsTranslationNotFound("workspace.CloseTab.Tooltip");

            SetLockIcon(wsp, wrk);

            mainForm.WorkspaceTabs.TabItems.Add(wsp);

            mainForm.WorkspaceTabs.Refresh();
            mainForm.RefreshPanelBounds();

            if (mainForm.WorkspacesVisible)
                wsForm.Show();

            ActiveWorkspace = wrk;

            return wrk;
        }

        private void DeleteWorkspaceFile(string workspaceFileName)
        {
            try
            {
                File.Delete(workspaceFileName);
            }
            catch (Exception ex)
            {
                Utils.LogError("WorkSpace::DeleteWorkspace( File: {1} ) -> failed. Reason {0}", ex.Message, workspaceFileName);
            }
        }

        private void DeleteWorkspace(Workspace wrk)
        {
            try
            {
                int index = Workspaces.IndexOf(wrk);

                wrk.HostForm.Visible = false;

                foreach (TradePanel ws in wrk.ShownPanels)
                    ws.ClosePanel(CloseReason.None);

                wrk.Dispose();
                Workspaces.Remove(wrk);
                Bindings2.ComboBoxHelper.OwnerForm = null;
                wrk.HostForm.Close();
                wrk.HostForm = null;
                if (activeWorkspace == wrk)
                {
                    if (index > 0) index--;

                    if (Workspaces.Count > 0 && index >= 0 && index <= Workspaces.Count)
                        ActiveWorkspace = Workspaces[index];
                }

                Screens.MainForm mainForm = Screens.MainForm.Instance;
                for (int i = 0; i < mainForm.WorkspaceTabs.TabItems.Count; i++)
                {
                    if (mainForm.WorkspaceTabs.TabItems[i].Tag == wrk)
                    {
                        mainForm.WorkspaceTabs.TabItems[i].Tag = null;
                        mainForm.WorkspaceTabs.TabItems.Remove(mainForm.WorkspaceTabs.TabItems[i]);
                        mainForm.WorkspaceTabs.Refresh();
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }
        }

        private void LoadWorkspace(string fileName, bool populate)
        {
            try
            {
                if (IsWorkspaceLimitReached)
                {
                    ShowWorkspaceLimitMessage();
                    return;
                }

                if (File.Exists(fileName))
                {
                    Workspace currentWRK = CreateWorkspace(fileName);

                    if (currentWRK.LoadFromFile(fileName))
                    {
                        currentWRK.ApplyXmlSettings();
                        currentWRK.IsEmpty = currentWRK.PanelCollection.Count == 0;
                    }
                    else
                    {
                        string message = currentWRK.PreviousFormatMessage;
                        if (message == null) message = string.Format(Charting.Localization2.Translate("workspace.errorLoad"), currentWRK.Name);
                        DeleteWorkspace(currentWRK);
                        OrderEntry2.AdvancedMessageBox.ShowWithFocus(message, Charting.Localization2.Translate("general.MessageBox.error"), MessageBoxButtons.OK);
                    }
                    AdvancedTabItem wsTab = FindTabItem(currentWRK);

                    if (wsTab != null)
                    {
                        wsTab.Text = currentWRK.Name;
                        Screens.MainForm.Instance.WorkspaceTabs.Refresh();
                    }
                }

                if (ActiveWorkspace != null & populate)
                    ActiveWorkspace.PopulateAllPanels(null);
            }
            catch (Exception ex)
            {
                Utils.LogException(ex, "LoadWorkSpace");
            }
        }

        private void CopyDefaultWorkspace(string defaultWrkName, bool isLoad)
        {
            if (string.IsNullOrEmpty(defaultWrkName))
                return;

            Charting.AppConfig.EnsureDirectory(Charting.AppConfig.CurrentWorkspaceFolder);

            try
            {
                string targetLocation = Path.Combine(global::Charting.Localization2.DefaultWorkspacesPath, defaultWrkName);

                if (!File.Exists(targetLocation))
                    return;

                string destLocation =Path.Combine(Charting.AppConfig.CurrentWorkspaceFolder, defaultWrkName);
                var existingFiles = Directory.GetFiles(Charting.AppConfig.CurrentWorkspaceFolder, "*.wrk");

                if (existingFiles.Contains(destLocation))
                    return;

                File.Copy(targetLocation, destLocation);
                UpdateWorkspaceNameProperty(destLocation);

                if (isLoad)
                {
                    LoadWorkspace(destLocation, false);
                }
            }
            catch (FileNotFoundException fnex)
            {
                string targetLocation = Path.Combine(global::Charting.Localization2.DefaultWorkspacesPath, defaultWrkName);
                string destLocation = Path.Combine(Charting.AppConfig.CurrentWorkspaceFolder, defaultWrkName);
                Utils.LogException(fnex, "targetLocation = " + targetLocation + "/ destLocation = " + destLocation);
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }
        }

        private bool SaveWorkspace(Workspace ws, bool quietMode)
        {
            if (!ws.SaveToFile())
            {
                if (!quietMode)
                {
                    OrderEntry2.AdvancedMessageBox.ShowWithFocus(Charting.Localization2.Translate("workspace.errorSavingFile"), Charting.Localization2.Translate("Error"), MessageBoxButtons.OK);
                }
                return false;
            }
            return true;
        }

        private void FormHandler(bool show)
        {
            if (activeWorkspace == null || activeWorkspace.HostForm == null)
                return;

            foreach (Form wsForm in activeWorkspace.HostForm.OwnedForms)
            {
                if (!(wsForm is TradePanel || wsForm is AdvancedControls.InfoPopupForm { shouldShow: false }))
                    wsForm.Visible = show;
            }
        }

        private void ShowWorkspaceLimitMessage()
        {
            OrderEntry2.AdvancedMessageBox.ShowWithFocus(Charting.Localization2.Translate("workspace.numberOfWorkspace")
                                , Charting.Localization2.Translate("workspace.information"), MessageBoxButtons.OK, AdvancedMessageBoxIcon.Information);
        }

        private void UpdateItems()
        {
            while (true)
            {
                try
                {
                    if (!IsLayoutSuspended)
                        for (int i = 0; i < Workspaces.Count; i++)
                            Workspaces[i].UpdateItemsAsync();

                    System.Threading.Thread.Sleep(100);
                }
                catch (Exception ex)
                {
                    Utils.LogException(ex);
                }
            }
        }

        public static bool IsRowLimitExceeded(string panelName, QuickTable quickTable)
        {
            int curPanelSaveCount = GetThrottleLimit(panelName, Utils.ThrottlingControlType.ROWS);
            if (curPanelSaveCount != -1 && curPanelSaveCount <= quickTable.RowCount)
            {
                OrderEntry2.AdvancedMessageBox.ShowWithFocus(Localization.Localizer.GetString("error.Throtling.Rows", new string[] { PanelDisplayName(panelName) }, null), "Info", MessageBoxButtons.OK, AdvancedMessageBoxIcon.Information);
                return false;
            }
            return true;
        }

        public static bool IsPanelCountExceeded(string nameOfPanel, int count = -1)
        {
            if (GetThrottleLimit(nameOfPanel, Utils.ThrottlingControlType.COUNT) == -1)
                return true;

            int curPanelCount = (count == -1) ? CountPanels(nameOfPanel) : count;
            return GetThrottleLimit(nameOfPanel, Utils.ThrottlingControlType.COUNT) > curPanelCount;
        }

        public static int GetThrottleLimit(string panelName, Utils.ThrottlingControlType trType)
        {
            string variableName = "";

            if (trType == Utils.ThrottlingControlType.COUNT)
            {
                switch (panelName)
                {
                    case "INFORMERPANEL":
                        variableName = "VALUE_THROTLING_PANEL_LIMIT_WATCHLIST_COUNT";
                        break;
                    case "BASKETPANEL":
                        variableName = "VALUE_THROTLING_PANEL_LIMIT_SAVEDORDERS_COUNT";
                        break;
                    case "PORTFOLIOINSTRUMENTPANEL":
                        variableName = "VALUE_THROTLING_PANEL_LIMIT_PORTFOLIO_COUNT";
                        break;
                    case "NAME_TERCERACHART_PANEL":
                    case "CHARTPANEL":
                        variableName = "VALUE_THROTLING_PANEL_LIMIT_CHART_COUNT";
                        break;
                    case "LEVEL2PANEL":
                        variableName = "VALUE_THROTLING_PANEL_LIMIT_MARKETDEPTH_COUNT";
                        break;
                    case "NEW_MATRIXPANEL":
                        variableName = "VALUE_THROTLING_PANEL_LIMIT_MATRIX_COUNT";
                        break;
                    case "LADDER_VIEW":
                        variableName = "VALUE_THROTLING_PANEL_LIMIT_SUPER_DOM";
                        break;
                    case "SCALPERPANEL":
                        variableName = "VALUE_THROTLING_PANEL_LIMIT_SCALPER_COUNT";
                        break;
                    case "TRADESPANEL":
                        variableName = "VALUE_THROTLING_PANEL_LIMIT_TIMEANDSALES_COUNT";
                        break;
                    case "OPTIONTRADERPANEL":
                        variableName = "VALUE_THROTLING_PANEL_LIMIT_OPTIONMASTER_COUNT";
                        break;
                    case "GRIDPANEL":
                        variableName = "VALUE_THROTLING_PANEL_LIMIT_GRID_COUNT";
                        break;
                    case "AUTOTRADINGPANEL":
                        variableName = "VALUE_THROTLING_PANEL_LIMIT_TRADINGSYSTEMLIST_COUNT";
                        break;
                    case "NAME_AGGRESSOR_BALANCE_PANEL_NEW":
                        variableName = "VALUE_THROTLING_PANEL_LIMIT_AGGRESSOR_BALANCE_COUNT";
                        break;
                    case "NEW_TRADEPERFORMANCEPANEL":
                        variableName = "VALUE_THROTLING_PANEL_LIMIT_ACCOUNT_PERFORMANCE_COUNT";
                        break;
                    default:
                        return -1;
                }
            }
            else if (trType == Utils.ThrottlingControlType.ROWS)
            {
                switch (panelName)
                {
                    case "INFORMERPANEL":
                        variableName = "VALUE_THROTLING_PANEL_LIMIT_WATCHLIST_ROWS";
                        break;
                    case "BASKETPANEL":
                        variableName = "VALUE_THROTLING_PANEL_LIMIT_SAVEDORDERS_ROWS";
                        break;
                    case "PORTFOLIOINSTRUMENTPANEL":
                        variableName = "VALUE_THROTLING_PANEL_LIMIT_PORTFOLIO_ROWS";
                        break;
                    default:
                        return -1;
                }
            }
            // The server sends its VALUE_* rules as text; a rule it does not set means no limit.
            return int.TryParse(global::Charting.UserSession.Current.GetVariable(variableName), out int limit) ? limit : -1;
        }

        public static void SetLockIcon(AdvancedTabItem item, Workspace wrk)
        {
            string icoName, icoHover;

            if (wrk.IsLocked)
            {
                icoName = "c_workspaces_toolbar.tabs.16x16_icon_lock_active.png";
                icoHover = "c_workspaces_toolbar.tabs.16x16_icon_lock_active_hover.png";
            }
            else
            {
                icoName = "c_workspaces_toolbar.tabs.16x16_icon_lock_default.png";
                icoHover = "c_workspaces_toolbar.tabs.16x16_icon_lock_hover.png";
            }
            item.InactiveActionImage = item.ActionImage = ThemeManager.GetInstance().ActiveTheme.GetBitmap(icoName, false);
            item.InactiveActionImageHover = item.ActionImageHover = ThemeManager.GetInstance().ActiveTheme.GetBitmap(icoHover, false);
        }

        private static void UpdateWorkspaceNameProperty(string filename)
        {
            if (File.Exists(filename))
            {
                try
                {
                    XmlDocument doc;

                    doc = new XmlDocument();
                    doc.XmlResolver = null;
                    doc.Load(filename);

                    XmlNode workspaseRootNode = Workspace.FindXmlNode(doc, "settings");
                    if (workspaseRootNode != null && workspaseRootNode.Attributes["name"] != null)
                        workspaseRootNode.Attributes["name"].Value = Path.GetFileNameWithoutExtension(filename);

                    doc.Save(filename);
                }
                catch (Exception ex)
                {
                    Utils.LogError("WorkSpaceMgr::UpdateWorspaceNameProperty() Loading xml Exception {0} ", ex.Message);
                }
            }
        }

        private static string[] GetFiles()
        {
            try
            {
                string strFolderName = global::Charting.Localization2.DefaultWorkspacesPath;
                FileInfo[] fileInfos = null;

                if (strFolderName != null && strFolderName.Length > 0)
                {
                    DirectoryInfo dirInfo = new DirectoryInfo(strFolderName);
                    if (dirInfo.Exists)
                    {
                        fileInfos = dirInfo.GetFiles("*.wrk");
                    }

                    if (fileInfos == null)
                        return new string[0];

                    string[] fileNames = new string[fileInfos.Length];
                    int j = 0;
                    foreach (FileInfo fi in fileInfos)
                    {
                        fileNames[j] = fi.Name;
                        j++;
                    }

                    return fileNames;
                }

                return new string[0];
            }
            catch (Exception)
            {
                return new string[0];
            }
        }

        internal static int CountPanels(string nameOfPanel)
        {
            int panelCount = 0;

            foreach (Workspace item in WorkspaceManager.Instance.Workspaces)
            {
                foreach (object obj in item.PanelCollection)
                {
                    PanelGroup group = obj as PanelGroup;
                    if (group != null)
                    {
                        if (obj.ToString() == nameOfPanel)
                            panelCount++;

                        foreach (TradePanel innerPanel in group.ChildPanels)
                        {
                            if (innerPanel.ToString() == nameOfPanel)
                                panelCount++;
                        }
                    }
                    else
                    {
                        if (obj.ToString() == nameOfPanel)
                            panelCount++;
                    }
                }
            }

            return panelCount;
        }
    }
}
