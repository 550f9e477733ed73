/*
 * Shows log entries as table rows and runs a grid of embedded chart panels. FullLogsRow turns one
 * log entry into eight display columns, with the column order set by itemParameters. GridPanel
 * keeps its child panels in tPanel, which RebuildGrid resizes to rows times columns. Most
 * lifecycle, update, linking and key calls go to the base first and then to each child. Settings
 * are saved through Properties and restored by callBack in a fixed order: grid size, rebuild, each
 * child's XML by index, then the grid control's sizes. Children are populated one at a time on a
 * background thread that marshals each call to the UI.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Xml;
using System.Drawing;
using System.Windows.Forms;

using AccountsPanel;
using AppSettings;
using Contracts;
using HotKeys;
using Localization;
using PanelEnums;
using RssManagement;
using Ui2;
using com.TalnoNor.Trading.util;
using LorbeVik.Cache.Instruments;

using AppContext = AppContext2.AppContext;
using q = com.TalnoNor.Trading.util.Utils;

namespace Panels
{
    public class FullLogsRow : ItemBase, IQuickTableItem
    {
        #region private variables

        private string fItemId;

        private q.LogEntry xmlinfo;

        /// <summary>
        /// This counter is shared by every row and is incremented once per construction, so the
        /// first row created gets ItemId "1", the next "2", and so on.
        /// </summary>
        static int idCnt;

        /// <summary>
        /// The entry at each index describes the column that getValue returns for the same index,
        /// and ColumnCount reports the length of this array, which is 8.
        /// </summary>
        static ColumnParams[] itemParameters =
            new ColumnParams[] {  new ColumnParams("FullLogs.DateTime",     20, default(ColumnAlignment), false, true,  false, false, false, 0, 30, default(ColumnFormat), true),
                                  new ColumnParams("FullLogs.Message name", 20, default(ColumnAlignment), false, true,  true,  false, false, 0, 30, default(ColumnFormat), true),
                                  new ColumnParams("FullLogs.Fields",       80, default(ColumnAlignment), false, true,  true,  false, false, 0, 30, default(ColumnFormat), true),
                                  new ColumnParams("FullLogs.Cluster",      20, default(ColumnAlignment), false, true,  true,  false, false, 0, 30, default(ColumnFormat), true),
                                  new ColumnParams("FullLogs.Session",      20, default(ColumnAlignment), false, false, true,  false, false, 0, 30, default(ColumnFormat), true),
                                  new ColumnParams("Direction",             20, default(ColumnAlignment), false, false, true,  false, false, 0, 30, default(ColumnFormat), true),
                                  new ColumnParams("FullLogs.FieldsNew",    80, default(ColumnAlignment), false, true,  true,  false, false, 0, 30, default(ColumnFormat), true),
                                  new ColumnParams("FullLogs.Mode",         80, default(ColumnAlignment), false, true,  true,  false, false, 0, 30, default(ColumnFormat), true)
            };

        #endregion

        #region public properties

        #region IQuickTableItem Members

        public string ItemId { get { return fItemId; } }

        #endregion IQuickTableItem Members

        #endregion public properties



        /// <summary>
        /// Creates new item.
        /// </summary>
        public FullLogsRow(q.LogEntry info)
            : base(null)
        {
            idCnt++;
            this.fItemId = idCnt.ToString();
            xmlinfo = info;
        }

        public int ColumnCount()
        {
            return itemParameters.Length;
        }
        public void addItemListener(IItemListener listener)
        {

        }
        public void removeItemListener(IItemListener listener)
        {
        }
        public object getValue(int column)
        {
            try
            {
                // A row built from a null entry shows an empty string in every column.
                if (xmlinfo == null) return "";

                switch (column)
                {
                    case 0:
                        // The time is converted to the user's time zone only when both the user
                        // settings and DCache are available; otherwise the raw DateTime is shown.
                        // Both paths use the HH:mm:ss.fff format, for example 14:03:07.250.
                        if (AppContext.CurrentUser().GetSettings() != null)
                        {
                            if (AppContext.CurrentUser().Connection.DCache != null)
                                return AppContext.CurrentUser().GetSettings().ConvertDateTimeToTimeZone(xmlinfo.DateTime, AppContext.CurrentUser().Connection.DCache).ToString("HH:mm:ss.fff");
                        }
                        return xmlinfo.DateTime.ToString("HH:mm:ss.fff");
                    case 1:
                        // This column shows the readable message name followed by the raw type in
                        // parentheses, so the user sees both.
                        return FullLogsPanel.GetMessageName(xmlinfo.MessageType) + " (" + xmlinfo.MessageType + ")";
                    case 2:
                        return xmlinfo.Fields.ToString();
                    case 3:
                        return xmlinfo.FixEngineId;
                    case 4:
                        return xmlinfo.SessionName;
                    case 5:
                        return xmlinfo.FanoutDirection.ToString();
                    case 6:
                        return xmlinfo.Fields.ToStringView();
                    case 7:
                        // Session is read as bit flags: 1 adds Quote, 2 adds Trade and 4 adds
                        // History, in that order. For example, 5 gives "Quote;History;". A value
                        // with none of these bits, such as 0 or 8, gives "Session less".
                        string mode = "";
                        if (((int)xmlinfo.Session & 1) > 0) mode += "Quote;";
                        if (((int)xmlinfo.Session & 2) > 0) mode += "Trade;";
                        if (((int)xmlinfo.Session & 4) > 0) mode += "History;";
                        if (mode == "")
                            mode = "Session less";
                        return mode;
                    default:
                        return "";
                }
            }
            catch (Exception e)
            {
                // Any failure while reading a column is logged through q.PrintException, and that
                // cell shows an empty string instead of the exception reaching the table.
                q.PrintException(e);
                return "";
            }
        }

        public virtual string getColumnLabel(int column, out object o)
        {
            // The raw value goes out through o, and the label is its string form, or an empty
            // string when the value is null.
            o = getValue(column);
            if (o == null) return "";
            return o.ToString();
        }

        public ColumnParams GetColumnParams(int i)
        {
            // No range check is made, so i must be from 0 to 7; any other index throws.
            return itemParameters[i];
        }
    }

    [ControlName("GridPanel")]
    public partial class GridPanel : ApplicationPanel
    {
        #region Designer support code

        /// <summary>
        /// Setting the flag also shows or hides TbForm1, so the toolbar's visibility stays in step
        /// with the stored value.
        /// </summary>
        public override bool ShowToolBar { get { return base.ShowToolBar; } set { this.TbForm1.Visible = base.ShowToolBar = value; } }
        public override bool Locked
        {
            get { return base.Locked; }
            set
            {
                // Children receive the new lock state before the grid's own base state changes.
                updateChildPanelsLockedValue(value);
                base.Locked = value;
            }
        }
        private void updateChildPanelsLockedValue(bool value)
        {
            Panels
                .ForEach((p) => p.Locked = value);
        }

        #endregion h
        public ApplicationPanel ExpandedPanel
        {
            get
            {
                // Returns null when no panel is maximized or when the maximized control is not an
                // ApplicationPanel.
                return this.panelGridControl1.GetMaximizedPanel() as ApplicationPanel;
            }
            set
            {
                this.panelGridControl1.SetMaximizedPanel(value);
            }
        }

        public List<ApplicationPanel> Panels
        {
            get
            {
                // Returns the tPanel list itself rather than a copy, so changes made through it
                // affect the grid's own child list.
                return tPanel;
            }
        }
        #region IPHPanel Members

        public override List<PanelAction> GetActions
        {
            get
            {
                return actions;
            }
        }

        #endregion

        /// <summary>
        /// Only children that are AdvancedChartPanel2 are reset. The refresh button then stays
        /// disabled until UpdateTotal enables it again.
        /// </summary>
        private void RefreshCharts(object sender, System.EventArgs e)
        {
            // refresh subpanels
            foreach (var p in Panels.OfType<AdvancedChartPanel2>())
                p.FChart.Reset(true, false, false);
            bResetData.Enabled = false;
        }
        #region base override methods
        public override void AccountLinking_In(string account, ApplicationPanel app = null)
        {
            try
            {
                // Every child except app, the panel the account came from, receives the account.
                // fIsLinked is forced to true for the call and its earlier value is restored in
                // finally, even when the child throws. Each child's exception is swallowed, so the
                // remaining children still receive the account.
                if (tPanel != null)
                    for (int i = 0; i < tPanel.Count; i++)
                        if (tPanel[i] != app)
                        {
                            bool b = tPanel[i].fIsLinked;
                            try
                            {
                                tPanel[i].fIsLinked = true;
                                tPanel[i].AccountLinking_In(account, null);

                            }
                            catch { }
                            finally
                            {
                                tPanel[i].fIsLinked = b;
                            }
                        }
            }
            catch { }
        }

        public override void SymbolLinking_In(InstrumentDescription symbol, ApplicationPanel app = null)
        {
            try
            {
                // Nothing is forwarded while the propagating colour is UNLINKED. Otherwise, a
                // child receives the symbol only if its ActiveLink equals that colour or is
                // AllLink. fDescrLinked is true only during the call and is reset to false
                // afterwards.
                if (tPanel != null)
                    for (int i = 0; i < tPanel.Count; i++)
                        if (ApplicationPanel.PropagatingLinkColor != ApplicationPanel.LinkColor.UNLINKED)
                            if (tPanel[i].ActiveLink == ApplicationPanel.PropagatingLinkColor || tPanel[i].ActiveLink == ApplicationPanel.LinkColor.AllLink)
                            {
                                try
                                {
                                    tPanel[i].fDescrLinked = true;
                                    tPanel[i].SymbolLinking_In(symbol, null);
                                }
                                catch { }
                                finally
                                {
                                    tPanel[i].fDescrLinked = false;
                                }
                            }
            }
            catch { }
        }

        internal override void RefreshHeaderButtons()
        {
            base.RefreshHeaderButtons();
            foreach (var panel in Panels)
                panel.RefreshHeaderButtons();
        }
        #endregion

        #region helpers

        public void RebuildGrid()
        {
            // The rebuild is skipped entirely when the stored setting is Advanced or the
            // advanced-chart feature is enabled.
            if (SettingsStore.GetProperty("NAME_TERCERACHART_PANEL", null) == PanelState.Advanced ||
                Localizer.IsFeatureEnabled("panel.advancedChart"))
                return;

            this.SetPanelMode();

            // clear out if possible
            ExpandedPanel = null;
            // The grid is hidden and the loading label shown, and Refresh paints that state before
            // the slower rebuild work starts.
            panelGridControl1.Visible = false;
            bResetSize.ActionHideDropDown();
            LoadingLabel.Visible = true;

            this.Refresh();

            int rows = this.totalRows;
            int cols = this.totalCols;
            int totalChildPanels = rows * cols;

            //---- create more panels until the panel count is prepared--///
            var existedPanels = new List<ApplicationPanel>();
            var childPanelControls = new List<Control>();
            this.panelGridControl1.GetAllNonReusedControls(childPanelControls);

            // The first rows times cols existing controls are kept, and any surplus that is a Form
            // is closed. For example, shrinking from 2x2 to 1x2 keeps two panels and closes the
            // other two, while growing from 2x2 to 2x3 keeps all four and the loop below creates
            // two more.
            for (int i = 0; i < childPanelControls.Count; i++)
                if (i < totalChildPanels)
                    existedPanels.Add((ApplicationPanel)childPanelControls[i]);
                else if (childPanelControls[i] is Form)
                    (childPanelControls[i] as Form).Close();

            var newCreatedPanels = new List<ApplicationPanel>();

            // The flag is raised only for the duration of the creation loop and is cleared right
            // after it.
            WorkspaceRegistry.Current2.IsCreatingPanels = true;

            for (int i = existedPanels.Count; i < totalChildPanels; i++)
            {
                ApplicationPanel newChildPanel = null;

                bResetData.Visible = true;
                bResetData.Enabled = true;

                // Each new child is set up to live inside the grid: it is embedded and has no
                // border. Its title bar, key handling, floating, market time and linking are
                // turned off.
                newChildPanel = new AdvancedChartPanel2(AppContext.CurrentUser(), false, ChartDisplayMode.Grid)
                {
                    OrderEntryVisible = false
                };

                newChildPanel.SaveDeafaultSettings(true);

                newChildPanel.IsDetached = false;
                newChildPanel.Flags = PanelFlags.Embedded;
                newChildPanel.UseAccount = null;

                newChildPanel.EnableKeyHandling = false;
                newChildPanel.AllowFloating = false;

                newChildPanel.ShowInTaskbar = true;

                // A Form must have TopLevel set to false before it can be placed inside another
                // control.
                newChildPanel.TopLevel = false;
                newChildPanel.FormBorderStyle = FormBorderStyle.None;

                newChildPanel.removeTitleBarAddends = false; 
                newChildPanel.ShowTitleBar = false;
                newChildPanel.UseHeaderPadding = true;

                newChildPanel.XLoadingLocationFromGrid = true;

                newChildPanel.ShowMarketTimeOnPanel = false;
                newChildPanel.SupportsLinking = false;

                newChildPanel.UseHeaderPadding = newChildPanel.UseHeaderPadding; 

                existedPanels.Add(newChildPanel);
                newCreatedPanels.Add(newChildPanel);
            }

            WorkspaceRegistry.Current2.IsCreatingPanels = false;

            // The grid receives the kept panels first, followed by the new ones in the order they
            // were created. This order is the index order used for symbols and saved settings.
            panelGridControl1.SetupGrid(this.totalRows,this.totalCols, existedPanels.ToArray());

            // The reset-size item is enabled only when the grid control reports that some panel
            // has been replaced.
            miResetSize.Enabled = panelGridControl1.IsAnyReplaced();

            tPanel = existedPanels;

            // Only children not yet populated are loaded, and only if the grid itself has already
            // been populated; otherwise populate will load them later.
            if (IsPopulated)
            {
                PopulatePanelsAsync(tPanel.Where((x) => !x.IsPopulated).ToList());
            }

            RefreshSymbolsInPanels();

            LoadingLabel.Visible = false;
            this.Refresh();
           
            panelGridControl1.Visible = true;

            CollectGarbage();

            // The workspace is flagged for saving, and the current lock state is pushed again so
            // that newly created children match it.
            WorkspaceRegistry.Current2.SaveRequested = true;
            updateChildPanelsLockedValue(Locked);
        }

        private void RefreshSymbolsInPanels(List<InstrumentDescription> list)
        {
            if (tPanel == null)
                return;
            // Instruments are paired with panels by index, and any extra instruments are dropped.
            // For example, 5 instruments and 4 panels means the first 4 are applied.
            for (int i = 0; i < list.Count; i++)
            {
                if (i >= tPanel.Count)
                    break;
                tPanel[i].SymbolLinking_In(list[i], null);
            }
        }

        private void RefreshSymbolsInPanels()
        {
            if (descrList != null && descrList.Count > 0)
                RefreshSymbolsInPanels(descrList);
        }

        private void bUpdateGrid_Click(object sender, System.EventArgs e)
        {
            // The row and column counts come from the properties control before the grid is
            // rebuilt with them.
            this.totalRows = gcUpdateProperties.GetValues().RowCount;
            this.totalCols = gcUpdateProperties.GetValues().ColCount;
            RebuildGrid();
        }

        private void ResetButton_Click(object sender, System.EventArgs e)
        {
            panelGridControl1.ResetPanelSizes();
        }

        public override string ToString()
        {
            return "GRIDPANEL";
        }

        public override void destroy()
        {
            // The population thread is stopped before tPanel is cleared and the grid control is
            // destroyed.
            if (populateThread != null)
            {
                populateThread.Abort();
                populateThread = null;
            }

            CollectGarbage();
            this.tPanel = null;
            if (this.panelGridControl1 != null)
            {
                panelGridControl1.Destroy();
                panelGridControl1 = null;
            }
            base.destroy();
        }

        /// <summary>
        /// Translates the panel texts and all child panels.
        /// </summary>
        public override void Localize()
        {
            // The loop over children sits inside a single try, so if one child throws, the
            // children after it are not translated.
            base.Localize();
            if (this.bResetData != null)
                this.bResetData.Tooltip = Localizer.Get("panel.GridPanel.refreshAllCharts.ToolTip");
            if (this.miResetSize != null)
                this.miResetSize.Text = Localizer.Get("panel.GridPanel.resetMI.Text");
            if (this.bResetSize != null)
                this.bResetSize.Tooltip = Localizer.Get("panel.GridPanel.recreateButton.ToolTip");
            if (this.tPanel != null)
                try
                {
                    for (int i = 0; i < tPanel.Count; i++)
                        this.tPanel[i].Localize();
                }
                catch { }
            if (this.LoadingLabel != null)
                this.LoadingLabel.Text = Localizer.Get("panel.GridPanel.loadingLabel");

        }

        public override string PanelHeader { get { return Localizer.Get("ribbon.tools.grid"); } }

        /// <summary>
        /// Applies the current theme to the panel and all child panels.
        /// </summary>
        public override void ThemeChanged()
        {
            if (this.LoadingLabel != null)
                this.LoadingLabel.Font = ThemeManager.Current2().ThemePalette.Font_15px_regular;

            base.ThemeChanged();
            if (this.bResetSize != null)
                this.bResetSize.Image = (System.Drawing.Image)ThemeManager.Current2().ThemePalette.GetBitmap("l_grid_panel.16x16_icon_grid_manager.png", false);
            if (this.bResetData != null)
                this.bResetData.Image = (System.Drawing.Image)ThemeManager.Current2().ThemePalette.GetBitmap("common_icons.icon_refresh.png", false);
            if (this.panelGridControl1 != null)
            {
                this.panelGridControl1.ThemeChanged();
            }
            if (this.tPanel != null)
                try
                {
                    for (int i = 0; i < tPanel.Count; i++)
                        this.tPanel[i].ThemeChanged();
                }
                catch { }
        }

        #endregion

        #region IUpdate implementation

        /// <summary>
        /// This method and the update methods below follow the same pattern: the base runs first,
        /// then each child in order. Any exception ends the loop silently, so the later children
        /// are skipped.
        /// </summary>
        public override void UpdateItems()
        {
            base.UpdateItems();
            if (this.tPanel != null)
            {
                try
                {
                    for (int i = 0; i < tPanel.Count; i++)
                        this.tPanel[i].UpdateItems();
                }
                catch { }
            }
        }

        public override void UpdateItemsAsync()
        {
            base.UpdateItemsAsync();
            if (this.tPanel != null)
            {
                try
                {
                    for (int i = 0; i < tPanel.Count; i++)
                        this.tPanel[i].UpdateItemsAsync();
                }
                catch { }
            }
        }

        public override void UpdateSettings(bool showLots)
        {
            base.UpdateSettings(showLots);
            if (this.tPanel != null)
            {
                try
                {
                    for (int i = 0; i < tPanel.Count; i++)
                        this.tPanel[i].UpdateSettings(showLots);
                }
                catch { }
            }
        }

        public override void UpdateTotal()
        {
            base.UpdateTotal();
            if (this.tPanel != null)
            {
                try
                {
                    for (int i = 0; i < tPanel.Count; i++)
                        this.tPanel[i].UpdateTotal();
                }
                catch { }
            }

            // This re-enables the refresh-charts button that RefreshCharts disables.
            bResetData.Enabled = true;
        }

        public override void UpdateGraphics()
        {
            base.UpdateGraphics();
            if (this.tPanel != null)
            {
                try
                {
                    for (int i = 0; i < tPanel.Count; i++)
                        this.tPanel[i].UpdateGraphics();
                }
                catch { }
            }
        }

        public override void ReInitialize()
        {
            base.ReInitialize();
            if (this.tPanel != null)
            {
                try
                {
                    for (int i = 0; i < tPanel.Count; i++)
                        this.tPanel[i].ReInitialize();
                }
                catch { }
            }
        }

        #endregion

        public override void populate()
        {
            // Nothing is populated unless the stored setting is Normal. In that case the base
            // populates first, then the children are loaded in the background.
            if (SettingsStore.GetProperty("NAME_TERCERACHART_PANEL", null) != PanelState.Normal)
                return;

            base.populate();

            PopulatePanelsAsync(tPanel);
        }

        private void PopulatePanelsAsync(List<ApplicationPanel> panels)
        {
            // Any population already in progress is aborted, so at most one thread populates
            // children at a time.
            if (populateThread != null)
            {
                populateThread.Abort();
                populateThread = null;
            }

            populateThread = ThreadPoolHelper.GetThreadPoolAppropriateThread(PopulatePanels, panels);
        }

        /// <summary>
        /// Runs off the UI thread. For each panel, PopulateWaitFinish is posted with BeginInvoke
        /// along with a callback that sets finish. The loop then polls every 100 ms and gives up
        /// after 100 polls, about 10 seconds, before moving to the next panel. For example, a panel
        /// that finishes in 300 ms costs about three polls.
        /// </summary>
        private void PopulatePanels(object obj)
        {
            try
            {
                List<ApplicationPanel> panelPopulationSource = (List<ApplicationPanel>)obj;
                try
                {
                    if (panelPopulationSource != null)
                        for (int i = 0; i < panelPopulationSource.Count; i++)
                        {
                            bool finish = false;
                            Action finishEvent = () => finish = true;

                            // The call is marshalled through the panel if its handle exists,
                            // otherwise through ComboHelper.MainBar, and falls back to the panel
                            // if MainBar is missing or not created either.
                            Control c = panelPopulationSource[i];
                            if (!c.Created)
                                c = ComboHelper.MainBar;
                            if (c == null || !c.Created)
                                c = panelPopulationSource[i];
                            c.BeginInvoke(new PopulatePanelWaitFinishDelegate(panelPopulationSource[i].PopulateWaitFinish), finishEvent);
                            // maximum 10s wait
                            int countSpan = 0;
                            while (!finish)
                            {
                                Thread.Sleep(100);
                                countSpan++;
                                if (countSpan > 100) break;
                            }
                        }
                }
                catch { }
            }
            catch { }
        }

        public override void RecalculateTotal()
        {
            base.RecalculateTotal();
            if (this.tPanel != null)
            {
                try
                {
                    for (int i = 0; i < tPanel.Count; i++)
                        this.tPanel[i].RecalculateTotal();
                }
                catch { }
            }
        }
        #region getters and settrs
        public override System.Collections.ArrayList Properties
        {
            get
            {
                // Rows, columns, the grid control's sizes and one XML string per child are added
                // as hidden properties. The child strings are stored in tPanel order, which
                // callBack relies on to give each child back its settings.
                System.Collections.ArrayList ret = base.Properties;
                ret.Add(new DynProperty("rowCount", totalRows, 0, "property.hidden"));
                ret.Add(new DynProperty("colCount", totalCols, 0, "property.hidden"));
                ret.Add(new DynProperty("gridControlSettings", XmlSerializationHelper.SerializeToXML(panelGridControl1.GetSettings()), 3, "property.hidden"));
                List<string> psettings = new List<string>();
                if (this.tPanel != null)
                    for (int i = 0; i < tPanel.Count; i++)
                        psettings.Add(tPanel[i].XmlSettings.OuterXml);

                ret.Add(new DynProperty("panelsSettings", XmlSerializationHelper.SerializeToXML(psettings), 3, "property.hidden"));

                return ret;
            }
            set
            {
                base.Properties = value;
            }
        }

        public override void callBack(System.Collections.ArrayList properties)
        {
            base.callBack(properties);

            try
            {
                // Restores settings in a fixed order. Row and column counts are written both to
                // the fields and to the properties control, and RebuildGrid then creates the
                // children. After that, each child receives its XML by index, and the grid
                // control's sizes are applied last. For example, 2 rows and 3 columns give 6
                // children and up to 6 settings strings. Any parse error stops the remaining steps
                // silently.
                DynProperty prop;
                prop = DynProperty.FindProperty(properties, "rowCount");
                if (prop != null)
                    totalRows = gcUpdateProperties.GetValues().RowCount = int.Parse(prop.Value.ToString());
                prop = DynProperty.FindProperty(properties, "colCount");
                if (prop != null)
                    totalCols = gcUpdateProperties.GetValues().ColCount = int.Parse(prop.Value.ToString());

                RebuildGrid();

                prop = DynProperty.FindProperty(properties, "panelsSettings");

                if (prop != null)
                {
                    List<string> psettings = XmlSerializationHelper.DeserializeFromXML(prop.Value.ToString()) as List<string>;
                    if (psettings != null)
                    {
                        for (int i = 0; i < psettings.Count; i++)
                        {
                            // Each saved string is wrapped in a "panel" element so that its first
                            // child node can be handed to the child panel. Strings beyond the
                            // number of children are ignored.
                            XmlElement node = XmlDocumentFactory.Document.CreateElement("panel");
                            node.InnerXml = psettings[i];
                            if (i >= tPanel.Count)
                                break;
                            tPanel[i].XmlSettings = (XmlElement)node.ChildNodes[0];
                        }
                    }
                }

                prop = DynProperty.FindProperty(properties, "gridControlSettings");

                if (prop != null && prop.Value != null)
                    panelGridControl1.SetSettings(XmlSerializationHelper.DeserializeFromXML(prop.Value.ToString()) as List<double>);

            }
            catch { }
        }
        #endregion

        #region context menu click event
        public override void clickProperties(object sender, EventArgs e)
        {
            // Context menu commands go to the child that currently holds focus, and do nothing
            // when there is none.
            var c = getCurrentPanel();
            if (c != null)
                c.clickProperties(sender, e);
        }

        public override void clickAlertsManager(object sender, EventArgs e)
        {
            var c = getCurrentPanel();
            if (c != null)
                c.clickAlertsManager(sender, e);
        }

        public override void clickFind(object sender, EventArgs e)
        {
            var c = getCurrentPanel();
            if (c != null)
                c.clickFind(sender, e);
        }

        public override void clickFilter(object sender, EventArgs e)
        {
            var c = getCurrentPanel();
            if (c != null)
                c.clickFilter(sender, e);
        }
        #endregion

        #region Custom Code
        public void ToggleExpandedPanel()
        {
            // When nothing is maximized, the focused child is asked to toggle itself to full size;
            // otherwise the maximized panel is cleared.
            if (ExpandedPanel == null)
            {
                var panel = getCurrentPanel();
                if (panel != null)
                    panel.ToggleGridFullsize();
            }
            else
            {
                ExpandedPanel = null;
            }
        }

        private ApplicationPanel getCurrentPanel()
        {

            // The panel is found from the active inner control's container. If that container is a
            // ToolStripContainer on a form, the form is the panel; otherwise the container itself
            // is used. The result is null when neither is an ApplicationPanel.
            var ft = this.GetActiveInnerControl();
            if (ft != null)
            {
                ToolStripContainer tsc = ft.GetContainerControl() as ToolStripContainer;
                if (tsc != null && tsc.ParentForm != null)
                    return tsc.ParentForm as ApplicationPanel;
                else return ft.GetContainerControl() as ApplicationPanel;
            }
            return null;
        }

        #endregion
        #region KeyHandling
        public override bool ProcessKey(string code)
        {
            // The base always sees the key, but its result is discarded. The child's result is
            // returned instead, or false when there is no child or it is a GridPanel.
            base.ProcessKey(code);

            var c = getCurrentPanel();

            if (c is GridPanel) //Avoid a loop
                return false;

            if (c != null)
            {
                bool process = c.ProcessKey(code);
                if (process) return process;
            }
            return false;
        }

        public override bool KeyPressWasProcessedByHotkey
        {
            get
            {
                
                // The getter returns the grid's own field, while the setter writes only to the
                // focused child.
                return this.fKeyPressWasProcessedByHotkey;
                
            }
            set
            {
                var c = getCurrentPanel();
                if (c != null)
                    c.KeyPressWasProcessedByHotkey = value;
            }
        }

        public override void OnModifierKeyPressed(Keys key, bool isKeyDown)
        {
            base.OnModifierKeyPressed(key, isKeyDown);
            // Modifier key changes go to every child, not just the focused one.
            if (tPanel != null)
                foreach (var tp in tPanel)
                    tp.OnModifierKeyPressed(key, isKeyDown);
        }
        #endregion

        public override void SetPanelMode(PanelState? dispMode = null)
        {
            // The base and each child are called with null, whatever dispMode holds.
            base.SetPanelMode(null);

            try
            {
                if (this.tPanel != null)
                {
                    for (int i = 0; i < tPanel.Count; i++)
                        this.tPanel[i].SetPanelMode(null);
                }
            }
            catch { }

        }

        private void CollectGarbage()
        {
            // Runs on a thread-pool task so the UI is not blocked. The second Collect reclaims
            // objects released by the finalizers waited on in between.
            System.Threading.Tasks.Task.Run(() =>
            {
                try
                {
                    System.GC.Collect();
                    System.GC.WaitForPendingFinalizers();
                    System.GC.Collect();
                }
                catch
                {
                }
            });
        }

    }


}
