/*
 * Builds and runs a settings window for one application panel, with tabs for general properties,
 * columns, row coloring and table alerts. Show is the entry point: it reuses or replaces an open
 * window for the same panel, then Initialize clones the panel's properties, editable columns and
 * alerts into working fields that the tabs edit. Each editor reports edits through
 * OnPropertyChanged, which sets hasPendingChanges and pendingCallback and enables Apply.
 * ApplySettings writes the working state back to the target panel and, for the menu apply modes,
 * copies the panel's persisted XML to panels with the same name. A GUI tick keeps the alert counts
 * in the Alerts and Coloring tab captions current.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Accounts;
using AlertActions;
using AlertCards;
using App.Panels;
using App.Portfolio;
using App.PortfolioDrawDowns;
using Builder;
using BuilderPanels;
using Charting;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.controls.element;
using com.TalnoNor.Trading.util;
using Controls2;
using Core2;
using Instruments2;
using OrderEntry2;
using PortfolioViews;
using Positions;
using QuickTableControls;
using Resources;
using RssManagement;
using TableAlerts;
using TableItems;
using TableRow = QuickTableControls.TableRow;
using ColumnDefinition = QuickTableControls.QuickTableColumn;
using Alert = OrderTypes.Alert;
using ConditionGroup = OrderTypes.ConditionGroup;
using PositionsPanel = Positions.PositionsPanel;
using AdvancedLayoutHelper = App.Binding.PropertiesForm;
using DockPanel = TalnoNor.Workspaces.Workspace;
using ApplicationHost = Charting.UserSession;
// The table's column kinds (QuickTable.CreateColumn takes them; Formula is its custom column).
using ColumnKind = AccountSelection.ColumnAlignment2;
// The alerts manager of this build is a screen (App.Alerts.AlertsManagerScreen), not a panel: no panel is one.
using AlertsManagerPanel = App.Alerts.AlertsManagerScreen;

namespace Screens
{
	[ScreenName("PanelSettingsScreen")]
	public partial class PanelSettingsScreen : AdvancedForm, IThemeable
	{
		/// <summary>
		/// Write-only. Show sets it from the panel's lock state, its lot display and whether it
		/// sits in a grid, so the button holding the default and reset menu items can be hidden.
		/// </summary>
		public bool SaveLayoutButtonVisible
		{
			set
			{
				saveLayoutButton.Visible = value;
			}
		}
		/// <summary>
		/// The setter returns early when the category has not changed, so selecting the same row
		/// again does not rebuild the editors. ShowCategoryProperties reads the backing field, so
		/// the field must be assigned before that call.
		/// </summary>
		PropertyCategory SelectedCategory
		{
			get
			{
				return selectedCategory;
			}
			set
			{
				if (selectedCategory == value)
				{
					return;
				}
				selectedCategory = value;
				ShowCategoryProperties();
			}
		}
		/// <summary>
		/// Initialize hides the tab strip when this is false. For example, a panel with no column
		/// host leaves only the General tab visible, and the strip is then replaced by a caption
		/// separator.
		/// </summary>
		bool HasSeveralVisibleTabs
		{
			get
			{
				return tabStrip.TabItems.Count<AdvancedTabItem>((AdvancedTabItem tabItem) => { return tabItem.Visible; }) > 1;
			}
		}
		/// <summary>
		/// Private, so instances come only from Show, which calls Initialize next.
		/// InitializeComponent must run before any control is touched here, and Localize and
		/// ThemeChanged come last because they reach every control and table created above.
		/// </summary>
		PanelSettingsScreen()
			: base(false)
		{
			// This cast is not one of the named categories, so the first real category chosen
			// through the setter always differs from it and builds the editors.
			selectedCategory = (PropertyCategory)(-1);
			SetPadding(new Padding(1, 30, 1, 9));
			// Kept for the IsFunctionAllowed checks below that decide whether some category rows
			// are created at all.
			ApplicationHost host = UserSession.Current;
			InitializeComponent();
			// The button shows only an icon, which ThemeChanged assigns, so its text is cleared
			// and its meaning is carried by the translated tooltip.
			addCustomColumnButton.Text = "";
			addCustomColumnButton.ImageAlign = ContentAlignment.MiddleCenter;
			TooltipTypes.ToolTipR.Instance().SetToolTip(addCustomColumnButton, Localization2.Translate("screen.columnsManager.AddCustom"), false, false);
			tabStrip.addButton.Visible = false;
			tabStrip.DrawBottomLine = true;
			tabStrip.LeftPadding = 8;
			tabStrip.OffsetBetweenTabs = 2;
			tabStrip.SelectedTabChanged += OnSelectedTabChanged;
			generalTab = new AdvancedTabItem("General");
			generalTab.AttachedControl = generalPanel;
			generalTab.AllowClose = false;
			tabStrip.TabItems.Add(generalTab);
			columnsTab = new AdvancedTabItem("Columns");
			columnsTab.AllowClose = false;
			columnsTab.AttachedControl = columnsPanel;
			tabStrip.TabItems.Add(columnsTab);
			coloringTab = new AdvancedTabItem("Coloring rows");
			coloringTab.AllowClose = false;
			coloringTab.AttachedControl = coloringPanel;
			tabStrip.TabItems.Add(coloringTab);
			alertsTab = new AdvancedTabItem("Alerts");
			alertsTab.AllowClose = false;
			alertsTab.AttachedControl = alertsPanel;
			// This is only a starting value. Initialize sets the Alerts and Coloring tab
			// visibility again from the panel's table.
			alertsTab.Visible = FeatureToggles.IsTableAlertsEnabled();
			tabStrip.TabItems.Add(alertsTab);
			// In the builder application the drop-down is not shown, so only the plain Apply click
			// is offered, and it uses ApplyMode.Current.
			applyButton.ShowSubItems = !Utils.IsBuilderApplication;
			applyToAllItem = new ToolStripMenuItem("Apply to all");
			applyToAllItem.Click += OnApplyMenuItemClick;
			// The Tag carries the ApplyMode that OnApplyMenuItemClick reads back, so another apply
			// item needs only a Tag and this shared handler.
			applyToAllItem.Tag = ApplyMode.All;
			applyButton.DropDownItems.Add(applyToAllItem);
			applyToWorkspaceItem = new ToolStripMenuItem("Apply to workspace");
			applyToWorkspaceItem.Click += OnApplyMenuItemClick;
			applyToWorkspaceItem.Tag = ApplyMode.Workspace;
			applyButton.DropDownItems.Add(applyToWorkspaceItem);
			applyToGridItem = new ToolStripMenuItem("Apply to grid");
			applyToGridItem.Click += OnApplyMenuItemClick;
			applyToGridItem.Tag = ApplyMode.Grid;
			applyButton.DropDownItems.Add(applyToGridItem);
			applyToAllGridItem = new ToolStripMenuItem("Apply to all grid");
			applyToAllGridItem.Click += OnApplyMenuItemClick;
			applyToAllGridItem.Tag = ApplyMode.AllGrid;
			applyButton.DropDownItems.Add(applyToAllGridItem);
			setAsDefaultItem = new ToolStripMenuItem("Set as default");
			setAsDefaultItem.Click += OnSetAsDefaultClick;
			saveLayoutButton.DropDownItems.Add(setAsDefaultItem);
			resetToDefaultItem = new ToolStripMenuItem("Reset to default");
			resetToDefaultItem.Click += OnResetToDefaultClick;
			saveLayoutButton.DropDownItems.Add(resetToDefaultItem);
			resetToFactoryItem = new ToolStripMenuItem("Reset to factory");
			resetToFactoryItem.Click += OnResetToFactoryClick;
			saveLayoutButton.DropDownItems.Add(resetToFactoryItem);
			// Starts on the first tab, which is General.
			tabStrip.SelectedTabIndex = 0;
			// One row per editable column. Column 1 holds the visibility check box read by
			// OnColumnEdited, UpdateColumnItems and CollectColumns, and column 4 holds the remove
			// button handled by OnColumnButtonClicked. Row dragging is allowed because
			// CollectColumns takes the display order from the row order.
			columnsGrid = new QuickTable();
			columnsGrid.Dock = DockStyle.Fill;
			columnsGrid.BindTable(new QuickTableItem(null), null);
			columnsGrid.ShowContextMenu = false;
			columnsGrid.ShowFilterRow = false;
			columnsGrid.AllowColumnResize = false;
			columnsGrid.AllowGrouping = false;
			columnsGrid.ShowColumnMenu = false;
			columnsGrid.AllowRowDrag = true;
			columnsGrid.ShowToolbar = false;
			columnsGrid.AllowExport = false;
			columnsGrid.ShowTotals = false;
			columnsGrid.AllowSettings = false;
			columnsGrid.ScrollMode = TableScrollMode.Vertical;
			columnsGrid.HeaderVisible = true;
			columnsGrid.AutoSizeColumns = true;
			columnsGrid.tableColumns[1].IsCheckBox = true;
			columnsGrid.tableColumns[1].HasHeaderCheckBox = true;
			columnsGrid.tableColumns[1].FixedWidth = 35;
			columnsGrid.tableColumns[2].CellAlignment = DataGridViewContentAlignment.MiddleLeft;
			columnsGrid.NoBorder = true;
			columnsGrid.CellBorder = CellBorderStyle2.Horizontal;
			columnsGrid.ShowTotals = false;
			columnsGrid.AfterEditItem += OnColumnEdited;
			columnsGrid.SelectionChanged += OnColumnsSelectionChanged;
			columnsGrid.AfterButtonItem += OnColumnButtonClicked;
			columnsGrid.RowsReordered += OnColumnsReordered;
			columnsGrid.CheckBoxInHeaderClicked += OnHeaderCheckBoxClicked;
			columnsLeftPanel.Controls.Add(columnsGrid);
			// The category list on the General tab. Only the name column stays visible, and
			// OnCategoryRowPainted reads that cell to detect separator rows. A selection change
			// here picks the category whose editors are built on the right.
			propertyGrid = new QuickTable();
			propertyGrid.Dock = DockStyle.Fill;
			propertyGrid.BindTable(new DataItem(), null);
			propertyGrid.ShowColumnMenu = false;
			propertyGrid.ShowFilterRow = false;
			propertyGrid.HeaderVisible = false;
			propertyGrid.AutoSizeColumns = true;
			propertyGrid.NoBorder = true;
			propertyGrid.IsSelectable = false;
			propertyGrid.tableColumns[0].Visible = false;
			propertyGrid.tableColumns[2].Visible = false;
			propertyGrid.HorizontalScrollBar = false;
			propertyGrid.AllowSettings = false;
			propertyGrid.ShowContextMenu = false;
			propertyGrid.DisplayMode = TableSelectionMode.SingleRow;
			propertyGrid.RowHeight = 21;
			propertyGrid.SelectionChanged += OnCategorySelectionChanged;
			generalLeftPanel.Controls.Add(propertyGrid); 
			// The alerts page has no layout of its own, so its four parts get fixed bounds: the
			// alert list on the left and the conditions, actions and footer stacked at x = 205 on
			// the right. OnAlertSelected widens the list to 637 when it is empty.
			alertsTable = new AlertBaseManager();
			alertsTable.Bounds = new Rectangle(0, 0, 200, 510);
			alertsTable.SelectionChanged += OnAlertSelected;
			// Each sub-table reports its edits through OnPropertyChanged(null), which is what
			// enables Apply.
			alertsTable.ChangesOccurred += () => OnPropertyChanged(null);
			alertsTable.AlertCreationRequested += CreateAlert;
			alertsTable.HeaderTitle = "propertyScreen.alerts.EmptyAlertsTable";
			alertsPanel.Controls.Add(alertsTable);
			alertActionsTable = new ActionBaseManager();
			alertActionsTable.Bounds = new Rectangle(205, 260, 436, 215);
			alertActionsTable.ActionsChanged += () => OnPropertyChanged(null);
			alertActionsTable.Enabled = true;
			// The values collected here are passed to AddActionMenuItems. The builder application
			// passes only the first one, and the other values are added only when the localizer
			// does not hide the matching action key.
			List<int> alertsConditionHiddenColumns = new List<int>() {  2 };
			if (!Utils.IsBuilderApplication)
			{
				if (!Localizer.IsHidden("screen.tableAlerts.action.placeOrder"))
				{
					alertsConditionHiddenColumns.Add(6);
				}
				if (!Localizer.IsHidden("screen.tableAlerts.action.closePosition"))
				{
					alertsConditionHiddenColumns.Add(8);
				}
				if (!Localizer.IsHidden("screen.tableAlerts.action.cancelOrder"))
				{
					alertsConditionHiddenColumns.Add(7);
				}
			}
			alertActionsTable.AddActionMenuItems(alertsConditionHiddenColumns.ToArray());
			alertActionsTable.Caption = "propertyScreen.alerts.EmptyActionstable";
			alertsPanel.Controls.Add(alertActionsTable);
			alertFooter = new AlertFooterManager();
			alertFooter.Bounds = new Rectangle(205, 475, 436, 25);
			alertFooter.ChangesOccurred += () => OnPropertyChanged(null);
			alertFooter.AlertsRequested += GetAlerts;
			alertFooter.Enabled = true;
			alertsPanel.Controls.Add(alertFooter);
			alertConditionsTable = new ConditionBaseManager();
			alertConditionsTable.Bounds = new Rectangle(205, 0, 433, 255);
			alertConditionsTable.Enabled = true;
			alertConditionsTable.ChangeRequestedEvent += () => OnPropertyChanged(null);
			alertConditionsTable.QuickFiltersCaption = "propertyScreen.alerts.EmptyConditionstable";
			alertsPanel.Controls.Add(alertConditionsTable);
			// Fills the General page's right side in place of the property editors when the
			// Filters category is selected. Initialize loads the filter alert into it.
			alertFiltersTable = new ConditionBaseManager();
			alertFiltersTable.Dock = DockStyle.Fill;
			alertFiltersTable.ChangeRequestedEvent += () => OnPropertyChanged(null);
			alertFiltersTable.QuickFiltersCaption = "propertyScreen.alerts.EmptyFilterstable";
			alertFiltersTable.CheckAllCaption = "propertyScreen.alerts.FilterEnabled";
			alertFiltersTable.AddConditionsTooltip = "propertyScreen.Filter.addButtonTooltip";
			generalFillPanel.Controls.Add(alertFiltersTable);
			// The coloring page lists the coloring rules on the left and shows the selected rule's
			// conditions on top and its coloring-action editors below them.
			coloringAlertsTable = new AlertBaseManager();
			coloringAlertsTable.Dock = DockStyle.Fill;
			coloringAlertsTable.SelectionChanged += OnColoringAlertSelected;
			coloringAlertsTable.ChangesOccurred += () => OnPropertyChanged(null);
			coloringAlertsTable.AlertCreationRequested += CreateColoringAlert;
			coloringAlertsTable.HeaderTitle = "propertyScreen.alerts.EmptyColoringSchme";
			coloringAlertsTable.LabelText = "propertyScreen.ColoringSchme.label";
			coloringAlertsTable.ButtonTooltip = "propertyScreen.ColoringSchme.addButton.tooltip";
			coloringLeftPanel.Controls.Add(coloringAlertsTable);
			coloringConditionsTable = new ConditionBaseManager();
			coloringConditionsTable.Dock = DockStyle.Fill;
			coloringConditionsTable.Enabled = true;
			coloringConditionsTable.ChangeRequestedEvent += () => OnPropertyChanged(null);
			coloringConditionsTable.QuickFiltersCaption = "propertyScreen.alerts.EmptyColoringConditions";
			coloringConditionsTable.AddConditionsTooltip = "propertyScreen.ColoringCondition.addButton.tooltip";
			coloringFillTopPanel.Controls.Add(coloringConditionsTable);
			// Each row's DataItem carries its PropertyCategory, which SetCategoryVisible,
			// UpdateSeparators and OnCategorySelectionChanged read back. The name key is also what
			// SelectGroup matches on. Rows appear in creation order, and Initialize later hides
			// the ones that do not apply to the panel.
			SessionSettings sessionSettings = Charting.AppContext.Instance.GetSettings();
			propertyGrid.GetOrCreateRow(new DataItem("property.Data Style", "", sessionSettings, PropertyCategory.DataStyle));
			propertyGrid.GetOrCreateRow(new DataItem("property.View", "", sessionSettings, PropertyCategory.View));
			propertyGrid.GetOrCreateRow(new DataItem("property.Colors", "", sessionSettings, PropertyCategory.Colors));
			propertyGrid.GetOrCreateRow(new DataItem("property.Filters", "", sessionSettings, PropertyCategory.Filters));
			propertyGrid.GetOrCreateRow(new DataItem("property.PredefinedFilters", "", sessionSettings, PropertyCategory.PredefinedFilters));
			propertyGrid.GetOrCreateRow(new DataItem("property.Time Scale", "", sessionSettings, PropertyCategory.TimeScale));
			propertyGrid.GetOrCreateRow(new DataItem("property.Price Scale", "", sessionSettings, PropertyCategory.PriceScale));
			propertyGrid.GetOrCreateRow(new DataItem("property.Percent Scale", "", sessionSettings, PropertyCategory.PercentScale));
			propertyGrid.GetOrCreateRow(new DataItem("property.Balance Scale", "", sessionSettings, PropertyCategory.BalanceScale));
			propertyGrid.GetOrCreateRow(new DataItem("property.Return Scale", "", sessionSettings, PropertyCategory.ReturnScale));
			propertyGrid.GetOrCreateRow(new DataItem("property.Alerts", "", sessionSettings, PropertyCategory.Alerts));
			propertyGrid.GetOrCreateRow(new DataItem("property.Visual Trading", "", sessionSettings, PropertyCategory.VisualTrading));
			propertyGrid.GetOrCreateRow(new DataItem("property.Chart OE", "", sessionSettings, PropertyCategory.ChartOE));
			propertyGrid.GetOrCreateRow(new DataItem("property.Data Box", "", sessionSettings, PropertyCategory.DataBox));
			propertyGrid.GetOrCreateRow(new DataItem("property.General", "", sessionSettings, PropertyCategory.General));
			propertyGrid.GetOrCreateRow(new DataItem("property.Trading", "", sessionSettings, PropertyCategory.Trading));
			propertyGrid.GetOrCreateRow(new DataItem("property.Time & Sales chart", "", sessionSettings, PropertyCategory.TimeAndSalesChart));
			propertyGrid.GetOrCreateRow(new DataItem("property.Cluster", "", sessionSettings, PropertyCategory.Cluster));
			propertyGrid.GetOrCreateRow(new DataItem("property.Market depth", "", sessionSettings, PropertyCategory.MarketDepth));
			propertyGrid.GetOrCreateRow(new DataItem("property.Impulse indicator", "", sessionSettings, PropertyCategory.ImpulseIndicator));
			propertyGrid.GetOrCreateRow(new DataItem("property.Overlay indicator", "", sessionSettings, PropertyCategory.OverlayIndicator));
			propertyGrid.GetOrCreateRow(new DataItem("property.Options", "", sessionSettings, PropertyCategory.Options));
			propertyGrid.GetOrCreateRow(new DataItem("property.Option Chain", "", sessionSettings, PropertyCategory.OptionChain));
			// Rows behind a function check are not created at all when the function is not
			// allowed, so SetCategoryVisible then finds no row for them and SelectGroup finds no
			// row with that name.
			if (host.IsFunctionAllowed("FUNCTION_OPTION_TRADER_ANALYZER"))
			{
        propertyGrid.GetOrCreateRow(new DataItem("property.Options analyzer", "", sessionSettings, PropertyCategory.OptionsAnalyzer));
        propertyGrid.GetOrCreateRow(new DataItem("property.Info Window", "", sessionSettings, PropertyCategory.InfoWindow)); 
      }
			if (host.IsFunctionAllowed("FUNCTION_OPTION_TRADER_VOLATILITY_LAB"))
			{
				propertyGrid.GetOrCreateRow(new DataItem("property.Volatility lab", "", sessionSettings, PropertyCategory.VolatilityLab));
			}
			// A separator has a blank name, so OnCategoryRowPainted draws a line in it, and it
			// cannot be selected. UpdateSeparators hides separators that would stand next to
			// nothing.
			propertyGrid.GetOrCreateRow(new DataItem(" ", "", sessionSettings, PropertyCategory.Separator)).Selectable = false;
			if (host.IsFunctionAllowed("FUNCTION_CHART_PRICE_STATISTIC")) 
      {
        propertyGrid.GetOrCreateRow(new DataItem("property.AllPrice", "", sessionSettings, PropertyCategory.AllPrice)); 
      }
			if (host.IsFunctionAllowed("FUNCTION_CHART_VOLUME_PROFILE")) 
      {
        propertyGrid.GetOrCreateRow(new DataItem("property.VolumeProfile", "", sessionSettings, PropertyCategory.VolumeProfile)); 
      }
			propertyGrid.GetOrCreateRow(new DataItem("property.Volume", "", sessionSettings, PropertyCategory.Volume));
			if (host.IsFunctionAllowed("FUNCTION_CHART_BAR_STATISTIC")) 
      {
        propertyGrid.GetOrCreateRow(new DataItem("property.BarStatistics", "", sessionSettings, PropertyCategory.BarStatistics)); 
      }
			if (host.IsFunctionAllowed("FUNCTION_CHART_TIME_AND_SALES")) 
      {
        propertyGrid.GetOrCreateRow(new DataItem("property.ChartTSGroup", "", sessionSettings, PropertyCategory.ChartTimeAndSales)); 
      }
			if (host.IsFunctionAllowed("FUNCTION_CHART_VWAP")) 
      {
        propertyGrid.GetOrCreateRow(new DataItem("property.VWAP", "", sessionSettings, PropertyCategory.VWAP)); 
      }
			if (host.IsFunctionAllowed("FUNCTION_CHART_VOLUME_DOTS")) 
      {
        propertyGrid.GetOrCreateRow(new DataItem("property.VolumeDots", "", sessionSettings, PropertyCategory.VolumeDots)); 
      }
			propertyGrid.GetOrCreateRow(new DataItem(" ", "", sessionSettings, PropertyCategory.Separator)).Selectable = false;
			if (host.IsFunctionAllowed("FUNCTION_CHART_BAR_PATTERN")) 
      {
        propertyGrid.GetOrCreateRow(new DataItem("property.BarPattern", "", sessionSettings, PropertyCategory.BarPattern)); 
      }
			if (!Localizer.IsHidden("property.MarketDepthAdditional"))
			{
        propertyGrid.GetOrCreateRow(new DataItem("property.MarketDepthAdditional", "", sessionSettings, PropertyCategory.MarketDepthAdditional));
      }
			if (!Localizer.IsHidden("property.TabOrder"))
			{
        propertyGrid.GetOrCreateRow(new DataItem("property.TabOrder", "", sessionSettings, PropertyCategory.TabOrder));
      }
			propertyGrid.GetOrCreateRow(new DataItem("panel.PortfolioManagement.ReturnsPanel.MenuItem.Returns", string.Empty, sessionSettings, PropertyCategory.Returns));
			propertyGrid.GetOrCreateRow(new DataItem("panel.PortfolioManagement.ReturnsPanel.MenuItem.Assets", string.Empty, sessionSettings, PropertyCategory.Assets));
			// Draws the separator lines over blank-named rows each time a row is painted.
			propertyGrid.PaintRow += OnCategoryRowPainted;

			// The tick that refreshes the tab captions comes from the builder main window or from
			// the main form, depending on the application kind. Dispose removes the handler from
			// the same source.
			if (Utils.IsBuilderApplication)
			{
				Charting.AppContext.MainWindow.GuiTick6 += updateRightSideHeaders;
			}
			else
			{
				MainForm.Instance.GuiTick6 += updateRightSideHeaders;
			}
			// These run last because they set captions and colors on every tab, menu item and
			// table created above.
			Localize();
			ThemeChanged();
		}

		/// <summary>
		/// A row whose name cell is blank after trimming is treated as a separator. Two lines are
		/// drawn, the top pen 9 pixels below the row's top and the bottom pen 1 pixel lower. For a
		/// row whose top is 42, that gives lines at y = 51 and y = 52.
		/// </summary>
		void OnCategoryRowPainted(Graphics gr, TableRow row)
		{
			if (row.Cells[1, true].Text.Trim() == string.Empty)
			{
				// The vertical position of the first separator line within the row.
				int offset = 9;
				gr.DrawLine(AppContext2.Instance.ThemeColors.Brushes.WindowSeparatorTopPen, row.Bounds.Left, row.Bounds.Top + offset, row.Bounds.Right, row.Bounds.Top + offset);
				gr.DrawLine(AppContext2.Instance.ThemeColors.Brushes.WindowSeparatorBottomPen, row.Bounds.Left, row.Bounds.Top + offset + 1, row.Bounds.Right, row.Bounds.Top + offset + 1);
			}
		}

		/// <summary>
		/// The header check box changes every row's check state. UpdateColumnItems copies those
		/// states into the columns' Visible flags, and the change is marked so Apply becomes
		/// enabled.
		/// </summary>
		void OnHeaderCheckBoxClicked(object sender, int columnIndex)
		{
			UpdateColumnItems();
			OnPropertyChanged(null);
		}

		/// <summary>
		/// Runs on every GuiTick6. It compares the live counts of both alert lists with the cached
		/// alertsCount and coloringCount and relabels the tabs only when one of them differs, so
		/// the strip is not repainted on every tick. For example, adding a third alert changes
		/// alertsCount from 2 to 3 and the caption becomes "Alerts (3)".
		/// </summary>
		void updateRightSideHeaders()
		{
			int cc_count = alertsTable.AlertCount;
			int cs_count = coloringAlertsTable.AlertCount;
			bool isChanged = false;
			if (cc_count != alertsCount)
			{
				alertsCount = cc_count;
				isChanged = true;
			}
			if (cs_count != coloringCount)
			{
				coloringCount = cs_count;
				isChanged = true;
			}
			if (isChanged)
			{
				updateRightSideHeaderLabels();
			}
		}

		/// <summary>
		/// When called from another thread, it re-enters itself through Invoke on the tab strip's
		/// thread and returns. A count of 0 leaves the caption without the bracketed number.
		/// Localize and Initialize build the same captions, so all three must use the same format.
		/// </summary>
		void updateRightSideHeaderLabels()
		{
			// InvokeRequired is true when the call comes from a thread other than the one that
			// created the tab strip.
			if (tabStrip.InvokeRequired)
			{
				tabStrip.Invoke(new Action(updateRightSideHeaderLabels));
				return;
			}
			coloringTab.Text = Localization2.Translate("PanelSettingsScreen.Coloring rows") + (coloringCount > 0 ? " (" + coloringCount + ")" : "");
			alertsTab.Text = Localization2.Translate("PanelSettingsScreen.Alerts") + (alertsCount > 0 ? " (" + alertsCount + ")" : "");
			tabStrip.Refresh();
		}

		/// <summary>
		/// The constructor calls this before Initialize has set targetPanel, so the title is the
		/// generic one at first. Initialize then rebuilds the title with the panel's header.
		/// </summary>
		public void Localize()
		{
			// With a target panel that has a header, the title is the header followed by the short
			// translated text. Otherwise the full generic text is used.
			Text = targetPanel != null && !string.IsNullOrEmpty(targetPanel.PanelHeader) ? targetPanel.PanelHeader + " " + Localization2.Translate("PanelSettingsScreen.TextSmall") : 
				Localization2.Translate("PanelSettingsScreen.Text");
			generalTab.Text = Localization2.Translate("PanelSettingsScreen.General");
			columnsTab.Text = Localization2.Translate("PanelSettingsScreen.Columns");
			coloringTab.Text = Localization2.Translate("PanelSettingsScreen.Coloring rows") + (coloringCount > 0 ? " (" + coloringCount + ")" : "");
			alertsTab.Text = Localization2.Translate("PanelSettingsScreen.Alerts") + (alertsCount > 0 ? " (" + alertsCount + ")" : "");
			applyButton.Text = Localization2.Translate("screen.PanelSettingsScreen.applyButton");
			saveLayoutButton.Text = Localization2.Translate("screen.PanelSettingsScreen.saveLayoutButton");
			applyToAllItem.Text = Localization2.Translate("screen.PanelSettingsScreen.applyToAllMenuItem");
			applyToAllItem.ToolTipText = Localization2.Translate("screen.PanelSettingsScreen.applyToAllMenuItem.tooltip");
			applyToWorkspaceItem.Text = Localization2.Translate("screen.PanelSettingsScreen.applyToWorkspaceMenuItem");
			applyToWorkspaceItem.ToolTipText = Localization2.Translate("screen.PanelSettingsScreen.applyToWorkspaceMenuItem.tooltip");
			applyToGridItem.Text = Localization2.Translate("screen.PanelSettingsScreen.applyToGridMenuItem");
			applyToAllGridItem.Text = Localization2.Translate("screen.PanelSettingsScreen.applyToAllGridMenuItem");
			setAsDefaultItem.Text = Localization2.Translate("screen.PanelSettingsScreen.moreActionsButton.setAsDefault");
			setAsDefaultItem.ToolTipText = Localization2.Translate("screen.PanelSettingsScreen.moreActionsButton.setAsDefault.tooltip");
			resetToDefaultItem.Text = Localization2.Translate("screen.PanelSettingsScreen.moreActionsButton.resetToDefault");
			resetToDefaultItem.ToolTipText = Localization2.Translate("screen.PanelSettingsScreen.moreActionsButton.resetToDefault.tooltip");
			resetToFactoryItem.Text = Localization2.Translate("screen.PanelSettingsScreen.moreActionsButton.resetToFactory");
			resetToFactoryItem.ToolTipText = Localization2.Translate("screen.PanelSettingsScreen.moreActionsButton.resetToFactory.tooltip");
		}
		/// <summary>
		/// Loads a panel's state into the screen's working fields and then fits the tabs and
		/// categories to that panel. Show calls it for a new window and Reload calls it again after
		/// a reset. That is why the close handler is removed before it is added, so repeated calls
		/// leave only one subscription.
		/// </summary>
		void Initialize(ApplicationPanelBase panel, DefaultPage defaultpage = DefaultPage.General)
		{
			panel.FormClosed -= OnPanelClosed;
			targetPanel = panel;
			panel.FormClosed += OnPanelClosed;
			// A null column host hides the Columns tab. A host that is a QuickTable also enables
			// the filter, alert and coloring editing below.
			IQuickTableHost columns = panel.GetColumns();
			sourceColumns = columns;
			// Owner is replaced unless it is already the panel itself. Builder panels are owned by
			// the builder main window, other panels by the active workspace's host form, and the
			// main window is the fallback. When none of these exists, Owner stays as it was.
			if (Owner == null || Owner != panel)
			{
				if (BuilderManager.Instance.IsBuilderPanelName(panel.ToString()) && Charting.AppContext.MainWindow != null)
				{
					Owner = Charting.AppContext.MainWindow;
				}
				else if (TalnoNor.Workspaces.WorkspaceManager.Instance.ActiveWorkspace != null)
				{
					Owner = TalnoNor.Workspaces.WorkspaceManager.Instance.ActiveWorkspace.HostForm;
				}
				else if (Charting.AppContext.MainWindow != null)
				{
					Owner = Charting.AppContext.MainWindow;
				}
			}
			// The pages edit the panel's settings as the settings form's fields (copies, given back to the panel on apply).
			panelProperties = AdvancedLayoutHelper.GetPropertyValues(panel.Properties);
			// The comparer fixes the order in which ShowCategoryProperties lists a group's
			// properties, and so the order of their editors.
			panelProperties.Sort(new ControlOrderComparer());
			Text = targetPanel != null && !string.IsNullOrEmpty(targetPanel.PanelHeader) ? targetPanel.PanelHeader + " " + Localization2.Translate("PanelSettingsScreen.TextSmall") : Localization2.Translate("PanelSettingsScreen.Text");
			if (columns != null)
			{
				editableColumns = new List<ColumnDefinition>();
				for (int i = 0; i < columns.Columns.Count; i++)
				{
					if (columns.Columns[i].Hidden == false && !columns.Columns[i].AutoGenerated)
					{
						editableColumns.Add((ColumnDefinition)columns.Columns[i].Clone(columnsGrid));
					}
				}
				editableColumns.Sort(new ColumnComparer());
				columnsTab.Visible = true;
			}
			else
			{
				editableColumns = null;
				columnsTab.Visible = false;
			}
			// Only a QuickTable host has alert settings, so without one the alert lists stay null
			// and the Filters category and both alert tabs are hidden.
			QuickTable dataGrid = columns as QuickTable;
			if (dataGrid != null)
			{
				regularAlerts = new List<Alert>();
				coloringRules = new List<Alert>();
				// Each alert is sorted into exactly one bucket. If several alerts are flagged
				// IsFilter or IsFlagged, the later one in the collection replaces the
				// earlier one.
				for (int i = 0; i < dataGrid.AlertSettings.GetAlertCount(); i++)
				{
					if (dataGrid.AlertSettings.GetAlert(i).FilterAlert)
					{
						primaryAlert = (Alert)dataGrid.AlertSettings.GetAlert(i).Clone();
					}
					else if (dataGrid.AlertSettings.GetAlert(i).IsFlagged)
					{
						secondaryAlert = (Alert)dataGrid.AlertSettings.GetAlert(i).Clone();
					}
					else if (dataGrid.AlertSettings.GetAlert(i).ColoringAlert)
					{
						coloringRules.Add((Alert)dataGrid.AlertSettings.GetAlert(i).Clone());
					}
					else
					{
						regularAlerts.Add((Alert)dataGrid.AlertSettings.GetAlert(i).Clone());
					}
				}
				List<string> headers = new List<string>(dataGrid.tableColumns.Count);
				List<bool> lock_headers = new List<bool>();
				for (int i = 0; i < dataGrid.tableColumns.Count; i++)
				{
					if (dataGrid.tableColumns[i].Hidden || dataGrid.tableColumns[i].AutoGenerated || dataGrid.tableColumns[i].IsSystem)
					{
						headers.Add("#hidden#");
						lock_headers.Add(false);
					}
					else
					{
						headers.Add(dataGrid.tableColumns[i].HeaderText);
						// The flag is true only for right- and center-aligned columns.
						lock_headers.Add(dataGrid.tableColumns[i].Alignment == AccountSelection.ColumnAlignment.Right || dataGrid.tableColumns[i].Alignment == AccountSelection.ColumnAlignment.Center);
					}
				}
				alertActionsTable.ColumnHeaders = headers;
				alertConditionsTable.ComboItemTexts = headers;
				alertFiltersTable.ComboItemTexts = headers;
				coloringConditionsTable.ComboItemTexts = headers;
				alertConditionsTable.ComboItemFlags = lock_headers;
				alertFiltersTable.ComboItemFlags = lock_headers;
				coloringConditionsTable.ComboItemFlags = lock_headers;
				// The three condition editors share one table of visible values as their
				// ComparingTypes.
				Hashtable properties_keys = dataGrid.GetVisibleValues(true);
				alertConditionsTable.ComparingTypes = properties_keys;
				alertFiltersTable.ComparingTypes = properties_keys;
				coloringConditionsTable.ComparingTypes = properties_keys;
				// The filter editor on the General page edits the filter alert picked out in the
				// loop above.
				alertFiltersTable.LoadAlert(primaryAlert, panel);
				alertsCount = regularAlerts.Count;
				coloringCount = coloringRules.Count;
				coloringTab.Text = Localization2.Translate("PanelSettingsScreen.Coloring rows") + (coloringCount > 0 ? " (" + coloringCount + ")" : "");
				alertsTab.Text = Localization2.Translate("PanelSettingsScreen.Alerts") + (alertsCount > 0 ? " (" + alertsCount + ")" : "");
				// Filters is offered only when the grid shows a filter row and table alerts are
				// enabled. The Alerts and Coloring tabs exclude each other through that same
				// toggle, and both require ColoringRowsEnabled.
				SetCategoryVisible(PropertyCategory.Filters, dataGrid.ShowFilterRow && FeatureToggles.IsTableAlertsEnabled());
				alertsTab.Visible = FeatureToggles.IsTableAlertsEnabled() && dataGrid.ColoringRowsEnabled;
				coloringTab.Visible = !FeatureToggles.IsTableAlertsEnabled() && dataGrid.ColoringRowsEnabled;
			}
			else
			{
				regularAlerts = null;
				coloringRules = null;
				SetCategoryVisible(PropertyCategory.Filters, false);
				alertsTab.Visible = false;
				coloringTab.Visible = false;
			}
	    propertyGrid.RefreshOnUiThread();
			// Category visibility is decided by panel type. Later calls for the same category
			// override earlier ones, so order matters: VWAP and VolumeDots are set again further
			// down, the log panels force Filters on, the Scalper block hides the chart groups, and
			// the alerts-manager block forces Alerts on.
			SetCategoryVisible(PropertyCategory.TimeScale, panel is IPanelLinking || panel is PortfolioReturnsChartPanel || panel is PortfolioDrawDownsChartPanel || panel is PortfolioGrowthChartPanel);
			SetCategoryVisible(PropertyCategory.PriceScale, panel is IPanelLinking);
			SetCategoryVisible(PropertyCategory.ReturnScale, panel is PortfolioReturnsChartPanel);
			SetCategoryVisible(PropertyCategory.PercentScale, panel is PortfolioDrawDownsChartPanel);
			SetCategoryVisible(PropertyCategory.BalanceScale, panel is PortfolioGrowthChartPanel);

			// Alerts is shown only for a chart panel whose chart settings allow alerts and whose
			// user GUI settings allow them too.
			PropertyCategory is_alert = PropertyCategory.Alerts;
			AdvancedChartPanel2 chartPanel = panel as AdvancedChartPanel2;
			bool is_alert_visible = chartPanel != null && chartPanel.ChartSettings.IsAlertsAllowed() && UserSettings.GuiInternalSettings.Current2().IsAlertsAllowed();
			SetCategoryVisible(is_alert, is_alert_visible);
			SetCategoryVisible(PropertyCategory.VisualTrading, panel is IPanelLinking && !Localizer.IsHidden("property.Visual Trading"));
			// Chart order entry needs a linking panel that is not a backtester, trading allowed,
			// no read-only mode, no restriction on protective orders, and a localizer key that is
			// not hidden.
			SetCategoryVisible(PropertyCategory.ChartOE, panel is IPanelLinking && !(panel is BacktesterPanel) && !(panel is BuilderBackTesterPanel) && !Localizer.IsHidden("property.Chart OE") && FeatureToggles.IsTradingAllowed() && !Utils.IsReadOnlyMode && !UserSession.Current.IsRestricted("PROTECTIVE_ORDERS"));
			SetCategoryVisible(PropertyCategory.DataBox, panel is IPanelLinking || panel is PortfolioReturnsChartPanel || panel is PortfolioDrawDownsChartPanel || panel is PortfolioGrowthChartPanel);
			SetCategoryVisible(PropertyCategory.DataStyle, panel is IPanelLinking || panel is PortfolioReturnsChartPanel || panel is PortfolioDrawDownsChartPanel || panel is PortfolioGrowthChartPanel);
			SetCategoryVisible(PropertyCategory.Volume, panel is IPanelLinking);
			SetCategoryVisible(PropertyCategory.VWAP, panel is IPanelLinking);
			SetCategoryVisible(PropertyCategory.VolumeDots, panel is IPanelLinking);
			SetCategoryVisible(PropertyCategory.Colors, !(panel is IPanelLinking) && HasPropertyGroup("property.colors_param"));
			SetCategoryVisible(PropertyCategory.View, !(panel is OptionTraderPanel));
			SetCategoryVisible(PropertyCategory.Options, panel is OptionTraderPanel || panel is MamManagerPanel);
			SetCategoryVisible(PropertyCategory.OptionChain, panel is OptionTraderPanel);
			SetCategoryVisible(PropertyCategory.OptionsAnalyzer, panel is OptionTraderPanel);
			SetCategoryVisible(PropertyCategory.VolatilityLab, panel is OptionTraderPanel);
			SetCategoryVisible(PropertyCategory.InfoWindow, panel is OptionTraderPanel);
			SetCategoryVisible(PropertyCategory.Separator, panel is IPanelLinking);
			// Log panels show Filters whatever the grid check above decided.
			if (panel is FullLogsPanel || panel is EventLogPanel)
			{
				SetCategoryVisible(PropertyCategory.Filters, true);
			}
			// A Scalper panel shows its own groups only when the panel has at least one property
			// in each group, and it hides the chart groups. Every other panel hides the Scalper
			// groups.
			if (panel is ScalperPanel)
			{
				SetCategoryVisible(PropertyCategory.General, HasPropertyGroup("property.General"));
				SetCategoryVisible(PropertyCategory.Trading, HasPropertyGroup("property.Trading"));
				SetCategoryVisible(PropertyCategory.TimeAndSalesChart, HasPropertyGroup("property.Time & Sales chart"));
				SetCategoryVisible(PropertyCategory.MarketDepth, HasPropertyGroup("property.Market depth"));
				SetCategoryVisible(PropertyCategory.ImpulseIndicator, HasPropertyGroup("property.Impulse indicator"));
				SetCategoryVisible(PropertyCategory.OverlayIndicator, HasPropertyGroup("property.Overlay indicator"));
				SetCategoryVisible(PropertyCategory.Cluster, false);

				SetCategoryVisible(PropertyCategory.DataStyle, false);
				SetCategoryVisible(PropertyCategory.View, false);
				SetCategoryVisible(PropertyCategory.Colors, false);
				SetCategoryVisible(PropertyCategory.Filters, false);
				SetCategoryVisible(PropertyCategory.VisualTrading, false);
				SetCategoryVisible(PropertyCategory.TimeScale, false);
				SetCategoryVisible(PropertyCategory.PriceScale, false);
				SetCategoryVisible(PropertyCategory.ChartOE, false);
				SetCategoryVisible(PropertyCategory.DataBox, false);
				SetCategoryVisible(PropertyCategory.Volume, false);
				SetCategoryVisible(PropertyCategory.VWAP, false);
				SetCategoryVisible(PropertyCategory.VolumeDots, false);
			}
			else
			{
				// Non-Scalper panels never show these groups.
				SetCategoryVisible(PropertyCategory.General, false);
				SetCategoryVisible(PropertyCategory.Trading, false);
				SetCategoryVisible(PropertyCategory.TimeAndSalesChart, false);
				SetCategoryVisible(PropertyCategory.MarketDepth, false);
				SetCategoryVisible(PropertyCategory.ImpulseIndicator, false);
				SetCategoryVisible(PropertyCategory.OverlayIndicator, false);
				SetCategoryVisible(PropertyCategory.Cluster, false);
			}
			// The alias names a screen type, and this branch replaces the View and Alerts results
			// decided above.
			if (panel is AlertsManagerPanel)
			{
				SetCategoryVisible(PropertyCategory.View, false);
				SetCategoryVisible(PropertyCategory.Alerts, true);
			}
			// Each chart-tool category needs an AdvancedChartPanel2 that is not a backtester, and
			// a localizer key made from the action name that is not hidden. For example,
			// ChartActionType.VWAP gives the key "AdvancedChartActionEnum.VWAP".
			SetCategoryVisible(PropertyCategory.AllPrice, !Localizer.IsHidden(string.Concat("AdvancedChartActionEnum.", ChartActionType.AllPrice)) && panel is AdvancedChartPanel2 && !(panel is BacktesterPanel) && !(panel is BuilderBackTesterPanel));
			SetCategoryVisible(PropertyCategory.VolumeProfile, !Localizer.IsHidden(string.Concat("AdvancedChartActionEnum.", ChartActionType.VolumeProfile)) && panel is AdvancedChartPanel2 && !(panel is BacktesterPanel) && !(panel is BuilderBackTesterPanel));
			SetCategoryVisible(PropertyCategory.BarStatistics, !Localizer.IsHidden(string.Concat("AdvancedChartActionEnum.", ChartActionType.BarStatistics)) && panel is AdvancedChartPanel2 && !(panel is BacktesterPanel) && !(panel is BuilderBackTesterPanel));
			SetCategoryVisible(PropertyCategory.ChartTimeAndSales, !Localizer.IsHidden(string.Concat("AdvancedChartActionEnum.", ChartActionType.TimeAndSales)) && panel is AdvancedChartPanel2 && !(panel is BacktesterPanel) && !(panel is BuilderBackTesterPanel));
			SetCategoryVisible(PropertyCategory.Seasonality, !Localizer.IsHidden(string.Concat("AdvancedChartActionEnum.", ChartActionType.StatModeIndicator)) && panel is AdvancedChartPanel2 && !(panel is BacktesterPanel) && !(panel is BuilderBackTesterPanel));
			// BarPattern is hidden for every panel, whatever row was created for it.
			SetCategoryVisible(PropertyCategory.BarPattern, false);
			SetCategoryVisible(PropertyCategory.VWAP, !Localizer.IsHidden(string.Concat("AdvancedChartActionEnum.", ChartActionType.VWAP)) && panel is AdvancedChartPanel2 && !(panel is BacktesterPanel) && !(panel is BuilderBackTesterPanel));
			// VolumeDots also needs the chart's own settings to allow volume dots.
			SetCategoryVisible(PropertyCategory.VolumeDots, !Localizer.IsHidden(string.Concat("AdvancedChartActionEnum.", ChartActionType.VolumeDots)) && panel is AdvancedChartPanel2 c1 && c1.ChartSettings.IsVolumeDotsAllowed() && !(panel is BacktesterPanel) && !(panel is BuilderBackTesterPanel));
			SetCategoryVisible(PropertyCategory.MarketDepthAdditional, panel is MarketDepthPanel);
			SetCategoryVisible(PropertyCategory.TabOrder, panel is MarketDepthPanel);
			SetCategoryVisible(PropertyCategory.Returns, panel is PortfolioReturnsChartPanel);
			SetCategoryVisible(PropertyCategory.Assets, panel is PortfolioReturnsChartPanel);
			SetCategoryVisible(PropertyCategory.Assets, panel is PortfolioReturnsChartPanel);
			SetCategoryVisible(PropertyCategory.PredefinedFilters, FeatureToggles.IsTableAlertsEnabled() && panel is PositionsPanel);
			// On first opening nothing is selected, so the current row is selected, which raises
			// OnCategorySelectionChanged and builds the editors. After a Reload a row is still
			// selected and the category setter would skip an unchanged value, so the editors are
			// rebuilt directly from the new panelProperties.
			if (defaultpage == DefaultPage.General)
			{
				if (propertyGrid.SelectedTableRows.Count == 0)
				{
					propertyGrid.SelectItem(propertyGrid.Rows[propertyGrid.GetCurrentRowIndex()]);
				}
				else
				{
					ShowCategoryProperties();
				}
			}
			else
			{
				SelectPage(defaultpage);
			}
			// The column rows and both alert lists are filled after the category setup, from the
			// lists prepared above.
			FillColumnsTable(false);
			LoadAlerts();
			LoadColoringAlerts();
			// The custom-column button needs a localizer key that is not hidden, permission for
			// the script builder or the builder application itself, and a position store that
			// allows custom columns.
			bool isCustomRowVisible = !Localizer.IsHidden("screen.columnsManager.AddCustom");
			bool isAllowCreateCustomRow = UserSession.Current.IsFunctionAllowed("FUNCTION_SCRIPT_BUILDER") || Utils.IsBuilderApplication;
			if (panel.PositionStore == null || panel.PositionStore != null && !panel.PositionStore.AllowCustomColumns)
			{
				isCustomRowVisible = false;
			}
			// When custom rows are allowed, the column grid is moved down below the 25-pixel strip
			// that holds the button.
			addCustomColumnButton.Visible = isCustomRowVisible && isAllowCreateCustomRow;
			if (isCustomRowVisible)
			{
				columnsGrid.Bounds = new Rectangle(0, 25, 200, 485);
			}
			// The grid apply modes are offered only when the panel sits inside a grid panel.
			applyToAllGridItem.Visible = applyToGridItem.Visible = panel.ParentGridInnerPanel != null;
			// Loading the editors can raise change callbacks, so the screen starts clean with
			// Apply disabled.
			hasPendingChanges = false;
			applyButton.Enabled = false;
			UpdateSeparators();
			// With a single visible tab the strip is hidden and a caption separator is drawn
			// instead.
			tabStrip.Visible = HasSeveralVisibleTabs;
			isDrawCaptionSeparator = !HasSeveralVisibleTabs;
			propertyGrid.MarkColumnsDirty();
			propertyGrid.RefreshOnUiThread();
		}
		/// <summary>
		/// Closing the target panel closes its settings window too.
		/// </summary>
		void OnPanelClosed(object sender, FormClosedEventArgs e)
		{
			Close();
		}
		/// <summary>
		/// Every row with the given category gets the same visibility, which matters for the many
		/// separator rows. A category with no created row leaves the grid unchanged, and rows
		/// without an item are skipped.
		/// </summary>
		void SetCategoryVisible(PropertyCategory category, bool vis)
		{
			for (int i = 0; i < propertyGrid.Rows.Count; i++)
			{
				if (propertyGrid.Rows[i].Item != null && (PropertyCategory)((DataItem) propertyGrid.Rows[i].Item).Category == category)
				{
					propertyGrid.Rows[i].Visible = vis;
				}
			}
			propertyGrid.RefreshOnUiThread();
		}
		/// <summary>
		/// Only hides separators. A separator hidden earlier by SetCategoryVisible is skipped by
		/// both passes and stays hidden.
		/// </summary>
		void UpdateSeparators()
		{
			bool sep_visible = false;
			TableRow row;
			// Forward pass: a visible separator stays visible only when a visible category row
			// came after the previous separator or the start, and it is not the last row. Take
			// rows A (visible), S1, B (hidden), S2, C (hidden): S1 stays, while S2 is hidden
			// because nothing visible lies between S1 and S2.
			for (int i = 0; i < propertyGrid.Rows.Count; i++)
			{
				row = propertyGrid.Rows[i];
				if (row.Visible)
				{
					if ((PropertyCategory)((DataItem)row.Item).Category != PropertyCategory.Separator)
					{
						sep_visible = true;
					}
					else
					{
						// The flag is cleared at each separator, so two separators in a row cannot
						// both stay visible.
						row.Visible = sep_visible && (i != propertyGrid.Rows.Count - 1);
						sep_visible = false;
					}
				}
			}
			// Backward pass: it hides the visible separators that trail the last visible category.
			// In the example above S1 is now last, so it is hidden, and A stops the pass.
			for (int i = propertyGrid.Rows.Count - 1; i >= 0; i--)
			{
				row = propertyGrid.Rows[i];
				if (row.Visible)
				{
					if ((PropertyCategory)((DataItem)row.Item).Category != PropertyCategory.Separator)
					{
						break;
					}
					else
					{
						row.Visible = false;
					}
				}
			}
		}
		/// <summary>
		/// Takes the first selected row.
		/// </summary>
		private void OnCategorySelectionChanged(object sender, EventArgs e)
		{
			DataItem currentRow = null;
			// With no selection, or a row without a category, the current category and its editors
			// stay as they are.
			if (propertyGrid.SelectedRows.Count > 0)
			{
				currentRow = (DataItem)propertyGrid.SelectedRows[0];
			}
			if (currentRow != null && currentRow.Category != null)
			{
				SelectedCategory = (PropertyCategory)currentRow.Category;
			}
			// Repaints the form after the editors may have been rebuilt.
			Update();
		}
		/// <summary>
		/// Maps the selected category to a property group name and builds editors for the panel
		/// properties in that group. The three scale variants share the price-scale group. A
		/// category with no mapping, such as a separator, leaves groupName null, so only properties
		/// whose Group is null are listed.
		/// </summary>
		void ShowCategoryProperties()
		{
			if (panelProperties == null)
			{
				return;
			}
			// Building editors can raise change callbacks. The pending-changes flag and the apply
			// button are put back to their earlier state at the end, so only showing a page does
			// not count as an edit.
			bool isEnableApplyButton = hasPendingChanges;
			// Filters swaps the filter editor in place of the property editors instead of building
			// any controls.
			if (selectedCategory == PropertyCategory.Filters)
			{
				alertFiltersTable.Visible = true;
				categoryScrollablePanel.Visible = false;
			}
			else
			{
				ArrayList items = new ArrayList();
				string groupName = null;
				if (selectedCategory == PropertyCategory.View)
				{
					groupName = "property.appearance";
				}
				else if (selectedCategory == PropertyCategory.Colors)
				{
					groupName = "property.colors_param";
				}
				else if (selectedCategory == PropertyCategory.VisualTrading)
				{
					groupName = "property.Visual Trading";
				}
				else if (selectedCategory == PropertyCategory.TimeScale)
				{
					groupName = "property.Time Scale";
				}
				else if (selectedCategory == PropertyCategory.PriceScale || selectedCategory == PropertyCategory.PercentScale || selectedCategory == PropertyCategory.BalanceScale || selectedCategory == PropertyCategory.ReturnScale)
				{
					groupName = "property.Price Scale";
				}
				else if (selectedCategory == PropertyCategory.Alerts)
				{
					groupName = "property.Alerts";
				}
				else if (selectedCategory == PropertyCategory.DataBox)
				{
					groupName = "property.Data Box";
				}
				else if (selectedCategory == PropertyCategory.DataStyle)
				{
					groupName = "property.Data Style";
				}
				else if (selectedCategory == PropertyCategory.Volume)
				{
					groupName = "property.Volume";
				}
				else if (selectedCategory == PropertyCategory.ChartOE)
				{
					groupName = "property.Chart OE";
				}
				else if (selectedCategory == PropertyCategory.Options)
				{
					groupName = "property.Options";
				}
				else if (selectedCategory == PropertyCategory.OptionChain)
				{
					groupName = "property.Option Chain";
				}
				else if (selectedCategory == PropertyCategory.OptionsAnalyzer)
				{
					groupName = "property.Options analyzer";
				}
				else if (selectedCategory == PropertyCategory.VolatilityLab)
				{
					groupName = "property.Volatility lab";
				}
				else if (SelectedCategory == PropertyCategory.InfoWindow)
				{
					groupName = "property.Info Window";
				}
				else if (selectedCategory == PropertyCategory.General)
				{
					groupName = "property.General";
				}
				else if (selectedCategory == PropertyCategory.Trading)
				{
					groupName = "property.Trading";
				}
				else if (selectedCategory == PropertyCategory.MarketDepth)
				{
					groupName = "property.Market depth";
				}
				else if (selectedCategory == PropertyCategory.Cluster)
				{
					groupName = "property.Cluster";
				}
				else if (selectedCategory == PropertyCategory.ImpulseIndicator)
				{
					groupName = "property.Impulse indicator";
				}
				else if (selectedCategory == PropertyCategory.OverlayIndicator)
				{
					groupName = "property.Overlay indicator";
				}
				else if (selectedCategory == PropertyCategory.TimeAndSalesChart)
				{
					groupName = "property.Time & Sales chart";
				}
				else if (selectedCategory == PropertyCategory.AllPrice)
				{
					groupName = "property.AllPrice";
				}
				else if (selectedCategory == PropertyCategory.VolumeProfile)
				{
					groupName = "property.VolumeProfile";
				}
				else if (selectedCategory == PropertyCategory.BarStatistics)
				{
					groupName = "property.BarStatistics";
				}
				else if (selectedCategory == PropertyCategory.ChartTimeAndSales)
				{
					groupName = "property.ChartTSGroup";
				}
				else if (selectedCategory == PropertyCategory.Seasonality)
				{
					groupName = "property.Sesonality";
				}
				else if (selectedCategory == PropertyCategory.BarPattern)
				{
					groupName = "property.BarPattern";
				}
				else if (selectedCategory == PropertyCategory.MarketDepthAdditional)
				{
					groupName = "Market depth Additional";
				}
				else if (selectedCategory == PropertyCategory.VWAP)
				{
					groupName = "property.VWAP";
				}
				else if (selectedCategory == PropertyCategory.VolumeDots)
				{
					groupName = "property.VolumeDots";
				}
				else if (selectedCategory == PropertyCategory.TabOrder)
				{
					groupName = "Tab Order";
				}
				else if (selectedCategory == PropertyCategory.Returns)
				{
					groupName = "panel.PortfolioManagement.ReturnsPanel.MenuItem.Returns";
				}
				else if (selectedCategory == PropertyCategory.Assets)
				{
					groupName = "panel.PortfolioManagement.ReturnsPanel.MenuItem.Assets";
				}
				else if (selectedCategory == PropertyCategory.PredefinedFilters)
				{
					groupName = "property.PredefinedFilters";
				}
				// Keeps panelProperties' sorted order, which becomes the order of the editors.
				foreach (object prop in panelProperties)
				{
					PropertyItem dProp = prop as PropertyItem;
					if (dProp != null && dProp.Group == groupName)
					{
						items.Add(dProp);
					}
				}
        // Drawing is suspended while the controls are rebuilt, and finally resumes it even when
        // building throws, so the main panel does not stay frozen.
        DrawingHelper.SuspendDrawing(mainPanel);
        try
        {
          // The first callback lets an editor ask for the page to be rebuilt: RefreshIfChanged
          // re-enters ShowCategoryProperties. Each edit is reported to OnPropertyChanged.
          AdvancedLayoutHelper.BuildPropertyControls(categoryScrollablePanel, items, () => { AdvancedLayoutHelper.RefreshIfChanged(categoryScrollablePanel, ShowCategoryProperties); }, OnPropertyChanged, true, false, true, -1, null, 8, 15);
        }
        finally
        {
          DrawingHelper.ResumeDrawing(mainPanel);
        }
        alertFiltersTable.Visible = false;
        // Focus moves to the first built editor.
        categoryScrollablePanel.GetFirstControl().Select();
      }
			applyButton.Enabled = hasPendingChanges = isEnableApplyButton;
		}
		/// <summary>
		/// Returns true as soon as one property item in the working list belongs to the group. The
		/// Colors and Scalper categories use it so that empty groups are not offered.
		/// </summary>
		bool HasPropertyGroup(string dynPropGroup)
		{
			for (int i = 0; i < panelProperties.Count; i++)
			{
				PropertyItem prop = panelProperties[i] as PropertyItem;
				if (prop != null && prop.Group == dynPropGroup)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Order matters here: panel properties first, then pending column property edits, then the
		/// column set, then alerts, and last the copy to other panels. IsApplyingSettings is raised
		/// for the whole sequence and cleared at the end.
		/// </summary>
		void ApplySettings(ApplyMode applyMode)
		{
			// A global flag that stays raised until the last step of this method.
			Utils.IsApplyingSettings = true;
			if (targetPanel != null)
			{
				if (panelProperties != null)
				{
					// Properties in the "property.hidden" group are not passed to the panel's
					// callback.
					ArrayList ar = new ArrayList();
					foreach (PropertyItem aa in panelProperties)
					{
						if (aa.Group != "property.hidden")
						{
							ar.Add(aa);
						}
					}
					targetPanel.callBack(ar);
				}

				// The column host is fetched again from the panel, not taken from sourceColumns.
				IQuickTableHost columns = targetPanel.GetColumns();
				if (columns != null)
				{
					// Flushes editor values into the selected column clones before CollectColumns
					// reads them. BeforeApplyNewColumns and AfterApplyNewColumns wrap
					// ApplyColumns.
					ApplyColumnProperties();

					columns.BeforeApplyNewColumns();
					targetPanel.ApplyColumns(CollectColumns());
					columns.AfterApplyNewColumns();
					targetPanel.AfterAppluColumnPropertiesCallback(panelProperties);
				}

				// Flushes the coloring editors into the selected rule first, so its last edits go
				// into the list.
				if (columns is QuickTable)
				{
					SaveColoringActionProperties();
					List<Alert> conditions = alertsTable.GetAlerts();
					// A filter with no conditions is sent disabled.
					Alert base_condition = (Alert)primaryAlert.Clone();
					if (!base_condition.HaveAnyConditions)
					{
						base_condition.Enabled = false;
					}
					// The list sent to the panel starts with the filter alert and then the flagged
					// alert, followed by the regular alerts and then the coloring rules.
					// Initialize sorts them again by their flags, not by position.
					conditions.Insert(0, base_condition);
					Alert custom_condition = (Alert)secondaryAlert.Clone();
					conditions.Insert(1, custom_condition);
					conditions.AddRange(coloringAlertsTable.GetAlerts().ToArray());
					targetPanel.ApplyAlerts(conditions);
				}
				// Every mode except Current copies the target's persisted XML, read after the
				// target has applied, to other panels. Panels are matched by their ToString name.
				if (applyMode != ApplyMode.Current)
				{
					System.Xml.XmlElement node = targetPanel.PersistedXml;
					List<ApplicationPanelBase> panels = new List<ApplicationPanelBase>();
					// AllGrid takes the matching child panels of every grid panel in every
					// workspace.
					if (applyMode == ApplyMode.AllGrid)
					{
						foreach (DockPanel ws in TalnoNor.Workspaces.WorkspaceManager.Instance.Workspaces)
						{
							foreach (ApplicationPanelBase p in ws.Panels)
							{
								if (p.ToString() == "GRIDPANEL")
								{
									foreach (ApplicationPanelBase ch in ((GridPanel)p).ChildPanels)
									{
										if (ch.ToString() == targetPanel.ToString())
										{
											panels.Add(ch);
										}
									}
								}
							}
						}
					}
					else if (applyMode == ApplyMode.Grid)
					{
						// Grid takes only the matching children of the target's own parent grid.
						GridPanel parentGrid = targetPanel.ParentGridInnerPanel;
						if (parentGrid != null)
						{
							foreach (ApplicationPanelBase ch in parentGrid.ChildPanels)
							{
								if (ch.ToString() == targetPanel.ToString())
								{
									panels.Add(ch);
								}
							}
						}
					}
					else
					{
						// All scans every workspace, while Workspace scans only the active one.
						foreach (DockPanel ws in TalnoNor.Workspaces.WorkspaceManager.Instance.Workspaces)
						{
							if (applyMode != ApplyMode.Workspace || ws.IsActive)
							{
								foreach (ApplicationPanelBase panel in ws.Panels)
								{
									if (panel.ToString() == targetPanel.ToString())
									{
										panels.Add(panel);
									}
									// A grid whose first child matches the target contributes all
									// of its children.
									if (panel.ToString() == "GRIDPANEL")
									{
										GridPanel gridInnerPanel = panel as GridPanel;
										if (gridInnerPanel != null && gridInnerPanel.ChildPanels.Count > 0 && gridInnerPanel.ChildPanels[0].ToString() == targetPanel.ToString())
										{
											panels.AddRange(gridInnerPanel.ChildPanels);
										}
									}
									// For panels with this name, a trades-panel target gives its
									// settings to SecondaryXmlSettings and an AllPricePanel target
									// gives them to PanelXmlSettings. The panel's own XML is not
									// replaced here.
									if (panel.ToString() == "NAME_TERCERACHART_PANEL")
									{
										AdvancedChartPanel2 channelChart = panel as AdvancedChartPanel2;
										if (channelChart != null)
										{
											// The two cases write different properties of the same
											// chart panel.
											if (targetPanel.ToString() == "TRADESPANEL") channelChart.SecondaryXmlSettings = targetPanel.XmlSettings;
											else if (targetPanel is AllPricePanel) channelChart.PanelXmlSettings = targetPanel.XmlSettings;
										}
									}
								}
							}
						}
					}

					// The target is skipped because it already has the settings. Other panels get
					// the node, and those with a position store mark all rows dirty and process
					// updates so the change shows at once.
					for (int i = 0; i < panels.Count; i++)
					{
						if (panels[i] != targetPanel)
						{
							panels[i].XmlSettings = node;
							if (panels[i].PositionStore != null)
							{
								panels[i].PositionStore.MarkAllRowsDirty();
								panels[i].PositionStore.ProcessUpdates();
							}
						}
					}
				}
				// This is called for every apply mode.
				targetPanel.ApplyPropertiesCompleted();
			}
			// Apply stays disabled until the next edit.
			applyButton.Enabled = hasPendingChanges = false;
			Utils.IsApplyingSettings = false;
		}
		/// <summary>
		/// Rebuilds one row per editableColumns entry, in list order. Each row's Tag is the column
		/// clone, and its check box mirrors Visible. suppressColumnEvents stops
		/// OnColumnsSelectionChanged from reacting to the reset and the row selection, so this
		/// rebuild does not pass through SelectedColumns.
		/// </summary>
		void FillColumnsTable(bool selectLastRow = false)
		{
			if (editableColumns == null)
			{
				return;
			}
			try
			{
				// Cleared in the finally block, so a failure during the rebuild does not leave
				// selection events blocked.
				suppressColumnEvents = true;
				columnsGrid.IsLiveUpdating = true;
				columnsGrid.ResetRows();
				for (int i = 0; i < editableColumns.Count; i++)
				{
					ColumnDefinition column = editableColumns[i];
					QuickTableItem columnsTableItem = new QuickTableItem(column.HeaderText);
					columnsTableItem.Tag = column;
					columnsTableItem.Checked = column.Visible;
					columnsGrid.GetOrCreateRow(columnsTableItem);
					StyleColumnRow(columnsTableItem.Row);
				}
				// After a column is added, the last row, which holds the new column, is selected.
				// Otherwise the first row is selected.
				if (selectLastRow)
				{
					if (columnsGrid.Rows.Count > 0 && columnsGrid.Rows[columnsGrid.Rows.Count - 1].Item != null)
					{
						columnsGrid.SelectItem(columnsGrid.Rows[columnsGrid.Rows.Count - 1]);
					}
				}
				else
				{
					if (columnsGrid.Rows.Count > 0 && columnsGrid.Rows[0].Item != null)
					{
						columnsGrid.SelectItem(columnsGrid.Rows[0]);
					}
				}
			}
			catch
			{ }
			finally
			{
				suppressColumnEvents = false;
			}
			// Live updating is switched off and the header check box is brought in line with the
			// rebuilt rows.
			columnsGrid.IsLiveUpdating = false;
			columnsGrid.RefreshHeaderCheckState(columnsGrid.tableColumns[1]);
		}
		/// <summary>
		/// Cell 4 is the remove button that StyleColumnRow gives formula columns. Removing takes
		/// the clone out of editableColumns and rebuilds the rows. Any other button only marks a
		/// change.
		/// </summary>
		void OnColumnButtonClicked(ITableItem item, int index)
		{
			if (index == 4)
			{
				editableColumns.Remove((ColumnDefinition)((QuickTableItem)item).Tag);
				FillColumnsTable(false);
			}
			OnPropertyChanged(null);
		}
		/// <summary>
		/// A reorder only marks a change. CollectColumns reads the new order from the rows at apply
		/// time.
		/// </summary>
		void OnColumnsReordered(object sender, EventArgs e)
		{
			OnPropertyChanged(null);
		}
		/// <summary>
		/// Saves the previous rule's coloring editors first, so switching rules keeps their edits.
		/// </summary>
		void OnColoringAlertSelected(object sender, EventArgs e)
		{
			SaveColoringActionProperties();
			selectedColoringAlert = coloringAlertsTable.SelectedAlert;
			if (selectedColoringAlert != null)
			{
				ArrayList props = null;
				// The first action must be a ColoringAlert, and a rule that lacks one gets a new
				// one inserted at index 0. The current column headers are given to it so its
				// editors can list the columns.
				if (selectedColoringAlert.Actions.Count > 0 && selectedColoringAlert.Actions[0] is ColoringAlert)
				{
					((ColoringAlert)selectedColoringAlert.Actions[0]).ColumnHeaders = coloringConditionsTable.ComboItemTexts;
					props = selectedColoringAlert.Actions[0].Properties;
				}
				else
				{
					selectedColoringAlert.Actions.Insert(0, new ColoringAlert(selectedColoringAlert));
					((ColoringAlert)selectedColoringAlert.Actions[0]).ColumnHeaders = coloringConditionsTable.ComboItemTexts;
					props = selectedColoringAlert.Actions[0].Properties;
				}
				PropertyItem.RemoveProperty(props, "enable"); // (DynProperty's: drops the property of that name)
				// The coloring editors edit this list, and SaveColoringActionProperties gives it
				// back to the rule's first action.
				coloringProperties = AdvancedLayoutHelper.GetPropertyValues(props);
				AdvancedLayoutHelper.BuildPropertyControls(coloringScrollablePanel, coloringProperties, null, OnPropertyChanged, true, false, true, -1, null, 8, 15);
			}
			else
			{
				coloringProperties = null;
			}
			// A null selection clears the conditions editor and hides both editors.
			coloringConditionsTable.LoadAlert(selectedColoringAlert, targetPanel);
			coloringScrollablePanel.Visible = (selectedColoringAlert != null);
			coloringConditionsTable.Visible = (selectedColoringAlert != null);
			// When there are no rules the list takes the full page width (637). With rules it
			// shrinks to 200 to make room for the editors.
			if (coloringAlertsTable.GetAlerts().Count != 0)
			{
				coloringAlertsTable.Width = 200;
			}
			else
			{
				coloringAlertsTable.Width = 637;
			}
		}
		/// <summary>
		/// Cell 1 is the visibility check box, whose new value arrives boxed as bool. The row is
		/// refreshed, the change marked, and the header check box updated to match the rows.
		/// </summary>
		void OnColumnEdited(object sender, ITableItem item, int index, object value, int comboIndex)
		{
			if (index == 1)
			{
				((QuickTableItem)item).Checked = (bool)value;
			}
			((QuickTableItem)item).Row.RefreshColumns(item);
			OnPropertyChanged(null);
			columnsGrid.RefreshHeaderCheckState(columnsGrid.tableColumns[1]);
		}
		/// <summary>
		/// Collects the column clones from the selected rows' Tags.
		/// </summary>
		void OnColumnsSelectionChanged(object sender, EventArgs e)
		{
			if (suppressColumnEvents)
			{
				return;
			}
			List<ColumnDefinition> columns = new List<ColumnDefinition>();
			for (int i = 0; i < columnsGrid.SelectedRows.Count; i++)
			{
				columns.Add((ColumnDefinition)((QuickTableItem)columnsGrid.SelectedRows[i]).Tag);
			}
			// An empty selection becomes null, which makes UpdateColumnProperties hide the column
			// editors.
			if (columns.Count == 0)
			{
				columns = null;
			}
			SelectedColumns = columns;
			Update();
		}
		/// <summary>
		/// The backing field is named selectedPanels.
		/// </summary>
		List<ColumnDefinition> SelectedColumns
		{
			get
			{
				return selectedPanels;
			}
			set
			{
				// Pending editor values are first written to the columns that were selected
				// before. pendingCallback is cleared only after that, so the old values are not
				// written into the new selection.
				ApplyColumnProperties();

				pendingCallback = false;
				selectedPanels = value;
				UpdateColumnProperties();
			}
		}
		/// <summary>
		/// For one column the editors show all its property values. For several, only the names
		/// they share are shown, using the first column's property items in the first column's
		/// order. For example, first [Width, Color, Format] and second [Width, Color] give [Width,
		/// Color].
		/// </summary>
		void UpdateColumnProperties()
		{
			if (selectedPanels == null || selectedPanels.Count == 0)
			{
				commonProperties = null;
				columnsScrollablePanel.Visible = false;
				return;
			}
			// The editors edit the list GetPropertyValues returns for the first selected column,
			// and ApplyColumnProperties later passes that same list to every selected column.
			ArrayList props = AdvancedLayoutHelper.GetPropertyValues(selectedPanels[0].Properties);
			if (selectedPanels.Count > 1)
			{
				// Starts from all of the first column's property names.
				Dictionary<string, bool> disp_by_area = new Dictionary<string, bool>();
				for (int i = 0; i < props.Count; i++)
				{
					disp_by_area[((PropertyItem)props[i]).Name] = true;
				}
				PropertyItem cur_prop = null;
				Dictionary<string, bool> remove_list = new Dictionary<string, bool>();
				// A name is dropped when any other selected column lacks it or has it with the
				// type code tested below.
				for (int n = 1; n < selectedPanels.Count; n++)
				{
					ArrayList comp_props = selectedPanels[n].Properties;
					cur_prop = null;
					remove_list = new Dictionary<string, bool>();
					foreach (KeyValuePair<string, bool> row in disp_by_area)
					{
						cur_prop = PropertyItem.Find(comp_props, row.Key);
						if (cur_prop == null || cur_prop.TypeCode == 3 /* the type code that picks its editor */)
						{
							remove_list[row.Key] = true;
						}
					}
					foreach (KeyValuePair<string, bool> row in remove_list)
					{
						disp_by_area.Remove(row.Key);
					}
				}
				commonProperties = new ArrayList();
				for (int i = 0; i < props.Count; i++)
				{
					PropertyItem prop = (PropertyItem)props[i];
					if (disp_by_area.ContainsKey(prop.Name))
					{
						commonProperties.Add(prop);
					}
				}
			}
			else
			{
				commonProperties = props;
			}
			ShowColumnProperties();
		}
		/// <summary>
		/// Builds the column editors, and the refresh callback re-enters this method through
		/// RefreshIfChanged. Nothing is built when there is no selection or no common list.
		/// </summary>
		void ShowColumnProperties()
		{
			if (selectedPanels != null && selectedPanels.Count > 0 && commonProperties != null)
			{
				AdvancedLayoutHelper.BuildPropertyControls(columnsScrollablePanel, commonProperties, () =>
				{
					AdvancedLayoutHelper.RefreshIfChanged(columnsScrollablePanel, ShowColumnProperties);
				}, OnPropertyChanged, true, false, true, -1, null, 8, 15);
			}
		}
		/// <summary>
		/// Row order becomes each clone's DisplayIndex, and the check box becomes its Visible flag.
		/// For example, a column dragged to the top row gets DisplayIndex 0. The clones are
		/// returned in row order for ApplyColumns.
		/// </summary>
		List<ColumnDefinition> CollectColumns()
		{
			List<ColumnDefinition> list = new List<ColumnDefinition>();
			for (int i = 0; i < columnsGrid.Rows.Count; i++)
			{
				((ColumnDefinition)((QuickTableItem)columnsGrid.Rows[i].Item).Tag).DisplayIndex = i;
				((ColumnDefinition)((QuickTableItem)columnsGrid.Rows[i].Item).Tag).Visible = ((QuickTableItem)columnsGrid.Rows[i].Item).Checked;
				list.Add((ColumnDefinition)((QuickTableItem)columnsGrid.Rows[i].Item).Tag);
			}
			return list;
		}
		/// <summary>
		/// Writes the editors' values to every selected column, but only when an edit has been
		/// marked since the selection was made.
		/// </summary>
		void ApplyColumnProperties()
		{
			if (selectedPanels != null && commonProperties != null && pendingCallback)
			{
				for (int i = 0; i < selectedPanels.Count; i++)
				{
					selectedPanels[i].callBack(commonProperties);
				}
			}
			// Runs in every case, so renamed headers and check states reach the rows.
			UpdateColumnItems();
		}
		/// <summary>
		/// Sets each row's key to its column's header text so a renamed column shows its new name,
		/// and copies the check box into Visible. Then it repaints all rows. Exceptions are
		/// swallowed.
		/// </summary>
		void UpdateColumnItems()
		{
			try
			{
				for (int i = 0; i < columnsGrid.Rows.Count; i++)
				{
					if (((QuickTableItem)columnsGrid.Rows[i].Item).Tag is ColumnDefinition)
					{
						((QuickTableItem)columnsGrid.Rows[i].Item).Key = ((ColumnDefinition)((QuickTableItem)columnsGrid.Rows[i].Item).Tag).HeaderText;
						((ColumnDefinition)((QuickTableItem)columnsGrid.Rows[i].Item).Tag).Visible = ((QuickTableItem)columnsGrid.Rows[i].Item).Checked;
					}
				}
				columnsGrid.MarkAllRowsDirty();
				columnsGrid.ProcessUpdates();
			}
			catch { }
		}
		/// <summary>
		/// The panel's position store creates the column with the Custom kind. It gets the header
		/// "Custom" and is appended, and the rows are rebuilt with the new last row selected.
		/// </summary>
		void OnAddCustomColumnClick(object sender, EventArgs e)
		{
			QuickTableColumn dataGridViewTextBoxColumn = null;
			try
			{
				dataGridViewTextBoxColumn = targetPanel.PositionStore.CreateColumn(ColumnAlignment2.Custom);
				dataGridViewTextBoxColumn.HeaderText = "Custom";
				editableColumns.Add(dataGridViewTextBoxColumn);
				FillColumnsTable(true);
				OnPropertyChanged(null);
			}
			catch (Exception ex)
			{
				// A failure is logged and the change is not marked.
				Utils.LogException(ex, "ColumnsManagerScreen::addCustomColumnLink_LinkClicked");
			}
		}
		/// <summary>
		/// Does nothing when the panel has no QuickTable, since regularAlerts is then null.
		/// </summary>
		private void LoadAlerts()
		{
			if (regularAlerts == null)
			{
				return;
			}

			alertsTable.LoadAlerts(regularAlerts);
		}

		/// <summary>
		/// Feeds the footer's AlertsRequested event with the current alert list.
		/// </summary>
		private List<Alert> GetAlerts()
		{
			return alertsTable.GetAlerts();
		}

		/// <summary>
		/// The selected alert, or null, is loaded into the actions, footer and conditions editors,
		/// and the three are shown only when an alert is selected.
		/// </summary>
		void OnAlertSelected(object sender, EventArgs e)
		{
			Alert conditionMessageRecievingChannel = alertsTable.SelectedAlert;
			alertActionsTable.LoadAlert(conditionMessageRecievingChannel);
			alertFooter.LoadAlert(conditionMessageRecievingChannel);
			alertConditionsTable.LoadAlert(conditionMessageRecievingChannel, targetPanel);

			alertActionsTable.Visible = (conditionMessageRecievingChannel != null);
			alertFooter.Visible = (conditionMessageRecievingChannel != null);
			alertConditionsTable.Visible = (conditionMessageRecievingChannel != null);


			// Same width rule as the coloring list: full width (637) when there are no alerts, 200
			// otherwise.
			if (alertsTable.GetAlerts().Count != 0)
			{
				alertsTable.Width = 200;
			}
			else
			{
				alertsTable.Width = 637;
			}
		}

		/// <summary>
		/// Called by the alert list when the user adds an alert. The new alert is enabled, not a
		/// coloring rule, and holds one condition group with one condition created by the alert
		/// itself.
		/// </summary>
		private Alert CreateAlert()
		{
			TableAlert bar_eq_props = new TableAlert();
			bar_eq_props.Name = Localization2.Translate("property.Alert.Name");
			bar_eq_props.ColoringAlert = false;
			bar_eq_props.Enabled = true;
			ConditionGroup ac = new ConditionGroup();
			ac.Conditions.Add(bar_eq_props.CreateConditionInstance());
			bar_eq_props.ConditionGroups.Add(ac);

			return bar_eq_props;
		}

		/// <summary>
		/// Like CreateAlert, but flagged as coloring and given a ColoringAlert action as its first
		/// action. OnColoringAlertSelected and SaveColoringActionProperties rely on that position.
		/// </summary>
		private Alert CreateColoringAlert()
		{
			TableAlert bar_eq_props = new TableAlert();
			bar_eq_props.Name = Localization2.Translate("property.ColoringAlert.Name");
			bar_eq_props.ColoringAlert = true;
			bar_eq_props.Enabled = true;
			ConditionGroup ac = new ConditionGroup();
			ac.Conditions.Add(bar_eq_props.CreateConditionInstance());
			bar_eq_props.ConditionGroups.Add(ac);
			// The column headers let the action's editors list the columns.
			ColoringAlert ma = new ColoringAlert(bar_eq_props);
			ma.ColumnHeaders = coloringConditionsTable.ComboItemTexts;
			bar_eq_props.Actions.Add(ma);
			return bar_eq_props;
		}

		/// <summary>
		/// Does nothing when the panel has no QuickTable.
		/// </summary>
		void LoadColoringAlerts()
		{
			if (coloringRules == null)
			{
				return;
			}
			coloringAlertsTable.LoadAlerts(coloringRules);
		}
		/// <summary>
		/// Gives the coloring editors' values back to the selected rule's first action. It needs a
		/// selected rule whose first action is a ColoringAlert and an edited property list.
		/// </summary>
		void SaveColoringActionProperties()
		{
			if (selectedColoringAlert != null && selectedColoringAlert.Actions[0] is ColoringAlert && coloringProperties != null)
			{
				selectedColoringAlert.Actions[0].callBack(coloringProperties);
			}
		}
		/// <summary>
		/// Removes the tick handler and the panel's close handler and clears the panel references,
		/// so the panel and the main window no longer point back to this screen.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (Utils.IsBuilderApplication)
			{
				if (Charting.AppContext.MainWindow != null)
				{
					Charting.AppContext.MainWindow.GuiTick6 -= updateRightSideHeaders;
				}
			}
			else
			{
				MainForm.Instance.GuiTick6 -= updateRightSideHeaders;
			}
			// FindOpenPanelForm compares this field, so clearing it keeps a disposed screen from
			// being reused.
			sourceColumns = null;
			if (targetPanel != null)
			{
				targetPanel.FormClosed -= OnPanelClosed;
				targetPanel = null;
			}
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Styles the check box cell of a column row. Formula columns also get a remove button in
		/// cell 4 with themed icons. ThemeChanged calls it again for every row so the icons follow
		/// the theme.
		/// </summary>
		void StyleColumnRow(TableRow row)
		{
			row.Cells[1, true].IsEnabled = false;
			row.Cells[1, true].Style = new CellStyle();
			row.Cells[1, true].Style.Kind = 4;
			// Only formula columns can be removed from this list.
			if (((QuickTableItem)row.Item).Tag is QuickTableColumn && ((QuickTableColumn)((QuickTableItem)row.Item).Tag).IsFormulaColumn)
			{
				row.Cells[4, true].Style = new CellStyle();
				row.Cells[4, true].Style.Kind = 174;
				row.Cells[4, true].IsEnabled = false;
				row.Cells[4, true].Style.Image = AppContext2.Instance.ThemeColors.GetBitmap("common_icons.16x16_icon_remove_default.png", false);
				row.Cells[4, true].Style.HoverImage = AppContext2.Instance.ThemeColors.GetBitmap("common_icons.16x16_icon_remove_hover.png", false);
			}
		}
		/// <summary>
		/// General rebuilds the category editors and Columns rebuilds the column editors, so each
		/// page reflects the working state when it is shown. Other tabs are left as they are.
		/// </summary>
		void OnSelectedTabChanged(AdvancedControls.TabItemPair ev)
		{
			if ((object) tabStrip.SelectedTabItem == (object)generalTab)
			{
				ShowCategoryProperties();
				return;
			}
			if ((object) tabStrip.SelectedTabItem == (object)columnsTab)
			{
				UpdateColumnProperties();
			}
		}
		/// <summary>
		/// Entry point. An open window that matches the panel is brought forward and switched to
		/// the requested page. When an older window refuses to close, nothing opens. Otherwise a
		/// new screen is initialized before it is shown.
		/// </summary>
		public static void Show(ApplicationPanelBase panel, DefaultPage defaultpage = DefaultPage.General)
		{
			bool doCancel;
			// doCancel is set when an older window for this panel was asked to close and stayed
			// open.
			Form existWindow = FindOpenPanelForm(panel, out doCancel);
			if (doCancel)
			{
				return;
			}
			// Activate and BringToFront bring the reused window to the front.
			if (existWindow != null)
			{
				((PanelSettingsScreen)existWindow).SelectPage(defaultpage);
				existWindow.Activate();
				existWindow.BringToFront();
				return;
			}
			PanelSettingsScreen settingsScreen = new PanelSettingsScreen();
			settingsScreen.Initialize(panel, defaultpage);
			settingsScreen.SaveLayoutButtonVisible = !panel.Locked || panel.ShowLotsInAmounts || panel.ParentGridInnerPanel != null;
			// A detached panel owns the modeless window, and any other panel shows it without an
			// owner.
			IWin32Window owner = (panel.IsDetached ? panel : null);
			// For this case the screen is modal with no owner, and it is closed and disposed after
			// ShowDialog returns.
			if (panel.IsFilterDisabled)
			{
				settingsScreen.ShowDialog(null);
				settingsScreen.Close();
				settingsScreen.Dispose();
			}
			else
			{
				settingsScreen.Show(owner);
			}
		}
		/// <summary>
		/// Checks only the first open settings window whose target is this panel.
		/// </summary>
		public static Form FindOpenPanelForm(ApplicationPanelBase panel, out bool cancel)
		{
			cancel = false;
			Form existWindow = null;
			for (int i = 0; i < Application.OpenForms.Count; i++)
			{
				// code piece prevent to open 2 settings windows per one panel
				if (Application.OpenForms[i] is PanelSettingsScreen && ((PanelSettingsScreen)Application.OpenForms[i]).targetPanel == panel)
				{
					PanelSettingsScreen window = (PanelSettingsScreen)Application.OpenForms[i];
					// The window is reused only while its column host is still the panel's
					// position store.
					if (panel.PositionStore == window.sourceColumns)
					{
						existWindow = Application.OpenForms[i];
						break;
					}
					window.Close();
					// isClosed is set by OnClosed. If the window did not close, cancel tells Show
					// to open nothing.
					if (window.isClosed)
					{
						break;
					}
					cancel = true;
					break;
				}
			}
			return existWindow;
		}
		/// <summary>
		/// Switches to the tab and category for the requested page.
		/// </summary>
		void SelectPage(DefaultPage defaultpage)
		{
			switch (defaultpage)
			{
				case DefaultPage.Alerts:
					tabStrip.SelectedTabItem = alertsTab;
					break;
				// General selects the first visible category row.
				case DefaultPage.General:
					tabStrip.SelectedTabItem = generalTab;
					propertyGrid.ClearSelectedItems();
					TableRow firstRow = propertyGrid.Rows.FirstOrDefault((TableRow x) => { return x.Visible; });
					if (firstRow != null)
					{
						propertyGrid.SelectItem(firstRow);
					}
					propertyGrid.MarkColumnsDirty();
					propertyGrid.RefreshOnUiThread();
					break;
				// Visual Trading selects the row named with its key. For Colors, View, Options,
				// Option Chain and Chart OE the current selection stays as it is.
				case DefaultPage.VisualTrading:
					SelectGroup(generalTab, "property.Visual Trading");
					tabStrip.SelectedTabItem = generalTab;
					propertyGrid.ClearSelectedItems();
					propertyGrid.SelectItem(propertyGrid.Rows.FirstOrDefault((TableRow x) => { return ((DataItem)x.Item).Name == "property.Visual Trading"; }));
					propertyGrid.MarkColumnsDirty();
					propertyGrid.RefreshOnUiThread();
					break;
				case DefaultPage.DataBox:
					SelectGroup(generalTab, "property.Data Box");
					break;
				case DefaultPage.Volume:
					SelectGroup(generalTab, "property.Volume");
					break;
				case DefaultPage.AllPrice:
					SelectGroup(generalTab, "property.AllPrice");
					break;
				case DefaultPage.VolumeProfile:
					SelectGroup(generalTab, "property.VolumeProfile");
					break;
				case DefaultPage.BarStatistics:
					SelectGroup(generalTab, "property.BarStatistics");
					break;
				case DefaultPage.Seasonality:
					SelectGroup(generalTab, "property.Sesonality");
					break;
				case DefaultPage.ChartTimeAndSales:
					SelectGroup(generalTab, "property.ChartTSGroup");
					break;
				case DefaultPage.BarPattern:
					SelectGroup(generalTab, "property.BarPattern");
					break;
				case DefaultPage.OptionsAnalyzer:
					SelectGroup(generalTab, "property.Options analyzer");
					break;
				case DefaultPage.InfoWindow:
					SelectGroup(generalTab, "property.Info Window");
					break;
				case DefaultPage.VWAP:
					SelectGroup(generalTab, "property.VWAP");
					break;
				case DefaultPage.VolumeDots:
					SelectGroup(generalTab, "property.VolumeDots");
					break;
				case DefaultPage.VolatilityLab:
					SelectGroup(generalTab, "property.Volatility lab");
					break;
				case DefaultPage.PredefinedFilters:
					SelectGroup(generalTab, "property.PredefinedFilters");
					break;
				case DefaultPage.Filters:
					SelectGroup(generalTab, "property.Filters");
					break;
				case DefaultPage.Colors:
					break;
				case DefaultPage.View:
					break;
				case DefaultPage.Options:
					break;
				case DefaultPage.OptionChain:
					break;
				case DefaultPage.ChartOE:
					break;
			}
		}
		/// <summary>
		/// Selecting the row raises OnCategorySelectionChanged, which builds that group's editors.
		/// Rows are matched by the name key they were created with, so a row never created for lack
		/// of a function is not found.
		/// </summary>
		void SelectGroup(AdvancedTabItem tab, string groupName)
		{
			tabStrip.SelectedTabItem = tab;
			propertyGrid.ClearSelectedItems();
			propertyGrid.SelectItem(propertyGrid.Rows.FirstOrDefault((TableRow x) => { return ((DataItem)x.Item).Name == groupName; }));
			propertyGrid.MarkColumnsDirty();
			propertyGrid.RefreshOnUiThread();
		}
		/// <summary>
		/// Runs at the end of the constructor and again on every theme switch. The tables are
		/// checked for null before use, and the column rows are restyled so their icons follow the
		/// theme.
		/// </summary>
		public override void ThemeChanged()
		{
			base.ThemeChanged();
			com.TalnoNor.Trading.ThemeColors colors = AppContext2.Instance.ThemeColors.Colors;
			columnsLeftPanel.RightBorder.SetColor(colors.TableSettingsCategoriesBorderColor);
			coloringLeftPanel.RightBorder.SetColor(colors.TableSettingsCategoriesBorderColor);
			coloringFillBottomPanel.TopBorder.SetColor(colors.TableSettingsCategoriesBorderColor);
			bottomPanel.TopBorder.SetColor(colors.TableSettingsCategoriesBorderColor);
			generalLeftPanel.RightBorder.SetColor(colors.TableSettingsCategoriesBorderColor);
			BackColor = addCustomColumnButton.BackColor = generalPanel.BackColor = columnsPanel.BackColor = mainPanel.BackColor = tabStrip.BackColor = colors.Window_BackgroundColor;
			coloringScrollablePanel.SetBackColor(colors.PanelSettingsScreenBackColor);
			categoryScrollablePanel.SetBackColor(colors.PanelSettingsScreenBackColor);
			columnsScrollablePanel.SetBackColor(colors.PanelSettingsScreenBackColor);
			App.Runtime.ThemeManager.ApplyThemeRecursive(columnsPanel);
			App.Runtime.ThemeManager.ApplyThemeRecursive(categoryScrollablePanel);
			App.Runtime.ThemeManager.ApplyThemeRecursive(coloringPanel);
			tabStrip.ThemeChanged();
			addCustomColumnButton.Image = AppContext2.Instance.ThemeColors.GetBitmap("common_icons.16x16_icon_add.png", false);
			if (alertsTable != null) alertsTable.ThemeChanged();
			if (alertActionsTable != null) alertActionsTable.ThemeChanged();
			if (alertFooter != null) alertFooter.UpdateTheme();
			if (alertConditionsTable != null) alertConditionsTable.ThemeChanged();
			if (alertFiltersTable != null) alertFiltersTable.ThemeChanged();
			if (coloringConditionsTable != null) coloringConditionsTable.ThemeChanged();
			if (coloringAlertsTable != null) coloringAlertsTable.ThemeChanged();
			if (columnsGrid != null)
			{
				columnsGrid.ThemeChanged();
				columnsGrid.BorderColor = AppContext2.Instance.ThemeColors.Colors.TableAlternativeBackgroundColor;
				columnsGrid.HeaderBackColor = AppContext2.Instance.ThemeColors.Colors.TableAlternativeBackgroundColor;
				columnsGrid.SeparatorColor = AppContext2.Instance.ThemeColors.Colors.TableSettingsCategoriesBorderColor;
				foreach (TableRow row in columnsGrid.Rows)
				{
					StyleColumnRow(row);
				}
			}
			if (propertyGrid != null)
			{
				propertyGrid.ThemeChanged();
				propertyGrid.BorderColor = AppContext2.Instance.ThemeColors.Colors.TableSettingsCategoriesColor;
				propertyGrid.HeaderBackColor = AppContext2.Instance.ThemeColors.Colors.TableSettingsCategoriesColor;
				propertyGrid.SeparatorColor = AppContext2.Instance.ThemeColors.Colors.TableSettingsCategoriesBorderColor;
				propertyGrid.AlternateRowBackColor = AppContext2.Instance.ThemeColors.Colors.TableSettingsCategoriesColor;
				propertyGrid.SelectionBackColor = AppContext2.Instance.ThemeColors.Colors.TableSettingsSelectedCategoriesColor;
				propertyGrid.HeaderForeColor = AppContext2.Instance.ThemeColors.Colors.TableSettingsCategoriesBackgroundHoverColor;
			}
		}
		/// <summary>
		/// The shared change sink for every editor, and its argument is not read. It marks both the
		/// pending apply and the pending column callback.
		/// </summary>
		void OnPropertyChanged(PropertyItem prop)
		{
			pendingCallback = true;
			applyButton.Enabled = hasPendingChanges = true;
		}
		/// <summary>
		/// FindOpenPanelForm reads isClosed after calling Close to learn whether the window really
		/// closed.
		/// </summary>
		protected override void OnClosed(EventArgs e)
		{
			MainForm.Instance.GuiTick6 -= updateRightSideHeaders;
			isClosed = true;
			base.OnClosed(e);
		}
		/// <summary>
		/// The plain Apply click applies to the target panel only.
		/// </summary>
		void OnApplyClick(object sender, EventArgs e)
		{
			ApplySettings(ApplyMode.Current);
		}
		/// <summary>
		/// Items without an ApplyMode tag are ignored.
		/// </summary>
		void OnApplyMenuItemClick(object sender, EventArgs e)
		{
			if (sender is ToolStripMenuItem && ((ToolStripMenuItem)sender).Tag is ApplyMode)
			{
				ApplySettings((ApplyMode)((ToolStripMenuItem)sender).Tag);
			}
		}
		/// <summary>
		/// A click on the form's background moves focus to the main panel, away from whichever
		/// editor had it.
		/// </summary>
		protected override void OnMouseClick(MouseEventArgs e)
		{
			mainPanel.Focus();
			base.OnMouseClick(e);
		}
		/// <summary>
		/// When there are pending edits, the user chooses whether to apply them first.
		/// </summary>
		void OnSetAsDefaultClick(object sender, EventArgs e)
		{
			if (hasPendingChanges && AdvancedMessageBox.ShowWithFocus(Localization2.Translate("screen.SaveLayoutScreen.Message.ApplyChanges"), Localization2.Translate("screen.SaveLayoutScreen.Message.ApplyChanges.Title"), MessageBoxButtons.YesNo, AdvancedMessageBoxIcon.Question, true, this, null, true, "", OrderEntry2.MessageBoxOptions.Default) == DialogResult.Yes)
			{
				ApplySettings(ApplyMode.Current);
			}
			// The template is built from the panel's current XML. If the user answered No, the
			// unapplied edits are not in it.
			TemplateStore.Instance.SaveTemplate(targetPanel.ToString(), targetPanel.GetXmlSettings(true, true, true), targetPanel.GetXmlSettings(false, true, true));
		}
		void OnResetToDefaultClick(object sender, EventArgs e)
		{
			ResetSettings(false);
		}
		void OnResetToFactoryClick(object sender, EventArgs e)
		{
			ResetSettings(true);
		}
		void ResetSettings(bool isFactory)
		{
			// The common template is applied before the panel-specific one, a chart loads its bars
			// again for the time frame they set (as a chart template does), and the screen is then
			// rebuilt from the panel.
			ApplyXmlSettings(GetDefaultSettings(true, isFactory));
			ApplyXmlSettings(GetDefaultSettings(false, isFactory));
			(targetPanel as AdvancedChartPanel2)?.Chart.ReloadChart(false, false, false);
			Reload();
		}
		/// <summary>
		/// Reads the common or the panel-specific template for this panel's name, factory or saved.
		/// Without one, it falls back to the panel's TableElement for the common part and its
		/// PropertiesElement for the panel part.
		/// </summary>
		System.Xml.XmlElement GetDefaultSettings(bool isCommon, bool isFactory)
		{
			System.Xml.XmlElement node = isCommon ? TemplateStore.Instance.GetCommonTemplate(targetPanel.ToString(), isFactory) : TemplateStore.Instance.GetTemplate(targetPanel.ToString(), isFactory);
			if (node != null)
			{
				return node;
			}
			if (!isCommon)
			{
				return targetPanel.PropertiesElement;
			}
			return targetPanel.TableElement;
		}
		/// <summary>
		/// A null element is skipped and the panel keeps its settings.
		/// </summary>
		void ApplyXmlSettings(System.Xml.XmlElement xmlElement)
		{
			if (xmlElement != null)
			{
				targetPanel.SetXmlSettings(xmlElement);
			}
		}
		/// <summary>
		/// Re-runs Initialize with the General page. Because a category row is still selected,
		/// Initialize rebuilds the editors directly.
		/// </summary>
		void Reload()
		{
			if (targetPanel != null)
			{
				Initialize(targetPanel);
			}
		}
		/// <summary>
		/// Builds the fixed layout: the tab strip at the top, the button bar at the bottom, and the
		/// main panel filling the rest with the four page panels. Windows Forms docks the
		/// last-added control first, which is why the fill panel is added before the top and bottom
		/// bars. The pages start hidden.
		/// </summary>
		void InitializeComponent()
		{
			this.tabStrip = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedTabStrip();
			this.mainPanel = new AdvancedControls.AdvancedPanel();
			this.bottomPanel = new AdvancedControls.AdvancedPanel();
			this.applyButton = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton();
			this.saveLayoutButton = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton();
			this.mainPanel.SuspendLayout();
			this.bottomPanel.SuspendLayout();
			this.generalPanel = new System.Windows.Forms.Panel();
			this.generalLeftPanel = new AdvancedControls.AdvancedPanel();
			this.generalFillPanel = new System.Windows.Forms.Panel();
			this.categoryScrollablePanel = new AdvancedControls.AdvancedScrollablePanel();
			this.generalPanel.SuspendLayout();
			this.generalLeftPanel.SuspendLayout();
			this.generalFillPanel.SuspendLayout();
			this.categoryScrollablePanel.SuspendLayout();
			this.columnsPanel = new System.Windows.Forms.Panel();
			this.columnsLeftPanel = new AdvancedControls.AdvancedPanel();
			this.columnsLeftAddButtonPanel = new System.Windows.Forms.Panel();
			this.columnsFillPanel = new System.Windows.Forms.Panel();
			this.addCustomColumnButton = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton();
			this.columnsScrollablePanel = new AdvancedControls.AdvancedScrollablePanel();
			this.columnsPanel.SuspendLayout();
			this.columnsLeftPanel.SuspendLayout();
			this.columnsLeftAddButtonPanel.SuspendLayout();
			this.columnsFillPanel.SuspendLayout();
			this.columnsScrollablePanel.SuspendLayout();
			this.coloringPanel = new System.Windows.Forms.Panel();
			this.coloringLeftPanel = new AdvancedControls.AdvancedPanel();
			this.coloringFillPanel = new System.Windows.Forms.Panel();
			this.coloringFillTopPanel = new System.Windows.Forms.Panel();
			this.coloringFillBottomPanel = new AdvancedControls.AdvancedPanel();
			this.coloringScrollablePanel = new AdvancedControls.AdvancedScrollablePanel();
			this.coloringPanel.SuspendLayout();
			this.coloringLeftPanel.SuspendLayout();
			this.coloringFillPanel.SuspendLayout();
			this.coloringFillTopPanel.SuspendLayout();
			this.coloringFillBottomPanel.SuspendLayout();
			this.coloringScrollablePanel.SuspendLayout();
			this.alertsPanel = new System.Windows.Forms.Panel();
			this.SuspendLayout();
			// 
			// tabStrip
			// 
			this.tabStrip.Dock = System.Windows.Forms.DockStyle.Top;
			this.tabStrip.Height = 25;
			this.tabStrip.Name = "tabStrip";
			this.tabStrip.ShowTooltips = false;
			this.tabStrip.TabIndex = 0;
			this.tabStrip.AdvancedTabStripStyle = com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedTabStripStyle.Settings;
			// mainPanel
			this.mainPanel.Controls.Add(this.coloringPanel);
			this.mainPanel.Controls.Add(this.columnsPanel);
			this.mainPanel.Controls.Add(this.generalPanel);
			this.mainPanel.Controls.Add(this.alertsPanel);
			this.mainPanel.Padding = new System.Windows.Forms.Padding(0);
			this.mainPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.mainPanel.Name = "mainPanel";
			this.mainPanel.TabIndex = 1;
			// applyButton
			this.applyButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.applyButton.Location = new System.Drawing.Point(548, 16);
			this.applyButton.Name = "applyButton";
			this.applyButton.Size = new System.Drawing.Size(98, 26);
			this.applyButton.TabIndex = 2;
			this.applyButton.Style = com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButtonStyle.Blue;
			this.applyButton.Click += OnApplyClick;
			// saveLayoutButton
			this.saveLayoutButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.saveLayoutButton.Location = new System.Drawing.Point(16, 16);
			this.saveLayoutButton.Name = "saveLayoutButton";
			this.saveLayoutButton.Size = new System.Drawing.Size(98, 26);
			this.saveLayoutButton.TabIndex = 6;
			this.saveLayoutButton.Style = com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButtonStyle.Standard;
			this.saveLayoutButton.AutoExpandOnClick = true;
			this.saveLayoutButton.ShowSubItems = true;
			// bottomPanel
			this.bottomPanel.Controls.Add(this.saveLayoutButton);
			this.bottomPanel.Controls.Add(this.applyButton);
			this.bottomPanel.Name = "buttomPanel";
			this.bottomPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.bottomPanel.Height = 50;
			// generalPanel
			this.generalPanel.Controls.Add(this.generalFillPanel);
			this.generalPanel.Controls.Add(this.generalLeftPanel);
			this.generalPanel.Name = "generalPanel";
			this.generalPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.generalPanel.TabIndex = 1;
			// generalLeftPanel
			this.generalLeftPanel.Name = "generalLeftPanel";
			this.generalLeftPanel.Padding = new System.Windows.Forms.Padding(0, 0, 1, 0);
			this.generalLeftPanel.Dock = System.Windows.Forms.DockStyle.Left;
			this.generalLeftPanel.Width = 213;
			this.generalFillPanel.Controls.Add(this.categoryScrollablePanel);
			this.generalFillPanel.Name = "generalFillPanel";
			this.generalFillPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			// categoryScrollablePanel
			this.categoryScrollablePanel.AutoScroll = true;
			this.categoryScrollablePanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.categoryScrollablePanel.Name = "categoryScrollablePanel";
			this.categoryScrollablePanel.TabIndex = 6;
			// columnsPanel
			this.columnsPanel.Controls.Add(this.columnsFillPanel);
			this.columnsPanel.Controls.Add(this.columnsLeftPanel);
			this.columnsPanel.Name = "columnsPanel";
			this.columnsPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.columnsPanel.TabIndex = 0;
			// columnsLeftPanel
			this.columnsLeftPanel.Controls.Add(this.columnsLeftAddButtonPanel);
			this.columnsLeftPanel.Name = "columnsLeftPanel";
			this.columnsLeftPanel.Dock = System.Windows.Forms.DockStyle.Left;
			this.columnsLeftPanel.Padding = new System.Windows.Forms.Padding(0, 0, 1, 0);
			this.columnsLeftPanel.Width = 213;
			// columnsLeftAddButtonPanel
			this.columnsLeftAddButtonPanel.Controls.Add(this.addCustomColumnButton);
			this.columnsLeftAddButtonPanel.Name = "columnsLeftAddButtonPanel";
			this.columnsLeftAddButtonPanel.Dock = System.Windows.Forms.DockStyle.Top;
			this.columnsLeftAddButtonPanel.Height = 25;
			// addCustomColumnButton
			this.addCustomColumnButton.ImageAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.addCustomColumnButton.Location = new System.Drawing.Point(0, 0);
			this.addCustomColumnButton.Name = "addCustomColumnButton";
			this.addCustomColumnButton.Size = new System.Drawing.Size(45, 21);
			this.addCustomColumnButton.TabIndex = 6;
			this.addCustomColumnButton.Style = com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButtonStyle.Standard;
			this.addCustomColumnButton.Click += OnAddCustomColumnClick;
			// columnsFillPanel
			this.columnsFillPanel.Controls.Add(this.columnsScrollablePanel);
			this.columnsFillPanel.Name = "columnsFillPanel";
			this.columnsFillPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			// columnsScrollablePanel
			this.columnsScrollablePanel.Name = "columnsScrollablePanel";
			this.columnsScrollablePanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.columnsScrollablePanel.AutoScroll = true;
			this.columnsScrollablePanel.TabIndex = 5;
			// coloringPanel
			this.coloringPanel.Controls.Add(this.coloringFillPanel);
			this.coloringPanel.Controls.Add(this.coloringLeftPanel);
			this.coloringPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.coloringPanel.Name = "coloringPanel";
			this.coloringPanel.TabIndex = 9;
			// coloringFillPanel
			this.coloringFillPanel.Controls.Add(this.coloringFillBottomPanel);
			this.coloringFillPanel.Controls.Add(this.coloringFillTopPanel);
			this.coloringFillPanel.Name = "coloringFillPanel";
			this.coloringFillPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			// coloringFillBottomPanel
			this.coloringFillBottomPanel.Controls.Add(this.coloringScrollablePanel);
			this.coloringFillBottomPanel.Name = "coloringFillBottomPanel";
			this.coloringFillBottomPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.coloringFillBottomPanel.Padding = new System.Windows.Forms.Padding(0, 1, 0, 0);
			// coloringScrollablePanel
			this.coloringScrollablePanel.AutoScroll = true;
			this.coloringScrollablePanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.coloringScrollablePanel.Name = "coloringScrollablePanel";
			this.coloringScrollablePanel.TabIndex = 6;
			// coloringFillTopPanel
			this.coloringFillTopPanel.Name = "coloringFillTopPanel";
			this.coloringFillTopPanel.Dock = System.Windows.Forms.DockStyle.Top;
			this.coloringFillTopPanel.Height = 250;
			// coloringLeftPanel
			this.coloringLeftPanel.Name = "coloringLeftPanel";
			this.coloringLeftPanel.Dock = System.Windows.Forms.DockStyle.Left;
			this.coloringLeftPanel.Width = 213;
			this.coloringLeftPanel.Padding = new System.Windows.Forms.Padding(0, 0, 1, 0);
			// alertsPanel
			this.alertsPanel.Name = "alertsPanel";
			this.alertsPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.alertsPanel.TabIndex = 8;
			this.alertsPanel.Visible = false;
			// PanelSettingsScreen
			this.ClientSize = new System.Drawing.Size(664, 614);
			this.Controls.Add(this.mainPanel);
			this.Controls.Add(this.tabStrip);
			this.Controls.Add(this.bottomPanel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Name = "PanelSettingsScreen";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.mainPanel.ResumeLayout(true);
			this.bottomPanel.ResumeLayout(true);
			this.coloringScrollablePanel.ResumeLayout(true);
			this.coloringFillBottomPanel.ResumeLayout(true);
			this.coloringFillTopPanel.ResumeLayout(true);
			this.coloringFillPanel.ResumeLayout(true);
			this.coloringLeftPanel.ResumeLayout(true);
			this.coloringPanel.ResumeLayout(true);
			this.columnsPanel.ResumeLayout(true);
			this.columnsLeftPanel.ResumeLayout(true);
			this.columnsLeftAddButtonPanel.ResumeLayout(true);
			this.columnsFillPanel.ResumeLayout(true);
			this.columnsScrollablePanel.ResumeLayout(true);
			this.generalPanel.ResumeLayout(true);
			this.generalLeftPanel.ResumeLayout(true);
			this.generalFillPanel.ResumeLayout(true);
			this.categoryScrollablePanel.ResumeLayout(true);
			this.ResumeLayout(true);
			this.coloringPanel.Visible = false;
			this.columnsPanel.Visible = false;
			this.generalPanel.Visible = false;
		}
	}
}
