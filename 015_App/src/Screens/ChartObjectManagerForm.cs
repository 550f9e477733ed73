/*
 * Shows a tool window that lists one chart panel's indicators, drawings and overlays in a
 * three-tab table, and lets the user toggle, locate, configure and remove them. ShowForPanel keeps
 * one window per chart panel in a static map and picks a tab; a tab change runs LoadItems, which
 * rebuilds the rows from the chart's live collections, each wrapped in a nested ObjectManagerItem
 * that supplies the cell values. Button cells, the Visible cell and the context menu send chart
 * actions to the chart's action processor, and the chart's change events reload the active tab.
 * Two main-window timers refresh row state, tab counts and table updates, and closing this window
 * or its chart panel undoes every subscription and frees the map entry.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using com.TalnoNor.Trading.util;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using App.Panels;
using AccountSelection;
using QuickTableControls;
using Controls2;
using Resources;
using Accounts;
using Charting;
using Core2;
using TableRow = QuickTableControls.TableRow;
// The chart's elements (indicators, overlays) and the chart as the scripts' chart host, as the chart panel's pieces name them.
using ChartElement = Charting.ChartIndicatorBase;
using ChartHost = Charting.IChartHost;
// The manager's items are the chart's own objects: a drawing on the chart, an indicator renderer,
// an overlay (017 Charting/ObjectManagerNames.cs holds the names it reads on them).
using DrawingItem = Charting.ChartDrawing;
using IndicatorItem = Charting.AdvancedChartBaseIndicatorRenderer;
using OverlayItem = Charting.InstrumentChartController;

namespace Screens {
	/// <summary>
	/// Summary description for AdvancedChartObjectManagerScreen.
	/// </summary>
	[Controls2.ScreenNameAttribute("AdvancedChartObjectManagerScreen")]
	public class ChartObjectManagerForm : AdvancedForm, ILocalizable, Resources.IThemeable {
		/// <summary>
		/// One open window per chart panel: ShowForPanel reads and fills it and OnFormClosed
		/// removes the entry, so a second request for the same panel brings the existing window
		/// forward instead of building another.
		/// </summary>
		private static Dictionary<AdvancedChartPanel2,ChartObjectManagerForm> openInstances = new Dictionary<AdvancedChartPanel2,ChartObjectManagerForm>();
		private System.ComponentModel.IContainer components;
		private AdvancedTabStrip tabStrip;
		private AdvancedPanel mainPanel;
		private AdvancedPanel centerPanel;
		private QuickTable objectTable;
		private AdvancedPanel bottomPanel;
		private AdvancedButton closeButton;
		/// <summary>
		/// Bitmaps for the button columns (3 show on chart, 4 settings, 5 remove), loaded from the
		/// current theme in ThemeChanged and copied into each row's cell styles by SetupRow.
		/// </summary>
		private System.Drawing.Bitmap viewDefaultIcon;
		private System.Drawing.Bitmap settingsDefaultIcon;
		private System.Drawing.Bitmap viewHoverIcon;
		private System.Drawing.Bitmap removeDefaultIcon;
		private System.Drawing.Bitmap settingsHoverIcon;
		private System.Drawing.Bitmap removeHoverIcon;
		/// <summary>
		/// Popup menu for the table, filled by BuildContextMenu; each item's Tag is its translation
		/// key, which the click and opening handlers use to identify it and Localize uses to
		/// retranslate it.
		/// </summary>
		private ChartActionToolStrip contextMenu = new ChartActionToolStrip();
		/// <summary>
		/// Localized tab names without counts; UpdateTabTitles appends the current count, e.g. a
		/// title "Tools" and a count of 3 give "Tools (3)".
		/// </summary>
		private string indicatorsTitle = string.Empty;
		private string toolsTitle = string.Empty;
		private string overlaysTitle = string.Empty;
		/// <summary>
		/// Counts shown in the tab titles, recomputed by UpdateCounts on every GUI tick.
		/// </summary>
		private int indicatorsCount;
		private int toolsCount;
		private int overlaysCount;
		/// <summary>
		/// Set by the constructor and cleared last in OnFormClosed; ToolManagers and UpdateCounts
		/// return early while it or its chart is null.
		/// </summary>
		private AdvancedChartPanel2 chartPanel;
		private AdvancedTabItem indicatorsTab;
		private AdvancedTabItem toolsTab;
		private AdvancedTabItem overlaysTab;

		/// <summary>
		/// Which kind of object the table lists. Assign through ActiveType rather than this field,
		/// because the setter also recomputes which columns are shown.
		/// </summary>
		private ObjectManagerType activeTab;
		private ObjectManagerType ActiveType {
			get { return this.activeTab; }
			set { this.activeTab = value; UpdateColumnVisibility(); }
		}

		/// <summary>
		/// Columns are 0 name, 1 window, 2 visible, 3 show on chart, 4 settings, 5 remove.
		/// Indicators show window and visible, drawings show window and show-on-chart (the only
		/// kind OnButtonItem can locate), overlays show only visible; columns 0, 4 and 5 are not
		/// touched. The table then rebuilds its column menu and layout and repaints, so the change
		/// shows at once.
		/// </summary>
		private void UpdateColumnVisibility(){
			if(this.activeTab==ObjectManagerType.Indicators){
				this.objectTable.tableColumns[1].Hidden=false;
				this.objectTable.tableColumns[2].Hidden=false;
				this.objectTable.tableColumns[3].Hidden=true;
			}
			else if(this.activeTab==ObjectManagerType.DrawObjects){
				this.objectTable.tableColumns[1].Hidden=false;
				this.objectTable.tableColumns[2].Hidden=true;
				this.objectTable.tableColumns[3].Hidden=false;
			}
			else if(this.activeTab==ObjectManagerType.Overlays){
				this.objectTable.tableColumns[1].Hidden=true;
				this.objectTable.tableColumns[2].Hidden=false;
				this.objectTable.tableColumns[3].Hidden=true;
			}
			this.objectTable.RebuildColumnMenu();
			this.objectTable.CollectUpdateColumns();
			this.objectTable.SortColumns();
			this.objectTable.RequestRepaint();
		}
		
		/// <summary>
		/// Each tab's Tag holds its ObjectManagerType, so the selected tab alone decides which kind
		/// is loaded.
		/// </summary>
		private void OnSelectedTabChanged(AdvancedControls.TabItemPair ev){
			this.ActiveType=(ObjectManagerType)this.tabStrip.SelectedTabItem.Tag;
			this.LoadItems(this.activeTab);
		}
		
		/// <summary>
		/// Constructor
		/// </summary>
		private ChartObjectManagerForm(AdvancedChartPanel2 AdvancedChartPanel) : base()
		{
			//
			// Required for Windows Form Designer support
			//
			this.InitializeComponent();
			this.SetPadding(new System.Windows.Forms.Padding(1,this.Padding.Top,1,this.Padding.Bottom));
			this.MinimumSize=new System.Drawing.Size(200,200);
			this.chartPanel = AdvancedChartPanel;
			// The table takes its columns from this placeholder item. It is built as an indicator
			// item because the ObjectManagerItem constructor reads Tool from a drawing's data,
			// which would fail on null.
			this.objectTable.BindTable(new ObjectManagerItem(null, ObjectManagerType.Indicators, 0),null);
			this.objectTable.ColoringRowsEnabled = false;
			this.objectTable.ShowColumnMenu = false;
			this.objectTable.AllowMultiSelect=true;
			this.objectTable.AfterEditItem += new QuickTable.AfterEditHandler(this.OnEditItem);
			this.objectTable.AfterButtonItem += new QuickTable.AfterButtonHandler(this.OnButtonItem);
			
			this.objectTable.tableColumns[3].Enabled = this.objectTable.tableColumns[4].Enabled =  this.objectTable.tableColumns[5].Enabled = false;
			
			this.tabStrip.SelectedTabChanged+=new AdvancedControls.EventArgsHandler(this.OnSelectedTabChanged);
			this.tabStrip.addButton.Visible=false;
			this.tabStrip.DrawBottomLine=true;
			this.tabStrip.OffsetBetweenTabs=2;
			this.tabStrip.LeftPadding=8;
			
			// Tabs start with empty titles; Localize sets their text below, and UpdateTabTitles
			// adds the counts on each GUI tick.
			this.indicatorsTab=new AdvancedTabItem(this.indicatorsTitle);
			this.indicatorsTab.Tag = ObjectManagerType.Indicators;
			this.indicatorsTab.AllowClose = false;
			this.tabStrip.TabItems.AddTabItem(this.indicatorsTab);

			this.toolsTab=new AdvancedTabItem(this.toolsTitle);
			this.toolsTab.Tag = ObjectManagerType.DrawObjects;
			this.toolsTab.AllowClose = false;
			this.tabStrip.TabItems.AddTabItem(this.toolsTab);

			this.overlaysTab=new AdvancedTabItem(this.overlaysTitle);
			this.overlaysTab.Tag = ObjectManagerType.Overlays;
			this.overlaysTab.AllowClose = false;
			this.tabStrip.TabItems.AddTabItem(this.overlaysTab);
			
			// The indicator and overlay tabs appear only when the localization does not hide them
			// and the chart reports the matching remove-all action as available; the tools tab
			// depends on the localization alone.
			indicatorsTab.Visible = !Localizer.IsHidden("ChartObjectManager.Indicators") && this.chartPanel.Chart.ActionProcessor.GetAdvancedChartActionState(ChartAction.Create(ChartActionType.RemoveAllIndicators, null, true)).IsAvailable;
			toolsTab.Visible = !Localizer.IsHidden("ChartObjectManager.Tools");
			overlaysTab.Visible = !Localizer.IsHidden("ChartObjectManager.Overlays") && this.chartPanel.Chart.ActionProcessor.GetAdvancedChartActionState(ChartAction.Create(ChartActionType.RemoveAllOverlays, null, true)).IsAvailable;
			
			// Selects the first visible tab in strip order, or none (-1) when all three are
			// hidden; ShowForPanel later switches to the requested tab.
			this.tabStrip.SelectedTabIndex = 
				indicatorsTab.Visible ? 0 : 
				toolsTab.Visible ? 1 :
				overlaysTab.Visible ? 2 :
				-1;
			// ThemeChanged loads the button icons and also restyles any rows already created by
			// the tab selection above. Localize runs before BuildContextMenu, so its menu loop
			// finds no items yet and the items are translated as they are built.
			this.ThemeChanged();
			this.Localize();
			// Every subscription made from here on is undone in OnFormClosed. The tool manager
			// subscription covers only the managers the chart has at this moment.
			AdvancedChartPanel.Chart.IndicatorsOverlaysChanged += new System.Action(this.OnIndicatorsChanged);
			AdvancedChartPanel.FormClosing+=new System.Windows.Forms.FormClosingEventHandler(this.OnChartPanelClosing);
			this.BuildContextMenu();
			this.SubscribeToolEvents();
			Screens.MainForm.Instance.Backgr6Tick+=new RefreshHandler(this.OnBackgroundTick);
			Screens.MainForm.Instance.GuiTick1+=new RefreshHandler(this.OnGuiTick);
		}

		/// <summary>
		/// Each GUI tick recomputes every row's Active flag and the tab counts from the current
		/// tool state, then repaints.
		/// </summary>
		private void OnGuiTick()
		{
			if(this.objectTable!=null)
			{
				foreach(TableRow row in this.objectTable.Rows)
				{
					this.UpdateRowActive(row);
				}

				this.objectTable.RequestRepaint();
				this.UpdateCounts();
			}
		}

		private void OnBackgroundTick() {
			if(this.objectTable!=null)
				this.objectTable.ProcessUpdates();
		}
		/// <summary>
		/// Runs just before the menu opens: remove-selected needs at least one selected row and
		/// remove-all at least one row, so neither can be clicked with nothing to act on. Items
		/// without a Tag are left as they are.
		/// </summary>
		private void OnContextMenuOpening(object sender,System.ComponentModel.CancelEventArgs e) {
			foreach(ToolStripMenuItem item in this.contextMenu.Items) {
				if(item.Tag==null)
					continue;
				switch(item.Tag.ToString()) {
					case "chart.menu.ObjectManager.RemoveSelected":
						item.Enabled = this.objectTable.SelectedTableRows.Count>0;
						break;
					case "chart.menu.ObjectManager.RemoveAll":
						item.Enabled = this.objectTable.Rows.Count>0;
						break;
				}
			}
		}
		/// <summary>
		/// Reapplies the active kind's column visibility whenever the table asks for a reset.
		/// </summary>
		private void OnTableReset(object sender,System.EventArgs e) {
			this.UpdateColumnVisibility();
		}
		/// <summary>
		/// Called once from the constructor; each item shows its translated key and keeps the raw
		/// key in Tag. A second call would add another pair of items and handlers.
		/// </summary>
		public void BuildContextMenu() {
			this.contextMenu.Renderer = App.Runtime.ThemedMenuRenderer.Instance;
			ToolStripMenuItem menuItem = new System.Windows.Forms.ToolStripMenuItem(Localization2.Translate("chart.menu.ObjectManager.RemoveSelected"));
			menuItem.Tag = "chart.menu.ObjectManager.RemoveSelected";
			menuItem.Visible = true;
			this.contextMenu.Items.Add(menuItem);
			
			menuItem = new System.Windows.Forms.ToolStripMenuItem(Localization2.Translate("chart.menu.ObjectManager.RemoveAll"));
			menuItem.Tag = "chart.menu.ObjectManager.RemoveAll";
			menuItem.Visible = true;
			this.contextMenu.Items.Add(menuItem);
			
			this.contextMenu.ItemClicked+=new System.Windows.Forms.ToolStripItemClickedEventHandler(this.OnContextMenuItemClicked);
			this.contextMenu.Opening+=new CancelEventHandler(this.OnContextMenuOpening);
			
			this.objectTable.PopupMenu=(object)this.contextMenu as ChartActionToolStrip;
		}
		/// <summary>
		/// Turns a menu choice into chart actions for the active kind: one remove action per
		/// selected row, or a single remove-all action. Rows are not removed here; the table
		/// changes when the chart's change events reload or trim it.
		/// </summary>
		private void OnContextMenuItemClicked(object sender, ToolStripItemClickedEventArgs e) {
			if(e.ClickedItem.Tag!=null) {
				switch(e.ClickedItem.Tag.ToString()) {
					case "chart.menu.ObjectManager.RemoveSelected":
						switch(ActiveType) {
							case ObjectManagerType.Indicators:
								foreach(ObjectManagerItem item in this.objectTable.SelectedRows) {
									this.chartPanel.Chart.ActionProcessor.ProcessAdvancedChartAction(ChartAction.Create(ChartActionType.RemoveIndicator, item.Data, true),false);
								}
								break;
							case ObjectManagerType.DrawObjects:
								foreach(ObjectManagerItem item in this.objectTable.SelectedRows) {
									this.chartPanel.Chart.ActionProcessor.ProcessAdvancedChartAction(ChartAction.Create(ChartActionType.RemoveObject, item.Data, true),false);
								}
								break;
							case ObjectManagerType.Overlays:
								foreach(ObjectManagerItem item in this.objectTable.SelectedRows) {
									this.chartPanel.Chart.ActionProcessor.ProcessAdvancedChartAction(ChartAction.Create(ChartActionType.RemoveOverlay,item.Data, true), false);
								}
								break;
						}
						break;
					case "chart.menu.ObjectManager.RemoveAll":
						switch(ActiveType) {
							case ObjectManagerType.Indicators:
								// Remove-all passes true as the action's data for indicators and
								// overlays, and null for drawings.
								this.chartPanel.Chart.ActionProcessor.ProcessAdvancedChartAction(ChartAction.Create(ChartActionType.RemoveAllIndicators,true,true),false);
								break;
							case ObjectManagerType.DrawObjects:
								this.chartPanel.Chart.ActionProcessor.ProcessAdvancedChartAction(ChartAction.Create(ChartActionType.RemoveAllObjects,null,true),false);
								break;
							case ObjectManagerType.Overlays:
								this.chartPanel.Chart.ActionProcessor.ProcessAdvancedChartAction(ChartAction.Create(ChartActionType.RemoveAllOverlays,true,true),false);
								break;
						}
						break;
				}
			}
		}
		/// <summary>
		/// Handles clicks on the button columns: 3 locates a drawing, 4 opens the object's
		/// properties window, 5 removes it. Any other index returns before the row refresh at the
		/// end.
		/// </summary>
		private void OnButtonItem(ITableItem item, int index) {
			ObjectManagerItem managerItem = item as ObjectManagerItem;
			switch(index) {
				// Column 3 is shown only on the drawings tab, and this branch casts the data to a
				// drawing. Each point's first coordinate is a time in ticks, and their mean is
				// centred, e.g. points at ticks 1,000 and 3,000 centre the view on 2,000.
				case 3:
					double avgTime = 0;
					DrawingItem drawing = managerItem.Data as DrawingItem;
					for (int i = 0; i < drawing.Tool.Points.Length; i++){
						avgTime += drawing.Tool.Points[i][0];
					}
					avgTime = avgTime/drawing.Tool.Points.Length;
					this.chartPanel.Chart.EnsureTimeVisible(new System.DateTime((long)avgTime,System.DateTimeKind.Utc),EnsureVisibleMode.Center);
					// Clears the chart's current selection so that only this drawing ends up
					// selected.
					foreach(DrawingItem item2 in chartPanel.Chart.GetSelectedItems()){
						item2.Deselect();          
					}
					drawing.Select();
					// If the first point, or the second point of a drawing with two or more, is
					// still outside the open visible range (Min, Max), the view is centred on the
					// first point instead, so at least that point is on screen. A point exactly at
					// Min or Max counts as outside.
					if(!(this.chartPanel.Chart.GetVisibleTimeRange().Max>drawing.Tool.Points[0][0]) ||
						!(this.chartPanel.Chart.GetVisibleTimeRange().Min<drawing.Tool.Points[0][0]) ||
						(drawing.Tool.PointsCount>=2 && (
						!(this.chartPanel.Chart.GetVisibleTimeRange().Max>drawing.Tool.Points[1][0]) ||
						!(this.chartPanel.Chart.GetVisibleTimeRange().Min<drawing.Tool.Points[1][0]))
					)){
						this.chartPanel.Chart.EnsureTimeVisible(new System.DateTime((long)drawing.Tool.Points[0][0],System.DateTimeKind.Utc),EnsureVisibleMode.Center);
					}
					break;
				case 4:
					switch(activeTab){
						case ObjectManagerType.Indicators:
							this.chartPanel.Chart.ActionProcessor.ProcessAdvancedChartAction(ChartAction.Create(ChartActionType.ShowIndicatorPropertyWindow,managerItem.Data, true),false);
							break;
						case ObjectManagerType.Overlays:
							this.chartPanel.Chart.ActionProcessor.ProcessAdvancedChartAction(ChartAction.Create(ChartActionType.ShowOverlayPropertyWindow, managerItem.Data, true), false);
							break;
						case ObjectManagerType.DrawObjects:
							this.chartPanel.Chart.ActionProcessor.ProcessAdvancedChartAction(ChartAction.Create(ChartActionType.ShowDrawObjectPropertiesWindow,managerItem.Data, true),false);
							break;
					}
					break;
				case 5:
					switch(activeTab){
						case ObjectManagerType.Indicators:
							this.chartPanel.Chart.ActionProcessor.ProcessAdvancedChartAction(ChartAction.Create(ChartActionType.RemoveIndicator, managerItem.Data, true), false);
							break;
						case ObjectManagerType.Overlays:
							this.chartPanel.Chart.ActionProcessor.ProcessAdvancedChartAction(ChartAction.Create(ChartActionType.RemoveOverlay, managerItem.Data,true),false);
							break;
						case ObjectManagerType.DrawObjects:
							this.chartPanel.Chart.ActionProcessor.ProcessAdvancedChartAction(ChartAction.Create(ChartActionType.RemoveObject,managerItem.Data,true),false);
							break;
					}
					break;
				default:
					return;
			}
			// Redraws the clicked row's cells; skipped when the item has no row.
			if(managerItem.Row!=null)
				managerItem.Row.RefreshColumns(managerItem);
		}

		/// <summary>
		/// Toggles visibility of indicator and overlay rows whatever the edited value or column; on
		/// the drawings tab, where the Visible column is hidden, it returns without a redraw. The
		/// chart is asked to redraw before the row rereads the flag.
		/// </summary>
		private void OnEditItem(object sender, ITableItem item, int index,object value,int comboIndex) {
			ObjectManagerItem managerItem = item as ObjectManagerItem;
			switch(activeTab){
				case ObjectManagerType.Indicators:
					((IndicatorItem)managerItem.Data).Visible = !((IndicatorItem)managerItem.Data).Visible;
					break;
				case ObjectManagerType.Overlays:
					((OverlayItem)managerItem.Data).Renderer.Visible = !((OverlayItem)managerItem.Data).Renderer.Visible;
					break;
				default:
					return;
			}
			this.chartPanel.Chart.RequestRedraw();
			managerItem.Row.RefreshColumns(managerItem);
		}
		
		/// <summary>
		/// With three tabs carrying distinct Tags at most one matches, and a type with no matching
		/// tab leaves the selection unchanged.
		/// </summary>
		public void SelectTabByType(ObjectManagerType mType){
			foreach(AdvancedTabItem item in this.tabStrip.TabItems){
				if((ObjectManagerType)item.Tag == mType){
					this.tabStrip.SelectedTabItem=item;
				}
			}
		}
		
		/// <summary>
		/// Styles cells 2 to 5 of a row: the Visible cell and the three button cells with the icons
		/// of the current theme, all with IsEnabled false, then sets the row's Active flag.
		/// LoadItems and OnToolAdded call it for every row they create.
		/// </summary>
		private void SetupRow(TableRow row){
			row.Cells[2,true].Style=new CellStyle();
			row.Cells[2,true].Style.Kind=4;
			row.Cells[2,true].IsEnabled=false;
			row.Cells[3,true].Style=new CellStyle();
			row.Cells[3,true].Style.Kind=174;
			row.Cells[3,true].Style.Image=viewDefaultIcon;
			row.Cells[3,true].Style.HoverImage=viewHoverIcon;
			row.Cells[3,true].IsEnabled=false;
			row.Cells[4,true].Style=new CellStyle();
			row.Cells[4,true].Style.Kind=174;
			row.Cells[4,true].Style.Image=settingsDefaultIcon;
			row.Cells[4,true].Style.HoverImage=settingsHoverIcon;
			row.Cells[4,true].IsEnabled=false;
			row.Cells[5,true].Style=new CellStyle();
			row.Cells[5,true].Style.Kind=174;
			row.Cells[5,true].Style.Image=removeDefaultIcon;
			row.Cells[5,true].Style.HoverImage=removeHoverIcon;
			row.Cells[5,true].IsEnabled=false;
			this.UpdateRowActive(row);
		}
		
		/// <summary>
		/// ResetRows clears the table, then one row is added per object in the chart's current
		/// collection for the given kind. Indicator and overlay items draw a fresh number from
		/// nextId on every reload, while drawing items use the tool's display name as their id.
		/// Indicators and overlays get window number 0: the indicator's window column reads
		/// WindowIndex instead, and overlays hide that column.
		/// </summary>
		private void LoadItems(ObjectManagerType type){
			ActiveType=type;
			this.objectTable.ResetRows();
			if(type == ObjectManagerType.Indicators){
				foreach(IndicatorItem obj in chartPanel.Chart.IndicatorRenderers){
					TableRow row = this.objectTable.GetOrCreateRow(new ObjectManagerItem(obj, type,0));
					this.SetupRow(row);
				}
			}
			else if(type==ObjectManagerType.DrawObjects){
				foreach(KeyValuePair<ChartToolManager,int> tools in this.ToolManagers()){
					foreach (DrawingItem obj in tools.Key.Tools){
						// The window's index in its container is stored as the window number (as
						// the manager's ToolAdded gives it), and column 1 shows it as "main
						// window" for 0 and "sub window i" otherwise.
						TableRow row = this.objectTable.GetOrCreateRow(new ObjectManagerItem(obj, type, tools.Value));
						this.SetupRow(row);
					}
				}
			}
			else if(type==ObjectManagerType.Overlays){
				foreach(OverlayItem obj in this.chartPanel.Chart.Overlays){
					TableRow row = this.objectTable.GetOrCreateRow(new ObjectManagerItem(obj, type, 0));
					this.SetupRow(row);
				}
			}
		}
		
		/// <summary>
		/// Tab text is the stored title plus the count in parentheses; the strip is refreshed so
		/// the new widths are drawn.
		/// </summary>
		private void UpdateTabTitles(){
			this.indicatorsTab.Text = this.indicatorsTitle + " (" + this.indicatorsCount + ")";
			this.toolsTab.Text = this.toolsTitle + " (" + this.toolsCount + ")";
			this.overlaysTab.Text = this.overlaysTitle + " (" + this.overlaysCount + ")" ;
			this.tabStrip.Refresh();
		}
		
		/// <summary>
		/// Indicator and overlay counts are the chart's collection sizes. The tools count includes
		/// only drawings that are sync-active or bound to this chart's ChartID, the same test
		/// UpdateRowActive uses, so it can be lower than the rows LoadItems lists: three drawings,
		/// one bound to another chart and not sync-active, give a count of 2.
		/// </summary>
		private void UpdateCounts(){
			if(this.chartPanel == null || this.chartPanel.Chart == null)
				return;
			this.indicatorsCount=this.chartPanel.Chart.IndicatorRenderers.Count;
			this.toolsCount=0;
			foreach(KeyValuePair<ChartToolManager,int> tools in this.ToolManagers()){
				this.toolsCount += tools.Key.Tools.Where(t=> t.Tool.IsSyncActive || (t.Tool.ChartId.HasValue && t.Tool.ChartId.Value==this.chartPanel.Chart.ChartID)).Count();
			}
			this.overlaysCount=this.chartPanel.Chart.Overlays.Count;
			this.UpdateTabTitles();
		}
		
		/// <summary>
		/// The tool managers of the chart's windows (one per window, among its renderers), each
		/// with the window's index in its container.
		/// </summary>
		private List<KeyValuePair<ChartToolManager,int>> ToolManagers(){
			// Window indices restart at 0 in each container, so windows in different containers
			// can share a number, and a window with several tool managers adds one entry per
			// manager.
			List<KeyValuePair<ChartToolManager,int>> list = new List<KeyValuePair<ChartToolManager,int>>();
			if(this.chartPanel == null || this.chartPanel.Chart == null)
				return list;
			foreach(ChartWindowManager container in this.chartPanel.Chart.Containers){
				for (int i = 0; i < container.Windows2.Count; i++){
					foreach(ChartToolManager tools in container.Windows2[i].AllRenderers.OfType<ChartToolManager>()){
						list.Add(new KeyValuePair<ChartToolManager,int>(tools, i));
					}
				}
			}
			return list;
		}

		/// <summary>
		/// Subscribes to the managers present at the time of the call; the constructor is the only
		/// caller.
		/// </summary>
		private void SubscribeToolEvents(){
			foreach(KeyValuePair<ChartToolManager,int> tools in this.ToolManagers()){
				tools.Key.ToolAdded += this.OnToolAdded;
				tools.Key.ToolRemoved += this.OnToolRemoved;
				tools.Key.Repopulated += this.OnToolsChanged;
			}
		}

		/// <summary>
		/// Walks the managers present now, so it has to run while chartPanel is still set; without
		/// it ToolManagers returns an empty list and nothing is unsubscribed.
		/// </summary>
		private void UnsubscribeToolEvents(){
			foreach(KeyValuePair<ChartToolManager,int> tools in this.ToolManagers()){
				tools.Key.ToolAdded -= this.OnToolAdded;
				tools.Key.ToolRemoved -= this.OnToolRemoved;
				tools.Key.Repopulated -= this.OnToolsChanged;
			}
		}
		
		/// <summary>
		/// A change to the indicators or overlays reloads whichever tab is active, including the
		/// drawings tab.
		/// </summary>
		private void OnIndicatorsChanged(){
			this.LoadItems(this.activeTab);
		}
		
		private void OnToolsChanged(){
			this.LoadItems(this.activeTab);
		}
		
		/// <summary>
		/// Acts only while the drawings tab is shown. The key passed is the tool's display name,
		/// the same string ObjectManagerItem uses as a drawing's ItemId.
		/// </summary>
		private void OnToolRemoved(DrawingItem obj){
			if(obj.Tool != null && this.ActiveType == ObjectManagerType.DrawObjects){
				this.objectTable.RemoveRow(obj.Tool.DisplayName);
			}
		}

		/// <summary>
		/// The manager's window number becomes the row's window column value. On other tabs nothing
		/// happens, and the drawing is listed at the next reload of the drawings tab.
		/// </summary>
		private void OnToolAdded(DrawingItem obj,int winNum){
			if(this.ActiveType == ObjectManagerType.DrawObjects){
				this.SetupRow(this.objectTable.GetOrCreateRow(new ObjectManagerItem(obj,activeTab,winNum)));
			}
		}
		
		
		/// <summary>
		/// Only drawing rows change: Active is true when the tool is sync-active or its ChartId
		/// equals this chart's ChartID. Rows of other kinds keep their flag.
		/// </summary>
		private void UpdateRowActive(TableRow row){
			if(row==null)
				return;
			ObjectManagerItem item = row.Item as ObjectManagerItem;
			if(item!=null){
				DrawingItem d = item.Data as DrawingItem;
				if(d!=null){
					row.Active = d.Tool.IsSyncActive || (d.Tool.ChartId.HasValue && d.Tool.ChartId.Value==this.chartPanel.Chart.ChartID);
				}
			}
		}

		/// <summary>Localizes window components.</summary>
		public void Localize() {

			// Menu items keep their translation key in Tag, so a language change can retranslate
			// them in place.
			foreach(ToolStripMenuItem item in this.contextMenu.Items) {
				item.Text = Localization2.Translate((string)item.Tag);
			}
			
			this.Text = Localization2.Translate("ChartObjectManager.Text");
			this.indicatorsTab.Text = Localization2.Translate("ChartObjectManager.Indicators");
			this.toolsTab.Text = Localization2.Translate("ChartObjectManager.Tools");
			this.overlaysTab.Text = Localization2.Translate("ChartObjectManager.Overlays");
			this.closeButton.Text = Localization2.Translate("ChartObjectManager.Close");
			objectTable.Localize();
			// The plain titles are stored for UpdateTabTitles, which replaces the tab texts above
			// with "title (count)" on the next GUI tick.
			this.indicatorsTitle = Localization2.Translate("ChartObjectManager.Indicators");
			this.toolsTitle = Localization2.Translate("ChartObjectManager.Tools");
			this.overlaysTitle = Localization2.Translate("ChartObjectManager.Overlays");
			this.Refresh();
		}

		/// <summary>
		/// Reloads theme colours and the six button bitmaps, then writes the new images into rows
		/// already in the table, because SetupRow copies only the bitmaps current when each row was
		/// made.
		/// </summary>
		public override void ThemeChanged() {
			base.ThemeChanged ();
			this.bottomPanel.TopBorder.InnerColor = AppContext2.Instance.ThemeColors.Colors.Window_SeparatorConfirmBottomColor;
			this.bottomPanel.TopBorder.SetTopColor(AppContext2.Instance.ThemeColors.Colors.Window_SeparatorConfirmTopColor);
			this.bottomPanel.BackColor = AppContext2.Instance.ThemeColors.Colors.Window_ConfirmAreaBackgroundColor;

			this.settingsDefaultIcon = AppContext2.Instance.ThemeColors.GetBitmap("common_icons.16x16_icon_settings_default.png", false);
			this.settingsHoverIcon = AppContext2.Instance.ThemeColors.GetBitmap("common_icons.16x16_icon_settings_hover.png", false);
			this.viewDefaultIcon = AppContext2.Instance.ThemeColors.GetBitmap("common_icons.16x16_icon_view_default.png", false);
			this.viewHoverIcon = AppContext2.Instance.ThemeColors.GetBitmap("common_icons.16x16_icon_view_hover.png", false);
			this.removeDefaultIcon = AppContext2.Instance.ThemeColors.GetBitmap("common_icons.16x16_icon_remove_default.png", false);
			this.removeHoverIcon = AppContext2.Instance.ThemeColors.GetBitmap("common_icons.16x16_icon_remove_hover.png", false);
			this.objectTable.ThemeChanged();
			foreach(TableRow row in this.objectTable.Rows){
				row.Cells[3,true].Style.Image = viewDefaultIcon;
				row.Cells[3,true].Style.HoverImage = viewHoverIcon;
				row.Cells[4,true].Style.Image = settingsDefaultIcon;
				row.Cells[4,true].Style.HoverImage = settingsHoverIcon;
				row.Cells[5,true].Style.Image = removeDefaultIcon;
				row.Cells[5,true].Style.HoverImage = removeHoverIcon;
			}
			this.BackColor = AppContext2.Instance.ThemeColors.Colors.Window_BackgroundColor;
			this.Refresh();
		}

		/// <summary>
		/// Reuses the panel's window or creates one owned by the panel. The requested type is kept
		/// only when its tab is visible, otherwise the drawings tab is chosen, e.g. Overlays with a
		/// hidden overlays tab becomes DrawObjects. Any exception is caught and ignored.
		/// </summary>
		internal static void ShowForPanel(AdvancedChartPanel2 AdvancedChartPanel,ObjectManagerType mType=ObjectManagerType.Indicators){
			try{
				ChartObjectManagerForm form = openInstances.ContainsKey(AdvancedChartPanel) ? openInstances[AdvancedChartPanel] : null;
				if(form == null) {
					form = new ChartObjectManagerForm(AdvancedChartPanel);
					form.Owner = AdvancedChartPanel;
					openInstances[AdvancedChartPanel] = form;
				}
				mType = 
					form.indicatorsTab.Visible && mType==ObjectManagerType.Indicators ? ObjectManagerType.Indicators :
					form.toolsTab.Visible && mType==ObjectManagerType.DrawObjects ? ObjectManagerType.DrawObjects :
					form.overlaysTab.Visible && mType==ObjectManagerType.Overlays ? ObjectManagerType.Overlays :
					ObjectManagerType.DrawObjects;
				form.SelectTabByType(mType);
				form.TopMost=true;
				form.Show();
				form.Focus();
			}
			catch {}
		}

		#region Handle events
		private void OnCloseButtonClick(object sender,System.EventArgs e){
			this.Close();
		}
		
		/// <summary>
		/// Closing the chart panel closes this window too, which runs the cleanup in OnFormClosed.
		/// </summary>
		private void OnChartPanelClosing(object sender,System.Windows.Forms.FormClosingEventArgs e){
			this.Close();
		}

		/// <summary>
		/// Undoes every subscription the constructor made and frees the panel's entry in
		/// openInstances. chartPanel is cleared only after UnsubscribeToolEvents and the map
		/// removal, which both need it. Exceptions are caught and ignored.
		/// </summary>
		protected override void OnFormClosed(System.Windows.Forms.FormClosedEventArgs e) {
			try {
				chartPanel.ResetObjectManagerToggle();
				Screens.MainForm.Instance.Backgr6Tick-=new RefreshHandler(this.OnBackgroundTick);
				Screens.MainForm.Instance.GuiTick1-=new RefreshHandler(this.OnGuiTick);
				this.UnsubscribeToolEvents();
				this.chartPanel.Chart.IndicatorsOverlaysChanged -= new System.Action(this.OnIndicatorsChanged);
				this.chartPanel.FormClosing-=new System.Windows.Forms.FormClosingEventHandler(this.OnChartPanelClosing);
				openInstances.Remove(this.chartPanel);
				this.chartPanel=null;

				base.OnFormClosed (e);
			}
			catch {}
		}

		/// <summary>
		/// Each command key is first passed to OnKeyDown so that Alt+F4 and application hotkeys
		/// work in this window. The method then returns the base result, so unhandled keys reach the focused control.
		/// </summary>
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData) {
			this.OnKeyDown(new System.Windows.Forms.KeyEventArgs(keyData));
			return base.ProcessCmdKey(ref msg, keyData);
		}
		/// <summary>
		/// Alt+F4 closes this window; any other key goes to the main form's hotkey handling with
		/// the active workspace and the owner, which ShowForPanel sets to the chart panel.
		/// </summary>
		protected override void OnKeyDown(System.Windows.Forms.KeyEventArgs e) {
			base.OnKeyDown(e);
			if(e.Alt && e.KeyCode == System.Windows.Forms.Keys.F4) {
				this.Close();
				return;
			}
			Screens.MainForm.ProcessHotkey(Screens.MainForm.Instance.Docking.ActiveWorkspace,e,(ApplicationPanelBase)this.Owner);
		}
		#endregion
		#region Windows Form Designer generated code
		/// <summary>
		/// Disposes the designer's component container along with the form.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (this.components != null)
				{
					this.components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			this.tabStrip = new AdvancedTabStrip();
			this.mainPanel = new AdvancedPanel();
			this.centerPanel = new AdvancedPanel();
			this.objectTable = new QuickTable();
			this.bottomPanel = new AdvancedPanel();
			this.closeButton = new AdvancedButton();
			this.mainPanel.SuspendLayout();
			this.centerPanel.SuspendLayout();
			this.bottomPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.closeButton)).BeginInit();
			this.SuspendLayout();
			// 
			// tabs
			// 
			this.tabStrip.Dock = System.Windows.Forms.DockStyle.Top;
			this.tabStrip.ForeColor = System.Drawing.Color.FromArgb(((byte)(119)), ((byte)(119)), ((byte)(119)));
			this.tabStrip.Location = new System.Drawing.Point(5, 5);
			this.tabStrip.Name = "advancedTabStrip";
			this.tabStrip.SelectedTabIndex = -1;
			this.tabStrip.SelectedTabItem = null;
			this.tabStrip.ShowTooltips = false;
			this.tabStrip.Size = new System.Drawing.Size(572, 25);
			this.tabStrip.TabIndex = 0;
			this.tabStrip.AdvancedTabStripStyle = com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedTabStripStyle.Standard;
			this.tabStrip.Text = "advancedTabStrip";
			// 
			// advancedPanelAll
			// 
			this.mainPanel.Controls.Add(this.centerPanel);
			this.mainPanel.Controls.Add(this.tabStrip);
			this.mainPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.mainPanel.Location = new System.Drawing.Point(0, 0);
			this.mainPanel.Name = "advancedPanelAll";
			this.mainPanel.Size = new System.Drawing.Size(582, 217);
			this.mainPanel.TabIndex = 1;
			// 
			// advancedPanelCenter
			// 
			this.centerPanel.Controls.Add(this.objectTable);
			this.centerPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.centerPanel.Location = new System.Drawing.Point(5, 28);
			this.centerPanel.Name = "advancedPanelCenter";
			this.centerPanel.Padding = new System.Windows.Forms.Padding(6, 5, 6, 7);
			this.centerPanel.Size = new System.Drawing.Size(572, 184);
			this.centerPanel.TabIndex = 1;
			// 
			// quickTable1
			// 
			this.objectTable.AllowDrop = true;
			this.objectTable.BackColor = System.Drawing.Color.FromArgb(((byte)(225)), ((byte)(225)), ((byte)(225)));
			this.objectTable.RowHeight = 18;
			this.objectTable.ShowGridLines = false;
			this.objectTable.Dock = System.Windows.Forms.DockStyle.Fill;
			this.objectTable.Font = new System.Drawing.Font("Tahoma",11f,System.Drawing.FontStyle.Regular,System.Drawing.GraphicsUnit.Pixel);
			this.objectTable.SortColumnIndex2=-1;
			this.objectTable.Location = new System.Drawing.Point(6, 5);
			this.objectTable.Name = "quickTable1";
			this.objectTable.MaxRowCount = 0;
			this.objectTable.IsSelectable = true;
			this.objectTable.AllowReorder=false;
			this.objectTable.Size = new System.Drawing.Size(560, 172);
			this.objectTable.SortColumnIndex=-1;
			this.objectTable.IsLiveUpdating = false;
			this.objectTable.TabIndex = 0;
			this.objectTable.Text = "quickTable1";
			this.objectTable.ResetRequested += new EventHandler<EventArgs>(this.OnTableReset);
			// 
			// advancedPanelBottom
			// 
			this.bottomPanel.Controls.Add(this.closeButton);
			this.bottomPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.bottomPanel.Location = new System.Drawing.Point(0, 217);
			this.bottomPanel.Name = "advancedPanelBottom";
			this.bottomPanel.Size = new System.Drawing.Size(582, 47);
			this.bottomPanel.TabIndex = 1;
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
			this.closeButton.Style = com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButtonStyle.Standard;
			this.closeButton.Text = "Close";
			this.closeButton.Click+=new System.EventHandler(this.OnCloseButtonClick);
			this.closeButton.Tooltip = null;
			this.closeButton.TooltipSubButton = null;
			// 
			// AdvancedChartObjectManagerScreen
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(582, 264);
			this.Controls.Add(this.mainPanel);
			this.Controls.Add(this.bottomPanel);
			this.Name = "AdvancedChartObjectManagerScreen";
			this.StartPosition= System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "AdvancedChartObjectManagerScreen";
			this.mainPanel.ResumeLayout(false);
			this.centerPanel.ResumeLayout(false);
			this.bottomPanel.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.closeButton)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Data for one table row: an indicator renderer, drawing or overlay with its kind and
		/// window number, supplying the six column values, labels and column parameters the table
		/// reads.
		/// </summary>
		private class ObjectManagerItem : TableItemBase, ITableItem2.ITableItem {
			/// <summary>
			/// Shared by all items and never reset, so the ids of indicator and overlay items keep
			/// rising across reloads and across windows.
			/// </summary>
			private static int nextId = 0;
			public object Data;
            private ObjectManagerType type;
			/// <summary>
			/// Nothing assigns its entries, so each of the six columns keeps the enum's default
			/// value; indices past the array return None.
			/// </summary>
			private static QuickTableComparingType[] dataTypes = new QuickTableComparingType[6];
			/// <summary>
			/// One entry per column, in the order the form indexes them: name, window, visible,
			/// show on chart, settings, remove.
			/// </summary>
			private static ColumnParams[] columnParams = new ColumnParams[]{
					new ColumnParams ("ObjectManagerItem.Name", 40, ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, ColumnAlignment2.Left, true),
					new ColumnParams ("ObjectManagerItem.Window", 40, ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, ColumnAlignment2.Left, true),
					new ColumnParams ("ObjectManagerItem.Visible", 40, ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, ColumnAlignment2.Left, true),
					new ColumnParams ("ObjectManagerItem.Show on chart", 40, ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, ColumnAlignment2.Left, true),
					new ColumnParams ("ObjectManagerItem.Settings", 40, ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, ColumnAlignment2.Left, true),
					new ColumnParams ("ObjectManagerItem.Remove", 40, ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, ColumnAlignment2.Left, true)
				};
			private List<IItemListener> listeners = new List<IItemListener>();
			private string[] headers = new string[0];
			/// <summary>
			/// Always overwritten by the constructor; for drawings it is the window index from
			/// ToolManagers or from the ToolAdded event.
			/// </summary>
			private int windowNumber = 1;
			private string itemId;
			private bool selected = true;

			/// <summary>
			/// For the drawings kind, data must be a drawing with a Tool, since its display name
			/// becomes the ItemId; other kinds take the next counter value, which is why the form
			/// can bind a placeholder with null data.
			/// </summary>
			public ObjectManagerItem(object data,ObjectManagerType type,int toolWinNum)
				: base(null) {
				Data = data;
				this.type = type;
				windowNumber = toolWinNum;
				itemId = type == ObjectManagerType.DrawObjects ? ((DrawingItem)data).Tool.DisplayName : (nextId++).ToString();
			}
			public void ReleaseData() {
				Data = null;
			}
			
			public override QuickTableComparingType GetDataType(int columnIndex) {
				if(columnIndex<dataTypes.Length)
					return dataTypes[columnIndex];

				return QuickTableComparingType.None;
			}
			public string ItemId {
				get { return itemId;}
			}
			public int ColumnCount(){
				return columnParams.Length;
			}
			/// <summary>
			/// A listener already present is not added again; fireUpdate notifies listeners in the
			/// order they were added.
			/// </summary>
			public virtual void addItemListener(IItemListener listener) {
				if(!listeners.Contains(listener))
					listeners.Add(listener);
			}
			
			public virtual void removeItemListener(IItemListener listener) {
				if(listeners.Contains(listener))
					listeners.Remove(listener);
			}
			
			public virtual void fireUpdate() {
				for (int idx=0; idx < listeners.Count; idx++) 
					listeners[idx].updateItem (this);
			}
			/// <summary>
			/// Column 2 is always true for drawings, whose Visible column is hidden; the button
			/// columns return empty strings because those cells show only icons.
			/// </summary>
			public object getValue(int column) {
				switch(column) {
					case 0:
						switch(type) {
							case ObjectManagerType.Indicators:
								return ((IndicatorItem)Data).Indicator.Name;
							case ObjectManagerType.DrawObjects:
								return Localization2.Translate(((DrawingItem)Data).Name);
							case ObjectManagerType.Overlays:
								return ((OverlayItem)Data).Symbol.ShortName;
							default:
								return "";
						}
					case 1:
						switch(type) {
							case ObjectManagerType.Indicators:
								return ((IndicatorItem)Data).WindowIndex;
							case ObjectManagerType.DrawObjects:
								return windowNumber;
							case ObjectManagerType.Overlays:
								return windowNumber;
							default:
								return -1;
						}
					case 2:
						switch(type) {
							case ObjectManagerType.Indicators:
								return ((IndicatorItem)Data).Visible;
							case ObjectManagerType.DrawObjects:
								return true;
							case ObjectManagerType.Overlays:
								return ((OverlayItem)Data).Renderer.Visible;
							default:
								return false;
						}
					case 3:
					case 4:
					case 5:
					case 6:
						return "";
					default:
						return "";
				}
			}
			/// <summary>
			/// Column 1 must hold an int. 0 is labelled as the main window and any other n as the
			/// sub-window text followed by n, e.g. 2 gives the sub-window text and " 2"; other
			/// columns use the value's ToString.
			/// </summary>
			public virtual string getColumnLabel(int column,out object o) {
				o=this.getValue(column);
				if(column == 1) {
					int val = (int)o;
	                return val == 0 ? Localization2.Translate("ChartObjectManager.mainWindow") : Localization2.Translate("ChartObjectManager.subWindow") + " " + val;
                }
				return o.ToString();
			}
			protected virtual string GetHeaderValue(int column) {
				return headers[column];
			}

			protected virtual string GetHeaderColumnLabel(int column) {
				return Localization2.Translate(this.GetHeaderValue(column));
			}

			public bool IsSelected {
				get { return selected; }
				set { selected = value; }
			}
			public ColumnParams GetColumnParams(int i) {
				return columnParams[i];		
			}
        }

    }
}
