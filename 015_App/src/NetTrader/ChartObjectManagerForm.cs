/*
 * Shows a window for one chart that lists the chart's indicators, drawing tools and overlays in a
 * three-tab grid, and lets the user show, hide, locate, edit and remove them. ShowForChart keeps
 * at most one form per chart panel in a static map and picks the tab. The selected tab sets Mode,
 * which shows the columns for that kind, and the rows are then rebuilt from the chart control.
 * Every change request goes back to the chart through ProcessAdvancedChartAction. The grid follows
 * the chart through a change listener, per-series add, remove and clear callbacks, and two
 * MainForm timers. OnFormClosed unhooks the timers, the theme listener, the series callbacks and
 * the panel's FormClosing handler, and drops the map entry, so a later call builds a new form.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;
using System.Collections.Generic;
using System.Linq;
using AccountsPanel;
using AppSettings;
using ChartNavigation;
using Contracts;
using Grid;
using HotKeys;
using Localization;
using Panels;
using QuickTables;
using WidgetKit;

using Tab = com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedTabStrip;

namespace NetTrader
{
    /// <summary>
    /// Owned by one chart panel. The grid holds one ManagerItem row per chart object of the kind
    /// chosen by the selected tab. Its columns are Name, Window, Visible, Show on chart, Settings
    /// and Remove, at indices 0 to 5.
    /// </summary>
    [ControlName("AdvancedChartObjectManagerScreen")]
    public class ChartObjectManagerForm : AdvancedForm, Localizable, IStyleable
    {
        #region Private fields
        private Tab tab;
        private AdvancedPanel advancedPanelAll;
        private AdvancedPanel advancedPanelCenter;
        /// <summary>
        /// Context menu for the grid, holding the two remove commands added by BuildContextMenu. It
        /// is created as an AccountToolStrip because BuildContextMenu hands it to the grid through
        /// a cast to that type.
        /// </summary>
        private ContextMenuStrip cm = new AccountToolStrip();
        QuickTable2 quickTable1;
        private AdvancedPanel advancedPanelBottom;
        private AdvancedButton closeButton;
        /// <summary>
        /// One open form per chart panel. ShowForChart reuses the entry and OnFormClosed removes
        /// it. Being static, the map is shared by every chart.
        /// </summary>
        private static Dictionary<AdvancedChartPanel2, ChartObjectManagerForm> openWindows = new Dictionary<AdvancedChartPanel2, ChartObjectManagerForm>();
        /// <summary>
        /// Chart panel this form manages. OnFormClosed sets it to null only after the cleanup steps
        /// that need it.
        /// </summary>
        AdvancedChartPanel2 panel;

        /// <summary>
        /// Current tab kind. Setting it shows or hides columns 1 to 3 for that kind, then refills
        /// and resizes the grid. It does not rebuild the rows; RefreshQuickTable does that after
        /// setting it. A value outside the three kinds leaves the Hidden flags as they were.
        /// </summary>
        private IndicatorWindowManagerMode Mode
        {
            get
            {
                return mMode;
            }
            set
            {
                mMode = value;
                // Indicators: Window and Visible are shown, Show on chart is hidden.
                if (mMode == IndicatorWindowManagerMode.Chart)
                {
                    quickTable1.tableColumns[1].Hidden = false;
                    quickTable1.tableColumns[2].Hidden = false;
                    quickTable1.tableColumns[3].Hidden = true;
                }
                else if (mMode == IndicatorWindowManagerMode.Tool)
                {
                    // Tools: Window and Show on chart are shown. Visible is hidden, since getValue
                    // always reports true for tools and a cell edit in this mode toggles nothing.
                    quickTable1.tableColumns[1].Hidden = false;
                    quickTable1.tableColumns[2].Hidden = true;
                    quickTable1.tableColumns[3].Hidden = false;
                }
                else if (mMode == IndicatorWindowManagerMode.AreaOfInterest)
                {
                    // Overlays: Visible is the only one of these three columns shown. The Window
                    // column would show arToolWinNum, which RefreshQuickTable always sets to 0 for
                    // overlays.
                    quickTable1.tableColumns[1].Hidden = true;
                    quickTable1.tableColumns[2].Hidden = false;
                    quickTable1.tableColumns[3].Hidden = true;
                }
                // Refill, repaint and resize so the new Hidden flags take effect on the current
                // rows.
                quickTable1.fillTable();
                quickTable1.refresh();
                quickTable1.refreshData();
                quickTable1.resizeColumns2();
            }

        }
        #endregion

        #region Constructor
        /// <summary>
        /// Private, so forms are created only through ShowForChart, which registers them in
        /// openWindows. The wiring order matters. The grid events and the tab-change handler are
        /// attached before the first tab is selected. ThemeChanged runs after any rows that
        /// selection builds, so their icons get set. The chart and timer callbacks come last.
        /// </summary>
        private ChartObjectManagerForm(AdvancedChartPanel2 AdvancedChartPanel)
        {
            InitializeComponent();
            MinimumSize = new Size(200, 200);
            panel = AdvancedChartPanel;

            // Primary key item for the grid: a Chart-kind ManagerItem with no object, which takes
            // one value from the static uid counter.
            quickTable1.setPrimaryKeyItem(new ManagerItem(null, IndicatorWindowManagerMode.Chart, 0), null);
            quickTable1.ignoreRedraw = false;
            quickTable1.allowSort = false;
            quickTable1.pineChart = true;

            // A cell edit toggles visibility (quickTable_onMouseClickOnSubItem). A button click in
            // columns 3 to 5 locates, edits or removes an object (quickTable_onSubItemSelect).
            quickTable1.AfterEdit += new QuickTable2.CellEditedHandler(quickTable_onMouseClickOnSubItem);
            quickTable1.AfterButton += new QuickTable2.CellButtonHandler(quickTable_onSubItemSelect);

            // The button columns 3 to 5 start with visible set to false. The Mode setter
            // separately drives Hidden for columns 1 to 3.
            quickTable1.tableColumns[3].visible = quickTable1.tableColumns[4].visible =
                quickTable1.tableColumns[5].visible = false;

            // Subscribed before any tab is selected, so a change event raised by the initial
            // selection below reaches tab_SelectedTabChanged and builds the rows.
            tab.SelectedTabChanged += new TabChangedHandler(tab_SelectedTabChanged);
            tab.addButton.Visible = false;
            tab.DrawBottomLine = true;
            tab.LeftPadding = 0;
            // Each tab's Tag holds its mode, which tab_SelectedTabChanged and SelectTab read back.
            // The tab name fields are still empty here; Localize fills them and sets the tab text
            // later in this constructor.
            tabIndicators = new AdvancedTabItem(tabIndicatorsName);
            tabIndicators.Tag = IndicatorWindowManagerMode.Chart;
            tabIndicators.AllowClose = false;
            tab.TabItems.AddItem(tabIndicators);
            tabTools = new AdvancedTabItem(tabToolsName);
            tabTools.Tag = IndicatorWindowManagerMode.Tool;
            tabTools.AllowClose = false;
            tab.TabItems.AddItem(tabTools);
            tabAoI = new AdvancedTabItem(tabAoIName);
            tabAoI.Tag = IndicatorWindowManagerMode.AreaOfInterest;
            tabAoI.AllowClose = false;
            tab.TabItems.AddItem(tabAoI);
            // The Indicators and Overlays tabs also require that the chart allows removing all
            // objects of that kind. The Tools tab depends only on the localization area switch.
            tabIndicators.Visible = !Localizer.IsAreaDisabled("ChartObjectManager.Indicators") && panel.chartControl.tradeLogicWindowsManager.GetAdvancedChartActionState(ChartAction.CreateAction(ChartActionKind.RemoveAllIndicators, null, true)).actionAllowed;
            tabTools.Visible = !Localizer.IsAreaDisabled("ChartObjectManager.Tools");
            tabAoI.Visible = !Localizer.IsAreaDisabled("ChartObjectManager.Overlays") && panel.chartControl.tradeLogicWindowsManager.GetAdvancedChartActionState(ChartAction.CreateAction(ChartActionKind.RemoveAllAreasOfInterest, null, true)).actionAllowed;
            // Select the first visible tab in the order Indicators, Tools, Overlays, or none (-1)
            // when all three are hidden.
            tab.SelectedTabIndex = tabIndicators.Visible ? 0 : (tabTools.Visible ? 1 : (tabAoI.Visible ? 2 : -1));

            // Registered here and unregistered in OnFormClosed.
            ThemeManager.Current2().addListener(new ThemeChangedHandler(ThemeChanged));

            ThemeChanged();
            Localize();

            // Any change reported by the chart control rebuilds the rows of the current tab.
            AdvancedChartPanel.chartControl.AddChangeListener(RefreshWindowObjects);
            // Closing the chart panel closes this form as well.
            AdvancedChartPanel.FormClosing += new FormClosingEventHandler(ParentForm_FormClosing);
            BuildContextMenu();
            // Per-series add, remove and clear callbacks keep the Tools list current without a
            // full rebuild on each add or remove.
            RefreshSubIndicatorWindowsIndependent();
            // The background timer refreshes cell values. The GUI timer recomputes row visibility,
            // column widths and tab counts. OnFormClosed unsubscribes both.
            MainForm.Instance.BackgroundTimer6Elapsed += new ActionCallback(RefreshDataOnTimer);
            MainForm.Instance.GuiTimerTick1Elapsed += new ActionCallback(RefreshRowsOnTimer);

        }

        /// <summary>
        /// GUI timer handler. It reapplies the row visibility rule to every row, then resizes the
        /// columns and refreshes the object counts in the tab titles.
        /// </summary>
        private void RefreshRowsOnTimer()
        {
            if (quickTable1 != null)
            {
                foreach (TreeRow row in quickTable1.aTableRows)
                {
                    RefreshWindowObject(row);
                }

                quickTable1.resizeColumns2();
                RefreshWindowObjectsUsedCount();
            }
        }
        /// <summary>
        /// Background timer handler. It only refreshes the values of rows already in the grid.
        /// </summary>
        private void RefreshDataOnTimer()
        {
            if (quickTable1 != null)
            {
                quickTable1.refreshValues();
            }

        }

        /// <summary>
        /// Handles button clicks in the grid. Index 3 (Show on chart) scrolls the chart to the
        /// object. Index 4 opens the object's settings and index 5 removes it, using the action
        /// kind of the current tab. Any other index returns without refreshing the row.
        /// </summary>
        private void quickTable_onSubItemSelect(GridItem item, int index)
        {
            ManagerItem m = item as ManagerItem;
            switch (index)
            {
                // Column 3 is shown only in Tool mode, so the item is taken as a ChartObject. Its
                // point times (element 0 of each point, used as ticks) are averaged; for example,
                // points at 100 and 300 ticks scroll the chart centre to 200.
                case 3:
                    double time = 0;
                    ChartObject main = m.item as ChartObject;
                    for (int i = 0; i < main.ObjectRef.points.Length; i++)
                    {
                        time += main.ObjectRef.points[i][0];
                    }
                    time /= main.ObjectRef.points.Length;
                    panel.chartControl.ScrollToTimeFast(new DateTime((long)time, DateTimeKind.Utc), ChartScrollToTimeAlignment.MakeTimeByCenter);
                    // Every chart object is marked for a visual update before the chosen one is
                    // highlighted.
                    foreach (ChartObject tlo in panel.chartControl.GetChartObjects())
                    {
                        tlo.NeedUpdateVisuals();
                    }
                    main.Highlight();
                    // After the averaged scroll, check the first point and, when there are two or
                    // more points, the second. If either is not strictly inside the visible range,
                    // centre on the first point instead. An object wider than the visible range
                    // ends up here.
                    if (!(panel.chartControl.GetVisibleTimeRange().End > main.ObjectRef.points[0][0])
                        || !(panel.chartControl.GetVisibleTimeRange().Start < main.ObjectRef.points[0][0])
                        || (main.ObjectRef.GetPointCount() >= 2
                            && (!(panel.chartControl.GetVisibleTimeRange().End > main.ObjectRef.points[1][0])
                                || !(panel.chartControl.GetVisibleTimeRange().Start < main.ObjectRef.points[1][0]))))
                    {
                        panel.chartControl.ScrollToTimeFast(new DateTime((long)main.ObjectRef.points[0][0], DateTimeKind.Utc), ChartScrollToTimeAlignment.MakeTimeByCenter);
                    }
                    break;
                // Settings button: the edit action matches the object kind of the current tab.
                case 4:
                    if (Mode == IndicatorWindowManagerMode.Chart)
                    {
                        panel.chartControl.tradeLogicWindowsManager.ProcessAdvancedChartAction(ChartAction.CreateAction(ChartActionKind.EditIndicator, m.item, true), false);
                    }
                    else if (Mode == IndicatorWindowManagerMode.AreaOfInterest)
                    {
                        panel.chartControl.tradeLogicWindowsManager.ProcessAdvancedChartAction(ChartAction.CreateAction(ChartActionKind.EditAreaOfInterest, m.item, true), false);
                    }
                    else if (Mode == IndicatorWindowManagerMode.Tool)
                    {
                        panel.chartControl.tradeLogicWindowsManager.ProcessAdvancedChartAction(ChartAction.CreateAction(ChartActionKind.EditTool, m.item, true), false);
                    }
                    break;
                // Remove button: the removal action matches the object kind of the current tab.
                case 5:
                    if (Mode == IndicatorWindowManagerMode.Chart)
                    {
                        panel.chartControl.tradeLogicWindowsManager.ProcessAdvancedChartAction(ChartAction.CreateAction(ChartActionKind.DeleteIndicator, m.item, true), false);
                    }
                    else if (Mode == IndicatorWindowManagerMode.AreaOfInterest)
                    {
                        panel.chartControl.tradeLogicWindowsManager.ProcessAdvancedChartAction(ChartAction.CreateAction(ChartActionKind.RemoveAreaOfInterest, m.item, true), false);
                    }
                    else if (Mode == IndicatorWindowManagerMode.Tool)
                    {
                        panel.chartControl.tradeLogicWindowsManager.ProcessAdvancedChartAction(ChartAction.CreateAction(ChartActionKind.RemoveTool, m.item, true), false);
                    }
                    break;
                default:
                    return;
            }
            // Repaint only the clicked row, and only when the item is attached to a table.
            if (m.processTable != null)
                m.processTable.RefreshAllCells(item);
        }

        /// <summary>
        /// Handles a cell edit. Any edited cell toggles the visibility of an indicator or overlay.
        /// In Tool mode nothing changes and the chart is not redrawn. The index and value from the
        /// grid are not used; the new state is the negation of the object's current state.
        /// </summary>
        void quickTable_onMouseClickOnSubItem(object sender, GridItem tableItem, int index, object value, int comboIndex)
        {
            ManagerItem m = tableItem as ManagerItem;
            switch (Mode)
            {
                case IndicatorWindowManagerMode.Chart:
                    ((ChartIndicator)m.item).Visible = !((ChartIndicator)m.item).Visible;
                    break;
                case IndicatorWindowManagerMode.AreaOfInterest:
                    ((ChartOverlay)m.item).VisualObject.Visible = !((ChartOverlay)m.item).VisualObject.Visible;
                    break;
                default:
                    return;
            }
            // Ask the chart to redraw every graphics layer so the toggle shows, then repaint the
            // row's cells.
            panel.chartControl.SetRedrawAllGraphicsLayers();
            m.processTable.RefreshAllCells(tableItem);
        }

        /// <summary>
        /// Reads the new mode from the tab's Tag and rebuilds the rows for it. RefreshQuickTable
        /// sets Mode again, so the column refill runs twice on a tab switch.
        /// </summary>
        private void tab_SelectedTabChanged(TabChangedEventArgs ev)
        {
            Mode = (IndicatorWindowManagerMode)tab.SelectedTabItem.Tag;
            RefreshQuickTable(mMode);
        }

        /// <summary>
        /// Assigning Mode to itself reapplies the Hidden flags after the grid changes its columns.
        /// </summary>
        private void quickTable1_ColumnsChanged(object sender, EventArgs e)
        {
            Mode = Mode;
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Prepares a newly added row. Columns 2 to 5 get fresh CellFormat values that ignore
        /// change notifications, and columns 3 to 5 get the view, settings and remove icons. These
        /// icons come from the latest ThemeChanged, which also rewrites them on existing rows.
        /// Finally, RefreshWindowObject sets the row's visibility.
        /// </summary>
        private void ChangeQuickTableRow(TreeRow row)
        {
            row.columns[2].tableColumnValue = new CellFormat();
            row.columns[2].tableColumnValue.DataValue = 4;
            row.columns[2].acceptChangingNotification = false;

            row.columns[3].tableColumnValue = new CellFormat();
            row.columns[3].tableColumnValue.DataValue = 174;
            row.columns[3].tableColumnValue.IconClearNormal = viewNormalImage;
            row.columns[3].tableColumnValue.IconClearHover = viewClearImage;
            row.columns[3].acceptChangingNotification = false;

            row.columns[4].tableColumnValue = new CellFormat();
            row.columns[4].tableColumnValue.DataValue = 174;
            row.columns[4].tableColumnValue.IconClearNormal = settingsNormalImage;
            row.columns[4].tableColumnValue.IconClearHover = settingsClearImage;
            row.columns[4].acceptChangingNotification = false;

            row.columns[5].tableColumnValue = new CellFormat();
            row.columns[5].tableColumnValue.DataValue = 174;
            row.columns[5].tableColumnValue.IconClearNormal = removeNormalImage;
            row.columns[5].tableColumnValue.IconClearHover = removeClearImage;
            row.columns[5].acceptChangingNotification = false;

            RefreshWindowObject(row);
        }

        /// <summary>
        /// Rebuilds all rows for one kind. It sets Mode for the column layout, clears the grid and
        /// adds one row per object. Indicators come from the main layer and overlays from the
        /// special layer. Tools come from every series of every pane, each tagged with its index in
        /// that pane's series list, which the Window column shows.
        /// </summary>
        void RefreshQuickTable(IndicatorWindowManagerMode type)
        {
            Mode = type;
            quickTable1.removeAllRows();
            if (type == IndicatorWindowManagerMode.Chart)
            {
                foreach (ChartIndicator item in panel.chartControl.GetTradeLogicMainLayer())
                {
                    ChangeQuickTableRow(quickTable1.addRow(new ManagerItem(item, type, 0)));
                }
            }
            else if (type == IndicatorWindowManagerMode.Tool)
            {
                foreach (ChartPane twin in ((AdvancedChartControl)panel.chartControl).tradeLogicWindows)
                {
                    for (int secIndex = 0; secIndex < twin.tradeLogicSeries.Count; secIndex++)
                    {
                        foreach (ChartObject item in twin.tradeLogicSeries[secIndex].TradeLogicCircleLayerContainter.GetTradeLogicObjects())
                        {
                            ChangeQuickTableRow(quickTable1.addRow(new ManagerItem(item, type, secIndex)));
                        }
                    }
                }
            }
            else if (type == IndicatorWindowManagerMode.AreaOfInterest)
            {
                foreach (ChartOverlay item in panel.chartControl.tradeLogicSpecialLayer)
                {
                    ChangeQuickTableRow(quickTable1.addRow(new ManagerItem(item, type, 0)));
                }
            }
        }

        /// <summary>
        /// Selects the tab whose Tag equals the mode. With three distinct tags, at most one
        /// matches. A mode with no tab leaves the selection unchanged. The tab is selected whether
        /// or not it is visible.
        /// </summary>
        public void SelectTab(IndicatorWindowManagerMode mType)
        {
            foreach (AdvancedTabItem tabItem in tab.TabItems)
            {
                if ((IndicatorWindowManagerMode)tabItem.Tag == mType)
                {
                    tab.SelectedTabItem = tabItem;
                }
            }
        }

        /// <summary>
        /// Each tab title reads name plus count, for example "Tools (3)" when
        /// subWindowsObjectUsedCount is 3. The names come from Localize and the counts from
        /// RefreshWindowObjectsUsedCount.
        /// </summary>
        void RefreshTabText()
        {
            tabIndicators.Text = tabIndicatorsName + " (" + mainWindowsObjectUsedCount.ToString() + ")";
            tabTools.Text = tabToolsName + " (" + subWindowsObjectUsedCount.ToString() + ")";
            tabAoI.Text = tabAoIName + " (" + specialWindowsObjectUsedCount.ToString() + ")";
            this.Refresh();
        }

        /// <summary>
        /// Recounts objects for the tab titles. Indicators and overlays are counted in full. Tools
        /// are counted only when global or bound to this chart's ID, the same rule
        /// RefreshWindowObject uses to show a row, so the Tools count matches the visible tool
        /// rows. Returns early once the panel is gone, as after OnFormClosed.
        /// </summary>
        void RefreshWindowObjectsUsedCount()
        {
            if (panel == null || panel.chartControl == null)
            {
                return;
            }
            mainWindowsObjectUsedCount = panel.chartControl.GetTradeLogicMainLayer().Count;
            subWindowsObjectUsedCount = 0;
            foreach (ChartPane twin in ((AdvancedChartControl)panel.chartControl).tradeLogicWindows)
            {
                for (int i = 0; i < twin.tradeLogicSeries.Count; i++)
                {
                    subWindowsObjectUsedCount += twin.tradeLogicSeries[i].TradeLogicCircleLayerContainter.GetTradeLogicObjects().Where(t => t.ObjectRef.IsGlobal() || (t.ObjectRef.GetWindowID().HasValue && t.ObjectRef.GetWindowID().Value == panel.chartControl.ChartID)).Count();
                }
            }
            specialWindowsObjectUsedCount = panel.chartControl.tradeLogicSpecialLayer.Count;
            RefreshTabText();
        }

        /// <summary>
        /// Registers the three per-series callbacks on every series container of every pane. Only
        /// the series present when the form is built get these callbacks.
        /// </summary>
        void RefreshSubIndicatorWindowsIndependent()
        {
            foreach (ChartPane twin in ((AdvancedChartControl)panel.chartControl).tradeLogicWindows)
            {
                for (int secIndex = 0; secIndex < twin.tradeLogicSeries.Count; secIndex++)
                {
                    TradeLogicSeries sec = twin.tradeLogicSeries[secIndex];

                    sec.TradeLogicCircleLayerContainter.SetAddCircleLayerEvent(new Action<ChartObject, int>(RefreshSubIndicatorWindowIndependent));
                    sec.TradeLogicCircleLayerContainter.SetRemoveCircleLayerEvent(new Action<ChartObject>(RefreshSubIndicatorWindowIndependent));
                    sec.TradeLogicCircleLayerContainter.SetClearAllEvent(new Action(RefreshSubIndicatorWindowIndependent));
                }
            }
        }

        /// <summary>
        /// Counterpart called from OnFormClosed. For each series present at that point, it passes
        /// new delegates over the same handler methods.
        /// </summary>
        void UnsetRefreshSubIndicatorWindowsIndependent()
        {
            foreach (ChartPane twin in ((AdvancedChartControl)panel.chartControl).tradeLogicWindows)
            {
                for (int secIndex = 0; secIndex < twin.tradeLogicSeries.Count; secIndex++)
                {
                    TradeLogicSeries sec = twin.tradeLogicSeries[secIndex];

                    sec.TradeLogicCircleLayerContainter.UnsetAddCircleLayerEvent(new Action<ChartObject, int>(RefreshSubIndicatorWindowIndependent));
                    sec.TradeLogicCircleLayerContainter.UnsetRemoveCircleLayerEvent(new Action<ChartObject>(RefreshSubIndicatorWindowIndependent));
                    sec.TradeLogicCircleLayerContainter.UnsetClearAllEvent(new Action(RefreshSubIndicatorWindowIndependent));
                }
            }
        }

        /// <summary>
        /// Chart change listener: rebuilds the rows of the current tab.
        /// </summary>
        void RefreshWindowObjects()
        {
            RefreshQuickTable(mMode);
        }

        /// <summary>
        /// Clear-all callback from a series: the container was emptied, so the whole current tab is
        /// rebuilt.
        /// </summary>
        void RefreshSubIndicatorWindowIndependent()
        {
            RefreshQuickTable(mMode);
        }

        /// <summary>
        /// Remove callback. In Tool mode, it drops the row whose id is the object's cache key,
        /// which matches ManagerItem.ItemId for tool rows. Other tabs list no tools, so nothing is
        /// removed.
        /// </summary>
        void RefreshSubIndicatorWindowIndependent(ChartObject layer)
        {
            if (layer.ObjectRef != null && Mode == IndicatorWindowManagerMode.Tool)
            {
                quickTable1.removeRowById(layer.ObjectRef.GetCacheKey());
            }
        }

        /// <summary>
        /// Add callback. In Tool mode, it appends a row for the new object with the given window
        /// number. Other tabs ignore it, and the object appears on the next full rebuild of the
        /// Tools tab.
        /// </summary>
        void RefreshSubIndicatorWindowIndependent(ChartObject layer, int winNum)
        {
            if (Mode == IndicatorWindowManagerMode.Tool)
            {
                ChangeQuickTableRow(quickTable1.addRow(new ManagerItem(layer, mMode, winNum)));
            }
        }

        /// <summary>
        /// Applies the tool visibility rule: a ChartObject row is shown only when its object is
        /// global or its window ID equals this chart's ID. Indicator and overlay rows, and rows
        /// without a ManagerItem, are left as they are.
        /// </summary>
        void RefreshWindowObject(TreeRow row)
        {
            if (row == null) return;
            ManagerItem r = row.data as ManagerItem;
            if (r != null)
            {
                ChartObject t = r.item as ChartObject;
                if (t != null)
                {
                    TreeRow rowitem = row;
                    rowitem.isVisible = (t.ObjectRef.IsGlobal() || (t.ObjectRef.GetWindowID().HasValue && t.ObjectRef.GetWindowID().Value == panel.chartControl.ChartID));
                }
            }
        }

        #endregion

        #region Localize
        /// <summary>
        /// Sets all user-visible text from the localizer. Menu items use their Tag as the key. On
        /// the first call from the constructor the menu is still empty, because BuildContextMenu
        /// runs later. Tab texts are set without counts; the next RefreshTabText appends them.
        /// </summary>
        public void Localize()
        {
            foreach (ToolStripMenuItem m in cm.Items)
            {
                m.Text = Localizer.GetString(m.Tag.ToString());
            }
            Text = Localizer.GetString("ChartObjectManager.Text");
            tabIndicatorsName = Localizer.GetString("ChartObjectManager.Indicators");
            tabIndicators.Text = Localizer.GetString("ChartObjectManager.Indicators");
            tabToolsName = Localizer.GetString("ChartObjectManager.Tools");
            tabTools.Text = Localizer.GetString("ChartObjectManager.Tools");
            tabAoIName = Localizer.GetString("ChartObjectManager.Overlays");
            tabAoI.Text = Localizer.GetString("ChartObjectManager.Overlays");
            closeButton.Text = Localizer.GetString("ChartObjectManager.Close");
            quickTable1.Localize();
            this.Refresh();
        }
        #endregion

        #region IStyleable Members
        /// <summary>
        /// Applies the current theme palette to borders and backgrounds and reloads the six button
        /// icons. Rows already in the grid keep references to the old images, so the loop writes
        /// the new ones into columns 3 to 5 of each row. This relies on ChangeQuickTableRow having
        /// created those cell formats.
        /// </summary>
        public void ThemeChanged()
        {
            AdvancedPanel.ColorTarget p = advancedPanelCenter.BorderTarget;
            Color outerBorder;
            advancedPanelCenter.HeaderProperties.SetLineTopColor(outerBorder = advancedPanelCenter.TitleProperties.LineBottomColor = ThemeManager.Current2().ThemePalette.TabFrameOuterBorder);
            p.SetLineTopColor(outerBorder);
            advancedPanelCenter.TitleProperties.SetLineTopColor(ThemeManager.Current2().ThemePalette.TabFrameInnerBorder);
            advancedPanelBottom.PanelProperties.LineBottomColor = ThemeManager.Current2().ThemePalette.Window_SeparatorConfirmBottomColor;
            advancedPanelBottom.PanelProperties.SetLineTopColor(ThemeManager.Current2().ThemePalette.Window_SeparatorConfirmTopColor);
            advancedPanelBottom.BackColor = ThemeManager.Current2().ThemePalette.Window_ConfirmAreaBackgroundColor;
            settingsNormalImage = ThemeManager.Current2().ThemePalette.GetBitmap("common_icons.16x16_icon_settings_default.png", false);
            settingsClearImage = ThemeManager.Current2().ThemePalette.GetBitmap("common_icons.16x16_icon_settings_hover.png", false);
            viewNormalImage = ThemeManager.Current2().ThemePalette.GetBitmap("common_icons.16x16_icon_view_default.png", false);
            viewClearImage = ThemeManager.Current2().ThemePalette.GetBitmap("common_icons.16x16_icon_view_hover.png", false);
            removeNormalImage = ThemeManager.Current2().ThemePalette.GetBitmap("common_icons.16x16_icon_remove_default.png", false);
            removeClearImage = ThemeManager.Current2().ThemePalette.GetBitmap("common_icons.16x16_icon_remove_hover.png", false);

            quickTable1.ThemeChanged();

            foreach (TreeRow row in quickTable1.aTableRows)
            {
                row.columns[3].tableColumnValue.IconClearNormal = viewNormalImage;
                row.columns[3].tableColumnValue.IconClearHover = viewClearImage;
                row.columns[4].tableColumnValue.IconClearNormal = settingsNormalImage;
                row.columns[4].tableColumnValue.IconClearHover = settingsClearImage;
                row.columns[5].tableColumnValue.IconClearNormal = removeNormalImage;
                row.columns[5].tableColumnValue.IconClearHover = removeClearImage;
            }
            BackColor = ThemeManager.Current2().ThemePalette.Window_BackgroundColor;
            this.Refresh();
        }
        #endregion

        #region Static Method
        /// <summary>
        /// Opens or brings forward the manager for one chart panel. An existing form from
        /// openWindows is reused; otherwise one is created, owned by the panel and registered. The
        /// requested mode is kept only when its tab is visible; otherwise Tool is used, so asking
        /// for Chart while the Indicators tab is hidden opens Tools. Any exception is swallowed, so
        /// a failure ends the call silently.
        /// </summary>
        public static void ShowForChart(AdvancedChartPanel2 AdvancedChartPanel, IndicatorWindowManagerMode mode = IndicatorWindowManagerMode.Chart)
        {
            try
            {
                ChartObjectManagerForm chartObjectForm = openWindows.ContainsKey(AdvancedChartPanel) ? openWindows[AdvancedChartPanel] : null;
                if (chartObjectForm == null)
                {
                    chartObjectForm = new ChartObjectManagerForm(AdvancedChartPanel);
                    chartObjectForm.Owner = AdvancedChartPanel;
                    openWindows[AdvancedChartPanel] = chartObjectForm;
                }
                mode =  chartObjectForm.tabIndicators.Visible &&(mode == IndicatorWindowManagerMode.Chart) ? IndicatorWindowManagerMode.Chart :
                    chartObjectForm.tabTools.Visible && mode == IndicatorWindowManagerMode.Tool ? IndicatorWindowManagerMode.Tool :
                    chartObjectForm.tabAoI.Visible && mode == IndicatorWindowManagerMode.AreaOfInterest ? IndicatorWindowManagerMode.AreaOfInterest :
                    IndicatorWindowManagerMode.Tool;
                chartObjectForm.SelectTab(mode);
                // The form is made top-most, shown and focused on every call, including when it
                // was already open.
                chartObjectForm.TopMost = true;
                chartObjectForm.Show();
                chartObjectForm.Focus();
            }
            catch { }
        }
        #endregion

        #region Forms methods
        /// <summary>
        /// When the owning chart panel closes, this form closes first, which runs OnFormClosed.
        /// </summary>
        void ParentForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Undoes the constructor's wiring inside one try block. It resets the panel's checked
        /// state and unsubscribes the timers, the theme listener, the series callbacks and the
        /// panel's FormClosing handler. It then removes the map entry so ShowForChart builds a new
        /// form next time. panel is cleared only after these steps use it. An exception at any step
        /// skips the rest, including base.OnFormClosed.
        /// </summary>
        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            try
            {
                panel.ResetCheckedState();
                MainForm.Instance.BackgroundTimer6Elapsed -= new ActionCallback(RefreshDataOnTimer);
                MainForm.Instance.GuiTimerTick1Elapsed -= new ActionCallback(RefreshRowsOnTimer);
                ThemeManager.Current2().unregisterListener(new ThemeChangedHandler(ThemeChanged));
                UnsetRefreshSubIndicatorWindowsIndependent();
                panel.chartControl.DeleteRedrawAllGraphicsLayersDelegate(RefreshWindowObjects);
                panel.FormClosing -= ParentForm_FormClosing;
                openWindows.Remove(panel);
                panel = null;
                base.OnFormClosed(e);
            }
            catch { }
        }

        /// <summary>
        /// Every command key goes first to OnKeyDown (Alt+F4 and application hotkeys), then to the
        /// base handler. Returning true marks the key as handled whatever the base returned.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            OnKeyDown(new KeyEventArgs(keyData));
            base.ProcessCmdKey(ref msg, keyData);
            return true;
        }

        /// <summary>
        /// Alt+F4 closes the form. Other keys go to the application's hotkey handler, with the
        /// owner cast to ApplicationPanel as the target; ShowForChart sets the owner to the chart
        /// panel.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.Alt && e.KeyCode == Keys.F4)
            {
                this.Close();
                return;
            }
            MainForm.ProcessHotkey(MainForm.Instance.Settings.KeyBindings, e, (ApplicationPanel)Owner);
        }

        #region Dispose
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Disposes the component container, then the base form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.tab = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedTabStrip();
            this.advancedPanelAll = new AdvancedPanel();
            this.advancedPanelCenter = new AdvancedPanel();
            this.quickTable1 = new QuickTable2();
            this.advancedPanelBottom = new AdvancedPanel();
            this.closeButton = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton();
            this.advancedPanelAll.SuspendLayout();
            this.advancedPanelCenter.SuspendLayout();
            this.advancedPanelBottom.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.closeButton)).BeginInit();
            this.SuspendLayout();
            // 
            // tab
            // 
            this.tab.Dock = System.Windows.Forms.DockStyle.Top;
            this.tab.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(119)))), ((int)(((byte)(119)))), ((int)(((byte)(119)))));
            this.tab.Location = new System.Drawing.Point(5, 5);
            this.tab.Name = "advancedTabStrip";
            this.tab.SelectedTabIndex = -1;
            this.tab.SelectedTabItem = null;
            this.tab.ShowTooltips = false;
            this.tab.Size = new System.Drawing.Size(572, 25);
            this.tab.TabIndex = 0;
            this.tab.AdvancedTabStripStyle = com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedTabStripStyle.FunctionalityTab;
            this.tab.Text = "advancedTabStrip";
            // 
            // advancedPanelAll
            // 
            this.advancedPanelAll.Controls.Add(this.advancedPanelCenter);
            this.advancedPanelAll.Controls.Add(this.tab);
            this.advancedPanelAll.Dock = System.Windows.Forms.DockStyle.Fill;
            this.advancedPanelAll.Location = new System.Drawing.Point(0, 0);
            this.advancedPanelAll.Name = "advancedPanelAll";
            this.advancedPanelAll.Padding = new System.Windows.Forms.Padding(5);
            this.advancedPanelAll.Size = new System.Drawing.Size(582, 217);
            this.advancedPanelAll.TabIndex = 1;
            // 
            // advancedPanelCenter
            // 
            this.advancedPanelCenter.Controls.Add(this.quickTable1);
            this.advancedPanelCenter.Dock = System.Windows.Forms.DockStyle.Fill;
            this.advancedPanelCenter.Location = new System.Drawing.Point(5, 28);
            this.advancedPanelCenter.Name = "advancedPanelCenter";
            this.advancedPanelCenter.Padding = new System.Windows.Forms.Padding(6, 5, 6, 7);
            this.advancedPanelCenter.Size = new System.Drawing.Size(572, 184);
            this.advancedPanelCenter.TabIndex = 1;
            // 
            // quickTable1
            // 
            this.quickTable1.AllowDrop = true;
            this.quickTable1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(225)))), ((int)(((byte)(225)))), ((int)(((byte)(225)))));
            this.quickTable1.cellHeight = 18;
            this.quickTable1.DrawExpandedContainer = false;
            this.quickTable1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.quickTable1.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.quickTable1.hintColumn = -1;
            this.quickTable1.Location = new System.Drawing.Point(6, 5);
            this.quickTable1.Name = "quickTable1";
            this.quickTable1.pageRows = 0;
            this.quickTable1.showLogo = true;
            this.quickTable1.ShowTotals = false;
            this.quickTable1.Size = new System.Drawing.Size(560, 172);
            this.quickTable1.SortedColumnIndex = -1;
            this.quickTable1.spSort = false;
            this.quickTable1.TabIndex = 0;
            this.quickTable1.Text = "quickTable1";
            this.quickTable1.ColumnsChanged += new System.EventHandler<System.EventArgs>(this.quickTable1_ColumnsChanged);
            // 
            // advancedPanelBottom
            // 
            this.advancedPanelBottom.Controls.Add(this.closeButton);
            this.advancedPanelBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.advancedPanelBottom.Location = new System.Drawing.Point(0, 217);
            this.advancedPanelBottom.Name = "advancedPanelBottom";
            this.advancedPanelBottom.Size = new System.Drawing.Size(582, 47);
            this.advancedPanelBottom.TabIndex = 1;
            // 
            // closeButton
            // 
            this.closeButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.closeButton.Checked = false;
            this.closeButton.DialogResult = System.Windows.Forms.DialogResult.None;
            this.closeButton.Image = null;
            this.closeButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.closeButton.ImageCheked = null;
            this.closeButton.LinkArea = new System.Windows.Forms.LinkArea(0, 0);
            this.closeButton.Location = new System.Drawing.Point(274, 13);
            this.closeButton.MinimumDropDownSize = new System.Drawing.Size(0, 0);
            this.closeButton.Name = "closeButton";
            this.closeButton.Size = new System.Drawing.Size(98, 25);
            this.closeButton.TabIndex = 2;
            this.closeButton.AdvancedButtonStyle = com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButtonStyle.StandartActionButton;
            this.closeButton.Text = "Close";
            this.closeButton.Click += new System.EventHandler(this.closeButton_Click);
            this.closeButton.Tooltip = null;
            this.closeButton.TooltipSubButton = null;
            // 
            // ChartObjectManagerForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(582, 264);
            this.Controls.Add(this.advancedPanelAll);
            this.Controls.Add(this.advancedPanelBottom);
            this.Name = "AdvancedChartObjectManagerScreen";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "AdvancedChartObjectManagerScreen";
            this.advancedPanelAll.ResumeLayout(false);
            this.advancedPanelCenter.ResumeLayout(false);
            this.advancedPanelBottom.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.closeButton)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion
        #endregion

        #endregion

        #region Close form
        /// <summary>
        /// Close button handler. Closing runs OnFormClosed like any other close.
        /// </summary>
        private void closeButton_Click(object sender, EventArgs e)
        {
            this.Close();
        }
        #endregion

        #region Processing menu
        /// <summary>
        /// Builds the two-item remove menu and attaches it to the grid. Each item's Tag holds its
        /// localization key, which Localize, cm_ItemClicked and cm_Opening all switch on.
        /// </summary>
        public void BuildContextMenu()
        {
            cm.Renderer = ButtonImages.Current2();
            ToolStripMenuItem menuItem = new ToolStripMenuItem(Localizer.GetString("chart.menu.ObjectManager.RemoveSelected"));
            menuItem.Tag = "chart.menu.ObjectManager.RemoveSelected";
            menuItem.Visible = true;
            cm.Items.Add(menuItem);
            menuItem = new ToolStripMenuItem(Localizer.GetString("chart.menu.ObjectManager.RemoveAll"));
            menuItem.Tag = "chart.menu.ObjectManager.RemoveAll";
            menuItem.Visible = true;
            cm.Items.Add(menuItem);
            cm.ItemClicked += new ToolStripItemClickedEventHandler(cm_ItemClicked);
            cm.Opening += new CancelEventHandler(cm_Opening);
            quickTable1.contextMenu = cm as AccountToolStrip;
        }

        /// <summary>
        /// Runs the chosen remove command for the current tab. Remove selected issues one remove
        /// action per selected row's object. Remove all issues a single action for the whole kind.
        /// Items without a Tag are ignored.
        /// </summary>
        private void cm_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            if (e.ClickedItem.Tag == null)
            {
                return;
            }
            switch (e.ClickedItem.Tag.ToString())
            {
                case "chart.menu.ObjectManager.RemoveSelected":
                    ChartActionKind removeKind;
                    if (Mode == IndicatorWindowManagerMode.Chart)
                    {
                        removeKind = ChartActionKind.DeleteIndicator;
                    }
                    else if (Mode == IndicatorWindowManagerMode.Tool)
                    {
                        removeKind = ChartActionKind.RemoveTool;
                    }
                    else if (Mode == IndicatorWindowManagerMode.AreaOfInterest)
                    {
                        removeKind = ChartActionKind.RemoveAreaOfInterest;
                    }
                    else
                    {
                        return;
                    }
                    foreach (ManagerItem selected in quickTable1.selectedData)
                    {
                        panel.chartControl.tradeLogicWindowsManager.ProcessAdvancedChartAction(ChartAction.CreateAction(removeKind, selected.item, true), false);
                    }
                    break;
                case "chart.menu.ObjectManager.RemoveAll":
                    switch (Mode)
                    {
                        case IndicatorWindowManagerMode.Chart:
                            panel.chartControl.tradeLogicWindowsManager.ProcessAdvancedChartAction(ChartAction.CreateAction(ChartActionKind.RemoveAllIndicators, true, true), false);
                            break;
                        case IndicatorWindowManagerMode.Tool:
                            panel.chartControl.tradeLogicWindowsManager.ProcessAdvancedChartAction(ChartAction.CreateAction(ChartActionKind.RemoveAllTools, null, true), false);
                            break;
                        case IndicatorWindowManagerMode.AreaOfInterest:
                            panel.chartControl.tradeLogicWindowsManager.ProcessAdvancedChartAction(ChartAction.CreateAction(ChartActionKind.RemoveAllAreasOfInterest, true, true), false);
                            break;
                    }
                    break;
            }
        }

        /// <summary>
        /// Before the menu opens, Remove selected is enabled only when rows are selected and Remove
        /// all only when the grid has rows. With an empty grid, both are disabled.
        /// </summary>
        private void cm_Opening(object sender, CancelEventArgs e)
        {
            foreach (ToolStripMenuItem m in cm.Items)
            {
                if (m.Tag != null)
                {
                    switch (m.Tag.ToString())
                    {
                        case "chart.menu.ObjectManager.RemoveSelected":
                            m.Enabled = quickTable1.selectedItems.Count > 0;
                            break;
                        case "chart.menu.ObjectManager.RemoveAll":
                            m.Enabled = quickTable1.aTableRows.Count > 0;
                            break;
                    }
                }
            }
        }
        #endregion

        #region Private fields
        /// <summary>
        /// Backing field of Mode. RefreshWindowObjects and the series callbacks read it directly.
        /// </summary>
        IndicatorWindowManagerMode mMode;
        /// <summary>
        /// Counts shown in the tab titles, recomputed by RefreshWindowObjectsUsedCount on each GUI
        /// timer tick.
        /// </summary>
        int mainWindowsObjectUsedCount = 0;
        int subWindowsObjectUsedCount = 0;
        int specialWindowsObjectUsedCount = 0;
        /// <summary>
        /// Localized tab names without counts; empty until Localize runs.
        /// </summary>
        string tabIndicatorsName = string.Empty;
        string tabToolsName = string.Empty;
        string tabAoIName = string.Empty;
        AdvancedTabItem tabIndicators;
        AdvancedTabItem tabTools;
        AdvancedTabItem tabAoI;
        /// <summary>
        /// Normal and hover icons for the view, settings and remove buttons. ThemeChanged loads
        /// them and they are copied into each row's cells.
        /// </summary>
        Image viewNormalImage;
        Image viewClearImage;
        Image settingsNormalImage;
        Image settingsClearImage;
        Image removeNormalImage;
        Image removeClearImage;
        #endregion

        #region Private internal classes
        /// <summary>
        /// Grid row data for one indicator, tool or overlay. getValue maps columns to values by
        /// kind, and getColumnLabel turns those values into text. The static columns array defines
        /// the six columns shared by all rows.
        /// </summary>
        private class ManagerItem : ItemBase, IQuickTableItem
        {
            /// <summary>
            /// The chart object shown by the row: a ChartIndicator, ChartObject or ChartOverlay for
            /// Chart, Tool and AreaOfInterest rows. It is null for the primary key item or after
            /// ClearData.
            /// </summary>
            public object item;
            private IndicatorWindowManagerMode arType;
            /// <summary>
            /// Series index for Tool rows, shown in the Window column; 0 for the other kinds as
            /// built by RefreshQuickTable.
            /// </summary>
            private int arToolWinNum;
            /// <summary>
            /// Row id. A tool uses its cache key, so removeRowById can find the row when the object
            /// is removed. Other kinds use a number from the static counter.
            /// </summary>
            private string arItemId;
            private List<IItemListener> arListeners = new List<IItemListener>();
            private string[] arColumns = new string[0];
            private bool selected;

            public ManagerItem(Object data, IndicatorWindowManagerMode type, int toolWinNum)
                : base(null)
            {
                item = data;
                arType = type;
                arToolWinNum = toolWinNum;
                // Tool data must be a ChartObject with an ObjectRef. Other kinds take the next
                // uid; for example, the constructor's primary key item takes 0 if it is the first
                // ManagerItem made.
                arItemId = type == IndicatorWindowManagerMode.Tool ? ((ChartObject)data).ObjectRef.GetCacheKey() : (uid++).ToString();
            }

            public void ClearData()
            {
                item = null;
            }

            /// <summary>
            /// Sort type per column, read from sortVariants, whose six entries all hold the enum's
            /// default value. Any index from 6 up gives None.
            /// </summary>
            public override QuickTableComparingType GetDataType(int columnIndex)
            {
                if (columnIndex < sortVariants.Length)
                {
                    return sortVariants[columnIndex];
                }
                else
                {
                    return QuickTableComparingType.None;
                }
            }

            #region Static params

            public string ItemId
            {
                get
                {
                    return arItemId;
                }
            }


            /// <summary>
            /// Always 6, the length of the static columns array.
            /// </summary>
            public int ColumnCount()
            {
                return columns.Length;
            }


            /// <summary>
            /// Listeners are kept without duplicates, and fireUpdate notifies them in the order
            /// they were added.
            /// </summary>
            public virtual void addItemListener(IItemListener listener)
            {
                if (!arListeners.Contains(listener))
                {
                    arListeners.Add(listener);
                }
            }

            public virtual void removeItemListener(IItemListener listener)
            {
                if (arListeners.Contains(listener))
                {
                    arListeners.Remove(listener);
                }
            }

            public virtual void fireUpdate()
            {
                for (int i = 0; i < arListeners.Count; i++)
                {
                    arListeners[i].updateItem(this);
                }
            }

            /// <summary>
            /// Get value column
            /// </summary>
            /// <param name="column">Column index</param>
            /// <returns>
            /// Value column string, number or flag
            /// </returns>
            public object getValue(int column)
            {
                // Column 0 is the name: the indicator name, the localized tool name or the overlay
                // short name. Column 1 is a window number and column 2 the visibility flag. The
                // button columns and any other index give an empty string. Each cast assumes item
                // matches arType.
                switch (column)
                {
                    case 0:
                        switch (arType)
                        {
                            case IndicatorWindowManagerMode.Chart:
                                return ((ChartIndicator)item).Indicator.Name;
                            case IndicatorWindowManagerMode.Tool:
                                return Localizer.GetString(((ChartObject)item).Name);
                            case IndicatorWindowManagerMode.AreaOfInterest:
                                return ((ChartOverlay)item).DataLayer.ShortName;
                            default:
                                return "";
                        }
                    case 1:
                        switch (arType)
                        {
                            // Indicators report their own window number; tools and overlays report
                            // the number stored at construction.
                            case IndicatorWindowManagerMode.Chart:
                                return ((ChartIndicator)item).WindowNum;
                            case IndicatorWindowManagerMode.Tool:
                            case IndicatorWindowManagerMode.AreaOfInterest:
                                return arToolWinNum;
                            default:
                                return -1;
                        }
                    case 2:
                        switch (arType)
                        {
                            case IndicatorWindowManagerMode.Chart:
                                return ((ChartIndicator)item).Visible;
                            case IndicatorWindowManagerMode.Tool:
                                return true;
                            case IndicatorWindowManagerMode.AreaOfInterest:
                                return ((ChartOverlay)item).VisualObject.Visible;
                            default:
                                return false;
                        }
                    case 3:
                    case 4:
                    case 5:
                    case 6:
                        return "";
                }
                return "";
            }

            /// <summary>
            /// Gets the column label.
            /// </summary>
            /// <returns>The column label.</returns>
            /// <param name="column">Column.</param>
            /// <param name="o">Column value.</param>
            public virtual string getColumnLabel(int column, out object o)
            {
                // Column 1 is shown as a window label: 0 gives the main-window string, and any
                // other number n gives the sub-window string, a space and n, such as "… 2" for 2.
                // Other columns use the value's ToString, giving "True" for a visible flag.
                o = this.getValue(column);
                if (column == 1)
                {
                    int windoqNum = (int)o;
                    if (windoqNum == 0)
                        return Localizer.GetString(@"ChartObjectManager.mainWindow");
                    return Localizer.GetString(@"ChartObjectManager.subWindow") + " " + windoqNum.ToString();
                }
                return o.ToString();
            }

            protected virtual string GetHeaderValue(int column)
            {
                return arColumns[column];
            }

            protected virtual string GetHeaderColumnLabel(int column)
            {
                return Localizer.GetString(GetHeaderValue(column));
            }

            #endregion

            #region Properties
            public bool Selected
            {
                get
                {
                    return selected;
                }

                set
                {
                    this.selected = value;
                }
            }
            #endregion

            /// <summary>
            /// Shared counter that gives non-tool rows distinct ids; each such item takes one
            /// value.
            /// </summary>
            private static int uid = 0;

            /// <summary>
            /// Six sort types, one per column, all left at the enum default.
            /// </summary>
            private static QuickTableComparingType[] sortVariants = new QuickTableComparingType[6];

            /// <summary>
            /// The six column definitions shared by all rows, in grid index order: Name, Window,
            /// Visible, Show on chart, Settings, Remove. The Mode setter, ChangeQuickTableRow and
            /// the button handlers refer to them by these indices.
            /// </summary>
            private static ColumnParams[] columns = new ColumnParams[]{
            new ColumnParams("ObjectManagerItem.Name", 40, ColumnAlignment.None, false, true, false, false, false, 0.0, 30, ColumnFormat.Left, true),
            new ColumnParams("ObjectManagerItem.Window", 40, ColumnAlignment.None, false, true, false, false, false, 0.0, 30, ColumnFormat.Left, true),
            new ColumnParams("ObjectManagerItem.Visible", 40, ColumnAlignment.None, false, true, false, false, false, 0.0, 30, ColumnFormat.Left, true),
            new ColumnParams("ObjectManagerItem.Show on chart", 40, ColumnAlignment.None, false, true, false, false, false, 0.0, 30, ColumnFormat.Left, true),
            new ColumnParams("ObjectManagerItem.Settings", 40, ColumnAlignment.None, false, true, false, false, false, 0.0, 30, ColumnFormat.Left, true),
            new ColumnParams("ObjectManagerItem.Remove", 40, ColumnAlignment.None, false, true, false, false, false, 0.0, 30, ColumnFormat.Left, true)
        };

            /// <summary>
            /// Column definition by index. Any index outside 0 to 5 throws
            /// IndexOutOfRangeException.
            /// </summary>
            public ColumnParams GetColumnParams(int i)
            {
                return columns[i];
            }
        }
        #endregion
    }
}
