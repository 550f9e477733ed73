/*
 * Shows a modeless settings dialog for one application panel and writes the edits back when the
 * user applies them. Init copies the panel's properties, columns, wrapper rows and grid alerts
 * into editors on five tabs. Every editor reports changes through OnPropChanged, which marks the
 * screen dirty and enables Apply. ApplyProperties then pushes properties, columns, rows and alerts
 * back into the panel, and can copy the panel's XML settings to matching panels in a chosen scope.
 * ShowForPanel is the entry point: it reuses or closes an open screen for the same panel, and it
 * must call Init before the form can apply anything. A GUI timer tick keeps the enabled-alert and
 * coloring counts in the tab captions current.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.controls.cache;
using com.TalnoNor.Trading.controls.element;
using com.TalnoNor.Trading.util;
using AccountsPanel;
using AccountsUi;
using AlertConditions;
using Alerts;
using App.Assets;
using App.ResultPanels;
using AppSettings;
using Builder;
using Calendar;
using HotKeys;
using Localization;
using OrderEntry;
using Panels;
using QuickTables;
using RssManagement;
using Ui3;
using WidgetKit;

namespace NetTrader
{
    /// <summary>
    /// Implements ILocalizable through Localize and IThemeChangeAware through ThemeChanged. The
    /// constructor is private, and within this class only ShowForPanel creates instances, always
    /// calling Init before Show.
    /// </summary>
    [ControlName("PanelSettingsScreen")]
    public class PanelSettingsScreen : AdvancedForm, ILocalizable, IThemeChangeAware
    {
        /// <summary>
        /// Write-only visibility switch for the Save layout split button. ShowForPanel sets it
        /// after Init, from the panel's CommonPanel, IsLayoutCommitted and ParentGridInnerPanel
        /// state.
        /// </summary>
        public bool SaveLayoutVisible { set { saveLayoutButton.Visible = value; } }

        /// <summary>
        /// Category currently shown on the General tab. Assigning a new value rebuilds the property
        /// editors through UpdatePropertiesList; assigning the same value again does nothing.
        /// </summary>
        private PropertyCategory currentCategory
        {
            get { return _currentCategory; }
            set
            {
                // Reselecting the category already shown must not rebuild the editor panel. Init
                // relies on this and calls UpdatePropertiesList itself when a selection survives a
                // re-Init.
                if (_currentCategory == value)
                {
                    return;
                }
                _currentCategory = value;
                UpdatePropertiesList();
            }
        }

        /// <summary>
        /// Hides or shows the tab strip and keeps the frame closed. When the strip is hidden, the
        /// main panel's top border gets the frame color; when it is shown, the top border is set to
        /// Color.Empty. ThemeChanged recolors the top border only when it is not empty, so this
        /// state survives theme switches.
        /// </summary>
        private bool TabStripVisible
        {
            get { return tabStrip.Visible; }
            set
            {
                tabStrip.Visible = value;
                // Example: with only the General tab visible, Init sets this to false, and the top
                // border is painted with TabFrameOuterBorder in place of the strip's line.
                mainPanel.TopBorder.SetColor(value ? Color.Empty : ThemeManager.Current2().ThemePalette.TabFrameOuterBorder);
            }
        }

        /// <summary>
        /// Builds the fixed parts of the screen in this order: designer controls, tabs, apply and
        /// layout menus, the four tables, the alert, condition and coloring editors, the category
        /// list, then the timer and theme subscriptions. Everything tied to a particular panel
        /// waits for Init.
        /// </summary>
        private PanelSettingsScreen() : base(false)
        {
            // The value cast from -1 is only a seed. As long as no category has that value, the
            // first real category assigned through currentCategory counts as a change and triggers
            // a rebuild.
            _currentCategory = (PropertyCategory)(-1);

            SetPadding(new Padding(7, 26, 7, 7));
            // Must run before everything below, because it creates tabStrip, the content panels
            // and the buttons that the following lines configure.
            InitializeComponent();
            // The "+" text from the designer is cleared so the button shows only the add icon that
            // ThemeChanged assigns. The tooltip carries its meaning instead.
            addCustomColumnButton.Text = "";
            addCustomColumnButton.ImageAlign = ContentAlignment.MiddleCenter;

            ToolTipHelper.ToolTipService().AddControl(addCustomColumnButton, Localizer.GetString("screen.columnsManager.AddCustom"), false, false);

            // The tab set is fixed: the add button is hidden, and every tab below gets AllowClose
            // false, so the user can neither add nor close tabs.
            tabStrip.addButton.Visible = false;
            tabStrip.DrawBottomLine = true;
            tabStrip.LeftPadding = 0;
            tabStrip.SelectedTabChanged += tabStripControlSelectedIndexChanged;

            // Each tab is bound to one of the fill-docked panels created in InitializeComponent.
            // The tab order here is the order the user sees. Init later shows or hides the
            // Columns, Rows, Coloring and Alerts tabs depending on the panel.
            propertiesTabItem = new AdvancedTabItem("General");
            propertiesTabItem.AttachedControl = panelsPanel;
            propertiesTabItem.AllowClose = false;
            tabStrip.TabItems.Add(propertiesTabItem);

            columnsTabItem = new AdvancedTabItem("Columns");
            columnsTabItem.AllowClose = false;
            columnsTabItem.AttachedControl = columnsPanel;
            tabStrip.TabItems.Add(columnsTabItem);

            rowsTabItem = new AdvancedTabItem("Rows");
            rowsTabItem.AllowClose = false;
            rowsTabItem.AttachedControl = rowsPanel;
            tabStrip.TabItems.Add(rowsTabItem);

            coloringTabItem = new AdvancedTabItem("Coloring rows");
            coloringTabItem.AllowClose = false;
            coloringTabItem.AttachedControl = coloringPanel;
            tabStrip.TabItems.Add(coloringTabItem);

            alertsTabItem = new AdvancedTabItem("Alerts");
            alertsTabItem.AllowClose = false;
            alertsTabItem.AttachedControl = alertsPanel;
            // Starts from branding alone. Init replaces this with IsMis and the grid's
            // RowVisibility, and shows the Coloring rows tab in the opposite branding case, so the
            // Alerts and Coloring rows tabs are never visible together after Init.
            alertsTabItem.Visible = BrandingSettings.IsMis();
            tabStrip.TabItems.Add(alertsTabItem);

            // Apply is a split button. A plain click applies to the current panel only; the
            // drop-down items apply to a wider scope, and they are hidden when NeedSimpleButtons
            // holds.
            applyButton.ShowSubItems = !Utils.NeedSimpleButtons;
            applyButton.SplitButton = true;

            // Each scope item stores its ApplyMode in Tag. applyToActionClickAction reads only
            // that Tag, so the Tag is the only link between a menu item and the scope it applies
            // to.
            applyToAllMenuItem = new ToolStripMenuItem("Apply to all");
            applyToAllMenuItem.Click += applyToActionClickAction;
            applyToAllMenuItem.Tag = ApplyMode.All;
            applyButton.DropDownItems.Add(applyToAllMenuItem);

            applyToAllWorkSpaceMenuItem = new ToolStripMenuItem("Apply to workspace");
            applyToAllWorkSpaceMenuItem.Click += applyToActionClickAction;
            applyToAllWorkSpaceMenuItem.Tag = ApplyMode.AllWorkSpace;
            applyButton.DropDownItems.Add(applyToAllWorkSpaceMenuItem);

            applyToAllGridMenuItem = new ToolStripMenuItem("Apply to grid");
            applyToAllGridMenuItem.Click += applyToActionClickAction;
            applyToAllGridMenuItem.Tag = ApplyMode.Grid;
            applyButton.DropDownItems.Add(applyToAllGridMenuItem);

            applyToAllAllGridsMenuItem = new ToolStripMenuItem("Apply to all grid");
            applyToAllAllGridsMenuItem.Click += applyToActionClickAction;
            applyToAllAllGridsMenuItem.Tag = ApplyMode.AllGrids;
            applyButton.DropDownItems.Add(applyToAllAllGridsMenuItem);

            // The Save layout drop-down holds three actions: store the panel's current settings as
            // the default layout, or reset it to that default or to the factory layout.
            saveAsDefaultMenuItem = new ToolStripMenuItem("Set as default");
            saveAsDefaultMenuItem.Click += SaveAsDefaultMenuItem_OnClick;
            saveLayoutButton.DropDownItems.Add(saveAsDefaultMenuItem);

            resetToDefaultMenuItem = new ToolStripMenuItem("Reset to default");
            resetToDefaultMenuItem.Click += ResetToDefaultMenuItem_OnClick;
            saveLayoutButton.DropDownItems.Add(resetToDefaultMenuItem);

            resetToFactoryMenuItem = new ToolStripMenuItem("Reset to factory");
            resetToFactoryMenuItem.Click += ResetToFactoryMenuItem_OnClick;
            saveLayoutButton.DropDownItems.Add(resetToFactoryMenuItem);

            // Opens on the General tab. Init can later switch to another page through
            // SelectInnerPage.
            tabStrip.SelectedTabIndex = 0;

            // Checkbox list of the panel's editable columns. Cell 1 is the visibility check, cell
            // 2 the caption, and cell 4 the remove button added by SetGridRowAction. The order of
            // the rows, which the user changes by dragging, becomes each column's DisplayIndex in
            // ColumnsForApply.
            columnsView = new QuickTable2();
            columnsView.InitColumns(new CheckBoxRowItem(null), null);
            columnsView.Bounds = new Rectangle(0, 0, 200, 510);
            columnsView.FilterVisible = false;
            columnsView.GroupingVisible = false;
            columnsView.ShowEmptyGroups = false;
            columnsView.CanSort = false;
            columnsView.CheckBoxesVisible = true;
            columnsView.CanGroup = false;
            columnsView.CanFilter = false;
            columnsView.AllowColumnResize = false;
            columnsView.FooterVisible = false;
            columnsView.SortMode = SortMode.Manual;
            columnsView.HeaderVisible = true;
            columnsView.ScrollBarsVisible = true;
            // The column indexes used here (1 for the check, 2 for the caption) are the same ones
            // the AfterEdit and AfterButton handlers test, so a change to the CheckBoxRowItem
            // layout has to be made in all of these places.
            columnsView.tableColumns[1].IsCheckColumn = true;
            columnsView.tableColumns[1].HeaderCheckBox = true;
            columnsView.tableColumns[1].Width = 21d;
            columnsView.tableColumns[2].cellAlignment = DataGridViewContentAlignment.MiddleLeft;
            columnsView.StretchLastColumn = true;
            columnsView.SizeMode = GridSizeMode.FitColumns;
            columnsView.ShowGridLines = false;
            // AfterEdit handles the visibility checkbox, AfterButton the remove button, and
            // RowsReordered a drag. Each of them ends up calling OnPropChanged.
            columnsView.AfterEdit += columnsView_ColumnsDisplayOrderChanged;
            columnsView.SelectionChanged += columnsView_SelectedItemChanged;
            columnsView.AfterButton += columnsView_ItemClicked;
            columnsView.RowsReordered += columnsView_RowsReordered;
            columnsView.HeaderCheckClicked += view_HeaderCheckClicked;
            columnsPanel.Controls.Add(columnsView);

            // Single-select list on the left of the General tab. Each row carries a
            // PropertyCategory, and selecting a row sets currentCategory, which fills
            // categoryScrollablePanel or shows the filter editor.
            categoriesView = new QuickTable2();
            categoriesView.Dock = DockStyle.Left;
            categoriesView.InitColumns(new PropertyItem(), null);
            categoriesView.CanSort = false;
            categoriesView.FilterVisible = false;
            categoriesView.HeaderVisible = false;
            categoriesView.ScrollBarsVisible = true;
            categoriesView.StretchLastColumn = true;
            categoriesView.ShowFocusRect = false;
            // Only the caption column stays visible, so the list reads as a plain menu. Hover and
            // separator rows are painted by categoriesView_DrawRow.
            categoriesView.tableColumns[0].Visible = false;
            categoriesView.tableColumns[2].Visible = false;
            categoriesView.MultiSelect = false;
            categoriesView.FooterVisible = false;
            categoriesView.ShowTooltips = false;
            categoriesView.SelectionMode = QuickTables.SelectionMode.SingleRow;
            categoriesView.RowHeight = 21;
            categoriesView.SelectionChanged += categoriesView_selectedCategoryChanged;
            categoriesView.Width = 200;
            panelsPanel.Controls.Add(categoriesView);

            // List of the wrapper rows of a vertical panel, grouped by each item's Code. The order
            // comes from the items' SortIndex, applied through ManualSort and ApplySort in
            // InitRowsTable and rowsView_RowsReordered.
            rowsView = new QuickTable2();
            rowsView.InitColumns(new CheckBoxRowItem(null), null);
            rowsView.Bounds = new Rectangle(0, 0, 200, 510);
            rowsView.FilterVisible = false;
            rowsView.GroupingVisible = false;
            rowsView.MultiSelect = false;
            rowsView.RowHeight = 19;
            rowsView.ShowEmptyGroups = false;
            rowsView.CanSort = false;
            rowsView.CheckBoxesVisible = true;
            rowsView.CanGroup = false;
            rowsView.CanFilter = false;
            rowsView.AllowColumnResize = false;
            rowsView.FooterVisible = false;
            rowsView.SortedColumnIndex = 5;
            rowsView.SortMode = SortMode.Manual;
            rowsView.HeaderVisible = true;
            rowsView.StretchLastColumn = true;
            rowsView.SizeMode = GridSizeMode.FitColumns;
            rowsView.GroupLevel = 0;
            rowsView.tableColumns[1].IsCheckColumn = true;
            rowsView.tableColumns[2].cellAlignment = DataGridViewContentAlignment.MiddleLeft;
            // Besides the hidden columns, the row list uses the same check and caption cell
            // indexes as columnsView, so view_HeaderCheckClicked and SetGridRowAction serve both
            // tables.
            rowsView.tableColumns[0].Visible = false;
            rowsView.tableColumns[3].Visible = false;
            rowsView.tableColumns[4].Visible = false;
            rowsView.AfterEdit += rowsView_ColumnsDisplayOrderChanged;
            rowsView.SelectionChanged += rowsView_SelectedItemChanged;
            rowsView.RowsReordered += rowsView_RowsReordered;
            rowsView.HeaderCheckClicked += view_HeaderCheckClicked;
            // The group header text is the group key run through Localizer. The handler is named
            // for the columns view but is attached only to the rows view.
            rowsView.GroupFormatting += columnsView_GetTransformGroup;
            rowsView.ScrollBarsVisible = true;
            rowsPanel.Controls.Add(rowsView);

            // Alerts tab: the alert list on the left, and three editors for the selected alert
            // stacked on the right. Conditions take y 0 to 266, actions 270 to 485 and the footer
            // 485 to 510, all in the x range that starts at 205.
            alertList = new AlertsTable();
            alertList.Bounds = new Rectangle(0, 0, 200, 510);
            alertList.SelectedItemChanged += AlertsView_SelectedItemChanged;
            // OnPropChanged ignores its argument, so the null passed here only marks the whole
            // screen dirty.
            alertList.ItemsChanged += () => OnPropChanged(null);
            alertList.CreateAlertRequested += AlertsView_CreateAlert;
            alertList.EmptyText = @"propertyScreen.alerts.EmptyAlertsTable";
            alertsPanel.Controls.Add(alertList);

            actionList = new ActionBaseManager();
            actionList.Bounds = new Rectangle(205, 270, 436, 215);
            actionList.ChangesPending += () => OnPropChanged(null);
            actionList.Enabled = true;
            // Action kinds 1 and 2 are always offered. Kinds 6, 8 and 7 are appended, in that
            // order, only when simple buttons are off and the matching localization key is not
            // hidden.
            var avalableActionForGroup = new List<int>() { 1, 2 };
            if (!Utils.NeedSimpleButtons)
            {
                if (!Localizer.IsHidden(@"screen.tableAlerts.action.placeOrder"))
                {
                    avalableActionForGroup.Add(6);
                }
                if (!Localizer.IsHidden(@"screen.tableAlerts.action.closePosition"))
                {
                    avalableActionForGroup.Add(8);
                }
                if (!Localizer.IsHidden(@"screen.tableAlerts.action.cancelOrder"))
                {
                    avalableActionForGroup.Add(7);
                }
            }
            actionList.AddActionMenuItems(avalableActionForGroup.ToArray());
            actionList.TextKey = @"propertyScreen.alerts.EmptyActionstable";
            alertsPanel.Controls.Add(actionList);

            alertFooter = new AlertFooter();
            alertFooter.Bounds = new Rectangle(205, 485, 436, 25);
            alertFooter.Changed += () => OnPropChanged(null);
            alertFooter.AlertsRequested += AlertsView_RowsForApply;
            alertFooter.Enabled = true;
            alertsPanel.Controls.Add(alertFooter);

            // Editor for the conditions of the selected ordinary alert.
            // AlertsView_SelectedItemChanged reloads it and hides it when no alert is selected.
            conditionList = new ConditionBaseManager();
            conditionList.Bounds = new Rectangle(205, 0, 433, 266);
            conditionList.Enabled = true;
            conditionList.ConditionsChanged += () => OnPropChanged(null);
            conditionList.GridCaption = @"propertyScreen.alerts.EmptyConditionstable";
            alertsPanel.Controls.Add(conditionList);

            // Filter editor on the General tab. It fills the same area as categoryScrollablePanel,
            // and UpdatePropertiesList swaps the two when the Filters category is selected. It
            // edits the cloned filterAlert that Init loads into it.
            filterConditionList = new ConditionBaseManager();
            filterConditionList.Bounds = new Rectangle(205, 0, 433, 510);
            filterConditionList.ConditionsChanged += () => OnPropChanged(null);
            filterConditionList.GridCaption = @"propertyScreen.alerts.EmptyFilterstable";
            filterConditionList.CheckAllText = @"propertyScreen.alerts.FilterEnabled";
            filterConditionList.AddButtonTooltip = @"propertyScreen.Filter.addButtonTooltip";
            panelsPanel.Controls.Add(filterConditionList);

            // Coloring rows tab. It reuses AlertsTable for coloring alerts, with the coloring
            // conditions above (y 0 to 240) and the colorize action's properties below in
            // coloringScrollablePanel, placed by the designer at y 250.
            coloringView = new AlertsTable();
            coloringView.Bounds = new Rectangle(0, 0, 200, 510);
            coloringView.SelectedItemChanged += coloringView_SelectedItemChanged;
            coloringView.ItemsChanged += () => OnPropChanged(null);
            coloringView.CreateAlertRequested += coloringView_CreateItem;
            coloringView.EmptyText = @"propertyScreen.alerts.EmptyColoringSchme";
            coloringView.GroupRowText = @"propertyScreen.ColoringSchme.label";
            coloringView.AddButtonToolTip = @"propertyScreen.ColoringSchme.addButton.tooltip";
            coloringPanel.Controls.Add(coloringView);

            coloringConditionsView = new ConditionBaseManager();
            coloringConditionsView.Bounds = new Rectangle(205, 0, 433, 240);
            coloringConditionsView.Enabled = true;
            coloringConditionsView.ConditionsChanged += () => OnPropChanged(null);
            coloringConditionsView.GridCaption = @"propertyScreen.alerts.EmptyColoringConditions";
            coloringConditionsView.AddButtonTooltip = "propertyScreen.ColoringCondition.addButton.tooltip";
            coloringPanel.Controls.Add(coloringConditionsView);

            // Every category is added once, in display order. Init later hides the ones that do
            // not apply to the panel through ChangeCategoryViewing. SelectInnerPage(Filters) picks
            // VisibleRows[3], so Filters must remain the fourth row added here (Data 0, View 1,
            // Colors 2, Filters 3).
            SessionSettings sessionSettings = AppContext2.AppContext.CurrentUser().GetSessionSettings();
            categoriesView.AddItem(new PropertyItem(@"property.Data Style", "", sessionSettings, PropertyCategory.Data));
            categoriesView.AddItem(new PropertyItem(@"property.View", "", sessionSettings, PropertyCategory.Layout));
            categoriesView.AddItem(new PropertyItem(@"property.Colors", "", sessionSettings, PropertyCategory.Colors));
            categoriesView.AddItem(new PropertyItem(@"property.Filters", "", sessionSettings, PropertyCategory.Filters));
            categoriesView.AddItem(new PropertyItem(@"property.Time Scale", "", sessionSettings, PropertyCategory.TimeScale));
            categoriesView.AddItem(new PropertyItem(@"property.Price Scale", "", sessionSettings, PropertyCategory.PriceScale));
            categoriesView.AddItem(new PropertyItem(@"property.Visual Trading", "", sessionSettings, PropertyCategory.VisualTrading));
            categoriesView.AddItem(new PropertyItem(@"property.Chart OE", "", sessionSettings, PropertyCategory.OrderExecution));
            categoriesView.AddItem(new PropertyItem(@"property.Data Box", "", sessionSettings, PropertyCategory.DataBox));
            categoriesView.AddItem(new PropertyItem(@"property.General", "", sessionSettings, PropertyCategory.General));
            categoriesView.AddItem(new PropertyItem(@"property.Trading", "", sessionSettings, PropertyCategory.Trading));
            categoriesView.AddItem(new PropertyItem(@"property.Time & Sales chart", "", sessionSettings, PropertyCategory.ChartTimeSales));
            categoriesView.AddItem(new PropertyItem(@"property.Cluster", "", sessionSettings, PropertyCategory.Cluster));
            categoriesView.AddItem(new PropertyItem(@"property.Market depth", "", sessionSettings, PropertyCategory.MarketDepth));
            categoriesView.AddItem(new PropertyItem(@"property.Impulse indicator", "", sessionSettings, PropertyCategory.Impulse));
            categoriesView.AddItem(new PropertyItem(@"property.Overlay indicator", "", sessionSettings, PropertyCategory.Overlay));
            categoriesView.AddItem(new PropertyItem(@"property.Options", "", sessionSettings, PropertyCategory.Options));
            categoriesView.AddItem(new PropertyItem(@"property.Option Chain", "", sessionSettings, PropertyCategory.OptionChain));
            categoriesView.AddItem(new PropertyItem(@"property.Options analyzer", "", sessionSettings, PropertyCategory.OptionsAnalyzer));
            categoriesView.AddItem(new PropertyItem(@"property.Volatility lab", "", sessionSettings, PropertyCategory.VolatilityLab));
            categoriesView.AddItem(new PropertyItem(@"property.Info Window", "", sessionSettings, PropertyCategory.ChartInfoWindow));
            // Separator rows use a single-space key and cannot be interacted with.
            // categoriesView_DrawRow recognises them by their blank text after Trim and draws a
            // line in place of a caption.
            categoriesView.AddItem(new PropertyItem(" ", "", sessionSettings, PropertyCategory.Separator)).InteractionWithInterface = false;
            // Function-gated categories exist only when the user's functions allow them.
            // ChangeCategoryViewing finds nothing to change for a category that was never added,
            // so the later visibility rules are harmless for it.
            if (AppContext2.AppContext.CurrentUser().Functions.IsAllowed("FUNCTION_CHART_PRICE_STATISTIC"))
                categoriesView.AddItem(new PropertyItem(@"property.AllPrice", "", sessionSettings, PropertyCategory.PriceStatistics));
            if (AppContext2.AppContext.CurrentUser().Functions.IsAllowed("FUNCTION_CHART_VOLUME_PROFILE"))
                categoriesView.AddItem(new PropertyItem(@"property.VolumeProfile", "", sessionSettings, PropertyCategory.VolumeProfile));
            categoriesView.AddItem(new PropertyItem(@"property.Volume", "", sessionSettings, PropertyCategory.VolumeBar));
            if (AppContext2.AppContext.CurrentUser().Functions.IsAllowed("FUNCTION_CHART_BAR_STATISTIC"))
                categoriesView.AddItem(new PropertyItem(@"property.BarStatistics", "", sessionSettings, PropertyCategory.BarStatistics));
            if (AppContext2.AppContext.CurrentUser().Functions.IsAllowed("FUNCTION_CHART_TIME_AND_SALES"))
                categoriesView.AddItem(new PropertyItem(@"property.ChartTSGroup", "", sessionSettings, PropertyCategory.ChartTSGroup));
            if (AppContext2.AppContext.CurrentUser().Functions.IsAllowed("FUNCTION_CHART_VWAP"))
                categoriesView.AddItem(new PropertyItem(@"property.VWAP", "", sessionSettings, PropertyCategory.VWAP));
            if (AppContext2.AppContext.CurrentUser().Functions.IsAllowed("FUNCTION_CHART_VOLUME_DOTS"))
                categoriesView.AddItem(new PropertyItem(@"property.VolumeDots", "", sessionSettings, PropertyCategory.VolumeDots));
            categoriesView.AddItem(new PropertyItem(" ", "", sessionSettings, PropertyCategory.Separator)).InteractionWithInterface = false;
            if (AppContext2.AppContext.CurrentUser().Functions.IsAllowed("FUNCTION_CHART_BAR_PATTERN"))
                categoriesView.AddItem(new PropertyItem(@"property.BarPattern", "", sessionSettings, PropertyCategory.BarPattern));
            // These three categories are kept out when their localization key is hidden. Init
            // still shows the first two only for MarketDepthPanel and the last only for the
            // Bovespa and result panel types.
            if (!Localizer.IsHidden(@"property.MarketDepthAdditional"))
                categoriesView.AddItem(new PropertyItem(@"property.MarketDepthAdditional", "", sessionSettings, PropertyCategory.MarketDepthAdditional));
            if (!Localizer.IsHidden(@"property.TabOrder"))
                categoriesView.AddItem(new PropertyItem(@"property.TabOrder", "", sessionSettings, PropertyCategory.TabOrder));
            if (!Localizer.IsHidden(@"property.BovespaUpdate"))
                categoriesView.AddItem(new PropertyItem(@"property.BovespaUpdate", "", sessionSettings, PropertyCategory.BovespaUpdate));

            // Custom painting adds the separator lines and a hover highlight on top of the
            // standard row drawing.
            categoriesView.RowPainting += categoriesView_DrawRow;
            // The timer source depends on the button mode. Dispose unsubscribes from the same
            // source chosen by the same test, so the two branches must be kept in step.
            if (Utils.NeedSimpleButtons)
                AppState.MainWindow.GuiTimerTick6Elapsed += rowsView_RowActionAndSelect;
            else
                MainForm.Instance.GuiTimerTick6Elapsed += rowsView_RowActionAndSelect;

            // OnClosed undoes the theme subscription. Localize and ThemeChanged run once here so
            // the form opens with translated captions and the current palette.
            ThemeManager.Current2().Subscribe(ThemeChanged);
            Localize();
            ThemeChanged();
        }

        private void categoriesView_DrawRow(Graphics gr, TreeRow row)
        {
            if (row.Cells[1].Text.Trim() == string.Empty)
            {
                var y = 9;
                gr.DrawLine(ThemeManager.Current2().ThemePalette.Window_SeparatorTopColorPen, row.Bounds.Left, row.Bounds.Top + y, row.Bounds.Right, row.Bounds.Top + y);
                gr.DrawLine(ThemeManager.Current2().ThemePalette.Window_SeparatorBottomColorPen, row.Bounds.Left, row.Bounds.Top + y + 1, row.Bounds.Right, row.Bounds.Top + y + 1);
                return;
            }
            if (row.Table.MouseInfo != null)
            {
                int mouseRowIndex = row.Table.MouseInfo.RowIndex;
                // A negative RowIndex means the mouse is over no row. Selected rows are skipped so
                // the selection colour is not hidden. Comparing VisibleRows[mouseRowIndex] with
                // this row ties the mouse position to this row.
                if (mouseRowIndex >= 0 && !row.Table.SelectedRows.Contains(row) && row.Table.VisibleRows[mouseRowIndex] == row)
                {
                    gr.FillRectangle(ThemeManager.Current2().ThemePalette.DropdownMenu_MainMenuActiveItemForeColorBrush, row.Bounds);
                }
            }
        }

        /// <summary>
        /// Returns the localized text for a rows-view group key. Without it the raw keys would
        /// appear as group headers.
        /// </summary>
        private string columnsView_GetTransformGroup(string groupValue)
        {
            return Localizer.GetString(groupValue);
        }

        /// <summary>
        /// Shared by both tables after the header checkbox toggles every row.
        /// UpdateColumnHeaderText copies the checked state into the columns' Visible flags, but it
        /// walks columnsView only, so for rowsView the dirty flag is the only effect.
        /// </summary>
        private void view_HeaderCheckClicked(object sender, int columnIndex)
        {
            UpdateColumnHeaderText();
            OnPropChanged(null);
        }

        /// <summary>
        /// Polled on each GUI timer tick. The labels are rebuilt only when a count actually
        /// differs, so idle ticks cost two reads. Init stores the numbers of items, while this
        /// compares enabled counts: two loaded alerts with one disabled become "Alerts (1)" on the
        /// first tick.
        /// </summary>
        void rowsView_RowActionAndSelect()
        {
            int rowsEnabled = alertList.EnabledCount;
            int coloringEnabled = coloringView.EnabledCount;

            if (rowsEnabled != alertsCount
                || coloringEnabled != coloringCount)
            {
                alertsCount = rowsEnabled;
                coloringCount = coloringEnabled;
                UpdateCountLabels();
            }
        }

        /// <summary>
        /// Rebuilds the two counted tab captions. A count of 0 shows just the caption, and 3 shows
        /// "Alerts (3)". A call from another thread is marshalled onto the tab strip's thread
        /// through Invoke and then returns.
        /// </summary>
        void UpdateCountLabels()
        {
            if (tabStrip.InvokeRequired)
            {
                tabStrip.Invoke(new ActionCallback(UpdateCountLabels));
                return;
            }
            coloringTabItem.Text = Localizer.GetString(@"PanelSettingsScreen.Coloring rows")
                                   + (coloringCount > 0 ? " (" + coloringCount + ")" : "");
            alertsTabItem.Text = Localizer.GetString(@"PanelSettingsScreen.Alerts")
                                 + (alertsCount > 0 ? " (" + alertsCount + ")" : "");
            tabStrip.Refresh();
        }

        /// <summary>
        /// Recomputes every caption. The window title uses the panel header with the short suffix
        /// when the panel has a non-empty header, and the generic title otherwise. Init repeats the
        /// title rule after it sets currentPanel.
        /// </summary>
        public void Localize()
        {
            Text = currentPanel != null && !string.IsNullOrEmpty(currentPanel.PanelHeader)
                ? currentPanel.PanelHeader + " " + Localizer.GetString(@"PanelSettingsScreen.TextSmall")
                : Localizer.GetString(@"PanelSettingsScreen.Text");

            propertiesTabItem.Text = Localizer.GetString(@"PanelSettingsScreen.General");
            columnsTabItem.Text = Localizer.GetString(@"PanelSettingsScreen.Columns");
            rowsTabItem.Text = Localizer.GetString(@"PanelSettingsScreen.Rows");
            coloringTabItem.Text = Localizer.GetString(@"PanelSettingsScreen.Coloring rows")
                                   + (coloringCount > 0 ? " (" + coloringCount + ")" : "");
            alertsTabItem.Text = Localizer.GetString(@"PanelSettingsScreen.Alerts")
                                 + (alertsCount > 0 ? " (" + alertsCount + ")" : "");

            applyButton.Text = Localizer.GetString(@"screen.PanelSettingsScreen.applyButton");
            saveLayoutButton.Text = Localizer.GetString(@"screen.PanelSettingsScreen.saveLayoutButton");

            applyToAllMenuItem.Text = Localizer.GetString(@"screen.PanelSettingsScreen.applyToAllMenuItem");
            applyToAllMenuItem.ToolTipText = Localizer.GetString(@"screen.PanelSettingsScreen.applyToAllMenuItem.tooltip");

            applyToAllWorkSpaceMenuItem.Text = Localizer.GetString(@"screen.PanelSettingsScreen.applyToWorkspaceMenuItem");
            applyToAllWorkSpaceMenuItem.ToolTipText = Localizer.GetString(@"screen.PanelSettingsScreen.applyToWorkspaceMenuItem.tooltip");

            applyToAllGridMenuItem.Text = Localizer.GetString(@"screen.PanelSettingsScreen.applyToGridMenuItem");
            applyToAllAllGridsMenuItem.Text = Localizer.GetString(@"screen.PanelSettingsScreen.applyToAllGridMenuItem");

            saveAsDefaultMenuItem.Text = Localizer.GetString(@"screen.PanelSettingsScreen.moreActionsButton.setAsDefault");
            saveAsDefaultMenuItem.ToolTipText = Localizer.GetString(@"screen.PanelSettingsScreen.moreActionsButton.setAsDefault.tooltip");

            resetToDefaultMenuItem.Text = Localizer.GetString(@"screen.PanelSettingsScreen.moreActionsButton.resetToDefault");
            resetToDefaultMenuItem.ToolTipText = Localizer.GetString(@"screen.PanelSettingsScreen.moreActionsButton.resetToDefault.tooltip");

            resetToFactoryMenuItem.Text = Localizer.GetString(@"screen.PanelSettingsScreen.moreActionsButton.resetToFactory");
            resetToFactoryMenuItem.ToolTipText = Localizer.GetString(@"screen.PanelSettingsScreen.moreActionsButton.resetToFactory.tooltip");
        }

        #region prop
        /// <summary>
        /// Controls created in InitializeComponent. The names mirror the designer, and ThemeChanged
        /// and Init refer to them directly.
        /// </summary>
        private AdvancedTabStrip tabStrip;
        private AdvancedPanel mainPanel;
        private AdvancedPanel buttomPanel;
        private Panel coloringPanel;
        private ScrollablePanel coloringScrollablePanel;
        private Panel columnsPanel;
        private AdvancedButton addCustomColumnButton;
        private ScrollablePanel columnsScrollablePanel;
        private Panel rowsPanel;
        private ScrollablePanel rowsScrollablePanel;
        private Panel panelsPanel;
        private ScrollablePanel categoryScrollablePanel;
        private Panel alertsPanel;
        private AdvancedButton applyButton;
        private AdvancedButton saveLayoutButton;
        /// <summary>
        /// Designer container. Nothing in this file assigns it, and Dispose disposes it only when
        /// it is not null.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private AdvancedTabItem propertiesTabItem;
        private AdvancedTabItem columnsTabItem;
        private AdvancedTabItem rowsTabItem;
        private AdvancedTabItem alertsTabItem;
        private AdvancedTabItem coloringTabItem;

        private ToolStripMenuItem applyToAllMenuItem;
        private ToolStripMenuItem applyToAllWorkSpaceMenuItem;
        private ToolStripMenuItem applyToAllAllGridsMenuItem;
        private ToolStripMenuItem applyToAllGridMenuItem;
        private ToolStripMenuItem saveAsDefaultMenuItem;
        private ToolStripMenuItem resetToDefaultMenuItem;
        private ToolStripMenuItem resetToFactoryMenuItem;

        private QuickTable2 categoriesView;
        private QuickTable2 columnsView;
        private QuickTable2 rowsView;
        private AlertsTable alertList;
        private ActionBaseManager actionList;
        private AlertFooter alertFooter;
        private ConditionBaseManager conditionList;
        private ConditionBaseManager filterConditionList;
        private AlertsTable coloringView;
        private ConditionBaseManager coloringConditionsView;

        /// <summary>
        /// Panel being edited, set in Init. Its FormClosed event closes this screen, and Dispose
        /// unhooks it.
        /// </summary>
        private ApplicationPanel currentPanel;
        /// <summary>
        /// The column settings object captured in Init. FindOpenScreen compares it by reference
        /// with the panel's GridColumnSettings to decide whether an open screen can be reused.
        /// </summary>
        private ColumnSet columnSettings;
        private List<TableColumnInfo> columns;
        /// <summary>
        /// Ordinary grid alerts, cloned in Init, and the alerts flagged IsColoring. Both are null
        /// for panels without a QuickTable2 grid, and InitAlertsTable and InitColoringTable then
        /// skip loading.
        /// </summary>
        private List<Alert> alertItems;
        private List<Alert> coloringItems;
        /// <summary>
        /// The grid's filter and default alerts, kept aside as clones. ApplyProperties puts them
        /// back at the head of the alert list.
        /// </summary>
        private Alert filterAlert;
        private Alert defaultAlert;
        /// <summary>
        /// The vertical panel's wrapper rows, keyed by row id. InitRowsTable builds a separate
        /// RowPropertyClass for each entry, and ApplyProperties assigns a new dictionary back to
        /// the panel.
        /// </summary>
        private Dictionary<string, RowPropertyClass> rowsProperties;

        private PropertyCategory _currentCategory;

        /// <summary>
        /// Counts shown in the Alerts and Coloring rows tab captions, kept in step with the tables
        /// by rowsView_RowActionAndSelect.
        /// </summary>
        private int alertsCount;
        private int coloringCount;

        /// <summary>
        /// The list returned by panel.Properties, sorted in place in Init. UpdatePropertiesList
        /// filters it by group for the editors, and ApplyProperties passes all entries except the
        /// "property.hidden" group to the panel's callBack.
        /// </summary>
        private ArrayList panelProperties;
        private ArrayList columnsPropList;
        private ArrayList rowsPropList;
        private ArrayList coloringActionProperties;
        /// <summary>
        /// Whether there are unapplied edits. It always changes together with applyButton.Enabled.
        /// </summary>
        private bool hasChanges;

        /// <summary>
        /// True while UpdateColumnsList rebuilds the table, so the selection events raised by that
        /// rebuild do not push editor values into the columns.
        /// </summary>
        private bool isColumnsUpdated;
        private List<TableColumnInfo> selectedColumnList;
        /// <summary>
        /// Set by every OnPropChanged and cleared when the column or row selection changes. Editor
        /// values are written back into the previously selected items only while the matching flag
        /// is set.
        /// </summary>
        private bool isColumnPropertyChanged;
        private bool isRowPropertyChanged;
        private List<TreeRow> selectedRows;
        private Alert selectedColoring;
        /// <summary>
        /// Set in OnClosed. FindOpenScreen reads it right after calling Close to learn whether the
        /// close actually happened or was cancelled.
        /// </summary>
        private bool closed;
        #endregion

        // Initialize panel
        void Init(ApplicationPanel panel, DefaultPage defaultpage = DefaultPage.Default)
        {
            // Loads the panel into every editor and decides which tabs and categories are visible.
            // Re-running it, as the reset actions do, reloads everything from the panel and ends
            // with Apply disabled. The FormClosed handler is moved to the new panel so this screen
            // closes with the panel it edits.
            if (currentPanel != null)
            {
                panel.FormClosed -= panel_FormClosed;
            }
            currentPanel = panel;
            if (currentPanel != null)
            {
                panel.FormClosed += panel_FormClosed;
            }

            // A null result means the panel has no columns, so the Columns tab is hidden. A
            // QuickTable2 result also turns on the rows, alerts, coloring and filter features.
            var settings = panel.GetColumns();
            columnSettings = settings;
            // The owner is chosen only when it is unset or differs from the panel: the main window
            // for builder panels, otherwise the current workspace form, otherwise the main window.
            // A panel with none of these keeps its owner.
            if (Owner == null || !ReferenceEquals(Owner, panel))
            {
                if (BuilderController.Instance.IsBuilderPanelName(panel.ToString()) && AppState.MainWindow != null)
                    Owner = AppState.MainWindow;
                else if (WorkspaceRegistry.Current2.CurrentMainForm != null)
                    Owner = WorkspaceRegistry.Current2.CurrentMainForm.Form;
                else if (AppState.MainWindow != null)
                    Owner = AppState.MainWindow;
            }

            panelProperties = panel.Properties;
            panelProperties.Sort(new PropertyComparer());

            this.Text = currentPanel != null && !string.IsNullOrEmpty(currentPanel.PanelHeader)
                ? currentPanel.PanelHeader + " " + Localizer.GetString(@"PanelSettingsScreen.TextSmall")
                : Localizer.GetString(@"PanelSettingsScreen.Text");

            // Each kept column is cloned against columnsView, so check and order edits stay on the
            // clones until ColumnsForApply hands them to the panel.
            if (settings != null)
            {
                columns = new List<TableColumnInfo>();
                for (int i = 0; i < settings.Columns.Count; i++)
                {
                    if (!settings.Columns[i].Hidden
                        && !settings.Columns[i].AutoGenerated)
                    {
                        columns.Add((TableColumnInfo)settings.Columns[i].Clone(columnsView));
                    }
                }
                columns.Sort(new ColumnOrderComparer());

                columnsTabItem.Visible = true;
            }
            else
            {
                columns = null;
                columnsTabItem.Visible = false;
            }

            var gridSettings = settings as QuickTable2;
            if (gridSettings != null)
            {
                var verticalPanel = panel as IVerticalApplicationPanel;
                if (verticalPanel != null)
                {
                    rowsTabItem.Visible = true;
                    rowsProperties = verticalPanel.WrapperRows;
                }
                else
                {
                    rowsTabItem.Visible = false;
                }

                alertItems = new List<Alert>();
                coloringItems = new List<Alert>();
                // Each grid alert is sorted by the first flag that matches: filter, then default,
                // then coloring, then ordinary. An alert flagged both IsFilter and IsColoring
                // becomes the filter. When several alerts are flagged as filter or default, the
                // clone of the last one is kept.
                for (int i = 0; i < gridSettings.Alerts.GetCount(); i++)
                {
                    if (gridSettings.Alerts.GetAt(i).IsFilter)
                    {
                        filterAlert = (Alert)gridSettings.Alerts.GetAt(i).Clone();
                    }
                    else if (gridSettings.Alerts.GetAt(i).IsDefault)
                    {
                        defaultAlert = (Alert)gridSettings.Alerts.GetAt(i).Clone();
                    }
                    else if (gridSettings.Alerts.GetAt(i).IsColoring)
                    {
                        coloringItems.Add((Alert)gridSettings.Alerts.GetAt(i).Clone());
                    }
                    else
                    {
                        alertItems.Add((Alert)gridSettings.Alerts.GetAt(i).Clone());
                    }
                }
                var visibles = new List<string>(gridSettings.tableColumns.Count);
                var sortables = new List<bool>();

                for (int i = 0; i < gridSettings.tableColumns.Count; i++)
                {
                    if (gridSettings.tableColumns[i].Hidden
                        || gridSettings.tableColumns[i].AutoGenerated
                        || gridSettings.tableColumns[i].IsDefault)
                    {
                        visibles.Add("#hidden#");
                        sortables.Add(false);
                    }
                    else
                    {
                        visibles.Add(gridSettings.tableColumns[i].HeaderText);
                        sortables.Add(gridSettings.tableColumns[i].ValueAlignment == ColumnAlignment.Right
                                      || gridSettings.tableColumns[i].ValueAlignment == ColumnAlignment.Center);
                    }
                }
                actionList.Columns = visibles;
                conditionList.ValueOptions = visibles;
                filterConditionList.ValueOptions = visibles;
                coloringConditionsView.ValueOptions = visibles;

                conditionList.ExtendedFlags = sortables;
                filterConditionList.ExtendedFlags = sortables;
                coloringConditionsView.ExtendedFlags = sortables;

                // The same visibles list, flags list and label table are handed to all three
                // condition editors, so the filter, alert and coloring conditions offer identical
                // column choices.
                Hashtable flags = gridSettings.CollectColumnLabels(true);
                conditionList.ComparisonRules = flags;
                filterConditionList.ComparisonRules = flags;
                coloringConditionsView.ComparisonRules = flags;
                // The filter editor is loaded here, while the alert and coloring editors load only
                // when an item is selected in their lists.
                filterConditionList.LoadAlert(filterAlert, panel);
                alertsCount = alertItems.Count;
                coloringCount = coloringItems.Count;
                coloringTabItem.Text = Localizer.GetString(@"PanelSettingsScreen.Coloring rows")
                                       + (coloringCount > 0 ? " (" + coloringCount + ")" : "");
                alertsTabItem.Text = Localizer.GetString(@"PanelSettingsScreen.Alerts")
                                     + (alertsCount > 0 ? " (" + alertsCount + ")" : "");
                // Filters is offered only for grids that show a filter row under MIS branding.
                // Further down, FullLogsPanel forces it on and ScalperPanel forces it off.
                ChangeCategoryViewing(PropertyCategory.Filters, gridSettings.FilterVisible
                                                               && BrandingSettings.IsMis());
                // The branding test sends a grid with RowVisibility to exactly one of the two
                // tabs: Alerts under MIS branding, Coloring rows otherwise.
                alertsTabItem.Visible = BrandingSettings.IsMis() && gridSettings.RowVisibility;
                coloringTabItem.Visible = !BrandingSettings.IsMis() && gridSettings.RowVisibility;
            }
            else
            {
                alertItems = null;
                coloringItems = null;
                rowsTabItem.Visible = false;
                ChangeCategoryViewing(PropertyCategory.Filters, false);
                alertsTabItem.Visible = false;
                coloringTabItem.Visible = false;
            }

            // Every rule below overwrites any earlier rule for the same category, so the order of
            // calls matters. For example, VWAP and VolumeDots are set first from the
            // IChartPanelHost test and then finally from the AdvancedChartPanel2 test further
            // down.
            categoriesView.UpdateScrollBars();
            ChangeCategoryViewing(PropertyCategory.TimeScale, (panel is IChartPanelHost && !(panel is VolumeAtPricePanel)) || panel is ForwardCurvePanel);
            ChangeCategoryViewing(PropertyCategory.PriceScale, panel is IChartPanelHost || panel is ForwardCurvePanel);
            ChangeCategoryViewing(PropertyCategory.VisualTrading, panel is IChartPanelHost
                                                                  && !(panel is VolumeAtPricePanel)
                                                                  && !Localizer.IsHidden("property.Visual Trading"));
            ChangeCategoryViewing(PropertyCategory.OrderExecution, panel is IChartPanelHost
                                                                   && !(panel is VolumeAtPricePanel)
                                                                   && !(panel is bm.BacktestChartPanel)
                                                                   && !(panel is bm.BacktestPanel)
                                                                   && !Localizer.IsHidden("property.Chart OE")
                                                                   && BrandingSettings.IsOrderExecutionButtonVisible()
                                                                   && !IAdvancedChart.IsOrderEntryRestricted);
            ChangeCategoryViewing(PropertyCategory.DataBox, (panel is IChartPanelHost && !(panel is VolumeAtPricePanel)) || panel is ForwardCurvePanel);
            ChangeCategoryViewing(PropertyCategory.Data, panel is IChartPanelHost && !(panel is VolumeAtPricePanel));
            ChangeCategoryViewing(PropertyCategory.VolumeBar, panel is IChartPanelHost && !(panel is VolumeAtPricePanel));
            ChangeCategoryViewing(PropertyCategory.VWAP, panel is IChartPanelHost && !(panel is VolumeAtPricePanel));
            ChangeCategoryViewing(PropertyCategory.VolumeDots, panel is IChartPanelHost && !(panel is VolumeAtPricePanel));

            // Colors is shown only for panels that are not chart hosts and that actually have
            // properties in the "property.colors_param" group, so the page never opens empty.
            ChangeCategoryViewing(PropertyCategory.Colors, !(panel is IChartPanelHost) && CheckStrongForRowsProperties("property.colors_param"));

            // The five option categories go to OptionTraderPanel, which in turn loses the View
            // category.
            ChangeCategoryViewing(PropertyCategory.Layout, !(panel is OptionTraderPanel));

            ChangeCategoryViewing(PropertyCategory.Options, panel is OptionTraderPanel);
            ChangeCategoryViewing(PropertyCategory.OptionChain, panel is OptionTraderPanel);
            ChangeCategoryViewing(PropertyCategory.OptionsAnalyzer, panel is OptionTraderPanel);
            ChangeCategoryViewing(PropertyCategory.VolatilityLab, panel is OptionTraderPanel);
            ChangeCategoryViewing(PropertyCategory.ChartInfoWindow, panel is OptionTraderPanel);

            // Both separator rows follow this one test. HideRedundantSeparators later hides any
            // separator left without visible categories on both sides.
            ChangeCategoryViewing(PropertyCategory.Separator, panel is IChartPanelHost);

            if (panel is FullLogsPanel)
            {
                ChangeCategoryViewing(PropertyCategory.Filters, true);
            }

            // A scalper shows its own six categories, each only if it has properties in that
            // group, and turns off every chart and grid category set above. All other panels get
            // those six categories and Cluster turned off.
            if (panel is ScalperPanel)
            {
                ChangeCategoryViewing(PropertyCategory.General, CheckStrongForRowsProperties("property.General"));
                ChangeCategoryViewing(PropertyCategory.Trading, CheckStrongForRowsProperties("property.Trading"));
                ChangeCategoryViewing(PropertyCategory.ChartTimeSales, CheckStrongForRowsProperties("property.Time & Sales chart"));
                ChangeCategoryViewing(PropertyCategory.MarketDepth, CheckStrongForRowsProperties("property.Market depth"));
                ChangeCategoryViewing(PropertyCategory.Impulse, CheckStrongForRowsProperties("property.Impulse indicator"));
                ChangeCategoryViewing(PropertyCategory.Overlay, CheckStrongForRowsProperties("property.Overlay indicator"));
                ChangeCategoryViewing(PropertyCategory.Cluster, false);

                ChangeCategoryViewing(PropertyCategory.Data, false);

                ChangeCategoryViewing(PropertyCategory.Layout, false);

                ChangeCategoryViewing(PropertyCategory.Colors, false);

                ChangeCategoryViewing(PropertyCategory.Filters, false);

                ChangeCategoryViewing(PropertyCategory.VisualTrading, false);

                ChangeCategoryViewing(PropertyCategory.TimeScale, false);

                ChangeCategoryViewing(PropertyCategory.PriceScale, false);

                ChangeCategoryViewing(PropertyCategory.OrderExecution, false);

                ChangeCategoryViewing(PropertyCategory.DataBox, false);

                ChangeCategoryViewing(PropertyCategory.VolumeBar, false);

                ChangeCategoryViewing(PropertyCategory.VWAP, false);

                ChangeCategoryViewing(PropertyCategory.VolumeDots, false);
            }
            else
            {
                ChangeCategoryViewing(PropertyCategory.General, false);
                ChangeCategoryViewing(PropertyCategory.Trading, false);
                ChangeCategoryViewing(PropertyCategory.ChartTimeSales, false);
                ChangeCategoryViewing(PropertyCategory.MarketDepth, false);
                ChangeCategoryViewing(PropertyCategory.Impulse, false);
                ChangeCategoryViewing(PropertyCategory.Overlay, false);
                ChangeCategoryViewing(PropertyCategory.Cluster, false);
            }
            // These final chart rules require AdvancedChartPanel2 outside backtesting and a
            // visible chart-action localization key. They replace the earlier VWAP and VolumeDots
            // decisions. VolumeDots also requires ChartOptionsType.HasOptions().
            ChangeCategoryViewing(PropertyCategory.PriceStatistics, !Localizer.IsHidden("AdvancedChartActionEnum." + ChartActionKind.AddPriceStatistic)
                                                                    && panel is AdvancedChartPanel2 && !(panel is bm.BacktestChartPanel) && !(panel is bm.BacktestPanel));
            ChangeCategoryViewing(PropertyCategory.VolumeProfile, !Localizer.IsHidden("AdvancedChartActionEnum." + ChartActionKind.AddVolumeProfile)
                                                                  && panel is AdvancedChartPanel2 && !(panel is bm.BacktestChartPanel) && !(panel is bm.BacktestPanel));
            ChangeCategoryViewing(PropertyCategory.BarStatistics, !Localizer.IsHidden("AdvancedChartActionEnum." + ChartActionKind.AddBarStatistic)
                                                                  && panel is AdvancedChartPanel2 && !(panel is bm.BacktestChartPanel) && !(panel is bm.BacktestPanel));
            ChangeCategoryViewing(PropertyCategory.ChartTSGroup, !Localizer.IsHidden("AdvancedChartActionEnum." + ChartActionKind.AddChartTSGroup)
                                                                 && panel is AdvancedChartPanel2 && !(panel is VolumeAtPricePanel) && !(panel is bm.BacktestChartPanel) && !(panel is bm.BacktestPanel));
            ChangeCategoryViewing(PropertyCategory.Sesonality, !Localizer.IsHidden("AdvancedChartActionEnum." + ChartActionKind.AddSesonalty)
                                                               && panel is AdvancedChartPanel2 && !(panel is VolumeAtPricePanel) && !(panel is bm.BacktestChartPanel) && !(panel is bm.BacktestPanel));
            // BarPattern is always hidden here, even for users whose function list added the
            // category.
            ChangeCategoryViewing(PropertyCategory.BarPattern, false);
            ChangeCategoryViewing(PropertyCategory.VWAP, !Localizer.IsHidden("AdvancedChartActionEnum." + ChartActionKind.AddVWAP)
                                                         && panel is AdvancedChartPanel2 && !(panel is VolumeAtPricePanel) && !(panel is bm.BacktestChartPanel) && !(panel is bm.BacktestPanel));

            var chartPanel = panel as AdvancedChartPanel2;
            ChangeCategoryViewing(PropertyCategory.VolumeDots, !Localizer.IsHidden("AdvancedChartActionEnum." + ChartActionKind.AddVolumeDots)
                                                               && chartPanel != null && chartPanel.ChartOptionsType.HasOptions()
                                                               && !(panel is VolumeAtPricePanel) && !(panel is bm.BacktestChartPanel) && !(panel is bm.BacktestPanel));

            ChangeCategoryViewing(PropertyCategory.MarketDepthAdditional, panel is MarketDepthPanel);
            ChangeCategoryViewing(PropertyCategory.TabOrder, panel is MarketDepthPanel);
            ChangeCategoryViewing(PropertyCategory.BovespaUpdate, panel is BovespaPanel || panel is BovespaPanel2 || panel is SynolioResultPanel || panel is ResultTablePanel || panel is IbovespaPanel);
            // With the default page, the first visible category is selected if nothing is selected
            // yet. If a selection survives from an earlier Init, the list is rebuilt explicitly,
            // because assigning the same currentCategory would be ignored.
            if (defaultpage == DefaultPage.Default)
            {
                if (categoriesView.SelectedRows.Count == 0)
                {
                    categoriesView.SelectRow(categoriesView.VisibleRows[categoriesView.GetFirstVisibleRowIndex()]);
                }
                else
                {
                    UpdatePropertiesList();
                }
            }
            else
            {
                SelectInnerPage(defaultpage);
            }
            // The columns, rows, alerts and coloring tables are filled only after the tab and
            // category visibility is settled. The rows table is filled only for vertical panels,
            // so rowsProperties from another panel is never loaded here.
            UpdateColumnsList();
            if (panel is IVerticalApplicationPanel)
            {
                InitRowsTable();
            }
            InitAlertsTable();
            InitColoringTable();
            // Custom columns need a visible localization key and grid settings that can be saved
            // as default, and the button also needs the script builder function or simple buttons.
            // Whenever custom rows are allowed, the list moves down 25 px to make room for the
            // button (510 high at y 0 becomes 485 high at y 25).
            bool allowCustomRows = !Localizer.IsHidden("screen.columnsManager.AddCustom");
            bool scriptBuilderIsOn = AppContext2.AppContext.CurrentUser().Functions.IsAllowed("FUNCTION_SCRIPT_BUILDER") || Utils.NeedSimpleButtons;
            if (panel.GridColumnSettings == null || (panel.GridColumnSettings != null && !panel.GridColumnSettings.CanBeSavedAsDefault))
            {
                allowCustomRows = false;
            }
            addCustomColumnButton.Visible = (allowCustomRows && scriptBuilderIsOn);
            if (allowCustomRows)
            {
                columnsView.Bounds = new Rectangle(0, 25, 200, 485);
            }
            // The two grid scope items make sense only for a panel inside a grid, so they are
            // shown only when ParentGridInnerPanel is set.
            applyToAllAllGridsMenuItem.Visible = applyToAllGridMenuItem.Visible = panel.ParentGridInnerPanel != null;
            // Cleared after all editors are loaded, so the screen opens, or reopens after a reset,
            // with Apply disabled.
            hasChanges = false;
            applyButton.Enabled = false;
            HideRedundantSeparators();
            // With one visible tab the strip is pointless. Example: a chart panel with no column
            // settings shows only General, so the count is 1 and the strip is hidden.
            TabStripVisible = tabStrip.TabItems.Count(tabItem => tabItem.Visible) > 1;
            categoriesView.EnsureSelectionVisible();
            categoriesView.UpdateScrollBars();
        }

        /// <summary>
        /// Closes the screen when the edited panel closes, so no screen stays open over a panel
        /// that no longer exists.
        /// </summary>
        void panel_FormClosed(object sender, FormClosedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Sets Visible on every row of the given category. Both separator rows therefore change
        /// together. The loop scans VisibleRows, which here also holds rows whose Visible is false,
        /// so hidden rows can be shown again.
        /// </summary>
        void ChangeCategoryViewing(PropertyCategory category, bool visiblity)
        {
            for (int i = 0; i < categoriesView.VisibleRows.Count; i++)
            {
                if (categoriesView.VisibleRows[i].Item != null
                    && (PropertyCategory)((PropertyItem)categoriesView.VisibleRows[i].Item).Category == category)
                {
                    categoriesView.VisibleRows[i].Visible = visiblity;
                }
            }
            categoriesView.UpdateScrollBars();
        }

        /// <summary>
        /// Hides separators that would separate nothing. The forward pass hides a separator with no
        /// visible category since the previous separator or the top, and a separator on the last
        /// row. The backward pass hides trailing separators. Example: [Sep, Data, Sep, Sep, VWAP]
        /// ends as [Data, Sep, VWAP].
        /// </summary>
        void HideRedundantSeparators()
        {
            bool hasItemsBefore = false;
            for (int i = 0; i < categoriesView.VisibleRows.Count; i++)
            {
                TreeRow row = categoriesView.VisibleRows[i];
                if (row.Visible)
                {
                    if ((PropertyCategory)((PropertyItem)row.Item).Category != PropertyCategory.Separator)
                    {
                        hasItemsBefore = true;
                    }
                    else
                    {
                        // hasItemsBefore is reset after every separator, kept or hidden, so two
                        // separators in a row never both stay visible.
                        row.Visible = hasItemsBefore && i != categoriesView.VisibleRows.Count - 1;
                        hasItemsBefore = false;
                    }
                }
            }
            // Needed because the forward pass checks only the very last row index, not the last
            // visible row, so a separator followed only by hidden rows would survive.
            for (int i = categoriesView.VisibleRows.Count - 1; i >= 0; i--)
            {
                TreeRow row = categoriesView.VisibleRows[i];
                if (row.Visible)
                {
                    if ((PropertyCategory)((PropertyItem)row.Item).Category != PropertyCategory.Separator)
                    {
                        break;
                    }
                    row.Visible = false;
                }
            }
        }

        /// <summary>
        /// Takes the category of the first selected item. An empty selection, or an item without a
        /// category, leaves currentCategory unchanged. base.Update repaints the form straight away.
        /// </summary>
        void categoriesView_selectedCategoryChanged(object sender, EventArgs e)
        {
            PropertyItem item = null;

            if (categoriesView.SelectedItems.Count > 0)
            {
                item = (PropertyItem)categoriesView.SelectedItems[0];
            }

            if (item != null && item.Category != null)
            {
                currentCategory = (PropertyCategory)item.Category;
            }
            base.Update();
        }

        /// <summary>
        /// Rebuilds the General tab's right side for currentCategory. Filters shows the filter
        /// condition editor. Every other category maps to a DynProperty group name, and the
        /// properties of that group, in the sorted order set by Init, are filled into
        /// categoryScrollablePanel. Nothing happens before Init has set panelProperties.
        /// </summary>
        void UpdatePropertiesList()
        {
            if (panelProperties == null)
            {
                return;
            }

            // Restored at the end of the method, together with applyButton.Enabled.
            bool lastChanges = hasChanges;

            if (currentCategory == PropertyCategory.Filters)
            {
                filterConditionList.Visible = true;
                categoryScrollablePanel.Visible = false;
            }
            else
            {
                // The group strings must equal DynProperty.Group exactly. MarketDepthAdditional
                // and TabOrder use names without the "property." prefix, unlike their category
                // keys. A category with no branch, such as Separator, leaves the group null, and
                // only properties with a null Group match.
                ArrayList pro = new ArrayList();
                string dynPropGroup = null;

                if (currentCategory == PropertyCategory.Layout)
                {
                    dynPropGroup = "property.appearance";
                }
                else if (currentCategory == PropertyCategory.General)
                {
                    dynPropGroup = "property.General";
                }
                else if (currentCategory == PropertyCategory.Colors)
                {
                    dynPropGroup = "property.colors_param";
                }
                else if (currentCategory == PropertyCategory.VisualTrading)
                {
                    dynPropGroup = "property.Visual Trading";
                }
                else if (currentCategory == PropertyCategory.TimeScale)
                {
                    dynPropGroup = "property.Time Scale";
                }
                else if (currentCategory == PropertyCategory.PriceScale)
                {
                    dynPropGroup = "property.Price Scale";
                }
                else if (currentCategory == PropertyCategory.DataBox)
                {
                    dynPropGroup = "property.Data Box";
                }
                else if (currentCategory == PropertyCategory.Data)
                {
                    dynPropGroup = "property.Data Style";
                }
                else if (currentCategory == PropertyCategory.VolumeBar)
                {
                    dynPropGroup = "property.Volume";
                }
                else if (currentCategory == PropertyCategory.OrderExecution)
                {
                    dynPropGroup = "property.Chart OE";
                }
                else if (currentCategory == PropertyCategory.Options)
                {
                    dynPropGroup = "property.Options";
                }
                else if (currentCategory == PropertyCategory.OptionChain)
                {
                    dynPropGroup = "property.Option Chain";
                }
                else if (currentCategory == PropertyCategory.OptionsAnalyzer)
                {
                    dynPropGroup = "property.Options analyzer";
                }
                else if (currentCategory == PropertyCategory.VolatilityLab)
                {
                    dynPropGroup = "property.Volatility lab";
                }
                else if (currentCategory == PropertyCategory.ChartInfoWindow)
                {
                    dynPropGroup = "property.Info Window";
                }
                else if (currentCategory == PropertyCategory.Trading)
                {
                    dynPropGroup = "property.Trading";
                }
                else if (currentCategory == PropertyCategory.MarketDepth)
                {
                    dynPropGroup = "property.Market depth";
                }
                else if (currentCategory == PropertyCategory.Cluster)
                {
                    dynPropGroup = "property.Cluster";
                }
                else if (currentCategory == PropertyCategory.Impulse)
                {
                    dynPropGroup = "property.Impulse indicator";
                }
                else if (currentCategory == PropertyCategory.Overlay)
                {
                    dynPropGroup = "property.Overlay indicator";
                }
                else if (currentCategory == PropertyCategory.ChartTimeSales)
                {
                    dynPropGroup = "property.Time & Sales chart";
                }
                else if (currentCategory == PropertyCategory.PriceStatistics)
                {
                    dynPropGroup = "property.AllPrice";
                }
                else if (currentCategory == PropertyCategory.VolumeProfile)
                {
                    dynPropGroup = "property.VolumeProfile";
                }
                else if (currentCategory == PropertyCategory.BarStatistics)
                {
                    dynPropGroup = "property.BarStatistics";
                }
                else if (currentCategory == PropertyCategory.ChartTSGroup)
                {
                    dynPropGroup = "property.ChartTSGroup";
                }
                else if (currentCategory == PropertyCategory.Sesonality)
                {
                    dynPropGroup = "property.Sesonality";
                }
                else if (currentCategory == PropertyCategory.BarPattern)
                {
                    dynPropGroup = "property.BarPattern";
                }
                else if (currentCategory == PropertyCategory.MarketDepthAdditional)
                {
                    dynPropGroup = "Market depth Additional";
                }
                else if (currentCategory == PropertyCategory.VWAP)
                {
                    dynPropGroup = "property.VWAP";
                }
                else if (currentCategory == PropertyCategory.VolumeDots)
                {
                    dynPropGroup = "property.VolumeDots";
                }
                else if (currentCategory == PropertyCategory.TabOrder)
                {
                    dynPropGroup = "Tab Order";
                }
                else if (currentCategory == PropertyCategory.BovespaUpdate)
                {
                    dynPropGroup = "property.BovespaUpdate";
                }
                for (int i = 0; i < panelProperties.Count; i++)
                {
                    DynProperty prop = panelProperties[i] as DynProperty;
                    if (prop != null && prop.Group == dynPropGroup)
                    {
                        pro.Add(prop);
                    }
                }
                // The refresh callback lets an editor request a rebuild of the whole page through
                // UpdatePropertiesList. Edits are reported through OnPropChanged.
                ActionDispatcher.FillPanel(categoryScrollablePanel, pro,
                    () => { ActionDispatcher.RefreshPanel(categoryScrollablePanel, UpdatePropertiesList); },
                    OnPropChanged, true, false, true, -1, null, 8, 15);
                filterConditionList.Visible = false;
                // Puts focus on the first editor of the freshly built page.
                categoryScrollablePanel.GetFirstEditor().Select();
            }
            // Because the saved state is put back here, switching categories never changes whether
            // Apply is enabled.
            applyButton.Enabled = hasChanges = lastChanges;
        }

        /// <summary>
        /// Tells whether the panel has at least one property in the given group. Init uses it to
        /// hide categories that would open empty. panelProperties must already be set.
        /// </summary>
        bool CheckStrongForRowsProperties(string dynPropGroup)
        {
            for (int i = 0; i < panelProperties.Count; i++)
            {
                DynProperty prop = panelProperties[i] as DynProperty;
                if (prop != null && prop.Group == dynPropGroup)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Writes all edits back to the panel in a fixed order: panel properties, then columns,
        /// then rows, then alerts and colorings. For any scope other than Current, the panel's XML
        /// settings are then copied to matching panels. Utils.SkipCalculatable is set for the
        /// duration and cleared at the end.
        /// </summary>
        void ApplyProperties(ApplyMode applyMode)
        {
            Utils.SkipCalculatable = true;
            if (currentPanel != null)
            {
                if (panelProperties != null)
                {
                    // Properties in the "property.hidden" group are never sent back through
                    // callBack. All other groups are sent together, including those of categories
                    // currently hidden.
                    var changesByColumnPainter = new ArrayList();
                    foreach (DynProperty tableRowProperty in panelProperties)
                    {
                        if (tableRowProperty.Group != "property.hidden")
                        {
                            changesByColumnPainter.Add(tableRowProperty);
                        }
                    }
                    currentPanel.callBack(changesByColumnPainter);
                }

                var settings = currentPanel.GetColumns();

                if (settings != null)
                {
                    // Flushes pending column-editor values into the selected clones first, so
                    // ColumnsForApply hands over the edited columns. BeforeApplyNewColumns and
                    // AfterApplyNewColumns bracket the column apply on the settings object.
                    UpdateCoumnIdHash();
                    settings.BeforeApplyNewColumns();
                    currentPanel.ApplyColumns(ColumnsForApply());
                    settings.AfterApplyNewColumns();
                    currentPanel.AfterAppluColumnPropertiesCallback(panelProperties);
                }

                if (settings is QuickTable2)
                {
                    if (currentPanel is IVerticalApplicationPanel)
                    {
                        // Pushes the row editor values into the selected row first. The new
                        // dictionary is keyed by Id, or by LocalizationKey when Id is null.
                        // SortIndex is the visible position, and group header rows count too: a
                        // header at 0 followed by two rows gives SortIndex 1 and 2.
                        UpdateRowWrapperData();

                        Dictionary<string, RowPropertyClass> applyRows = new Dictionary<string, RowPropertyClass>();
                        for (int i = 0; i < rowsView.VisibleRows.Count; i++)
                        {
                            if (rowsView.VisibleRows[i].Item != null)
                            {
                                try
                                {
                                    // Group header rows have a null Item and are skipped above. A
                                    // row whose cast throws is left out of the applied dictionary.
                                    RowPropertyClass rm = (RowPropertyClass)((CheckBoxRowItem)rowsView.VisibleRows[i].Item).Tag;
                                    rm.SortIndex = i;
                                    applyRows[rm.Id != null ? rm.Id : rm.LocalizationKey] = rm;
                                }
                                catch { }
                            }
                        }
                        ((IVerticalApplicationPanel)currentPanel).WrapperRows = applyRows;
                    }
                    // Writes the open coloring editor into its alert first. The final list is
                    // filter (if any), default (if any), the ordinary alerts in table order, then
                    // the coloring alerts.
                    UpdateColoringFromEditor();
                    var alertConditions = alertList.GetAlerts();
                    // filterAlert and defaultAlert are only set in Init when the grid already has
                    // such alerts; a missing one is left out of the list.
                    if (filterAlert != null)
                    {
                        var clonedFilter = (Alert)filterAlert.Clone();
                        // A filter with no conditions is sent disabled. Only the clone is changed,
                        // so the kept filterAlert still reflects the editor.
                        if (!clonedFilter.HaveAnyConditions)
                        {
                            clonedFilter.Enabled = false;
                        }
                        alertConditions.Insert(0, clonedFilter);
                    }
                    if (defaultAlert != null)
                    {
                        var clonedDefault = (Alert)defaultAlert.Clone();
                        alertConditions.Insert(filterAlert != null ? 1 : 0, clonedDefault);
                    }
                    alertConditions.AddRange(coloringView.GetAlerts().ToArray());
                    currentPanel.ApplyAlerts(alertConditions);
                }
                // The source is the panel's XML settings, read after the apply above. Matching is
                // by each panel's ToString name. Example: applying from a panel named TRADESPANEL
                // with AllWorkSpace reaches every TRADESPANEL in sync-enabled workspaces.
                if (applyMode != ApplyMode.Current)
                {
                    XmlElement xmlSettings = currentPanel.SettingsWithProperties;
                    var panelList = new List<ApplicationPanel>();
                    // AllGrids looks only inside grid panels, across all workspaces, and takes
                    // each child with the same name.
                    if (applyMode == ApplyMode.AllGrids)
                    {
                        foreach (Workspace workSpaceItem in WorkspaceRegistry.Current2.Workspaces)
                        {
                            foreach (ApplicationPanel panelItem in workSpaceItem.Panels)
                            {
                                if (panelItem.ToString() == "GRIDPANEL")
                                {
                                    foreach (ApplicationPanel panelItem2 in ((GridPanel)panelItem).Panels)
                                    {
                                        if (panelItem2.ToString() == currentPanel.ToString())
                                        {
                                            panelList.Add(panelItem2);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else if (applyMode == ApplyMode.Grid)
                    {
                        // Grid looks only at the siblings inside the current panel's parent grid.
                        // It finds nothing when the panel is not in a grid.
                        var panelGrid = currentPanel.ParentGridInnerPanel;
                        if (panelGrid != null)
                        {
                            foreach (ApplicationPanel panelItem in panelGrid.Panels)
                            {
                                if (panelItem.ToString() == currentPanel.ToString())
                                {
                                    panelList.Add(panelItem);
                                }
                            }
                        }
                    }
                    else
                    {
                        // All and AllWorkSpace (the second restricted to sync-enabled workspaces)
                        // take same-named top-level panels, plus every child of any grid panel
                        // whose first child has the name. A grid whose other children differ is
                        // still added whole.
                        foreach (Workspace workSpaceItem in WorkspaceRegistry.Current2.Workspaces)
                        {
                            if (applyMode != ApplyMode.AllWorkSpace || workSpaceItem.SyncEnabled)
                            {
                                foreach (ApplicationPanel panelItem in workSpaceItem.Panels)
                                {
                                    if (panelItem.ToString() == currentPanel.ToString())
                                    {
                                        panelList.Add(panelItem);
                                    }
                                    if (panelItem.ToString() == "GRIDPANEL")
                                    {
                                        var panelItemGrid = panelItem as GridPanel;
                                        if (panelItemGrid != null && panelItemGrid.Panels.Count > 0 && panelItemGrid.Panels[0].ToString() == currentPanel.ToString())
                                        {
                                            panelList.AddRange(panelItemGrid.Panels);
                                        }
                                    }
                                    // Chart panels with this name are not given the settings; they
                                    // receive them in a sub-setting instead. A TRADESPANEL source
                                    // fills PanelXmlSettings, and a DepthOfMarketPanel source
                                    // fills ChartXmlSettings.
                                    if (panelItem.ToString() == "NAME_TERCERACHART_PANEL")
                                    {
                                        var chartPanel = panelItem as AdvancedChartPanel2;
                                        if (chartPanel != null)
                                        {
                                            if (currentPanel.ToString() == "TRADESPANEL")
                                            {
                                                chartPanel.PanelXmlSettings = currentPanel.XmlSettings;
                                            }
                                            else if (currentPanel is DepthOfMarketPanel)
                                            {
                                                chartPanel.ChartXmlSettings = currentPanel.XmlSettings;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // The current panel is skipped because it already has these settings.
                    // Grid-based targets are redrawn so the copied layout shows at once.
                    for (int i = 0; i < panelList.Count; i++)
                    {
                        if (panelList[i] != currentPanel)
                        {
                            panelList[i].XmlSettings = xmlSettings;
                            if (panelList[i].GridColumnSettings != null)
                            {
                                panelList[i].GridColumnSettings.Redraw();
                                panelList[i].GridColumnSettings.UpdateScrollInfo();
                            }
                        }
                    }
                }
            }
            // After a successful apply the screen is clean again, and Apply stays disabled until
            // the next edit.
            applyButton.Enabled = hasChanges = false;

            Utils.SkipCalculatable = false;
        }

        #region Columns
        /// <summary>
        /// Rebuilds columnsView from the working column list and selects the first row, or the last
        /// one after a custom column was added. isColumnsUpdated makes the selection handler return
        /// early, so selecting inside this rebuild does not change selectedColumns. Exceptions
        /// while filling are swallowed, and the flags are reset afterwards.
        /// </summary>
        void UpdateColumnsList(bool selectLastRow = false)
        {
            if (columns == null) { return; }
            try
            {
                isColumnsUpdated = true;
                columnsView.IsUpdating = true;
                columnsView.ClearRows();
                for (int i = 0; i < columns.Count; i++)
                {
                    TableColumnInfo wc = columns[i];
                    CheckBoxRowItem gRow = new CheckBoxRowItem(wc.HeaderText);
                    gRow.Tag = wc;
                    gRow.Checked = wc.Visible;
                    columnsView.AddItem(gRow);
                    // Columns whose visibility cannot change get a read-only checkbox. Columns
                    // with custom properties also get a remove button in cell 4.
                    SetGridRowAction(gRow.Row, wc.VisibilityCanBeChanged);
                }
                if (selectLastRow)
                {
                    if (columnsView.VisibleRows.Count > 0 && columnsView.VisibleRows[columnsView.VisibleRows.Count - 1].Item != null)
                        columnsView.SelectRow(columnsView.VisibleRows[columnsView.VisibleRows.Count - 1]);
                }
                else if (columnsView.VisibleRows.Count > 0 && columnsView.VisibleRows[0].Item != null)
                {
                    columnsView.SelectRow(columnsView.VisibleRows[0]);
                }
            }
            catch
            {
            }
            finally
            {
                isColumnsUpdated = false;
            }
            columnsView.IsUpdating = false;
            // Recomputes the header checkbox from the rows, so it shows checked only when every
            // row is checked, as decided by QuickTable2.
            columnsView.UpdateHeaderCheckState(columnsView.tableColumns[1]);
        }

        /// <summary>
        /// Cell 4 is the remove button, which SetGridRowAction creates only for columns with custom
        /// properties. Removing the clone from the working list drops that column from what
        /// ColumnsForApply later hands to the panel. Any button click marks the screen dirty.
        /// </summary>
        void columnsView_ItemClicked(GridItem item, int index)
        {
            if (index == 4)
            {
                columns.Remove((TableColumnInfo)((CheckBoxRowItem)item).Tag);
                UpdateColumnsList();
            }
            OnPropChanged(null);
        }

        /// <summary>
        /// Only cell 1 carries a value to store. The column's Visible flag is filled in later from
        /// Checked, by UpdateColumnHeaderText or ColumnsForApply.
        /// </summary>
        void columnsView_ColumnsDisplayOrderChanged(object sender, GridItem item, int index, object value, int comboIndex)
        {
            if (index == 1)
            {
                ((CheckBoxRowItem)item).Checked = (bool)value;
            }
            ((CheckBoxRowItem)item).Row.RefreshAllCells(item);
            OnPropChanged(null);
            columnsView.UpdateHeaderCheckState(columnsView.tableColumns[1]);
        }

        /// <summary>
        /// Collects the columns behind the selected rows. An empty selection becomes null, which
        /// hides the column property editor. Events raised while the table is rebuilding are
        /// ignored.
        /// </summary>
        void columnsView_SelectedItemChanged(object sender, EventArgs e)
        {
            if (isColumnsUpdated) { return; }
            List<TableColumnInfo> curColumns = new List<TableColumnInfo>();
            for (int i = 0; i < columnsView.SelectedItems.Count; i++)
            {
                curColumns.Add((TableColumnInfo)((CheckBoxRowItem)columnsView.SelectedItems[i]).Tag);
            }
            if (curColumns.Count == 0) { curColumns = null; }
            selectedColumns = curColumns;
            base.Update();
        }

        /// <summary>
        /// Assigning a new selection first flushes pending editor values into the old selection,
        /// then clears the dirty flag, and only then swaps and rebuilds. Swapping first would write
        /// the old editor values into the newly selected columns.
        /// </summary>
        List<TableColumnInfo> selectedColumns
        {
            get
            {
                return selectedColumnList;
            }
            set
            {
                UpdateCoumnIdHash();
                isColumnPropertyChanged = false;
                selectedColumnList = value;
                UpdateColumnPropertlyList();
            }
        }

        /// <summary>
        /// With one selected column, its own property list is edited. With several, only properties
        /// present by name in every other selected column, and not of Type 3 there, are kept, taken
        /// from the first column's list. Example: A has {width, color, format}, B has {width,
        /// color}, and color is Type 3 in C, which gives {width}.
        /// </summary>
        void UpdateColumnPropertlyList()
        {
            if (selectedColumnList == null || selectedColumnList.Count == 0)
            {
                columnsPropList = null;
                columnsScrollablePanel.Visible = false;
                return;
            }

            ArrayList curProps = selectedColumnList[0].Properties;
            if (selectedColumnList.Count > 1)
            {
                // собираем номера свойств имеюших тип, одинаковый для всех свойств и имеющих одиннаковый у всех столбцов тип проперти
                var availableProperties = new Dictionary<string, bool>();
                for (int i = 0; i < curProps.Count; i++)
                {
                    availableProperties[((DynProperty)curProps[i]).Name] = true;
                }

                for (int i = 1; i < selectedColumnList.Count; i++)
                {
                    ArrayList properties = selectedColumnList[i].Properties;
                    DynProperty dynProp = null;

                    var expectedRemovedProps = new Dictionary<string, bool>();

                    foreach (var availableProperty in availableProperties)
                    {
                        dynProp = DynProperty.FindProperty(properties, availableProperty.Key);
                        if (dynProp == null || dynProp.Type == 3)
                        {
                            expectedRemovedProps[availableProperty.Key] = true;
                        }
                    }

                    foreach (var expectedRemovedProp in expectedRemovedProps)
                    {
                        availableProperties.Remove(expectedRemovedProp.Key);
                    }
                }

                columnsPropList = new ArrayList();
                for (int i = 0; i < curProps.Count; i++)
                {
                    DynProperty prop = (DynProperty)curProps[i];
                    if (availableProperties.ContainsKey(prop.Name))
                    {
                        columnsPropList.Add(prop);
                    }
                }
            }
            else
            {
                // A single selection edits the column's own list directly. UpdateCoumnIdHash later
                // sends this same list back through callBack.
                columnsPropList = curProps;
            }

            ShowColumnProperties();
        }

        /// <summary>
        /// Fills the column editor panel. Its refresh callback rebuilds the panel from the same
        /// columnsPropList.
        /// </summary>
        void ShowColumnProperties()
        {
            if (selectedColumnList != null && selectedColumnList.Count > 0 && columnsPropList != null)
            {
                ActionDispatcher.FillPanel(columnsScrollablePanel, columnsPropList,
                    () => { ActionDispatcher.RefreshPanel(columnsScrollablePanel, ShowColumnProperties); },
                    OnPropChanged, true, false, true, -1, null, 8, 15);
            }
        }

        /// <summary>
        /// Turns the table order into the column state: each row's index becomes DisplayIndex, and
        /// its check becomes Visible. Example: rows [Price, Symbol] give Price index 0 and Symbol
        /// index 1. Removed custom columns have no row, so they are not returned.
        /// </summary>
        List<TableColumnInfo> ColumnsForApply()
        {
            List<TableColumnInfo> retValue = new List<TableColumnInfo>();
            for (int i = 0; i < columnsView.VisibleRows.Count; i++)
            {
                ((TableColumnInfo)((CheckBoxRowItem)columnsView.VisibleRows[i].Item).Tag).DisplayIndex = i;
                ((TableColumnInfo)((CheckBoxRowItem)columnsView.VisibleRows[i].Item).Tag).Visible = ((CheckBoxRowItem)columnsView.VisibleRows[i].Item).Checked;
                retValue.Add((TableColumnInfo)((CheckBoxRowItem)columnsView.VisibleRows[i].Item).Tag);
            }
            return retValue;
        }

        /// <summary>
        /// Sends the shared editor list into every selected column through callBack, but only while
        /// the dirty flag is set. OnPropChanged sets that flag for any edit on the screen, not only
        /// column edits. Captions are refreshed in every case, because a property edit can change a
        /// header text.
        /// </summary>
        void UpdateCoumnIdHash()
        {
            if (selectedColumnList != null && columnsPropList != null && isColumnPropertyChanged)
            {
                for (int i = 0; i < selectedColumnList.Count; i++)
                {
                    selectedColumnList[i].callBack(columnsPropList);
                }
            }
            UpdateColumnHeaderText();
        }

        /// <summary>
        /// Copies each column's header text to its row caption and each row's check into the
        /// column's Visible flag, then redraws. Errors during this are swallowed.
        /// </summary>
        void UpdateColumnHeaderText()
        {
            try
            {
                for (int i = 0; i < columnsView.VisibleRows.Count; i++)
                {
                    if (((CheckBoxRowItem)columnsView.VisibleRows[i].Item).Tag is TableColumnInfo)
                    {
                        ((CheckBoxRowItem)columnsView.VisibleRows[i].Item).Caption = ((TableColumnInfo)((CheckBoxRowItem)columnsView.VisibleRows[i].Item).Tag).HeaderText;
                        ((TableColumnInfo)((CheckBoxRowItem)columnsView.VisibleRows[i].Item).Tag).Visible = ((CheckBoxRowItem)columnsView.VisibleRows[i].Item).Checked;
                    }
                }

                columnsView.Redraw();
                columnsView.UpdateScrollInfo();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Asks the panel's grid settings for a new custom column, names it "Custom", appends it to
        /// the working list and rebuilds the table with the new last row selected. Failures are
        /// logged and the screen stays unchanged. The button is shown only when GridColumnSettings
        /// is set.
        /// </summary>
        void addCustomColumnLink_LinkClicked(object sender, EventArgs e)
        {
            TableColumn wcfr = null;
            try
            {
                wcfr = currentPanel.GridColumnSettings.CreateCustomColumn(ColumnKind.Custom);
                wcfr.HeaderText = "Custom";
                columns.Add((TableColumnInfo)wcfr);
                UpdateColumnsList(true);
                OnPropChanged(null);
            }
            catch (Exception exc)
            {
                Utils.Logger(exc, "ColumnsManagerScreen::addCustomColumnLink_LinkClicked");
            }
        }

        /// <summary>
        /// The new order is read only later by ColumnsForApply, so a reorder just marks the screen
        /// dirty.
        /// </summary>
        void columnsView_RowsReordered(object sender, EventArgs e)
        {
            OnPropChanged(null);
        }
        #endregion

        #region Rows
        /// <summary>
        /// Fills rowsView with a fresh RowPropertyClass for each wrapper row whose group key is not
        /// hidden, so edits stay off the panel until apply. Grouping is off (GroupLevel -1) while
        /// the rows are added and sorted, then back at level 0 with groups rebuilt. The first row
        /// is selected when nothing is selected.
        /// </summary>
        void InitRowsTable()
        {
            rowsView.IsUpdating = true;
            rowsView.GroupLevel = -1;
            rowsView.ClearRows();
            if (rowsProperties != null)
            {
                foreach (KeyValuePair<string, RowPropertyClass> row in rowsProperties)
                {
                    if (!Localizer.IsHidden(row.Value.Group))
                    {
                        CheckBoxRowItem gRow = new CheckBoxRowItem(Localizer.GetString(row.Value.LocalizationKey));
                        // Code carries the group key. It drives the grouping, and
                        // columnsView_GetTransformGroup turns it into header text.
                        gRow.Code = row.Value.group;
                        RowPropertyClass rClass = new RowPropertyClass();
                        rClass.Apply(row.Value);
                        rClass.Id = row.Value.Id;
                        rClass.LocalizationKey = row.Value.LocalizationKey;
                        gRow.Tag = rClass;
                        gRow.Checked = row.Value.visible;
                        gRow.SortIndex = row.Value.SortIndex;
                        rowsView.AddItem(gRow);
                        SetGridRowAction(gRow.Row);
                    }
                }
                // Sorting by each row's stored SortIndex restores the saved row order before the
                // groups are built.
                rowsView.ManualSort = true;
                rowsView.ApplySort(null);
            }
            rowsView.GroupLevel = 0;
            rowsView.RebuildGroups(null);
            if (rowsView.SelectedRows.Count == 0 && rowsView.VisibleRows.Count > 0)
            {
                SelectRowHardCode();
            }
            rowsView.IsUpdating = false;
            rowsView.UpdateHeaderCheckState(rowsView.tableColumns[1]);
        }

        /// <summary>
        /// With grouping, the first visible row is a group header (TopLevelRow). It is expanded and
        /// index 1, its first child, is selected. This expects at least one visible child after it.
        /// Without grouping, row 0 is selected.
        /// </summary>
        void SelectRowHardCode()
        {
            var presetTable = rowsView.VisibleRows[0] as TopLevelRow;
            if (presetTable != null)
            {
                presetTable.ToggleExpanded();
                SelectRow(1);
            }
            else
            {
                SelectRow();
            }
        }

        /// <summary>
        /// Selects the visible row at the given index. The index must be within VisibleRows.
        /// </summary>
        void SelectRow(int index = 0)
        {
            var row = rowsView.VisibleRows[index];
            if (row != null)
            {
                rowsView.SelectRow(row);
            }
        }

        /// <summary>
        /// After a drag, each row's SortIndex is renumbered to its visible position, and a row's
        /// cells are refreshed only when its number changed. The re-sort then keeps the dragged
        /// order. Example: moving the third row to the top sets it to 0 and shifts the other two to
        /// 1 and 2.
        /// </summary>
        void rowsView_RowsReordered(object sender, EventArgs e)
        {
            OnPropChanged(null);
            for (int i = 0; i < rowsView.VisibleRows.Count; i++)
            {
                if (rowsView.VisibleRows[i].Item != null && ((CheckBoxRowItem)rowsView.VisibleRows[i].Item).SortIndex != i)
                {
                    ((CheckBoxRowItem)rowsView.VisibleRows[i].Item).SortIndex = i;
                    rowsView.VisibleRows[i].RefreshAllCells(rowsView.VisibleRows[i].Item);
                }
            }
            rowsView.ApplySort(null);
        }

        /// <summary>
        /// Unlike the columns view, the check is stored both on the item and on the row's
        /// RowPropertyClass.visible, so the applied row dictionary carries the new visibility
        /// directly.
        /// </summary>
        void rowsView_ColumnsDisplayOrderChanged(object sender, GridItem item, int index, object value, int comboIndex)
        {
            if (index == 1)
            {
                ((CheckBoxRowItem)item).Checked = (bool)value;
                if (((CheckBoxRowItem)item).Tag is RowPropertyClass)
                {
                    ((RowPropertyClass)((CheckBoxRowItem)item).Tag).visible = (bool)value;
                }
            }
            ((CheckBoxRowItem)item).Row.RefreshAllCells(item);
            OnPropChanged(null);
            rowsView.UpdateHeaderCheckState(rowsView.tableColumns[1]);
        }

        /// <summary>
        /// Flushes the editor into the old selection before storing the new one and clearing the
        /// dirty flag. The same order as selectedColumns, and for the same reason.
        /// </summary>
        void rowsView_SelectedItemChanged(object sender, EventArgs e)
        {
            UpdateRowWrapperData();
            selectedRows = rowsView.SelectedRows;
            isRowPropertyChanged = false;
            UpdateRowPropertlyList();
            base.Update();
        }

        /// <summary>
        /// Shows the properties of the first selected row only, in a new ArrayList. With no wrapper
        /// rows, the editor panel is hidden.
        /// </summary>
        void UpdateRowPropertlyList()
        {
            if (rowsProperties == null || rowsProperties.Count == 0)
            {
                rowsPropList = null;
                rowsScrollablePanel.Visible = false;
                return;
            }
            ArrayList curProps = new ArrayList();
            if (rowsView.SelectedRows.Count > 0 && rowsView.SelectedRows[0].Item != null)
            {
                foreach (DynProperty prop in ((RowPropertyClass)((CheckBoxRowItem)rowsView.SelectedRows[0].Item).Tag).Properties)
                {
                    curProps.Add(prop);
                }
            }
            rowsPropList = curProps;
            UpdateRowPropertyListAll();
        }

        void UpdateRowPropertyListAll()
        {
            // Workind with properties ignored because work only whit one row
            if (rowsProperties != null && rowsProperties.Count != 0 && rowsPropList != null)
            {
                ActionDispatcher.FillPanel(rowsScrollablePanel, rowsPropList,
                    () => { ActionDispatcher.RefreshPanel(rowsScrollablePanel, UpdateRowPropertyListAll); },
                    OnPropChanged, true, false, true, -1, null, 8, 15);
            }
        }

        /// <summary>
        /// Writes the editor list back into each row of the previous selection through callBack,
        /// only after an edit. rowsView is single-select, so at most one row is affected.
        /// Exceptions, such as a row without a RowPropertyClass tag, are swallowed.
        /// </summary>
        void UpdateRowWrapperData()
        {
            // save props for all rows
            try
            {
                if (rowsProperties != null && rowsPropList != null && selectedRows != null && isRowPropertyChanged)
                {
                    // apply on alreay selected
                    foreach (TreeRow item in selectedRows)
                    {
                        if (item.Item != null)
                        {
                            RowPropertyClass rowPropertyClass = ((CheckBoxRowItem)item.Item).Tag as RowPropertyClass;
                            rowPropertyClass.callBack(rowsPropList);
                            ((CheckBoxRowItem)item.Item).Tag = rowPropertyClass;
                        }
                    }
                }
            }
            catch
            {
            }
        }
        #endregion

        #region Alerts
        /// <summary>
        /// New alerts start enabled, with one condition group holding one fresh condition and no
        /// actions. The user adds actions through actionList.
        /// </summary>
        Alert AlertsView_CreateAlert()
        {
            Alert alert = new ConditionalAlert();
            alert.Name = Localizer.GetString("property.Alert.Name");
            alert.IsColoring = false;
            alert.Enabled = true;
            ConditionGroup group = new ConditionGroup();
            group.Conditions.Add(alert.CreateConditionInstance());
            alert.ConditionGroups.Add(group);
            return alert;
        }

        /// <summary>
        /// Loads the cloned ordinary alerts. Nothing happens for panels without a grid, where
        /// alertItems is null.
        /// </summary>
        void InitAlertsTable()
        {
            if (alertItems == null)
            {
                return;
            }
            alertList.LoadItems(alertItems);
        }

        /// <summary>
        /// Supplies the current alert list when the footer asks for it.
        /// </summary>
        List<Alert> AlertsView_RowsForApply()
        {
            return alertList.GetAlerts();
        }

        /// <summary>
        /// Points the three editors at the selected alert and hides them when nothing is selected.
        /// The list is 200 wide beside the editors when it has alerts, and it widens to 637, over
        /// the editor area, when empty so its empty-table text has room.
        /// </summary>
        void AlertsView_SelectedItemChanged(object sender, EventArgs e)
        {
            Alert alert = alertList.Selected;
            actionList.LoadAlerts(alert);
            alertFooter.LoadAlert(alert);
            conditionList.LoadAlert(alert, currentPanel);
            actionList.Visible = alert != null;
            alertFooter.Visible = alert != null;
            conditionList.Visible = alert != null;
            if (alertList.GetAlerts().Count != 0)
            {
                alertList.Width = 200;
                return;
            }
            alertList.Width = 637;
        }
        #endregion

        #region Coloring
        /// <summary>
        /// Coloring items are enabled IsColoring alerts with one condition, and a ColorizeRowAction
        /// as the first action, given the current column options.
        /// </summary>
        Alert coloringView_CreateItem()
        {
            ConditionalAlert alert = new ConditionalAlert();
            alert.Name = Localizer.GetString("property.ColoringAlert.Name");
            alert.IsColoring = true;
            alert.Enabled = true;
            ConditionGroup group = new ConditionGroup();
            group.Conditions.Add(alert.CreateConditionInstance());
            alert.ConditionGroups.Add(group);
            ColorizeRowAction action = new ColorizeRowAction(alert);
            action.Columns = coloringConditionsView.ValueOptions;
            alert.Actions.Add(action);
            return alert;
        }

        /// <summary>
        /// Loads the cloned coloring alerts. Nothing happens when coloringItems is null.
        /// </summary>
        void InitColoringTable()
        {
            if (coloringItems == null)
            {
                return;
            }
            coloringView.LoadItems(coloringItems);
        }

        /// <summary>
        /// Writes the old coloring editor back, then makes sure the new selection's first action is
        /// a ColorizeRowAction, inserting one if needed. UpdateColoringFromEditor relies on that
        /// position. The "enable" property is removed from the list before it is shown. Widths
        /// switch between 200 and 637 as in the alerts tab.
        /// </summary>
        void coloringView_SelectedItemChanged(object sender, EventArgs e)
        {
            UpdateColoringFromEditor();
            selectedColoring = coloringView.Selected;
            if (selectedColoring != null)
            {
                ArrayList properties = null;
                if (selectedColoring.Actions.Count > 0 && selectedColoring.Actions[0] is ColorizeRowAction)
                {
                    ((ColorizeRowAction)selectedColoring.Actions[0]).Columns = coloringConditionsView.ValueOptions;
                    properties = selectedColoring.Actions[0].Properties;
                }
                else
                {
                    selectedColoring.Actions.Insert(0, new ColorizeRowAction(selectedColoring));
                    ((ColorizeRowAction)selectedColoring.Actions[0]).Columns = coloringConditionsView.ValueOptions;
                    properties = selectedColoring.Actions[0].Properties;
                }
                DynProperty.RemoveProperty(properties, "enable");
                coloringActionProperties = properties;
                ActionDispatcher.FillPanel(coloringScrollablePanel, properties, null, OnPropChanged, true, false, true, -1, null, 8, 15);
            }
            else
            {
                coloringActionProperties = null;
            }

            coloringConditionsView.LoadAlert(selectedColoring, currentPanel);
            coloringScrollablePanel.Visible = selectedColoring != null;
            coloringConditionsView.Visible = selectedColoring != null;
            if (coloringView.GetAlerts().Count != 0)
            {
                coloringView.Width = 200;
                return;
            }
            coloringView.Width = 637;
        }

        /// <summary>
        /// Sends the edited action properties back into the selected coloring's first action. The
        /// selection handler guarantees that Actions[0] exists whenever selectedColoring is set.
        /// </summary>
        void UpdateColoringFromEditor()
        {
            if (selectedColoring != null && selectedColoring.Actions[0] is ColorizeRowAction && coloringActionProperties != null)
            {
                selectedColoring.Actions[0].callBack(coloringActionProperties);
            }
        }
        #endregion

        /// <summary>
        /// Undoes the constructor's timer subscription with the same NeedSimpleButtons test and
        /// detaches from the panel, then disposes the designer container when disposing.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (Utils.NeedSimpleButtons)
            {
                if (AppState.MainWindow != null)
                    AppState.MainWindow.GuiTimerTick6Elapsed -= rowsView_RowActionAndSelect;
            }
            else
                MainForm.Instance.GuiTimerTick6Elapsed -= rowsView_RowActionAndSelect;
            columnSettings = null;
            if (currentPanel != null)
            {
                currentPanel.FormClosed -= panel_FormClosed;
                currentPanel = null;
            }
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Configures the check cell of a table row and makes it read-only when visibility cannot
        /// change. For columns with custom properties it adds the remove button in cell 4, whose
        /// icons come from the palette; ThemeChanged calls this again to reload them. The
        /// ButtonFlags values are passed through unchanged.
        /// </summary>
        private void SetGridRowAction(TreeRow row, bool visibilityCanBeChanged = true)
        {
            row.Cells[1].ChangesActionSupported = false;
            row.Cells[1].Format = new CellFormat();
            row.Cells[1].Format.ButtonFlags = 4;
            row.Cells[1].Editable = visibilityCanBeChanged;
            if (((CheckBoxRowItem)row.Item).Tag is TableColumn && ((TableColumn)((CheckBoxRowItem)row.Item).Tag).hasCustomProperties)
            {
                row.Cells[4].Format = new CellFormat();
                row.Cells[4].Format.ButtonFlags = 174;
                row.Cells[4].ChangesActionSupported = false;
                row.Cells[4].Format.DefaultImage = ThemeManager.Current2().ThemePalette.GetBitmap("common_icons.16x16_icon_remove_default.png", false);
                row.Cells[4].Format.HoverImage = ThemeManager.Current2().ThemePalette.GetBitmap("common_icons.16x16_icon_remove_hover.png", false);
            }
        }

        /// <summary>
        /// Rebuilds the editor of the tab just shown, so each tab reflects the current selection.
        /// The Coloring rows and Alerts tabs are refreshed by their own selection events.
        /// </summary>
        private void tabStripControlSelectedIndexChanged(TabChangedEventArgs ev)
        {
            if (tabStrip.SelectedTabItem == propertiesTabItem)
            {
                UpdatePropertiesList();
            }
            else if (tabStrip.SelectedTabItem == columnsTabItem)
            {
                UpdateColumnPropertlyList();
            }
            else if (tabStrip.SelectedTabItem == rowsTabItem)
            {
                UpdateRowPropertlyList();
            }
        }

        // configurate panel
        public static void ShowForPanel(ApplicationPanel panel, DefaultPage defaultpage = DefaultPage.Default)
        {
            #region try to find and focus already opened panel
            // A screen already open for the panel is reused and switched to the requested page.
            // FindOpenScreen reports canceled when a stale screen refused to close, and then no
            // second screen is opened.
            bool canceled;
            var win = FindOpenScreen(panel, out canceled);
            if (canceled) return;
            if (win != null)
            {
                ((PanelSettingsScreen)win).SelectInnerPage(defaultpage);
                win.Activate();
                win.BringToFront();
                return;
            }
            #endregion
            var form = new PanelSettingsScreen();
            form.Init(panel, defaultpage);
            // Save layout is hidden only for common panels whose layout is not committed and that
            // sit outside a grid.
            form.SaveLayoutVisible = !panel.CommonPanel || panel.IsLayoutCommitted || panel.ParentGridInnerPanel != null;
            // A detached panel owns the shown form directly. Otherwise Show gets no owner argument
            // and the Owner chosen in Init applies.
            form.Show(panel != null && panel.IsDetached ? panel : null);
        }

        /// <summary>
        /// Looks for a screen editing this panel. If it still holds the panel's current
        /// GridColumnSettings object, it is returned for reuse; otherwise it is closed. If its
        /// OnClosed did not run, the close was cancelled and cancel is set. The search stops at the
        /// first match.
        /// </summary>
        public static Form FindOpenScreen(ApplicationPanel panel, out bool cancel)
        {
            cancel = false;
            Form result = null;
            for (int i = 0; i < Application.OpenForms.Count; i++)
            {
                var screen = Application.OpenForms[i] as PanelSettingsScreen;
                if (screen != null && screen.currentPanel == panel)
                {
                    if (ReferenceEquals(panel.GridColumnSettings, screen.columnSettings))
                    {
                        result = Application.OpenForms[i];
                        break;
                    }
                    screen.Close();
                    if (!screen.closed)
                    {
                        cancel = true;
                    }
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Switches to the tab or category for the requested page. Default selects the first
        /// visible category, and Filters selects the fourth row, which depends on the AddItem order
        /// in the constructor. The other pages go through SelectCategory by key. Any unlisted page
        /// changes nothing.
        /// </summary>
        void SelectInnerPage(DefaultPage defaultpage)
        {
            switch (defaultpage)
            {
                case DefaultPage.Alerts:
                    tabStrip.SelectedTabItem = alertsTabItem;
                    return;
                case DefaultPage.Default:
                    tabStrip.SelectedTabItem = propertiesTabItem;
                    categoriesView.ClearSelection();
                    foreach (TreeRow row in categoriesView.VisibleRows)
                    {
                        if (row.Visible)
                        {
                            categoriesView.SelectRow(row);
                            break;
                        }
                    }
                    categoriesView.EnsureSelectionVisible();
                    categoriesView.UpdateScrollBars();
                    return;
                case DefaultPage.Filters:
                    tabStrip.SelectedTabItem = propertiesTabItem;
                    categoriesView.ClearSelection();
                    categoriesView.SelectRow(categoriesView.VisibleRows[3]);
                    categoriesView.EnsureSelectionVisible();
                    categoriesView.UpdateScrollBars();
                    return;
                case DefaultPage.DataBox:
                    SelectCategory("property.Data Box");
                    return;
                case DefaultPage.Volume:
                    SelectCategory("property.Volume");
                    return;
                case DefaultPage.AllPrice:
                    SelectCategory("property.AllPrice");
                    return;
                case DefaultPage.VolumeProfile:
                    SelectCategory("property.VolumeProfile");
                    return;
                case DefaultPage.BarStatistics:
                    SelectCategory("property.BarStatistics");
                    return;
                case DefaultPage.Sesonality:
                    SelectCategory("property.Sesonality");
                    return;
                case DefaultPage.ChartTSGroup:
                    SelectCategory("property.ChartTSGroup");
                    return;
                case DefaultPage.BarPattern:
                    SelectCategory("property.BarPattern");
                    return;
                case DefaultPage.OptionsAnalyzer:
                    SelectCategory("property.Options analyzer");
                    return;
                case DefaultPage.InfoWindow:
                    SelectCategory("property.Info Window");
                    return;
                case DefaultPage.VWAP:
                    SelectCategory("property.VWAP");
                    return;
                case DefaultPage.VolumeDots:
                    SelectCategory("property.VolumeDots");
                    return;
                case DefaultPage.VisualTrading:
                    SelectCategory("property.Visual Trading");
                    return;
                default:
                    return;
            }
        }

        /// <summary>
        /// Opens the General tab on the category row with the given key. If no row has that key,
        /// null is passed to SelectRow.
        /// </summary>
        void SelectCategory(string key)
        {
            tabStrip.SelectedTabItem = propertiesTabItem;
            categoriesView.ClearSelection();
            categoriesView.SelectRow(categoriesView.VisibleRows.FirstOrDefault(x => ((PropertyItem)x.Item).Key == key));
            categoriesView.EnsureSelectionVisible();
            categoriesView.UpdateScrollBars();
        }

        /// <summary>
        /// Reapplies the palette to the form, the panels, the editors and the tables. The top
        /// border is recolored only when it is already non-empty, so the hidden-strip state set by
        /// TabStripVisible survives. Column rows are reconfigured so the remove icons come from the
        /// new palette.
        /// </summary>
        public void ThemeChanged()
        {
            BackColor = addCustomColumnButton.BackColor = mainPanel.BackColor = columnsPanel.BackColor = rowsPanel.BackColor = panelsPanel.BackColor = tabStrip.BackColor = ThemeManager.Current2().ThemePalette.Window_BackgroundColor;

            coloringScrollablePanel.SetBackColor(ThemeManager.Current2().ThemePalette.ContentBackGroundColor);
            categoryScrollablePanel.SetBackColor(ThemeManager.Current2().ThemePalette.ContentBackGroundColor);
            rowsScrollablePanel.SetBackColor(ThemeManager.Current2().ThemePalette.ContentBackGroundColor);
            columnsScrollablePanel.SetBackColor(ThemeManager.Current2().ThemePalette.ContentBackGroundColor);

            ThemeManager.RefreshControls(columnsPanel);
            ThemeManager.RefreshControls(rowsPanel);
            ThemeManager.RefreshControls(categoryScrollablePanel);
            ThemeManager.RefreshControls(coloringPanel);
            tabStrip.ThemeChanged();

            addCustomColumnButton.Image = (Image)ThemeManager.Current2().ThemePalette.GetBitmap("common_icons.16x16_icon_add.png", false);
            mainPanel.LeftBorder.SetColor(ThemeManager.Current2().ThemePalette.TabFrameOuterBorder);
            mainPanel.RightBorder.SetColor(ThemeManager.Current2().ThemePalette.TabFrameOuterBorder);
            mainPanel.BottomBorder.SetColor(ThemeManager.Current2().ThemePalette.TabFrameOuterBorder);
            var currColor = mainPanel.TopBorder.GetColor();
            if (!currColor.IsEmpty) mainPanel.TopBorder.SetColor(ThemeManager.Current2().ThemePalette.TabFrameOuterBorder);
            if (alertList != null) alertList.ThemeChanged();
            if (actionList != null) actionList.ThemeChanged();
            if (alertFooter != null) alertFooter.RefreshTheme();
            if (conditionList != null) conditionList.ThemeChanged();
            if (filterConditionList != null) filterConditionList.ThemeChanged();
            if (coloringConditionsView != null) coloringConditionsView.ThemeChanged();
            if (coloringView != null) coloringView.ThemeChanged();
            if (columnsView != null)
            {
                columnsView.ThemeChanged();
                columnsView.RowBackColor = ThemeManager.Current2().ThemePalette.TableRowBackColor;
                columnsView.RowColor = ThemeManager.Current2().ThemePalette.TableRowBackColor;
                foreach (TreeRow tRow in columnsView.VisibleRows)
                {
                    var columnInfo = ((CheckBoxRowItem)tRow.Item).Tag as TableColumnInfo;
                    SetGridRowAction(tRow, columnInfo == null || columnInfo.VisibilityCanBeChanged);
                }
            }
            if (rowsView != null)
            {
                rowsView.ThemeChanged();
                rowsView.RowBackColor = ThemeManager.Current2().ThemePalette.TableRowBackColor;
                rowsView.RowColor = ThemeManager.Current2().ThemePalette.TableRowBackColor;
            }
            if (categoriesView != null)
            {
                categoriesView.ThemeChanged();
                categoriesView.RowBackColor = ThemeManager.Current2().ThemePalette.ContentBackGroundColor;
                categoriesView.RowColor = ThemeManager.Current2().ThemePalette.ContentBackGroundColor;
                categoriesView.TableBackColor = ThemeManager.Current2().ThemePalette.ContentBackGroundColor;
                categoriesView.CategoryColor = ThemeManager.Current2().ThemePalette.TableSettingsCategoriesColor;
            }
        }

        /// <summary>
        /// The single change sink for every editor. It ignores its argument and marks columns, rows
        /// and the whole screen dirty at once.
        /// </summary>
        void OnPropChanged(DynProperty prop)
        {
            isRowPropertyChanged = isColumnPropertyChanged = true;
            applyButton.Enabled = hasChanges = true;
        }

        /// <summary>
        /// Setting closed here is how FindOpenScreen tells whether Close went through.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            ThemeManager.Current2().Unsubscribe(ThemeChanged);
            MainForm.Instance.GuiTimerTick6Elapsed -= rowsView_RowActionAndSelect;
            closed = true;
            base.OnClosed(e);
        }

        /// <summary>
        /// A plain click applies to the current panel only.
        /// </summary>
        void applyButton_Click(object sender, EventArgs e)
        {
            ApplyProperties(ApplyMode.Current);
        }

        /// <summary>
        /// Applies in the scope stored in the clicked menu item's Tag. Senders without an ApplyMode
        /// tag are ignored.
        /// </summary>
        void applyToActionClickAction(object sender, EventArgs e)
        {
            if (sender is ToolStripMenuItem && ((ToolStripMenuItem)sender).Tag is ApplyMode)
            {
                ApplyProperties((ApplyMode)((ToolStripMenuItem)sender).Tag);
            }
        }

        /// <summary>
        /// Clicking the form background moves focus from the editors to the main panel.
        /// </summary>
        protected override void OnMouseClick(MouseEventArgs e)
        {
            mainPanel.Focus();
            base.OnMouseClick(e);
        }

        /// <summary>
        /// The stored default is read from the panel, so unapplied edits are included only when the
        /// user answers Yes. The panel supplies two templates through GetXmlSettingsTemplate, with
        /// true and then false as the first argument, and both are stored under the panel's name.
        /// </summary>
        void SaveAsDefaultMenuItem_OnClick(object sender, EventArgs e)
        {
            if (hasChanges && AdvancedMessageBox.ShowWithOptions(Localizer.GetString(@"screen.SaveLayoutScreen.Message.ApplyChanges"), Localizer.GetString(@"screen.SaveLayoutScreen.Message.ApplyChanges.Title"), MessageBoxButtons.YesNo, AdvancedMessageBoxIcon.Question, true, this, null, true) == DialogResult.Yes)
            {
                ApplyProperties(ApplyMode.Current);
            }
            LayoutStore.Instance.SetNewLayoutDefault(currentPanel.ToString(), currentPanel.GetXmlSettingsTemplate(true, true), currentPanel.GetXmlSettingsTemplate(false, true));
        }

        /// <summary>
        /// Resets to the stored default layout. ResetToFactory(true) resets to the factory layout
        /// instead.
        /// </summary>
        void ResetToDefaultMenuItem_OnClick(object sender, EventArgs e)
        {
            ResetToFactory(false);
        }

        void ResetToFactoryMenuItem_OnClick(object sender, EventArgs e)
        {
            ResetToFactory(true);
        }

        /// <summary>
        /// Applies the common template, then the local one, each taken from the layout store with
        /// the panel's built-in XML as fallback. Init then reloads the screen, discarding any
        /// unapplied edits and disabling Apply.
        /// </summary>
        void ResetToFactory(bool isFactory)
        {
            var commonXmlElement = GetXmlElement(true, isFactory);
            SetXmlSettingsTemplateByNameElement(commonXmlElement);
            var localXmlElement = GetXmlElement(false, isFactory);
            SetXmlSettingsTemplateByNameElement(localXmlElement);
            UpdateSettingsScreenAfterChangeXmlSettingTemplate();
        }

        /// <summary>
        /// Asks the layout store for the common or local layout, factory or default. When the store
        /// has none, it falls back to the panel's DefaultCommonSettingsXml or DefaultSettingsXml,
        /// which may itself be null.
        /// </summary>
        private XmlElement GetXmlElement(bool isCommon, bool isFactory)
        {
            var localXmlElement = isCommon
                ? LayoutStore.Instance.GetLayoutFactoryOrDefaultCommon(currentPanel.ToString(), isFactory)
                : LayoutStore.Instance.GetLayoutFactoryOrDefaultLocal(currentPanel.ToString(), isFactory);
            if (localXmlElement != null)
                return localXmlElement;
            return isCommon ? currentPanel.DefaultCommonSettingsXml : currentPanel.DefaultSettingsXml;
        }

        /// <summary>
        /// A null element is skipped, so a missing template leaves that part of the panel
        /// unchanged.
        /// </summary>
        private void SetXmlSettingsTemplateByNameElement(XmlElement xmlElement)
        {
            if (xmlElement != null)
                currentPanel.SetXmlSettingsTemplate(xmlElement);
        }

        /// <summary>
        /// Re-runs Init with the default page so the editors show the settings just loaded.
        /// </summary>
        private void UpdateSettingsScreenAfterChangeXmlSettingTemplate()
        {
            if (currentPanel != null)
            {
                Init(currentPanel);
            }
        }

        /// <summary>
        /// Designer layout. The five content panels fill mainPanel, and each starts hidden until
        /// its tab shows it. The bottom bar (35 px) holds Save layout and Apply. mainPanel is added
        /// before tabStrip and buttomPanel; WinForms docks later-added controls first, so the Fill
        /// panel takes the space left between the top strip and the bottom bar. Colors set here are
        /// replaced by ThemeChanged.
        /// </summary>
        private void InitializeComponent()
        {
            tabStrip = new AdvancedTabStrip();
            mainPanel = new AdvancedPanel();
            buttomPanel = new AdvancedPanel();
            coloringPanel = new Panel();
            coloringScrollablePanel = new ScrollablePanel();
            columnsPanel = new Panel();
            addCustomColumnButton = new AdvancedButton();
            columnsScrollablePanel = new ScrollablePanel();
            rowsPanel = new Panel();
            rowsScrollablePanel = new ScrollablePanel();
            panelsPanel = new Panel();
            categoryScrollablePanel = new ScrollablePanel();
            alertsPanel = new Panel();
            applyButton = new AdvancedButton();
            saveLayoutButton = new AdvancedButton();
            mainPanel.SuspendLayout();
            buttomPanel.SuspendLayout();
            coloringPanel.SuspendLayout();
            coloringScrollablePanel.SuspendLayout();
            columnsPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)addCustomColumnButton).BeginInit();
            columnsScrollablePanel.SuspendLayout();
            rowsPanel.SuspendLayout();
            rowsScrollablePanel.SuspendLayout();
            panelsPanel.SuspendLayout();
            categoryScrollablePanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)applyButton).BeginInit();
            ((System.ComponentModel.ISupportInitialize)saveLayoutButton).BeginInit();
            SuspendLayout();
            //
            // tabStrip
            //
            tabStrip.BackColor = Color.Blue;
            tabStrip.ForeColor = Color.FromArgb(119, 119, 119);
            tabStrip.Dock = DockStyle.Top;
            tabStrip.Height = 25;
            tabStrip.Name = "tabStrip";
            tabStrip.SelectedTabIndex = -1;
            tabStrip.SelectedTabItem = null;
            tabStrip.ShowTooltips = false;
            tabStrip.TabIndex = 0;
            tabStrip.AdvancedTabStripStyle = AdvancedTabStripStyle.Default;
            tabStrip.Text = "advancedTabStrip1";
            //
            // mainPanel
            //
            mainPanel.Padding = new Padding(6, 5, 6, 5);
            mainPanel.Dock = DockStyle.Fill;
            mainPanel.Controls.Add(coloringPanel);
            mainPanel.Controls.Add(columnsPanel);
            mainPanel.Controls.Add(rowsPanel);
            mainPanel.Controls.Add(panelsPanel);
            mainPanel.Controls.Add(alertsPanel);
            mainPanel.Name = "mainPanel";
            mainPanel.TabIndex = 1;
            //
            // coloringPanel
            //
            coloringPanel.Controls.Add(coloringScrollablePanel);
            coloringPanel.Dock = DockStyle.Fill;
            coloringPanel.Name = "coloringPanel";
            coloringPanel.TabIndex = 9;
            coloringPanel.Visible = false;
            //
            // coloringScrollablePanel
            //
            coloringScrollablePanel.AutoScroll = true;
            coloringScrollablePanel.Location = new Point(204, 250);
            coloringScrollablePanel.Name = "coloringScrollablePanel";
            coloringScrollablePanel.Size = new Size(433, 280);
            coloringScrollablePanel.TabIndex = 6;
            //
            // columnsPanel
            //
            columnsPanel.Controls.Add(addCustomColumnButton);
            columnsPanel.Controls.Add(columnsScrollablePanel);
            columnsPanel.Name = "columnsPanel";
            columnsPanel.Dock = DockStyle.Fill;
            columnsPanel.TabIndex = 0;
            columnsPanel.Visible = false;
            //
            // addCustomColumnButton
            //
            addCustomColumnButton.BackColor = SystemColors.ActiveCaption;
            addCustomColumnButton.Checked = false;
            addCustomColumnButton.DialogResult = DialogResult.None;
            addCustomColumnButton.Image = null;
            addCustomColumnButton.ImageAlign = ContentAlignment.MiddleLeft;
            addCustomColumnButton.LinkArea = new LinkArea(0, 0);
            addCustomColumnButton.Location = new Point(0, 0);
            addCustomColumnButton.MinimumDropDownSize = new Size(0, 0);
            addCustomColumnButton.Name = "addCustomColumnButton";
            addCustomColumnButton.Size = new Size(45, 21);
            addCustomColumnButton.TabIndex = 6;
            addCustomColumnButton.AdvancedButtonStyle = AdvancedButtonStyle.Default;
            addCustomColumnButton.Text = "+";
            addCustomColumnButton.Tooltip = null;
            addCustomColumnButton.Click += addCustomColumnLink_LinkClicked;
            //
            // columnsScrollablePanel
            //
            columnsScrollablePanel.AutoScroll = true;
            columnsScrollablePanel.Location = new Point(204, 0);
            columnsScrollablePanel.Name = "columnsScrollablePanel";
            columnsScrollablePanel.Size = new Size(433, 509);
            columnsScrollablePanel.TabIndex = 5;
            //
            // rowsPanel
            //
            rowsPanel.Controls.Add(rowsScrollablePanel);
            rowsPanel.Name = "rowsPanel";
            rowsPanel.Dock = DockStyle.Fill;
            rowsPanel.TabIndex = 7;
            rowsPanel.Visible = false;
            //
            // rowsScrollablePanel
            //
            rowsScrollablePanel.AutoScroll = true;
            rowsScrollablePanel.Location = new Point(204, 0);
            rowsScrollablePanel.Name = "rowsScrollablePanel";
            rowsScrollablePanel.Size = new Size(433, 509);
            rowsScrollablePanel.TabIndex = 5;
            //
            // panelsPanel
            //
            panelsPanel.Controls.Add(categoryScrollablePanel);
            panelsPanel.Name = "panelsPanel";
            panelsPanel.Dock = DockStyle.Fill;
            panelsPanel.TabIndex = 1;
            panelsPanel.Visible = false;
            //
            // categoryScrollablePanel
            //
            categoryScrollablePanel.AutoScroll = true;
            categoryScrollablePanel.Dock = DockStyle.Right;
            categoryScrollablePanel.Width = 433;
            categoryScrollablePanel.Name = "categoryScrollablePanel";
            categoryScrollablePanel.TabIndex = 6;
            //
            // alertsPanel
            //
            alertsPanel.Name = "alertsPanel";
            alertsPanel.Dock = DockStyle.Fill;
            alertsPanel.TabIndex = 8;
            alertsPanel.Visible = false;
            //
            // applyButton
            //
            applyButton.Checked = false;
            applyButton.DialogResult = DialogResult.None;
            applyButton.Image = null;
            applyButton.ImageAlign = ContentAlignment.MiddleLeft;
            applyButton.LinkArea = new LinkArea(0, 0);
            applyButton.Location = new Point(544, 7);
            applyButton.MinimumDropDownSize = new Size(0, 0);
            applyButton.Name = "applyButton";
            applyButton.Size = new Size(98, 26);
            applyButton.TabIndex = 2;
            applyButton.AdvancedButtonStyle = AdvancedButtonStyle.Accent;
            applyButton.Text = "Apply";
            applyButton.Tooltip = null;
            applyButton.Click += applyButton_Click;
            //
            // saveLayoutButton
            //
            saveLayoutButton.DialogResult = DialogResult.None;
            saveLayoutButton.Image = null;
            saveLayoutButton.ImageAlign = ContentAlignment.MiddleLeft;
            saveLayoutButton.LinkArea = new LinkArea(0, 0);
            saveLayoutButton.Location = new Point(0, 7);
            saveLayoutButton.MinimumDropDownSize = new Size(0, 0);
            saveLayoutButton.Name = "saveLayoutButton";
            saveLayoutButton.Size = new Size(98, 26);
            saveLayoutButton.TabIndex = 6;
            saveLayoutButton.AdvancedButtonStyle = AdvancedButtonStyle.Accent;
            saveLayoutButton.Text = "Save layout";
            saveLayoutButton.Tooltip = null;
            saveLayoutButton.AutoExpandOnClick = true;
            saveLayoutButton.ShowSubItems = true;
            //
            // buttomPanel
            //
            buttomPanel.Name = "buttomPanel";
            buttomPanel.Dock = DockStyle.Bottom;
            buttomPanel.Height = 35;
            buttomPanel.Controls.Add(saveLayoutButton);
            buttomPanel.Controls.Add(applyButton);
            //
            // PanelSettingsScreen
            //
            AutoScaleMode = AutoScaleMode.None;
            ClientSize = new Size(664, 614);
            Controls.Add(mainPanel);
            Controls.Add(tabStrip);
            Controls.Add(buttomPanel);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            Name = "PanelSettingsScreen";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "PanelSettingsScreen";
            mainPanel.ResumeLayout(false);
            buttomPanel.ResumeLayout(false);
            coloringPanel.ResumeLayout(false);
            coloringScrollablePanel.ResumeLayout(false);
            coloringScrollablePanel.PerformLayout();
            columnsPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)addCustomColumnButton).EndInit();
            columnsScrollablePanel.ResumeLayout(false);
            columnsScrollablePanel.PerformLayout();
            rowsPanel.ResumeLayout(false);
            rowsScrollablePanel.ResumeLayout(false);
            rowsScrollablePanel.PerformLayout();
            panelsPanel.ResumeLayout(false);
            categoryScrollablePanel.ResumeLayout(false);
            categoryScrollablePanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)applyButton).EndInit();
            ((System.ComponentModel.ISupportInitialize)saveLayoutButton).EndInit();
            ResumeLayout(false);
        }
    }
}
