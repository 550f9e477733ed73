/*
 * Lays out and dresses a back-testing view: the designer code builds a strategy list with an add
 * button on the left, a chart and performance tab strip on the right and a blotter tab strip
 * below, split by two splitters. The constructor then docks and hides the placeholder panels and
 * attaches each one to a tab item. Localize and ThemeChanged run at the end of the constructor and
 * can be run again when language or theme changes; ThemeChanged reads chartTabItem, so that field
 * must exist before it runs. OnActiveChartChanged tracks the active chart panel, and CloseView
 * clears it before disposing the control.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using App.Panels;
using Docking2;
using Controls2;
using Core2;
using Resources;
using com.TalnoNor.Trading.controls.AdvancedStyle;

namespace OrderEntry2
{
	public partial class BackTesterPanel : UserControl, Localizable, ThemeChangable
	{
		public BackTesterPanel()
		{
			this.InitializeComponent();
			this.addStrategyButton.ImageAlign = ContentAlignment.MiddleCenter;
			// The designer gives these panels small fixed locations and sizes; here each is hidden
			// and docked to fill its parent, so whichever one is made visible covers the whole tab
			// area.
			this.positionsNewPanel.Visible = false;
			this.positionsNewPanel.Dock = DockStyle.Fill;
			this.tradesNewPanel.Visible = false;
			this.tradesNewPanel.Dock = DockStyle.Fill;
			this.ordersNewPanel.Visible = false;
			this.ordersNewPanel.Dock = DockStyle.Fill;
			this.orderBookNewPanel.Visible = false;
			this.orderBookNewPanel.Dock = DockStyle.Fill;
			this.logNewPanel.Visible = false;
			this.logNewPanel.Dock = DockStyle.Fill;
			this.chartNewPanel.Visible = false;
			this.chartNewPanel.Dock = DockStyle.Fill;
			this.perfomanceNewPanel.Visible = false;
			this.perfomanceNewPanel.Dock = DockStyle.Fill;

			this.chartPerfomanceTabStrip.addButton.Visible = false;
			this.chartPerfomanceTabStrip.OffsetBetweenTabs = 2;
			this.chartPerfomanceTabStrip.DrawBottomLine = true;
			// Only this tab item is kept in a field, because ThemeChanged later sets its action
			// images; it is also the only tab here with AllowActionButton set to true.
			this.chartTabItem = new AdvancedTabItem(Localizer.GetString("Panels.BackTester.chartTabItem"));
			this.chartTabItem.AttachedControl = this.chartNewPanel;
			this.chartTabItem.AllowClose = false;
			this.chartTabItem.AllowActionButton = true;
			this.chartPerfomanceTabStrip.TabItems.Add(this.chartTabItem);

			AdvancedTabItem tiChartPerformance = new AdvancedTabItem(Localizer.GetString("Panels.BackTester.pefomanceTabItem"));
			tiChartPerformance.AttachedControl = this.perfomanceNewPanel;
			tiChartPerformance.AllowClose = false;
			this.chartPerfomanceTabStrip.TabItems.Add(tiChartPerformance);

			// Index 0 is the chart tab, the first one added, and replaces the designer's -1 with
			// no tab selected.
			this.chartPerfomanceTabStrip.SelectedTabIndex = 0;
			this.blotterTabStrip.addButton.Visible = false;
			this.blotterTabStrip.LeftPadding = 8;
			this.blotterTabStrip.OffsetBetweenTabs = 2;
			this.blotterTabStrip.DrawBottomLine = true;

			// Blotter tabs are added in the order positions, trades, orders, order book and logs,
			// so index 0 below selects positions; none of them can be closed.
			AdvancedTabItem tiPositions = new AdvancedTabItem(Localizer.GetString("panel.positions"));
			tiPositions.AttachedControl = this.positionsNewPanel;
			tiPositions.AllowClose = false;
			this.blotterTabStrip.TabItems.Add(tiPositions);

			AdvancedTabItem tiTrades = new AdvancedTabItem(Localizer.GetString("Panels.BackTester.tradesTabItem"));
			tiTrades.AttachedControl = this.tradesNewPanel;
			tiTrades.AllowClose = false;
			this.blotterTabStrip.TabItems.Add(tiTrades);

			AdvancedTabItem tiOrders = new AdvancedTabItem(Localizer.GetString("panel.orders"));
			tiOrders.AttachedControl = this.ordersNewPanel;
			tiOrders.AllowClose = false;
			this.blotterTabStrip.TabItems.Add(tiOrders);

			AdvancedTabItem tiOrderBook = new AdvancedTabItem(Localizer.GetString("Panels.BackTester.ordersTabItem"));
			tiOrderBook.AttachedControl = this.orderBookNewPanel;
			tiOrderBook.AllowClose = false;
			this.blotterTabStrip.TabItems.Add(tiOrderBook);

			AdvancedTabItem tiLogs = new AdvancedTabItem(Localizer.GetString("Panels.BackTester.logsTabItem"));
			tiLogs.AttachedControl = this.logNewPanel;
			tiLogs.AllowClose = false;
			this.blotterTabStrip.TabItems.Add(tiLogs);

			this.blotterTabStrip.SelectedTabIndex = 0;
			// Both calls come last because they use the button, label, panels and chartTabItem
			// created above.
			this.Localize();
			this.ThemeChanged();
		}

		/// <summary>
		/// Refreshes the previously active panel's main chart surface and the panel itself, then,
		/// if the sender is a ChartEventSource, takes its Panel as the new active one and refreshes
		/// that. When the sender is any other type the same panel is refreshed twice, and a panel
		/// that is not an ApplicationPanelBase is stored but never refreshed.
		/// </summary>
		private void OnActiveChartChanged(object sender, EventArgs e)
		{
			if(this.activePanel != null && this.activePanel is ApplicationPanelBase)
			{
				((ApplicationPanelBase)this.activePanel).MainChart.Surface.Refresh();
				((ApplicationPanelBase)this.activePanel).Refresh();
			}

			if(sender is ChartEventSource)
			{
				this.activePanel = ((ChartEventSource)sender).Panel;
			}

			if(this.activePanel != null && this.activePanel is ApplicationPanelBase)
			{
				((ApplicationPanelBase)this.activePanel).MainChart.Surface.Refresh();
				((ApplicationPanelBase)this.activePanel).Refresh();
			}
		}

		private void OnPanelMouseEvent(Object sender, MouseEventArgs e) {}

		/// <summary>
		/// Reads the add-button tooltip and the strategy list caption from the localizer on each
		/// call, so calling it again after a language change replaces both texts.
		/// </summary>
		public void Localize()
		{
			TooltipTypes.ToolTipR.Current2().SetTooltip(
				this.addStrategyButton,
				Localizer.GetString("builder.ribbon.enviroment.AddStrategy"),
				false, false
			);

			this.strategyListLabel.Text = Localizer.GetString("panels.AutoTradingPanel.StrtegyList");
		}

		protected override void OnHandleCreated(EventArgs e) { base.OnHandleCreated(e); }

		/// <summary>
		/// Clearing activePanel first drops the reference to the chart panel, so nothing held here
		/// refers to it once the control is disposed; the control should not be used after this
		/// call.
		/// </summary>
		public void CloseView()
		{
			this.activePanel = null;
			Dispose(true);
		}

		/// <summary>
		/// Reads the current theme from AppContext2 on every call, so it can be rerun to repaint
		/// the whole view. The add button gets its normal image for every state but hover, and its
		/// background brushes and hover, disabled and checked-hover colors from the toolbar button
		/// palette.
		/// </summary>
		public void ThemeChanged()
		{
			Image add = AppContext2.Current2().ThemeColors.GetBitmap("common_icons.16x16_icon_add.png", false);
			Image addHover = AppContext2.Current2().ThemeColors.GetBitmap("common_icons.16x16_icon_add_hovered.png", false);
			this.addStrategyButton.ApplyImages(add, addHover, add, add, add, null, false);
			this.addStrategyButton.ApplyCustomBackgroundStyle(
				AppContext2.Current2().ThemeColors.Brushes.GetButtonBackground(),
				BrushFactory.ToColor(AppContext2.Current2().ThemeColors.Colors.Button_Toolbar_BackgroundHoverColor),
				BrushFactory.ToColor(AppContext2.Current2().ThemeColors.Colors.Button_Toolbar_BackgroundDisabledColor),
				BrushFactory.ToColor(AppContext2.Current2().ThemeColors.Colors.Button_Toolbar_BackgroundHoverColor),
				BrushFactory.ToColor(AppContext2.Current2().ThemeColors.Colors.Button_Toolbar_BackgroundCheckedHoverColor)
			);

			// Bordered panels get the table border color on their edges and the table header and
			// alternate row colors as backgrounds, while every plain container below uses the
			// window background.
			this.strategyParamsPanel.SetBorderColors(AppContext2.Current2().ThemeColors.Colors.TableSettingsCategoriesBorderColor, Color.Empty);
			this.strategyListLabelPanel.BackColor = AppContext2.Current2().ThemeColors.Colors.TableHeaderBackColor;
			this.strategyListLabelPanel.BottomBorder.SetColor(AppContext2.Current2().ThemeColors.Colors.TableSettingsCategoriesBorderColor);
			this.addStrategyButtonPanel.BackColor = AppContext2.Current2().ThemeColors.Colors.TableAlternativeBackgroundColor;
			this.addStrategyButtonPanel.TopBorder.SetColor(AppContext2.Current2().ThemeColors.Colors.TableSettingsCategoriesBorderColor);
			this.chartPerfomanceMainPanel.BackColor = this.chartPerfomancePanel.BackColor = AppContext2.Current2().ThemeColors.Colors.Window_BackgroundColor;
			this.blotterMainPanel.BackColor = AppContext2.Current2().ThemeColors.Colors.Window_BackgroundColor;
			this.chartNewPanel.BackColor = AppContext2.Current2().ThemeColors.Colors.Window_BackgroundColor;
			BorderedPanel.ColorTarget chartSideBorder = this.chartNewPanel.SideBorder;
			BorderedPanel.ColorTarget chartOtherSideBorder = this.chartNewPanel.SideBorder;
			Color borderColor = AppContext2.Current2().ThemeColors.Colors.TableSettingsCategoriesBorderColor;
			this.chartNewPanel.BottomBorder.SetColor(borderColor);
			chartOtherSideBorder.SetColor(borderColor);
			chartSideBorder.SetColor(borderColor);

			this.perfomanceNewPanel.BackColor = AppContext2.Current2().ThemeColors.Colors.Window_BackgroundColor;
			BorderedPanel.ColorTarget perfomanceSideBorder = this.perfomanceNewPanel.SideBorder;
			BorderedPanel.ColorTarget perfomanceOtherSideBorder = this.perfomanceNewPanel.SideBorder;
			borderColor = AppContext2.Current2().ThemeColors.Colors.TableSettingsCategoriesBorderColor;
			this.perfomanceNewPanel.BottomBorder.SetColor(borderColor);
			perfomanceOtherSideBorder.SetColor(borderColor);
			perfomanceSideBorder.SetColor(borderColor);

			this.positionsNewPanel.BackColor = AppContext2.Current2().ThemeColors.Colors.Window_BackgroundColor;
			this.ordersNewPanel.BackColor = AppContext2.Current2().ThemeColors.Colors.Window_BackgroundColor;
			this.tradesNewPanel.BackColor = AppContext2.Current2().ThemeColors.Colors.Window_BackgroundColor;
			this.orderBookNewPanel.BackColor = AppContext2.Current2().ThemeColors.Colors.Window_BackgroundColor;
			this.logNewPanel.BackColor = AppContext2.Current2().ThemeColors.Colors.Window_BackgroundColor;

			this.bottomPanel.BackColor = AppContext2.Current2().ThemeColors.Colors.Window_BackgroundColor;
			this.topPanel.BackColor = AppContext2.Current2().ThemeColors.Colors.Window_BackgroundColor;
			this.strategyParamsPanel.BackColor = AppContext2.Current2().ThemeColors.Colors.Window_BackgroundColor;
			this.mainFillPanel.BackColor = AppContext2.Current2().ThemeColors.Colors.Window_BackgroundColor;
			this.blotterTabStrip.BackColor = AppContext2.Current2().ThemeColors.Colors.Window_BackgroundColor;
			this.chartPerfomanceTabStrip.BackColor = AppContext2.Current2().ThemeColors.Colors.Window_BackgroundColor;

			// Replaces the designer's LightBlue back color that the button would otherwise keep.
			this.addStrategyButton.BackColor =  Color.Transparent;

			// The chart tab's action button shows the fullscreen icon, with a separate hover
			// image.
			this.chartTabItem.ActionImage = AppContext2.Current2().ThemeColors.GetBitmap("components.window_header.16_16_fullscreen_default.png", false);
			this.chartTabItem.ActionImageHover = AppContext2.Current2().ThemeColors.GetBitmap("components.window_header.16_16_fullscreen_hover.png", false);
			// The null-conditional calls skip a splitter that is not set, and each splitter
			// repaints itself for the new theme.
			this.strategyListChartVerticalSplitter?.ThemeChanged();
			this.topbottompanelsHorizontalSplitter?.ThemeChanged();
		}

		/// <summary>
		/// Disposes the components container only when disposing is true and the container exists,
		/// then lets the base class dispose the control and its child controls.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (this.components != null)) { this.components.Dispose(); }
			base.Dispose(disposing);
		}
	}
}
