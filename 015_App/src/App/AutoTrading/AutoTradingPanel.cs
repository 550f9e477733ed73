/*
 * Runs a panel listing the trade manager's strategies beside embedded panels for positions,
 * orders, log, trade history, order book, statistics and a backtester with a shared chart, and
 * starts, stops, edits, reloads, imports, exports and removes strategies. OnModelChanged keeps the
 * table rows in step with the manager's StrategyChanged event. A row selection reaches the
 * CurrentStrategy setter, which moves event subscriptions, hands the strategy to each embedded
 * panel and rebuilds the chart's indicators. Chart indicator renderers the user adds are saved per
 * strategy, or held pending while nothing is selected. jbInit must build everything before
 * Localize and ThemeChanged run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.controls.element;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using AdvancedControls;
using AutoTrade;
using Charting;
using Charting.Models;
using Common;
using Panels;
using Permissions;
using Popups;
using Runtime.Shared;
using Scripting;
using Screens;
using Shell;
using StrategyTools;
using TableItems;
using Tables;
using TimeFrames;
using LorbeVik.Cache.Instruments;
using TradingObjects;
using TradingPanels;

namespace App.AutoTrading
{
	using Resources = global::Localization.Localizer;
	using TableSelectionMode = QuickTableControls.TableSelectionMode;
	using VoidHandler = cp.VoidHandler;
	using BuildMode = RssManagement.BuildMode;
	// The message box's check-box option (the last argument of MessageBoxHelper.ShowWithFocus).
	using MessageBoxCheckMode = OrderEntry2.MessageBoxOptions;
	// The program's panel base and application context, its strategy (a script runtime run on an account) and the
	// trade manager that keeps the session's strategies, the trading system list's row, and the builder's panels
	// the list embeds for the selected strategy (the positions and orders panels over one strategy).
	using BasePanel = App.Panels.ApplicationPanelBase;
	using ShellContext = global::Charting.AppContext;
	using Strategy = Indicators.CustomColumnFactory;
	using TradingManager = TradeHistory.TradingDataManager;
	using AutoTradeItem = App.Panels.AutoTradingItem;
	using TableControl = QuickTableControls.QuickTable;
	using TableRow = QuickTableControls.TableRow;
	using LogPanel = BuilderPanels.LogPanel;
	using TradeHistoryPanel = BuilderPanels.BuilderTradesHistoryPanel;
	using OrderBookPanel = BuilderPanels.OrderBookPanel;
	using StatisticsPanel = BuilderPanels.PerformancePanel;
	using BacktesterPanel = BuilderPanels.BuilderBackTesterPanel;
	using StrategyPositionsPanel = App.Panels.PositionsPanel;
	using StrategyOrdersPanel = App.Panels.OrdersPanel;
	using StrategyParamsScreen = App.StrategyParams.StrategyParamsScreen;
	using StrategyPropertiesPopup = App.ConnectionSetup.StrategyPropertiesForm;
	using ModelAction = global::Charting.ItemAction;
	using ModelChangeType = global::Charting.ChangeType;
	using ModelChangedHandler = global::Charting.ItemChangedHandler;
	using StrategyPositionHandler = Indicators.PositionEventHandler;
	using StrategyOpenOrderHandler = Indicators.OpenOrderEventHandler;
	using StrategyTrader = Indicators.IScriptRuntime;
	using Indicator = Indicators.IScriptItem;
	using Renderer = global::Charting.AdvancedChartBaseIndicatorRenderer;
	using SettingsRenderer = global::Charting.AdvancedChartBaseIndicatorRenderer;
	using IndicatorRenderer = global::Charting.IndicatorPlate;
	using ScriptProject = ProjectModel.ProjectEntry;
	using TabItemActionHandler = AdvancedControls.TabItemHandler;
	using ChartChangeType = global::Charting.ChartPropertyKey;
	using StrategyConsole = ProjectWizard.ScriptConsoleVersionForm;
	using TimeFrameSettings = Charting3.TimeFrameInfo;
	using TradeRecord = Accounts.TradeRow;
	using TradeSelectedHandler = BuilderPanels.ViewOnChartHandler;
	using Position = OrderTypes.Position2;
	using Trade = global::Trading.Orders.TradeExecution;
	using TradingState = Indicators.ChartSide;
	using TableItem = ITableItem2.ITableItem;
	using CellButton = QuickTableControls.CellButton;
	// A strategy's settings are the program's properties.
	using PropertyItem = global::Charting.DynProperty;
	[ScreenNameAttribute("AutoTradingPanel")]
	public class AutoTradingPanel : BasePanel
	{
		/// <summary>
		/// Saved and restored through Properties and callBack as a hidden property; jbInit sets its
		/// backing field to true.
		/// </summary>
		private bool IsPerformanceVisible
		{
			get
			{
				return isPerformanceVisible;
			}
			set
			{
				try { isPerformanceVisible = value; }
				catch (Exception ex) { Utils.ShowException(ex); }
			}
		}

		/// <summary>
		/// Unhooks the current strategy and its indicators from the chart they draw on and empties
		/// its saved indicator list. The CurrentStrategy setter calls this first and then refills
		/// that list from the chart's remaining renderers, so the list ends up holding only
		/// indicators that are not the strategy's own.
		/// </summary>
		private void DetachCurrentStrategy()
		{
			if (currentStrategy == null)
				return;

			// Null entries are skipped; each indicator loses its MainChart before the strategy
			// itself does.
			foreach (Indicator indicator in currentStrategy.GetIndicators())
			{
				if (indicator != null)
					indicator.MainChart = null;
			}
			currentStrategy.MainChart = null;
			currentStrategy.IndicatorsInfo.Clear();
		}

		/// <summary>
		/// The strategy currently selected in the strategies table.
		/// </summary>
		public Strategy CurrentStrategy
		{
			get
			{
				return currentStrategy;
			}
			// Switching strategies saves the old one's extra chart indicators, moves the position,
			// order and parameter subscriptions, points each embedded panel at the new value,
			// rebinds which strategy draws on the chart and re-adds the new one's saved
			// indicators. Setting the same value again does nothing unless forceUpdate is set,
			// which RefreshCurrentStrategy uses to rebind the panels after stats are cleared.
			set
			{
				if (currentStrategy == value && !forceUpdate)
					return;

				DetachCurrentStrategy();

				// The outgoing strategy keeps every chart indicator that is not one of its own
				// script indicators, together with the renderer properties, so those chart
				// additions come back when it is selected again.
				if (currentStrategy != null)
				{
					var indicatorsInfo = new List<IndicatorInfo>();
					foreach (Renderer renderer in backtesterPanel.Chart.IndicatorRenderers)
					{
						IndicatorRenderer indicatorRenderer = renderer as IndicatorRenderer;
						if (indicatorRenderer != null && !currentStrategy.GetIndicators().Contains(indicatorRenderer.Indicator))
							indicatorsInfo.Add(new IndicatorInfo { Indicator = indicatorRenderer.Indicator, Properties = indicatorRenderer.Properties });
					}

					currentStrategy.IndicatorsInfo = indicatorsInfo;

					// Handlers come off the outgoing strategy before currentStrategy changes;
					// otherwise the old strategy would keep pushing positions and orders into
					// panels that now show another strategy.
					currentStrategy.ParametersChanged -= new EventHandler(OnStrategyIndicatorsChanged);
					currentStrategy.PositionUpdated -= new StrategyPositionHandler(OnStrategyPosition);
					currentStrategy.OpenOrderUpdated -= new StrategyOpenOrderHandler(OnStrategyOpenOrder);
				}

				currentStrategy = value;

				if (currentStrategy != null)
				{
					currentStrategy.PositionUpdated += new StrategyPositionHandler(OnStrategyPosition);
					currentStrategy.ParametersChanged += new EventHandler(OnStrategyIndicatorsChanged);
					currentStrategy.OpenOrderUpdated += new StrategyOpenOrderHandler(OnStrategyOpenOrder);
				}

				// Loads the new value's instrument, period and range onto the chart; a null value
				// leaves the chart as it is.
				LoadStrategyChart(currentStrategy);

				// All seven embedded panels get the same value, null included, so none keeps
				// showing the strategy just left.
				positionsPanel.PositionSource = value;
				ordersPanel.OrderSource = value;
				logPanel.CurrentPerformItems = value;
				tradeHistoryPanel.CurrentPerformItems = value;
				orderBookPanel.CurrentPerformItems = value;
				statisticsPanel.CurrentPerformItems = value;
				backtesterPanel.CurrentPerformItems = value;

				// Only the selected strategy keeps the shared chart as its MainChart; every other
				// strategy in the table releases it, undoing populate, which gives the chart to
				// each listed strategy.
				for (int i = 0; i < strategiesTable.Rows.Count; i++)
				{
					AutoTradeItem item = strategiesTable.Rows[i].Item as AutoTradeItem;
					Strategy strategy = item != null ? item.Strategy : null;
					if (strategy != null)
					{
						if (strategy == value)
							strategy.MainChart = backtesterPanel.Chart;
						else
							strategy.ReleaseChart(backtesterPanel.Chart);
					}
				}

				if (currentStrategy != null)
				{
					// Indicators added to the chart while nothing was selected are handed to this
					// strategy, and the pending list is emptied so they are not handed out twice.
					List<IndicatorInfo> savedIndicatorsInfo = currentStrategy.IndicatorsInfo;
					savedIndicatorsInfo.AddRange(pendingIndicators);
					pendingIndicators.Clear();

					// The chart is cleared and the saved list replayed. The strategy's list is
					// first replaced by an empty one because OnIndicatorAdded appends to the
					// current strategy's IndicatorsInfo whenever the chart reports an added
					// renderer, which must not happen to the list being enumerated.
					backtesterPanel.Chart.RemoveAllIndicators(false, true);

					if (savedIndicatorsInfo != null)
					{
						currentStrategy.IndicatorsInfo = new List<IndicatorInfo>();

						foreach (IndicatorInfo info in savedIndicatorsInfo)
						{
							backtesterPanel.Chart.AddIndicator(info.Indicator as Indicators.ScriptIndicator, false, true, true, true);
							// The renderer just added is the last one in IndicatorRenderers; its
							// properties are restored from the saved entry before the window
							// containers are laid out again.
							backtesterPanel.Chart.IndicatorRenderers.Last().callBack(info.Properties);
							backtesterPanel.Chart.LayoutWindowsContainers();
						}
					}

					backtesterPanel.RecalculateTotal();
				}

				// Visibility is updated through the layout's message queue, and only once its
				// handle exists; OnLayoutHandleCreated covers the case where it does not exist
				// yet.
				if (layout != null && layout.Created)
					layout.BeginInvoke(new VoidHandler(UpdatePerformanceVisibility));
			}
		}

		/// <summary>
		/// Raised by the current strategy's ParametersChanged; only the strategy's own indicator
		/// renderers are taken off the chart, and user-added ones stay.
		/// </summary>
		private void OnStrategyIndicatorsChanged(object sender, EventArgs e)
		{
			if (backtesterPanel != null)
				RemoveStrategyRenderers();
		}

		/// <summary>
		/// Shows the performance area's first control, the backtester panel added in jbInit, only
		/// while a strategy is selected. After a row removal (strategyRemoved, set by
		/// RemoveStrategyRows) a maximized backtester is restored first so it does not stay full
		/// screen. The flag is cleared on every call, and layout must already exist.
		/// </summary>
		private void UpdatePerformanceVisibility()
		{
			if (strategyRemoved && backtesterPanel != null && backtesterPanel.IsMaximized)
				backtesterPanel.IsMaximized = false;

			if (layout.PerformanceContainer.Controls.Count > 0)
				layout.PerformanceContainer.Controls[0].Visible = currentStrategy != null;

			strategyRemoved = false;
		}

		/// <summary>
		/// The menu items are created before jbInit because jbInit wires them, adds them to the
		/// item menu and sets IsConsoleAvailable, which writes straight to consoleMenuItem.
		/// </summary>
		public AutoTradingPanel(ShellContext app) : base(app)
		{
			editMenuItem = new ToolStripMenuItem();
			updateMenuItem = new ToolStripMenuItem();
			clearStatsMenuItem = new ToolStripMenuItem();
			importMenuItem = new ToolStripMenuItem();
			exportMenuItem = new ToolStripMenuItem();
			consoleMenuItem = new ToolStripMenuItem();

			subPanels = new List<BasePanel>();
			// pendingIndicators has no field initializer, so it is made here, before jbInit
			// subscribes OnIndicatorAdded to the chart.
			pendingIndicators = new List<IndicatorInfo>();

			themeSubPanels = true;

			HeaderStyle = PanelHeaderStyle.Compact;

			AllowLinking = true;
			AllowFloat = false;
			// jbInit must come before Localize and ThemeChanged, which work on the layout, table
			// and sub-panels it creates.
			jbInit();
			UpdatePanelName();
			Localize();
			// themeSubPanels is false for this one ThemeChanged call, so only this panel, its
			// layout and its table are themed; later theme changes reach the sub-panels too.
			themeSubPanels = false;
			IsInitializing = false;
			ThemeChanged();
			themeSubPanels = true;

			PanelIcon = Resources.GetIcon("resources.Panels.Inverse.SygnalProviderPanel.png");

			HelpTopic = "autoTrading.helpIndex";

			StartPosition = FormStartPosition.CenterScreen;
		}

		/// <summary>
		/// Overridden with an empty body, so no popup is shown from here.
		/// </summary>
		public override void show_Popup(object sender, EventArgs e)
		{

		}

		#region Properties
		/// <summary>
		/// Adds IsPerformanceVisible as a hidden property to the base list. If reading the base
		/// list throws, the error is shown and null is returned.
		/// </summary>
		public override ArrayList Properties
		{
			get
			{
				ArrayList properties = null;
				try
				{
					properties = base.Properties;
					properties.Add(new PropertyItem("IsPerformanceVisible", IsPerformanceVisible, 4, "property.hidden"));
				}
				catch (Exception ex) { Utils.ShowException(ex); }
				return properties;
			}
		}

		/// <summary>
		/// Restores IsPerformanceVisible only when the stored value is a bool, then the dock layout
		/// from the dockSettings property when one is present.
		/// </summary>
		public override void callBack(ArrayList properties)
		{
			try
			{
				base.callBack(properties);

				PropertyItem propertiesItem = PropertyItem.FindProperty(properties, "IsPerformanceVisible");
				if (propertiesItem != null && propertiesItem.Value is bool)
					IsPerformanceVisible = (bool)propertiesItem.Value;

				propertiesItem = PropertyItem.FindProperty(properties, "dockSettings");
				if (propertiesItem != null)
				{
					try
					{
						// A value wrapped as a CDATA section is unwrapped first:
						// "<![CDATA[<a/>]]>" loses its 9-character prefix and 3-character suffix
						// and becomes "<a/>". Any cast, parse or layout error is swallowed, so the
						// built-in layout applied in jbInit stays in place.
						string res = (string)propertiesItem.Value;
						if (res.StartsWith("<![CDATA["))
						{
							res = res.Remove(0, "<![CDATA[".Length);
							res = res.Remove(res.Length - "]]>".Length);
						}

						XmlDocument doc = new XmlDocument();
						doc.LoadXml(res);

						// The first child node of the parsed document is handed to the layout as
						// its dock settings.
						layout.DockSettings = doc.ChildNodes[0];
					}
					catch
					{
					}
				}
			}
			catch (Exception ex) { Utils.ShowException(ex); }
		}

		/// <summary>
		/// Each embedded part's settings are nested under an element named after it
		/// (strategiesTable, positionsPanel, ordersPanel, logPanel, tradeHistoryPanel,
		/// orderBookPanel, backtesterPanel), so SetXmlSettings can route them back by name; parts
		/// that are null are left out.
		/// </summary>
		public override XmlElement GetXmlSettings(bool isCommon, bool allowHidden, bool isTemplate)
		{
			XmlElement element = base.GetXmlSettings(isCommon, allowHidden, isTemplate);

			if (strategiesTable != null)
			{
				var strategiesTableElement = global::Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("strategiesTable");
				strategiesTableElement.AppendChild(strategiesTable.BuildXml(isCommon));

				element.AppendChild(strategiesTableElement);
			}

			if (positionsPanel != null)
			{
				var positionsPanelElement = global::Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("positionsPanel");
				positionsPanelElement.AppendChild(positionsPanel.GetXmlSettings(isCommon, allowHidden, isTemplate));

				element.AppendChild(positionsPanelElement);
			}

			if (ordersPanel != null)
			{
				var ordersPanelElement = global::Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("ordersPanel");
				ordersPanelElement.AppendChild(ordersPanel.GetXmlSettings(isCommon, allowHidden, isTemplate));

				element.AppendChild(ordersPanelElement);
			}

			if (logPanel != null)
			{
				var logPanelElement = global::Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("logPanel");
				logPanelElement.AppendChild(logPanel.GetXmlSettings(isCommon, allowHidden, isTemplate));

				element.AppendChild(logPanelElement);
			}

			if (tradeHistoryPanel != null)
			{
				var tradeHistoryPanelElement = global::Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("tradeHistoryPanel");
				tradeHistoryPanelElement.AppendChild(tradeHistoryPanel.GetXmlSettings(isCommon, allowHidden, isTemplate));

				element.AppendChild(tradeHistoryPanelElement);
			}

			if (orderBookPanel != null)
			{
				var orderBookPanelElement = global::Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("orderBookPanel");
				orderBookPanelElement.AppendChild(orderBookPanel.GetXmlSettings(isCommon, allowHidden, isTemplate));

				element.AppendChild(orderBookPanelElement);
			}

			if (backtesterPanel != null)
			{
				var backtesterPanelElement = global::Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("backtesterPanel");
				backtesterPanelElement.AppendChild(backtesterPanel.GetXmlSettings(isCommon, allowHidden, isTemplate));

				element.AppendChild(backtesterPanelElement);
			}

			return element;
		}

		/// <summary>
		/// Each child element is matched by name to an embedded part, which receives the child's
		/// first node. Children with no nodes or unknown names are skipped, so a settings block
		/// saved without some part leaves that part unchanged.
		/// </summary>
		public override void SetXmlSettings(XmlElement element)
		{
			base.SetXmlSettings(element);

			for (int i = 0; i < element.ChildNodes.Count; i++)
			{
				if (element.ChildNodes[i].ChildNodes.Count == 0)
					continue;

				if (strategiesTable != null && element.ChildNodes[i].Name == "strategiesTable")
					strategiesTable.LoadXml((XmlElement)element.ChildNodes[i].ChildNodes[0]);
				else if (positionsPanel != null && element.ChildNodes[i].Name == "positionsPanel")
					positionsPanel.SetXmlSettings((XmlElement)element.ChildNodes[i].ChildNodes[0]);
				else if (ordersPanel != null && element.ChildNodes[i].Name == "ordersPanel")
					ordersPanel.SetXmlSettings((XmlElement)element.ChildNodes[i].ChildNodes[0]);
				else if (logPanel != null && element.ChildNodes[i].Name == "logPanel")
					logPanel.SetXmlSettings((XmlElement)element.ChildNodes[i].ChildNodes[0]);
				else if (tradeHistoryPanel != null && element.ChildNodes[i].Name == "tradeHistoryPanel")
					tradeHistoryPanel.SetXmlSettings((XmlElement)element.ChildNodes[i].ChildNodes[0]);
				else if (orderBookPanel != null && element.ChildNodes[i].Name == "orderBookPanel")
					orderBookPanel.SetXmlSettings((XmlElement)element.ChildNodes[i].ChildNodes[0]);
				else if (backtesterPanel != null && element.ChildNodes[i].Name == "backtesterPanel")
					backtesterPanel.SetXmlSettings((XmlElement)element.ChildNodes[i].ChildNodes[0]);
			}
		}
		#endregion

		/// <summary>
		/// Translate the panel.
		/// </summary>
		public override void Localize()
		{
			// The base constructor already localizes before this constructor's body runs (see the
			// subPanels field), so layout and the button and menu items can still be null here.
			base.Localize();

			if (layout != null)
				layout.Localize();

			for (int i = 0; i < subPanels.Count; i++)
				subPanels[i].Localize();

			if (fullscreenButton != null)
				fullscreenButton.Text = Localization2.Translate("panels.AutoTradingPanel.fullscreen");

			if (editMenuItem != null)
				editMenuItem.Text = Localization2.Translate("panel.AutoTradingItem.edit");

			if (updateMenuItem != null)
				updateMenuItem.Text = Localization2.Translate("panel.AutoTradingItem.update");

			if (clearStatsMenuItem != null)
				clearStatsMenuItem.Text = Localization2.Translate("panel.AutoTrading.clearStatsHistory");

			if (importMenuItem != null)
				importMenuItem.Text = Localization2.Translate("builder.ribbon.enviroment.Import");

			if (exportMenuItem != null)
				exportMenuItem.Text = Localization2.Translate("builder.ribbon.enviroment.Export");

			if (consoleMenuItem != null)
				consoleMenuItem.Text = Localization2.Translate("panel.AutoTrading.Console");
		}

		/// <summary>
		/// Returns early while layout is null, which covers the call made from the base
		/// constructor. Reloads the row button images from the active theme and reapplies them to
		/// every row: cell 0's highlight and cell 2's image follow the strategy's Mode, mode 0
		/// giving the table fore colour and the start image, any other mode the progress-bar fill
		/// colour and the stop image.
		/// </summary>
		public override void ThemeChanged()
		{
			base.ThemeChanged();

			if (layout == null) return;

			Theme theme;

			// Skipped during the constructor's own ThemeChanged call, where themeSubPanels is
			// false.
			if (themeSubPanels)
				for (int i = 0; i < subPanels.Count; i++)
					subPanels[i].ThemeChanged();

			theme = ThemeManager.GetInstance().ActiveTheme;

			layout.ThemeChanged();
			layout.BackColor = theme.Colors.Window_BackgroundColor;

			settingsImage = theme.GetBitmap("common_icons.16x16_icon_settings_default.png", false);
			settingsHoverImage = theme.GetBitmap("common_icons.16x16_icon_settings_hover.png", false);

			moreActionImage = theme.GetBitmap("common_icons.16x16_icon_more_action_default.png", false);
			moreActionHoverImage = theme.GetBitmap("common_icons.16x16_icon_more_action_hover.png", false);

			removeImage = theme.GetBitmap("common_icons.16x16_icon_remove_default.png", false);
			removeHoverImage = theme.GetBitmap("common_icons.16x16_icon_remove_hover.png", false);

			startImage = theme.GetBitmap("common_icons.16x16_icon_start_default.png", false);
			startHoverImage = theme.GetBitmap("common_icons.16x16_icon_start_hover.png", false);

			stopImage = theme.GetBitmap("common_icons.16x16_icon_stop_default.png", false);
			stopHoverImage = theme.GetBitmap("common_icons.16x16_icon_stop_hover.png", false);

			if (strategiesTable == null) return;

			strategiesTable.ThemeChanged();
			strategiesTable.AlternateRowBackColor = theme.Colors.TableAlternativeBackgroundColor;

			foreach (TableRow row in strategiesTable.Rows)
			{
				if (row.Item != null)
				{
					AutoTradeItem item = row.Item as AutoTradeItem;
					if (item != null)
					{
						Strategy strategy = item.Strategy;

						row.Cells[0, true].HighlightColor = item.Strategy.Mode == 0
							? ThemeManager.GetInstance().ActiveTheme.Colors.TableForeColor
							: ThemeManager.GetInstance().ActiveTheme.Colors.ProgressBar_FillColor;

						row.Cells[1, true].Button.Image = settingsImage;
						row.Cells[1, true].Button.HoverImage = settingsHoverImage;

						row.Cells[2, true].Button.Image = strategy.Mode == 0 ? startImage : stopImage;
						row.Cells[2, true].Button.HoverImage = strategy.Mode == 0 ? startHoverImage : stopHoverImage;

						row.Cells[3, true].Button.Image = moreActionImage;
						row.Cells[3, true].Button.HoverImage = moreActionHoverImage;

						row.Cells[4, true].Button.Image = removeImage;
						row.Cells[4, true].Button.HoverImage = removeHoverImage;
					}
				}
			}
		}

		public override string PanelHeader
		{
			get { return Localization2.Translate("panel.AutoTrading.Title"); }
		}

		/// <summary>
		/// Rebuilds the strategy rows from the trade manager's strategy list, and only in
		/// PanelMode.Mode0. IsUpdating brackets the rebuild; macros are left out, and each other
		/// strategy gets the backtester chart as its MainChart until a selection rebinds it in the
		/// CurrentStrategy setter.
		/// </summary>
		public override void populate()
		{
			base.populate();

			if (Mode != global::Charting.PanelMode.Mode0)
				return;

			strategiesTable.IsUpdating = true;

			strategiesTable.ResetRows();

			if (backtesterPanel != null)
				backtesterPanel.populate();

			List<Strategy> strategies = TradeHistory.TradeApplication.Instance.TradeManager.StrategyList;
			// With no strategies and the addDefaultStrategy flag set by the static constructor,
			// one named strategy is attached through AddStrategy; a name the manager cannot find
			// attaches nothing.
			if (strategies.Count == 0 && addDefaultStrategy)
				AddStrategy("3MACrossAdvisor");

			for (int i = 0; i < strategies.Count; i++)
			{
				Strategy strategy = strategies[i];

				if (!strategy.IsMacro())
				{
					var item = new AutoTradeItem(global::Charting.AppContext.Instance.GetSettings(), strategy);

					if (backtesterPanel != null)
						strategy.MainChart = backtesterPanel.Chart;

					// GetOrCreateRow is given a fresh item for each strategy, and each row that
					// comes back gets its four buttons.
					TableRow row = strategiesTable.GetOrCreateRow(item);
					if (row != null)
						SetupRowButtons(row);
				}
			}

			strategiesTable.IsUpdating = false;
			// With rows but no selection the first row is selected and the method returns;
			// UpdatePerformanceVisibility is then left to OnSelectionChanged, which calls it
			// itself.
			if (strategiesTable.SelectedRows.Count == 0 && strategiesTable.Rows.Count > 0)
			{
				strategiesTable.SelectRow(strategiesTable.Rows[0]);
				return;
			}

			UpdatePerformanceVisibility();
		}

		#region DISPOSE
		public override string ToString()
		{
			return "AUTOTRADINGPANEL";
		}

		/// <summary>
		/// Tears down in an order that matters. CurrentStrategy = null still reads
		/// backtesterPanel.Chart to save the outgoing strategy's indicators and release the chart,
		/// so it must run while backtesterPanel exists. Handlers are removed with newly built
		/// delegates, which works because delegates to the same method on the same object compare
		/// equal. subPanels is cleared before most panels are destroyed, so the forwarding loops no
		/// longer reach them.
		/// </summary>
		public override void destroy()
		{
			App.Panels.ScriptManager.For(TradeHistory.TradeApplication.Instance.TradeManager.ModuleStore).RemoveScriptChangedListener(new App.Panels.ScriptChangedHandler(OnBuildCompleted));

			CurrentStrategy = null;

			if (backtesterPanel != null)
			{
				backtesterPanel.MaximizedChanged -= new EventHandler(OnBacktesterMaximizedChanged);
				backtesterPanel.Chart.ViewSettings.ModelItemChanged -= new ChartItems.ItemChangedHandler<ChartChangeType>(OnChartModelChanged);
				backtesterPanel.Chart.IndicatorsOverlaysChanged -= new Action(OnChartRenderersChanged);
				backtesterPanel.Chart.AddIndicatorRenderer -= new Action<IndicatorRenderer>(OnIndicatorAdded);
				backtesterPanel.Chart.RemoveIndicatorRenderer -= new Action<IndicatorRenderer>(OnIndicatorRemoved);
				backtesterPanel.destroy();
				backtesterPanel = null;
			}

			if (layout != null)
			{
				layout.HandleCreated -= new EventHandler(OnLayoutHandleCreated);
				layout.AddStrategyButton.Click -= new EventHandler(OnAddStrategyClick);
				layout.PerformanceTabs.ActionTabItem -= new TabItemActionHandler(OnPerformanceTabAction);
				layout.Cleanup();
				layout = null;
			}

			subPanels.Clear();

			if (positionsPanel != null)
			{
				positionsPanel.destroy();
				positionsPanel = null;
			}

			if (ordersPanel != null)
			{
				ordersPanel.destroy();
				ordersPanel = null;
			}

			if (statisticsPanel != null)
			{
				statisticsPanel.destroy();
				statisticsPanel = null;
			}

			if (logPanel != null)
			{
				logPanel.destroy();
				logPanel = null;
			}

			if (orderBookPanel != null)
			{
				orderBookPanel.destroy();
				orderBookPanel = null;
			}

			if (tradeHistoryPanel != null)
			{
				tradeHistoryPanel.ViewOnChartRequested -= new TradeSelectedHandler(OnTradeSelected);
				tradeHistoryPanel.destroy();
				tradeHistoryPanel = null;
			}

			if (strategiesTable != null)
			{
				strategiesTable.Dispose();
				strategiesTable = null;
			}

			editMenuItem.Click -= new EventHandler(OnEditClick);
			updateMenuItem.Click -= new EventHandler(OnUpdateClick);
			clearStatsMenuItem.Click -= new EventHandler(OnClearStatsClick);
			importMenuItem.Click -= new EventHandler(OnImportExportClick);
			exportMenuItem.Click -= new EventHandler(OnImportExportClick);
			consoleMenuItem.Click -= new EventHandler(OnConsoleClick);

			TradeHistory.TradeApplication.Instance.TradeManager.StrategyChanged -= new ModelChangedHandler(OnModelChanged);

			base.destroy();
		}
		#endregion

		/// <summary>
		/// Keeps the base top and bottom padding and drops the left and right padding.
		/// </summary>
		internal override void UpdatePadding()
		{
			base.UpdatePadding();
			SetPanelPadding(new Padding(0, Padding.Top, 0, Padding.Bottom));
		}

		/// <summary>
		/// Forwards to every sub-panel, applies the pending refreshes of three tables and then
		/// rewrites the bottom tab titles with their counts.
		/// </summary>
		public override void UpdateTotal()
		{
			base.UpdateTotal();

			for (int i = 0; i < subPanels.Count; i++)
				subPanels[i].UpdateTotal();

			// Each table's refresh flag is cleared before ApplyLink runs, so a change that
			// arrives during the refresh sets the flag again for the next pass.
			if (tradeHistoryPanel != null && tradeHistoryPanel.PositionStore.RefreshPending)
			{
				tradeHistoryPanel.PositionStore.RefreshPending = false;
				tradeHistoryPanel.PositionStore.ApplyLink();
			}

			if (orderBookPanel != null && orderBookPanel.PositionStore.RefreshPending)
			{
				orderBookPanel.PositionStore.RefreshPending = false;
				orderBookPanel.PositionStore.ApplyLink();
			}

			if (logPanel != null && logPanel.PositionStore.RefreshPending)
			{
				logPanel.PositionStore.RefreshPending = false;
				logPanel.PositionStore.ApplyLink();
			}

			UpdateTabTitles();
		}

		public override void UpdateGraphics()
		{
			base.UpdateGraphics();

			for (int i = 0; i < subPanels.Count; i++)
				subPanels[i].UpdateGraphics();
		}

		/// <summary>
		/// Does nothing once destroyed. Positions and orders aggregates are updated, the strategies
		/// table re-applies its link and statistics are rebuilt; any exception ends the pass
		/// silently.
		/// </summary>
		public override void RecalculateTotal()
		{
			if (IsDestroyed) return;

			try
			{
				base.RecalculateTotal();

				for (int i = 0; i < subPanels.Count; i++)
					subPanels[i].RecalculateTotal();

				if (positionsPanel != null && positionsPanel.PositionStore != null)
					positionsPanel.PositionStore.UpdateAggregates();

				if (ordersPanel != null && ordersPanel.PositionStore != null)
					ordersPanel.PositionStore.UpdateAggregates();

				if (strategiesTable != null)
					strategiesTable.ApplyLink();

				if (statisticsPanel != null)
					statisticsPanel.UpdateData(true);

				if (backtesterPanel != null)
					backtesterPanel.RecalculateTotal();
			}
			catch
			{
			}
		}

		public override void UpdateItemsAsync()
		{
			base.UpdateItemsAsync();

			for (int i = 0; i < subPanels.Count; i++)
				subPanels[i].UpdateItemsAsync();
		}

		public override void ReInitialize()
		{
			base.ReInitialize();

			for (int i = 0; i < subPanels.Count; i++)
				subPanels[i].ReInitialize();
		}

		/// <summary>
		/// Builds the whole panel: the strategies table with four fixed button columns (1 to 4,
		/// matching SetupRowButtons and OnCellClick), the item menu, the layout with its built-in
		/// dock settings, and seven embedded panels, each made a non-top-level, borderless child of
		/// a layout container. It subscribes to the manager's StrategyChanged, the chart's renderer
		/// and interval events and the script manager; destroy removes the same subscriptions.
		/// </summary>
		public override void jbInit()
		{
			// The console menu item is shown only when the console executable exists in the
			// program folder; IsConsoleAvailable keeps this in the item's Available flag.
			IsConsoleAvailable = File.Exists(Utils.GetTalnoNorPath() + "\\CSConsole.exe");

			strategiesTable = new TableControl();
			// A placeholder item with no settings and no strategy is bound only to define the
			// table's columns.
			strategiesTable.BindTable(new AutoTradeItem(null, null), this);

			strategiesTable.Name = "strategiesTable";
			strategiesTable.AutoSizeRows = true;
			strategiesTable.ShowGridLines = false;
			strategiesTable.HeaderVisible = false;
			strategiesTable.FullRowSelect = true;
			strategiesTable.AllowMultiSelect = false;
			strategiesTable.AllowSorting = false;
			strategiesTable.ShowColumnMenu = false;
			strategiesTable.AllowTotal = false;
			strategiesTable.ShowToolTips = true;
			strategiesTable.HighlightHoveredRow = true;

			strategiesTable.CellClicked += new QuickTableControls.CellClickEventHandler(OnCellClick);
			strategiesTable.SelectionChanged += new EventHandler(OnSelectionChanged);
			// Pending tooltips are dropped when the pointer leaves the table.
			strategiesTable.MouseLeave += new EventHandler((sender, e) =>
			{
				TooltipTypes.ToolTipR.Instance().ClearPending();
			});
			strategiesTable.AllowSorting = false;
			strategiesTable.AllowColumnReorder = false;

			strategiesTable.selectionMode = TableSelectionMode.SingleRow;
			strategiesTable.RowStyle = QuickTableControls.TableRowStyle.Flat;

			strategiesTable.ContextMenuOpening = new CancelEventHandler(OnTableMenuOpening);

			RegisterInWorkspace = false;

			InfoIcon infoIcon = new InfoIcon("components.advanced_symbol_lookup.info_icon_default.png", "components.advanced_symbol_lookup.info_icon_hover.png");
			// Column 0 carries the info icon whose tooltip OnSelectionChanged fills with the
			// selected strategy's details.
			strategiesTable.tableColumns[0].Icon = infoIcon;

			strategiesTable.tableColumns[1].Resizable = false;
			strategiesTable.tableColumns[2].Resizable = false;
			strategiesTable.tableColumns[3].Resizable = false;
			strategiesTable.tableColumns[4].Resizable = false;

			strategiesTable.tableColumns[1].IsButtonColumn = true;
			strategiesTable.tableColumns[2].IsButtonColumn = true;
			strategiesTable.tableColumns[3].IsButtonColumn = true;
			strategiesTable.tableColumns[4].IsButtonColumn = true;

			strategiesTable.ApplyLink();
			strategiesTable.Dock = DockStyle.Fill;
			strategiesTable.SendToBack();
			PositionStore = strategiesTable;

			editMenuItem.Click += new EventHandler(OnEditClick);
			updateMenuItem.Click += new EventHandler(OnUpdateClick);
			clearStatsMenuItem.Click += new EventHandler(OnClearStatsClick);
			importMenuItem.Click += new EventHandler(OnImportExportClick);
			exportMenuItem.Click += new EventHandler(OnImportExportClick);
			consoleMenuItem.Click += new EventHandler(OnConsoleClick);

			ItemsMenu.Items.Add(editMenuItem);
			ItemsMenu.Items.Add(updateMenuItem);
			ItemsMenu.Items.Add(clearStatsMenuItem);
			ItemsMenu.Items.Add(importMenuItem);
			ItemsMenu.Items.Add(exportMenuItem);
			ItemsMenu.Items.Add(consoleMenuItem);

			ShowToolBar = false;

			// From here on, row additions, removals and updates from the trade manager arrive
			// through OnModelChanged.
			TradeHistory.TradeApplication.Instance.TradeManager.StrategyChanged += new ModelChangedHandler(OnModelChanged);

			// The performance area starts out marked visible; callBack can override this from
			// saved properties.
			isPerformanceVisible = true;

			strategiesTable.BringToFront();

			ProcessHotkeysMenu();

			layout = new AutoTradingLayout();

			layout.Dock = DockStyle.Fill;

			layout.AddStrategyButton.Click += new EventHandler(OnAddStrategyClick);
			layout.HandleCreated += new EventHandler(OnLayoutHandleCreated);
			layout.PerformanceTabs.ActionTabItem += new TabItemActionHandler(OnPerformanceTabAction);

			// The built-in dock layout is applied first; callBack replaces it when saved
			// dockSettings are present.
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(GetDefaultLayout());
			layout.DockSettings = doc.ChildNodes[0];

			Controls.Add(layout);
			layout.StrategiesContainer.Controls.Add(strategiesTable);

			strategiesTable.BringToFront();
			layout.BringToFront();

			// log panel
			logPanel = new LogPanel(ShellContext.Instance);
			logPanel.TopLevel = false;
			logPanel.Dock = DockStyle.Fill;
			logPanel.IsEmbedded = true;
			logPanel.FormBorderStyle = FormBorderStyle.None;
			layout.LogContainer.Controls.Add(logPanel);
			logPanel.Visible = true;
			logPanel.HasHeader = false;
			logPanel.showCloseButton = false;
			logPanel.IsSplitted = false;
			logPanel.ShowMenu = false;
			logPanel.AllowSaveSettings = true;
			logPanel.RegisterInWorkspace = false;

			// trade history panel
			tradeHistoryPanel = new TradeHistoryPanel(ShellContext.Instance);
			tradeHistoryPanel.TopLevel = false;
			tradeHistoryPanel.IsStrategyMode = true;
			tradeHistoryPanel.Dock = DockStyle.Fill;
			tradeHistoryPanel.IsEmbedded = true;
			tradeHistoryPanel.FormBorderStyle = FormBorderStyle.None;
			tradeHistoryPanel.ViewOnChartRequested += new TradeSelectedHandler(OnTradeSelected);
			layout.TradeHistoryContainer.Controls.Add(tradeHistoryPanel);
			tradeHistoryPanel.Visible = true;
			tradeHistoryPanel.HasHeader = false;
			tradeHistoryPanel.IsLinkedToStrategy = true;
			tradeHistoryPanel.showCloseButton = false;
			tradeHistoryPanel.IsSplitted = false;
			tradeHistoryPanel.ShowMenu = false;
			tradeHistoryPanel.SaveDeafaultSettings(true);
			tradeHistoryPanel.AllowSaveSettings = true;
			tradeHistoryPanel.RegisterInWorkspace = false;

			// order book panel
			orderBookPanel = new OrderBookPanel(ShellContext.Instance);
			orderBookPanel.TopLevel = false;
			orderBookPanel.IsStrategyMode = true;
			orderBookPanel.Dock = DockStyle.Fill;
			orderBookPanel.IsEmbedded = true;
			orderBookPanel.FormBorderStyle = FormBorderStyle.None;
			layout.OrderBookContainer.Controls.Add(orderBookPanel);
			orderBookPanel.Visible = true;
			orderBookPanel.HasHeader = false;
			orderBookPanel.IsLinkedToStrategy = true;
			orderBookPanel.showCloseButton = false;
			orderBookPanel.IsSplitted = false;
			orderBookPanel.ShowMenu = false;
			orderBookPanel.SaveDeafaultSettings(true);
			orderBookPanel.AllowSaveSettings = true;
			orderBookPanel.RegisterInWorkspace = false;

			// statistics panel
			statisticsPanel = new StatisticsPanel(ShellContext.Instance, false);
			statisticsPanel.TopLevel = false;
			statisticsPanel.Dock = DockStyle.Fill;
			statisticsPanel.IsEmbedded = true;
			statisticsPanel.FormBorderStyle = FormBorderStyle.None;
			layout.StatisticsContainer.Controls.Add(statisticsPanel);
			statisticsPanel.Visible = true;
			statisticsPanel.HasHeader = false;
			statisticsPanel.showCloseButton = false;
			statisticsPanel.IsSplitted = false;
			statisticsPanel.ShowMenu = false;
			statisticsPanel.AllowSaveSettings = true;

			// backtester panel
			backtesterPanel = new BacktesterPanel(Builder.BuilderManager.Instance?.Runner, ShellContext.Instance, null, true, true, true);
			backtesterPanel.TopLevel = false;
			backtesterPanel.Dock = DockStyle.Fill;
			backtesterPanel.IsEmbedded = true;
			backtesterPanel.MaximizedChanged += new EventHandler(OnBacktesterMaximizedChanged);
			// Renderer add and remove events keep the current strategy's IndicatorsInfo, or
			// pendingIndicators, in step with the chart.
			backtesterPanel.Chart.AddIndicatorRenderer += new Action<IndicatorRenderer>(OnIndicatorAdded);
			backtesterPanel.Chart.RemoveIndicatorRenderer += new Action<IndicatorRenderer>(OnIndicatorRemoved);
			backtesterPanel.FormBorderStyle = FormBorderStyle.None;
			layout.PerformanceContainer.Controls.Add(backtesterPanel);
			backtesterPanel.HasHeader = false;
			backtesterPanel.showCloseButton = false;
			backtesterPanel.IsSplitted = false;
			backtesterPanel.ShowMenu = false;
			backtesterPanel.HeaderStyle = PanelHeaderStyle.Compact;
			// Interval changes are copied back onto the current strategy's ChartRange by
			// OnChartModelChanged.
			backtesterPanel.Chart.ViewSettings.ModelItemChanged += new ChartItems.ItemChangedHandler<ChartChangeType>(OnChartModelChanged);
			backtesterPanel.Chart.IndicatorsOverlaysChanged += new Action(OnChartRenderersChanged);
			backtesterPanel.SaveDeafaultSettings(true);

			fullscreenButton = new AdvancedButton();
			fullscreenButton.Size = new Size(100, 21);
			fullscreenButton.Click += new EventHandler(OnFullscreenClick);
			fullscreenButton.Style = AdvancedButtonStyle.Standard;

			// positions panel
			positionsPanel = new StrategyPositionsPanel();
			positionsPanel.TopLevel = false;
			positionsPanel.Dock = DockStyle.Fill;
			positionsPanel.IsEmbedded = true;
			positionsPanel.FormBorderStyle = FormBorderStyle.None;
			positionsPanel.IsLinkedToStrategy = true;
			layout.PositionsContainer.Controls.Add(positionsPanel);
			positionsPanel.Visible = true;
			positionsPanel.SaveDeafaultSettings(true);
			positionsPanel.RegisterInWorkspace = false;
			positionsPanel.ShowToolBar = false;

			// orders panel
			ordersPanel = new StrategyOrdersPanel();
			ordersPanel.TopLevel = false;
			ordersPanel.Dock = DockStyle.Fill;
			ordersPanel.IsEmbedded = true;
			ordersPanel.IsLinkedToStrategy = true;
			ordersPanel.FormBorderStyle = FormBorderStyle.None;
			layout.OrdersContainer.Controls.Add(ordersPanel);
			ordersPanel.Visible = true;
			ordersPanel.SaveDeafaultSettings(true);
			ordersPanel.RegisterInWorkspace = false;
			ordersPanel.ShowToolBar = false;

			// subPanels is the list that Localize, ThemeChanged, UpdateTotal, UpdateGraphics,
			// RecalculateTotal, UpdateItemsAsync and ReInitialize walk; all seven embedded panels
			// are in it.
			subPanels.AddRange(new BasePanel[] { ordersPanel, positionsPanel, backtesterPanel, statisticsPanel, orderBookPanel, tradeHistoryPanel, logPanel });

			SetDefaultSize(1228, 750);

			ApplyAutoScale();

			// With no row selected and no strategy yet, the setter returns at once; the call's
			// effect is that UpdatePerformanceVisibility hides the performance area until a
			// strategy is selected.
			OnSelectionChanged(null, null);

			// Build completion notices from the script manager reach OnBuildCompleted; destroy
			// removes this listener first.
			App.Panels.ScriptManager.For(TradeHistory.TradeApplication.Instance.TradeManager.ModuleStore).AddScriptChangedListener(new App.Panels.ScriptChangedHandler(OnBuildCompleted));
		}

		/// <summary>
		/// When the chart's indicator set changes and one of the current strategy's own indicators
		/// has no renderer, the strategy is detached from and reattached to the chart and that
		/// indicator is shown again, so a strategy indicator removed from the chart comes back.
		/// Null indicators are skipped.
		/// </summary>
		private void OnChartRenderersChanged()
		{
			if (currentStrategy == null)
				return;

			foreach (Indicator indicator in currentStrategy.GetIndicators())
			{
				if (indicator != null && !backtesterPanel.Chart.IndicatorRenderers.Any(renderer => renderer.Indicator == indicator))
				{
					currentStrategy.MainChart = null;
					currentStrategy.MainChart = backtesterPanel.Chart;
					currentStrategy.ShowIndicator(indicator, false, false);
				}
			}
		}

		/// <summary>
		/// Copies the chart's interval to the current strategy's ChartRange so LoadStrategyChart
		/// can restore it later. Changes made while SuspendRefresh is set, as LoadStrategyChart
		/// sets it while applying a strategy's own settings, are ignored so the load does not
		/// overwrite the saved range.
		/// </summary>
		private void OnChartModelChanged(ChartItems.IChartItem<ChartChangeType> item)
		{
			if (item.GetKey() == ChartChangeType.Interval && CurrentStrategy != null && !backtesterPanel.Chart.ScaleSettings.SuspendRefresh)
				CurrentStrategy.ChartRange = backtesterPanel.Chart.ViewSettings.CurrentInterval;
		}

		/// <summary>
		/// A tab action in the performance area maximizes the backtester, as the fullscreen button
		/// does.
		/// </summary>
		private void OnPerformanceTabAction(AdvancedTabItem tabItem)
		{
			OnFullscreenClick(this, EventArgs.Empty);
		}

		/// <summary>
		/// Shows the chosen trade on the shared chart and switches the performance tabs to the
		/// first one.
		/// </summary>
		private void OnTradeSelected(TradeRecord item)
		{
			TradeHistoryPanel.ViewTradeOnChart(item, backtesterPanel.Chart, null);
			layout.PerformanceTabs.SelectedTabIndex = 0;
		}

		private void OnBuildCompleted(global::Resources.ScriptLookupMode mode, string fileName, string moduleName)
		{
			foreach (TableRow row in strategiesTable.Rows)
			{
				if (row.Item != null)
				{
					AutoTradeItem item = row.Item as AutoTradeItem;
					if (item != null)
					{
						Strategy strategy = item.Strategy;
						ScriptProject project = App.Panels.ScriptManager.For(TradeHistory.TradeApplication.Instance.TradeManager.ModuleStore).FindProject(strategy.FilePath, global::Runtime.Shared.ProjectType.Strategy);
						if (project != null)
							string.Compare(project.OriginalFileName, fileName, true);
					}
				}
			}
		}

		/// <summary>
		/// Kept in consoleMenuItem.Available rather than in a field, so consoleMenuItem must exist
		/// before this is set.
		/// </summary>
		private bool IsConsoleAvailable
		{
			get
			{
				return consoleMenuItem.Available;
			}
			set
			{
				consoleMenuItem.Available = value;
			}
		}

		/// <summary>
		/// Opens the console for the selected strategy; with no selection nothing happens.
		/// </summary>
		private void OnConsoleClick(object sender, EventArgs e)
		{
			if (CurrentStrategy != null)
				StrategyConsole.OpenForOwner(this, CurrentStrategy);
		}

		/// <summary>
		/// Opens the strategy's script in the builder: the project's original file when the script
		/// manager knows the project, otherwise the strategy's own FilePath. With no builder
		/// instance nothing opens. The menu entry is reached from a row's column 3, which makes
		/// that row's strategy current first.
		/// </summary>
		private void OnEditClick(object sender, EventArgs e)
		{
			string path = currentStrategy.FilePath;
			ScriptProject project = App.Panels.ScriptManager.For(TradeHistory.TradeApplication.Instance.TradeManager.ModuleStore).FindProject(currentStrategy.FilePath, global::Runtime.Shared.ProjectType.Strategy);
			if (project != null)
				path = project.OriginalFileName;

			Builder.BuilderManager.Instance?.OpenFile(path);
		}

		/// <summary>
		/// Covers the case where the CurrentStrategy setter skipped its BeginInvoke because the
		/// layout's handle did not yet exist.
		/// </summary>
		private void OnLayoutHandleCreated(object sender, EventArgs e)
		{
			UpdatePerformanceVisibility();
		}

		private void OnTableMenuOpening(object sender, CancelEventArgs e)
		{
			activeTable = sender as TableControl;
		}

		/// <summary>
		/// Replaces the selected strategy with a fresh instance loaded from its rebuilt script and
		/// carries its settings over. The dialog's check box sets clearStats, ticked by default;
		/// Cancel leaves everything as it is. Without a project for the strategy's FilePath nothing
		/// is replaced, and any error is shown rather than thrown.
		/// </summary>
		private void OnUpdateClick(object sender, EventArgs e)
		{
			try
			{
				if (CurrentStrategy == null)
					return;

				bool clearStats = true;
				if (AdvancedMessageBox.ShowWithButtonTexts(
						Resources.GetString("panels.AutoTradingPanel.Strategy \"{1}\" has been modified. Do you want to reload it?", new string[] { CurrentStrategy.Name }, null),
						Localization2.Translate("panels.AutoTradingPanel.update strategy"),
						MessageBoxButtons.OKCancel,
						new List<string> { Localization2.Translate("panels.AutoTradingPanel.Apply"), Localization2.Translate("panels.AutoTradingPanel.Cancel") },
						ref clearStats,
						AdvancedMessageBoxIcon.Question,
						true,
						true,
						Localization2.Translate("panels.AutoTradingPanel.Clear stats"),
						null) == DialogResult.Cancel)
					return;

				Strategy strategy = CurrentStrategy;
				TradingManager manager = TradeHistory.TradeApplication.Instance.TradeManager;
				ScriptProject project = App.Panels.ScriptManager.For(TradeHistory.TradeApplication.Instance.TradeManager.ModuleStore).FindProject(strategy.FilePath, global::Runtime.Shared.ProjectType.Strategy);
				if (project != null)
				{
					ArrayList properties = strategy.Properties;
					bool isRunning = strategy.State == TradingState.Running;
					// The report history is copied into a new list before the old strategy is
					// removed, so it can be given to the new instance when stats are kept.
					List<StatisticItem> reportHistory = new List<StatisticItem>((List<StatisticItem>)strategy.Report.ReportHistory);

					// IsUpdating stays set through the remove and re-attach and is cleared in
					// finally, even when a step throws.
					strategiesTable.IsUpdating = true;
					try
					{
						// StartStrategy sets the mode off, completes the strategy and posts a
						// stopped notice; a running strategy goes through it before removal.
						if (isRunning)
							StartStrategy(strategy);

						manager.RemoveStrategy(strategy);

						// A strategy loaded from its library starts in ModeOn; the rebuilt one is
						// listed stopped, as the add dialog lists a new one, and is started again
						// from its row.
						Strategy updatedStrategy = manager.GetStrategyByName(project.FileName);
						updatedStrategy.Mode = Strategy.ModeOff;
						manager.AttachStrategy(updatedStrategy, strategy.InstrumentDescription, strategy.Period, strategy.TimeFrameInfo.HistoryType);
						ArrayList newProperties = updatedStrategy.Properties;

						// Filters the old property list before it is applied. Mode is dropped so
						// the old mode is not put back on the new instance, and each property
						// named with a leading # is dropped when the rebuilt script has no
						// property of that name or its value type differs: an old int #Length
						// against a new double #Length is dropped, and the new instance keeps its
						// own value. i-- after RemoveAt makes the loop read the element that moved
						// into slot i.
						for (int i = 0; i < properties.Count; i++)
						{
							PropertyItem property = (PropertyItem)properties[i];
							if (property.Name == "Mode")
							{
								properties.RemoveAt(i--);
							}
							else if (property.Name.StartsWith("#"))
							{
								PropertyItem newProperty = PropertyItem.FindProperty(newProperties, property.Name);
								if (newProperty == null || newProperty.ValueType != property.ValueType)
									properties.RemoveAt(i--);
							}
						}

						updatedStrategy.callBack(properties);

						// With the box cleared the old run state and report history move to the
						// new instance; with it ticked the new instance starts with empty stats.
						if (!clearStats)
						{
							strategy.CopyStateTo(updatedStrategy);
							updatedStrategy.Report.SetReportHistory(reportHistory);
						}

						manager.ChangeStrategy(updatedStrategy, ModelAction.Update, ModelChangeType.Status);
						// Uses currentStrategy, whatever the table has selected at this point,
						// rather than updatedStrategy.
						LoadStrategyChart(currentStrategy);
						updatedStrategy.PrintMessage(Localization2.Translate("panels.AutoTradingPanel.Strategy updated succesfully"), false);
					}
					finally
					{
						strategiesTable.IsUpdating = false;
					}
				}
			}
			catch (Exception ex) { Utils.ShowException(ex); }
		}

		/// <summary>
		/// Shows the strategy parameters dialog modally, owned by this panel only when
		/// UseAsDialogOwner is set. On OK the screen's OnOkClicked is called to apply its values,
		/// and the resulting strategy, if any, is attached to the trade manager with its
		/// instrument, period and history type. Errors are shown, not thrown.
		/// </summary>
		private void OnAddStrategyClick(object sender, EventArgs e)
		{
			try
			{
				StrategyParamsScreen screen = new StrategyParamsScreen(null, backtesterPanel.Chart);
				screen.OwnerPanel = UseAsDialogOwner ? this : null;
				screen.Text = Localization2.Translate("screen.StrategyParamsScreen.AddItem");
				screen.ShowDialog(screen.OwnerPanel);

				if (screen.DialogResult == DialogResult.OK)
				{
					screen.OnOkClicked(null, null);

					Strategy strategy = screen.Strategy;
					if (strategy != null)
						TradeHistory.TradeApplication.Instance.TradeManager.AttachStrategy(strategy, strategy.InstrumentDescription, strategy.Period, strategy.TimeFrameInfo.HistoryType);
				}
			}
			catch (Exception ex) { Utils.ShowException(ex); }
		}

		/// <summary>
		/// Attaches a named strategy with its default parameters: a parameters screen is built but
		/// never shown, and its OnOkClicked applies the strategy's values before attaching. An
		/// unknown name attaches nothing.
		/// </summary>
		private void AddStrategy(string strategyName)
		{
			TradingManager manager = TradeHistory.TradeApplication.Instance.TradeManager;
			Strategy strategy = manager.GetStrategyByName(strategyName);
			if (strategy != null)
			{
				StrategyParamsScreen screen = new StrategyParamsScreen(strategy, backtesterPanel.Chart);
				screen.OnOkClicked(null, EventArgs.Empty);
				manager.AttachStrategy(strategy, strategy.InstrumentDescription, strategy.Period, strategy.TimeFrameInfo.HistoryType);
			}
		}

		/// <summary>
		/// The sender decides the direction: exportMenuItem exports and importMenuItem imports, as
		/// StrategyFileTransfer.Run gets !isExport. The suggested file name is the strategy name,
		/// an underscore and the server time formatted as dd_MMM_yyyy_(HH_mm).
		/// </summary>
		private void OnImportExportClick(object sender, EventArgs e)
		{
			try
			{
				if (currentStrategy == null)
					return;

				bool isExport = sender == exportMenuItem;
				string fileName = currentStrategy.Name + "_" + Utils.ServerTime.ToString("dd_MMM_yyyy_(HH_mm)");
				StrategyFileTransfer.Run(currentStrategy, !isExport, fileName);
			}
			catch (Exception ex) { Utils.ShowException(ex); }
		}

		/// <summary>
		/// Built-in dock layout with bars named Strategies, Strategy info, Properties, Positions
		/// and Performance; jbInit parses it and applies its root node, and callBack can replace it
		/// with saved dockSettings.
		/// </summary>
		private string GetDefaultLayout()
		{
			return "<dotnetbarlayout version=\"6\" zorder=\"1,2,4,3\"><docksite size=\"0\" dockingside=\"Top\" originaldocksitesize=\"0\" /><docksite size=\"222\" dockingside=\"Bottom\" originaldocksitesize=\"0\"><dockcontainer orientation=\"1\" w=\"0\" h=\"0\"><barcontainer w=\"734\" h=\"219\"><bar name=\"bar4\" candockleft=\"true\" candockright=\"true\" candocktop=\"true\" candockbottom=\"true\" candockdoc=\"true\" candocktab=\"true\" text=\"Positions\" dockline=\"0\" dockoffset=\"0\" grabhandle=\"8\" menubar=\"false\" stretch=\"true\" style=\"4\" wrapdock=\"false\" wrapfloat=\"true\" tabnav=\"true\" state=\"2\" dockside=\"4\" visible=\"true\" custom=\"true\" canhide=\"false\" imagesize=\"0\" itemsp=\"0\" themes=\"false\" cancust=\"false\" fontname=\"Microsoft Sans Serif\" fontemsize=\"8.25\" fontstyle=\"0\" layout=\"2\" eqbutton=\"false\" seldocktab=\"0\" canautohide=\"false\" autocaptionsync=\"true\"><items><item name=\"dockContainerItem10\" origBar=\"bar9\" origPos=\"0\" pos=\"0\" /><item name=\"dockContainerItem6\" origBar=\"bar5\" origPos=\"0\" pos=\"1\" /><item name=\"dockContainerItem7\" origBar=\"bar6\" origPos=\"0\" pos=\"2\" /><item name=\"dockContainerItem5\" origBar=\"\" origPos=\"-1\" pos=\"3\" /></items></bar></barcontainer></dockcontainer></docksite><docksite size=\"218\" dockingside=\"Left\" originaldocksitesize=\"0\"><dockcontainer orientation=\"1\" w=\"0\" h=\"0\"><barcontainer w=\"215\" h=\"360\"><bar name=\"bar2\" candockleft=\"true\" candockright=\"true\" candocktop=\"true\" candockbottom=\"true\" candockdoc=\"true\" candocktab=\"true\" text=\"Strategies\" dockline=\"0\" dockoffset=\"0\" grabhandle=\"8\" menubar=\"false\" stretch=\"true\" style=\"4\" wrapdock=\"false\" wrapfloat=\"true\" tabnav=\"true\" state=\"2\" dockside=\"1\" visible=\"true\" custom=\"true\" canhide=\"false\" imagesize=\"0\" itemsp=\"0\" themes=\"false\" cancust=\"false\" fontname=\"Microsoft Sans Serif\" fontemsize=\"8.25\" fontstyle=\"0\" layout=\"2\" eqbutton=\"false\" canautohide=\"false\" autocaptionsync=\"true\"><items><item name=\"dockContainerItem3\" origBar=\"\" origPos=\"-1\" pos=\"0\" /></items></bar></barcontainer><barcontainer w=\"215\" h=\"360\"><bar name=\"bar8\" candockleft=\"true\" candockright=\"true\" candocktop=\"true\" candockbottom=\"true\" candockdoc=\"true\" candocktab=\"true\" text=\"Strategy info\" dockline=\"-1\" dockoffset=\"363\" grabhandle=\"8\" menubar=\"false\" stretch=\"true\" style=\"4\" wrapdock=\"false\" wrapfloat=\"true\" tabnav=\"true\" state=\"2\" dockside=\"1\" visible=\"true\" custom=\"true\" canhide=\"false\" imagesize=\"0\" itemsp=\"0\" themes=\"false\" cancust=\"false\" fontname=\"Microsoft Sans Serif\" fontemsize=\"8.25\" fontstyle=\"0\" layout=\"2\" eqbutton=\"false\" canautohide=\"false\" autocaptionsync=\"true\"><items><item name=\"dockContainerItem9\" origBar=\"\" origPos=\"-1\" pos=\"0\" /></items></bar></barcontainer></dockcontainer></docksite><docksite size=\"242\" dockingside=\"Right\" originaldocksitesize=\"0\"><dockcontainer orientation=\"0\" w=\"0\" h=\"0\"><barcontainer w=\"239\" h=\"723\"><bar name=\"bar1\" candockleft=\"true\" candockright=\"true\" candocktop=\"true\" candockbottom=\"true\" candockdoc=\"true\" candocktab=\"true\" text=\"Properties\" dockline=\"999\" dockoffset=\"0\" grabhandle=\"8\" menubar=\"false\" stretch=\"true\" style=\"4\" wrapdock=\"false\" wrapfloat=\"true\" tabnav=\"true\" state=\"2\" dockside=\"2\" visible=\"true\" custom=\"true\" canhide=\"false\" imagesize=\"0\" itemsp=\"0\" themes=\"false\" cancust=\"false\" fontname=\"Microsoft Sans Serif\" fontemsize=\"8.25\" fontstyle=\"0\" layout=\"2\" eqbutton=\"false\" canautohide=\"false\" autocaptionsync=\"true\"><items><item name=\"dockContainerItem1\" origBar=\"\" origPos=\"-1\" pos=\"0\" /></items></bar></barcontainer></dockcontainer></docksite><documents><dockcontainer orientation=\"0\" w=\"0\" h=\"0\"><barcontainer w=\"734\" h=\"501\"><bar name=\"bar7\" candockleft=\"true\" candockright=\"true\" candocktop=\"true\" candockbottom=\"true\" candockdoc=\"true\" candocktab=\"true\" text=\"Performance\" dockline=\"0\" grabhandle=\"8\" menubar=\"false\" stretch=\"true\" style=\"4\" wrapdock=\"false\" wrapfloat=\"true\" tabnav=\"true\" state=\"2\" dockside=\"5\" visible=\"true\" custom=\"true\" canhide=\"false\" imagesize=\"0\" itemsp=\"0\" themes=\"false\" cancust=\"false\" fontname=\"Microsoft Sans Serif\" fontemsize=\"8.25\" fontstyle=\"0\" layout=\"2\" eqbutton=\"false\" showtab=\"true\" seldocktab=\"1\" canautohide=\"false\" autocaptionsync=\"true\"><items><item name=\"dockContainerItem8\" origBar=\"\" origPos=\"-1\" pos=\"0\" /><item name=\"dockContainerItem4\" origBar=\"bar3\" origPos=\"0\" pos=\"1\" /></items></bar></barcontainer></dockcontainer></documents><bars /></dotnetbarlayout>";
		}

		private void OnSelectionChanged(object sender, EventArgs e)
		{
			if (layout != null && layout.InvokeRequired)
			{
				layout.BeginInvoke(new EventHandler(OnSelectionChanged), sender, e);
				return;
			}

			Strategy selected = null;
			// SelectedRows is indexed and cast straight to AutoTradeItem, so the table's selection
			// holds the items themselves.
			if (strategiesTable.SelectedRows.Count > 0)
				selected = ((AutoTradeItem)strategiesTable.SelectedRows[0]).Strategy;

			CurrentStrategy = selected;
			UpdatePerformanceVisibility();
			UpdateMenuItems(CurrentStrategy);

			if (CurrentStrategy != null)
			{
				InfoIcon infoIcon = strategiesTable.tableColumns[0].Icon as InfoIcon;
				if (infoIcon != null)
				{
					string[] lines = new string[]
					{
						Localization2.Translate("property.Name") + ": " + CurrentStrategy.Name,
						Localization2.Translate("property.Comments") + ": " + CurrentStrategy.DisplayComments,
						Localization2.Translate("property.Copyrights") + ": " + CurrentStrategy.Copyrights,
						Localization2.Translate("property.Company") + ": " + CurrentStrategy.Company,
						Localization2.Translate("property.Author") + ": " + CurrentStrategy.Author,
						Localization2.Translate("builder.mainform.version") + ": " + CurrentStrategy.Version
					};
					infoIcon.ToolTipText = string.Join(Environment.NewLine, lines);
				}
			}

			strategiesTable.RequestRepaint();
		}

		/// <summary>
		/// Points the shared chart at a strategy's instrument, period and saved range, then makes
		/// the backtester show that strategy and reloads the chart. A null strategy or missing
		/// backtester leaves the chart alone; an instrument the portfolio store cannot find skips
		/// the settings step but the chart is still reloaded.
		/// </summary>
		private void LoadStrategyChart(Strategy strat)
		{
			if (strat == null || backtesterPanel == null)
				return;

			global::Trading.Orders.IInstrument instrument = TradeHistory.TradeApplication.Instance.TradeManager.PortfolioStore.FindInstrument(strat.InstrumentDescription);

			if (instrument != null)
			{
				// SuspendRefresh is set while the three settings change so OnChartModelChanged
				// does not write intermediate intervals back to the strategy; errors here are
				// swallowed, and finally clears the flag even when a setting throws.
				backtesterPanel.Chart.ScaleSettings.SuspendRefresh = true;
				try
				{
					backtesterPanel.Chart.ViewSettings.Instrument = instrument;
					backtesterPanel.Chart.ViewSettings.SetTimeFrame(new Parties.TimeFrame(strat.Period, instrument.DefaultChartHistoryType));
					// A strategy without a saved ChartRange gets the default interval for the
					// chart's selected period.
					backtesterPanel.Chart.ViewSettings.CurrentInterval = strat.ChartRange ?? global::Charting.HistoryIntervals.GetDefaultInterval(backtesterPanel.Chart.ViewSettings.CurrentSelection.Period);
				}
				catch
				{
				}
				finally
				{
					backtesterPanel.Chart.ScaleSettings.SuspendRefresh = false;
				}
			}

			backtesterPanel.CurrentPerformItems = strat;
			backtesterPanel.Chart.ReloadChart(false, false, false);
		}

		/// <summary>
		/// Clears the selected strategy's stats history, then rebinds every embedded panel to it
		/// through RefreshCurrentStrategy so they show the cleared data.
		/// </summary>
		private void OnClearStatsClick(object sender, EventArgs e)
		{
			CurrentStrategy.ClearTradinsStatusHistory();
			RefreshCurrentStrategy();
		}

		/// <summary>
		/// Sets forceUpdate around a self-assignment, which makes the CurrentStrategy setter run in
		/// full for the same strategy; the flag is reset afterwards so ordinary same-value
		/// assignments return early again.
		/// </summary>
		private void RefreshCurrentStrategy()
		{
			forceUpdate = true;
			CurrentStrategy = currentStrategy;
			forceUpdate = false;
		}

		/// <summary>
		/// Runs a stopped strategy: the stop-request flag is reset first, then RunStrategy is
		/// tried. A strategy in any other state is left alone; the row's columns are refreshed
		/// either way.
		/// </summary>
		private void RunStrategyItem(AutoTradeItem autoTradeItem)
		{
			if (autoTradeItem.Strategy.State == TradingState.Stopped)
			{
				autoTradeItem.IsStopRequested = false;
				TryRunStrategy(autoTradeItem);
			}
			autoTradeItem.Row.RefreshColumns(autoTradeItem);
		}

		/// <summary>
		/// Stops a running strategy through TryStartStrategy, which calls StartStrategy (mode off,
		/// complete, stopped notice), and marks IsStopRequested afterwards. Strategies in other
		/// states only get their row refreshed.
		/// </summary>
		private void StartStrategyItem(AutoTradeItem autoTradeItem)
		{
			if (autoTradeItem.Strategy.State == TradingState.Running)
			{
				TryStartStrategy(autoTradeItem);
				autoTradeItem.IsStopRequested = true;
			}
			autoTradeItem.Row.RefreshColumns(autoTradeItem);
			autoTradeItem.Row.RefreshColumns(autoTradeItem);
		}

		/// <summary>
		/// Asks for confirmation naming the selected strategy and warning that its data is lost;
		/// only Yes removes it from the trade manager. The table row is removed by OnModelChanged
		/// when the manager reports the Remove change.
		/// </summary>
		public void OnRemoveStrategyClick()
		{
			try
			{
				if (strategiesTable != null)
				{
					DialogResult result = AdvancedMessageBox.ShowWithFocus(
						Localization2.Translate("panel.AutoTrading.AdvancedMessageBox.RemoveAssurance") + " \"" + CurrentStrategy.Name + "\"?\n" + Localization2.Translate("panel.AutoTrading.AdvancedMessageBox.RemoveAssurance.DataLost") + "!",
						"Confirmation",
						MessageBoxButtons.YesNo,
						AdvancedMessageBoxIcon.None,
						true,
						null,
						null,
						true,
						"",
						MessageBoxCheckMode.None);

					if (result == DialogResult.No || result == DialogResult.Cancel)
						return;

					TradeHistory.TradeApplication.Instance.TradeManager.RemoveStrategy(CurrentStrategy);
				}
			}
			catch (Exception ex) { Utils.ShowException(ex); }
		}

		/// <summary>
		/// Keeps the table in step with the trade manager's strategy changes. Elements that are not
		/// strategies, and macros, are ignored; any error is shown rather than thrown.
		/// </summary>
		private void OnModelChanged(object sender, ModelAction action, object element, ModelChangeType changesType)
		{
			try
			{
				if (strategiesTable == null || !(element is Strategy))
					return;

				Strategy strategy = (Strategy)element;

				if (strategy.IsMacro())
					return;

				AutoTradeItem item;
				switch (action)
				{
					// A row is made for the new strategy and, when nothing is selected yet,
					// selected and scrolled into view, which makes it the current strategy.
					case ModelAction.Add:
						item = new AutoTradeItem(global::Charting.AppContext.Instance.GetSettings(), strategy);

						TableRow row = strategiesTable.GetOrCreateRow(item);
						if (row != null)
							SetupRowButtons(row);

						if (strategiesTable.SelectedRows.Count == 0)
						{
							strategiesTable.SelectRow(row);
							strategiesTable.ScrollToRow(row);
						}
						break;

					case ModelAction.Remove:
						RemoveStrategyRows(strategy);
						break;

					case ModelAction.Update:
						// A Trades update refreshes the totals and rebinds the panels to the
						// current strategy, whichever strategy changed.
						if (changesType == ModelChangeType.Trades)
						{
							UpdateTotal();
							RefreshCurrentStrategy();
						}
						else
						{
							// Other updates refresh the strategy's row. An Instrument change
							// reloads the chart only when that row is selected, and a Status
							// change refreshes the menu items, which UpdateMenuItems limits to the
							// current strategy.
							item = FindItem(strategy);
							if (item != null)
							{
								TableRow foundRow = strategiesTable.FindRow(item.ItemId);
								if (foundRow != null)
								{
									foundRow.updateItem(item);
									if (changesType == ModelChangeType.Instrument)
										if (strategiesTable.SelectedRows.Contains(foundRow))
											LoadStrategyChart(currentStrategy);
								}

								if (changesType == ModelChangeType.Status)
									UpdateMenuItems(strategy);
							}
						}
						break;

					// RunStrategy reports Reload through ChangeStrategy before it sets the mode on
					// and queues initialization; for the current strategy its own renderers are
					// taken off the chart here.
					case ModelAction.Reload:
						if (strategy == currentStrategy && backtesterPanel != null)
						{
							try
							{
								RemoveStrategyRenderers();
							}
							catch (Exception ex) { Utils.ShowException(ex); }
						}
						break;
				}
			}
			catch (Exception ex) { Utils.ShowException(ex); }
		}

		/// <summary>
		/// Only the current strategy affects the menu. Mode 0 enables import and export and enables
		/// the console item only when the console is available; mode 2 disables import and export
		/// and enables the console. Any other mode leaves the items as they were.
		/// </summary>
		private void UpdateMenuItems(Strategy strategy)
		{
			if (strategy == null || strategy != currentStrategy)
				return;

			if (strategy.Mode == 0)
			{
				importMenuItem.Enabled = true;
				exportMenuItem.Enabled = true;
				consoleMenuItem.Enabled = IsConsoleAvailable;
				return;
			}

			if (strategy.Mode == 2)
			{
				importMenuItem.Enabled = false;
				exportMenuItem.Enabled = false;
				consoleMenuItem.Enabled = true;
			}
		}

		/// <summary>
		/// Column 1 opens the properties popup, column 2 toggles run and stop, column 3 opens the
		/// item menu and column 4 removes the strategy; each first makes the clicked strategy
		/// current. Column 0 and rows without an AutoTradeItem do nothing. The popup and the menu
		/// open at the clicked cell's lower-left corner in screen coordinates.
		/// </summary>
		private void OnCellClick(TableControl table, int index, int rowIndex)
		{
			if (strategiesTable == null)
				return;

			TableItem item = table.Rows[rowIndex].Item;

			AutoTradeItem autoTradeItem = item as AutoTradeItem;
			if (autoTradeItem == null)
				return;

			if (index == 1)
			{
				CurrentStrategy = autoTradeItem.Strategy;
				Rectangle bounds = strategiesTable.RectangleToScreen(autoTradeItem.Row.Cells[index, true].Bounds);
				StrategyPropertiesPopup.Show(autoTradeItem.Strategy, new Point(bounds.X, bounds.Bottom), this);
			}
			else if (index == 2)
			{
				CurrentStrategy = autoTradeItem.Strategy;
				// A stopped strategy switches its button to the stop image and its name cell to
				// the progress-bar fill colour before running; a running one is stopped first and
				// then shows the start image. Other states change nothing.
				if (autoTradeItem.Strategy.State == TradingState.Stopped)
				{
					autoTradeItem.Row.Cells[index, true].Button.Image = stopImage;
					autoTradeItem.Row.Cells[index, true].Button.HoverImage = stopHoverImage;
					autoTradeItem.Row.Cells[0, true].HighlightColor = ThemeManager.GetInstance().ActiveTheme.Colors.ProgressBar_FillColor;
					RunStrategyItem(autoTradeItem);
				}
				else if (autoTradeItem.Strategy.State == TradingState.Running)
				{
					StartStrategyItem(autoTradeItem);
					autoTradeItem.Row.Cells[index, true].Button.Image = startImage;
					autoTradeItem.Row.Cells[index, true].Button.HoverImage = startHoverImage;
					autoTradeItem.Row.Cells[0, true].HighlightColor = ThemeManager.GetInstance().ActiveTheme.Colors.TableForeColor;
				}
			}
			else if (index == 3)
			{
				CurrentStrategy = autoTradeItem.Strategy;

				// Edit is enabled only when the script manager has a project with an original file
				// name for this strategy, and Update only when the strategy reports NeedsReload.
				editMenuItem.Enabled = !string.IsNullOrEmpty(App.Panels.ScriptManager.For(TradeHistory.TradeApplication.Instance.TradeManager.ModuleStore)?.FindProject(currentStrategy.FilePath, global::Runtime.Shared.ProjectType.Strategy)?.OriginalFileName);
				updateMenuItem.Enabled = currentStrategy.NeedsReload;

				Rectangle bounds = strategiesTable.RectangleToScreen(autoTradeItem.Row.Cells[index, true].Bounds);
				ItemsMenu.Show(new Point(bounds.X, bounds.Bottom));
			}
			else if (index == 4)
			{
				CurrentStrategy = autoTradeItem.Strategy;
				OnRemoveStrategyClick();
			}
		}

		/// <summary>
		/// Gives a row its four buttons: settings in cell 1, start or stop in cell 2 by Mode (start
		/// for mode 0), more actions in cell 3 and remove in cell 4, all with the same offset and
		/// with images loaded by ThemeChanged. Rows without an AutoTradeItem are left as they are.
		/// </summary>
		private void SetupRowButtons(TableRow row)
		{
			AutoTradeItem item = row.Item as AutoTradeItem;
			if (item == null)
				return;

			row.Cells[0, true].HighlightColor = item.Strategy.Mode == 0
				? ThemeManager.GetInstance().ActiveTheme.Colors.TableForeColor
				: ThemeManager.GetInstance().ActiveTheme.Colors.ProgressBar_FillColor;

			var button = new CellButton
			{
				Offset = 174,
				Image = settingsImage,
				HoverImage = settingsHoverImage
			};
			row.Cells[1, true].Button = button;
			row.Cells[1, true].EnableButton = true;

			button = new CellButton
			{
				Offset = 174,
				Image = item.Strategy.Mode == 0 ? startImage : stopImage,
				HoverImage = item.Strategy.Mode == 0 ? startHoverImage : stopHoverImage
			};
			row.Cells[2, true].Button = button;
			row.Cells[2, true].EnableButton = true;

			button = new CellButton
			{
				Offset = 174,
				Image = moreActionImage,
				HoverImage = moreActionHoverImage
			};
			row.Cells[3, true].Button = button;
			row.Cells[3, true].EnableButton = true;

			button = new CellButton
			{
				Offset = 174,
				Image = removeImage,
				HoverImage = removeHoverImage
			};
			row.Cells[4, true].Button = button;
			row.Cells[4, true].EnableButton = true;
		}

		/// <summary>
		/// Calls RunStrategy for the item's strategy, ignoring a null item or strategy and showing
		/// any error.
		/// </summary>
		private void TryRunStrategy(AutoTradeItem item)
		{
			try
			{
				if (item == null || item.Strategy == null)
					return;

				RunStrategy(item.Strategy);
			}
			catch (Exception ex) { Utils.ShowException(ex); }
		}

		/// <summary>
		/// Calls StartStrategy for the item's strategy, ignoring a null item or strategy and
		/// showing any error.
		/// </summary>
		private void TryStartStrategy(AutoTradeItem item)
		{
			try
			{
				if (item == null || item.Strategy == null)
					return;

				StartStrategy(item.Strategy);
			}
			catch (Exception ex) { Utils.ShowException(ex); }
		}

		/// <summary>
		/// Returns the first row item whose strategy is the same object as obj, compared by
		/// reference, or null when none matches.
		/// </summary>
		private AutoTradeItem FindItem(object obj)
		{
			var items = new List<AutoTradeItem>();
			for (int i = 0; i < strategiesTable.Rows.Count; i++)
			{
				if (strategiesTable.Rows[i].Item != null)
					items.Add(strategiesTable.Rows[i].Item as AutoTradeItem);
			}

			foreach (AutoTradeItem item in items)
			{
				if ((object)item.Strategy == obj)
					return item;
			}

			return null;
		}

		/// <summary>
		/// Maximizes the backtester only when a strategy is selected.
		/// </summary>
		private void OnFullscreenClick(object sender, EventArgs e)
		{
			if (backtesterPanel != null && CurrentStrategy != null)
				backtesterPanel.IsMaximized = true;
		}

		/// <summary>
		/// The fullscreen button is hidden while the backtester is maximized and shown again when
		/// it is restored.
		/// </summary>
		private void OnBacktesterMaximizedChanged(object sender, EventArgs e)
		{
			if (fullscreenButton != null && backtesterPanel != null)
				fullscreenButton.Visible = !backtesterPanel.IsMaximized;
		}

		/// <summary>
		/// Records each renderer the chart adds, with its properties: into the current strategy's
		/// IndicatorsInfo, or into pendingIndicators while none is selected, from where the next
		/// strategy made current takes them. Null renderers are ignored.
		/// </summary>
		private void OnIndicatorAdded(IndicatorRenderer renderer)
		{
			if (renderer == null)
				return;

			if (currentStrategy != null)
			{
				currentStrategy.IndicatorsInfo.Add(new IndicatorInfo { Indicator = renderer.Indicator, Properties = renderer.Properties });
				return;
			}

			pendingIndicators.Add(new IndicatorInfo { Indicator = renderer.Indicator, Properties = renderer.Properties });
		}

		/// <summary>
		/// Forgets the first saved entry for the removed renderer's indicator; with no current
		/// strategy or no matching entry nothing changes, and pendingIndicators is not touched.
		/// </summary>
		private void OnIndicatorRemoved(IndicatorRenderer renderer)
		{
			if (renderer == null)
				return;

			IndicatorInfo info = currentStrategy == null
				? null
				: currentStrategy.IndicatorsInfo.FirstOrDefault(indicatorInfo => indicatorInfo.Indicator == renderer.Indicator);

			if (info != null)
				currentStrategy.IndicatorsInfo.Remove(info);
		}

		/// <summary>
		/// Takes the current strategy's own indicator renderers off the chart and leaves user-added
		/// ones. Matches are copied into a list first so the removals do not change the collection
		/// being walked.
		/// </summary>
		private void RemoveStrategyRenderers()
		{
			if (backtesterPanel == null)
				return;

			List<Renderer> renderers = backtesterPanel.Chart.IndicatorRenderers
				.Where(renderer => currentStrategy.GetIndicators().Contains(renderer.Indicator))
				.ToList();

			if (renderers != null)
			{
				for (int i = 0; i < renderers.Count; i++)
					backtesterPanel.Chart.RemoveIndicator(renderers[i], true, true, false);
			}
		}

		/// <summary>
		/// Forwards the current strategy's order updates to the embedded orders panel; a missing
		/// panel is reported as an error instead.
		/// </summary>
		private void OnStrategyOpenOrder(StrategyTrader sender, OpenOrderMessage message)
		{
			if (ordersPanel == null)
			{
				Utils.ShowError("AutoTradingPanel::selectedStrategy_AddOrderEvent::Reason:ordersPanel == null");
				return;
			}

			ordersPanel.OnOrderMessage(sender, message);
		}

		/// <summary>
		/// Forwards the current strategy's position updates to the positions panel.
		/// </summary>
		private void OnStrategyPosition(StrategyTrader sender, PositionMessage message)
		{
			positionsPanel.OnPositionMessage(sender, message);
		}

		/// <summary>
		/// The bottom tabs are, in order, positions, trades, orders, order book and log, each
		/// titled with its table's count text. Errors, such as missing tabs or panels during setup
		/// or teardown, are swallowed.
		/// </summary>
		public void UpdateTabTitles()
		{
			try
			{
				layout.BottomTabs.TabItems[0].Text = Localization2.Translate("panel.positions") + positionsPanel.PositionStore.CountText;
				layout.BottomTabs.TabItems[1].Text = Localization2.Translate("Panels.BackTester.tradesTabItem") + tradeHistoryPanel.PositionStore.CountText;
				layout.BottomTabs.TabItems[2].Text = Localization2.Translate("panel.orders") + ordersPanel.PositionStore.CountText;
				layout.BottomTabs.TabItems[3].Text = Localization2.Translate("Panels.BackTester.ordersTabItem") + orderBookPanel.PositionStore.CountText;
				layout.BottomTabs.TabItems[4].Text = Localization2.Translate("Panels.BackTester.logsTabItem") + logPanel.PositionStore.CountText;
				layout.BottomTabs.Refresh();
			}
			catch
			{
			}
		}

		/// <summary>
		/// Collects the matching items first and removes their rows afterwards, so the table's rows
		/// are not changed while being walked. strategyRemoved is set even when no row matched;
		/// UpdatePerformanceVisibility reads and clears it.
		/// </summary>
		private void RemoveStrategyRows(Strategy strat)
		{
			try
			{
				if (strategiesTable == null || strat == null)
					return;

				var itemsToRemove = new List<AutoTradeItem>();
				var items = new List<AutoTradeItem>();

				for (int i = 0; i < strategiesTable.Rows.Count; i++)
				{
					if (strategiesTable.Rows[i].Item != null)
						items.Add(strategiesTable.Rows[i].Item as AutoTradeItem);
				}

				for (int i = 0; i < items.Count; i++)
				{
					if (items[i].Strategy != null && items[i].Strategy == strat)
						itemsToRemove.Add(items[i]);
				}

				for (int i = 0; i < itemsToRemove.Count; i++)
					strategiesTable.RemoveRow(itemsToRemove[i].ItemId);

				strategyRemoved = true;
			}
			catch (Exception ex) { Utils.ShowException(ex); }
		}

		/// <summary>
		/// Gives keyboard focus to the strategies table when the panel is first shown.
		/// </summary>
		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			strategiesTable.Focus();
		}

		/// <summary>
		/// When the ConfirmCloseWithRunningStrategies setting is on and any listed strategy is
		/// running, the user must confirm with OK or closing is cancelled. The setting is passed by
		/// ref so the dialog's check box can turn it off. If closing goes ahead, a maximized
		/// backtester is restored first.
		/// </summary>
		protected override void OnClosing(CancelEventArgs e)
		{
			base.OnClosing(e);

			if (Utils.ConfirmCloseWithRunningStrategies)
			{
				bool hasRunningStrategy = false;
				for (int i = 0; i < strategiesTable.Rows.Count; i++)
				{
					AutoTradeItem autoTradeItem = strategiesTable.Rows[i].Item as AutoTradeItem;
					if (autoTradeItem != null && autoTradeItem.Strategy != null && autoTradeItem.Strategy.State == TradingState.Running)
					{
						hasRunningStrategy = true;
						break;
					}
				}

				if (hasRunningStrategy && AdvancedMessageBox.ShowMessage(
						Localization2.Translate("panels.AutoTradingPanel.warnRunningStrategy"),
						Text,
						MessageBoxButtons.OKCancel,
						ref Utils.ConfirmCloseWithRunningStrategies,
						AdvancedMessageBoxIcon.Warning,
						null,
						true) != DialogResult.OK)
				{
					e.Cancel = true;
				}
			}

			if (!e.Cancel && backtesterPanel != null && backtesterPanel.IsMaximized)
				backtesterPanel.IsMaximized = false;
		}

		#region AutoTrading
		/// <summary>
		/// Sets the strategy's mode to ModeOff, completes it, reports a Status update to the trade
		/// manager and posts a notice that it has been stopped, with a button label chosen by
		/// whether it is a macro. Errors are shown rather than thrown. OnUpdateClick,
		/// ToggleStrategy and StartStrategyItem use it to stop a strategy.
		/// </summary>
		public static void StartStrategy(Strategy strat)
		{
			try
			{
				strat.Mode = Strategy.ModeOff;
				strat.CompleteInternal(true);
				TradeHistory.TradeApplication.Instance.TradeManager.ChangeStrategy(strat, ModelAction.Update, ModelChangeType.Status);

				List<MessagePart> messageParts = new List<MessagePart>
				{
					new MessagePart("'" + strat.Name + "' ", MessagePartType.Text, MessagePartStyle.Normal),
					new MessagePart("panels.AutoTradingPanel.HasBeenStopped", MessagePartType.ResourceKey, MessagePartStyle.Bold)
				};

				List<MessagePart> buttons = new List<MessagePart>
				{
					new MessagePart(strat.IsMacro() ? "panels.AutoTradingPanel.StopMacros" : "panels.AutoTradingPanel.StopStrategy", MessagePartType.ResourceKey, MessagePartStyle.Normal)
				};

				NotificationCenter.Instance.Post(new Notification(buttons, messageParts, NotificationType.StrategyStopped));
			}
			catch (Exception ex) { Utils.ShowException(ex); }
		}

		/// <summary>
		/// Mode 0 runs the strategy through RunStrategy; any other mode goes through StartStrategy,
		/// which sets it off.
		/// </summary>
		public static void ToggleStrategy(Strategy strat)
		{
			if (strat.Mode == 0)
			{
				RunStrategy(strat);
				return;
			}

			StartStrategy(strat);
		}

		/// <summary>
		/// Does nothing unless TradingPermissions allows the strategy to run. Otherwise it posts a
		/// started notice (macros add their instrument name), reports Reload, sets ModeOn, queues
		/// InitStrategy on the work queue and reports a Status update. The mode is set before
		/// queuing so the Status update already sees it on while initialization is still pending.
		/// </summary>
		public static void RunStrategy(Strategy strat)
		{
			try
			{
				if (!TradingPermissions.CanRun(strat))
					return;

				List<MessagePart> messageParts = new List<MessagePart>
				{
					new MessagePart("'" + strat.Name + "' ", MessagePartType.Text, MessagePartStyle.Normal),
					new MessagePart("panels.AutoTradingPanel.HasBeenStarted", MessagePartType.ResourceKey, MessagePartStyle.Bold)
				};

				if (strat.IsMacro() && strat.InstrumentDescription != null)
					messageParts.Add(new MessagePart("(" + strat.InstrumentDescription.InstrumentName + ")", MessagePartType.Text, MessagePartStyle.Normal));

				List<MessagePart> buttons = new List<MessagePart>
				{
					new MessagePart(strat.IsMacro() ? "panels.AutoTradingPanel.RunMacros" : "panels.AutoTradingPanel.RunStrategy", MessagePartType.ResourceKey, MessagePartStyle.Normal)
				};

				NotificationCenter.Instance.Post(new Notification(buttons, messageParts, NotificationType.StrategyStarted));

				TradeHistory.TradeApplication.Instance.TradeManager.ChangeStrategy(strat, ModelAction.Reload, ModelChangeType.Status);
				strat.Mode = Strategy.ModeOn;
				WorkQueue.Enqueue(new WaitCallback(InitStrategy), strat);
				TradeHistory.TradeApplication.Instance.TradeManager.ChangeStrategy(strat, ModelAction.Update, ModelChangeType.Status);
			}
			catch (Exception ex) { Utils.ShowException(ex); }
		}

		/// <summary>
		/// Runs on the work queue: sets ModeOn again and initializes the strategy. A non-strategy
		/// argument is ignored and errors are shown.
		/// </summary>
		private static void InitStrategy(object obj)
		{
			try
			{
				Strategy strat = obj as Strategy;
				if (strat == null)
					return;

				strat.Mode = Strategy.ModeOn;
				strat.Init(true);
			}
			catch (Exception ex) { Utils.ShowException(ex); }
		}
		#endregion

		/// <summary>
		/// Applies edited properties to a strategy; a null strategy or list does nothing. A TFInfo
		/// value is split into AdditionalKey, ChartDataType and Period properties appended to the
		/// caller's list, and a Symbol property makes the strategy's time frame keep its period but
		/// take the history type the trade manager gives for that instrument, before the whole list
		/// goes to callBack.
		/// </summary>
		public static void ApplyStrategyProperties(Strategy strat, ArrayList properties)
		{
			if (strat == null || properties == null)
				return;

			PropertyItem propertiesItem = null;
			propertiesItem = PropertyItem.FindProperty(properties, "TFInfo");
			if (propertiesItem != null && propertiesItem.Value is TimeFrameSettings)
			{
				var timeFrame = (TimeFrameSettings)propertiesItem.Value;

				var property = new PropertyItem("AdditionalKey", timeFrame.AdditionalKey, 3, "property.hidden");
				properties.Add(property);

				property = new PropertyItem("ChartDataType", (int)timeFrame.ChartDataType, 0, "property.hidden");
				properties.Add(property);

				property = new PropertyItem("Period", timeFrame.Period, 58, "property.appearance");
				properties.Add(property);
			}

			propertiesItem = PropertyItem.FindProperty(properties, "Symbol");

			if (propertiesItem != null)
				strat.TimeFrameInfo = strat.TimeFrameInfo
					.CopyWith(strat.TimeFrameInfo.Period, TradeHistory.TradeApplication.Instance.TradeManager.GetHistoryType(propertiesItem.Value as InstrumentDescription));

			strat.callBack(properties);
		}

		/// <summary>
		/// Builds the list shown in the strategy editor from the strategy's Properties: hidden
		/// properties and Period are left out, Account and Symbol go to the main parameters group,
		/// and a TFInfo property holding the strategy's time frame is appended there with sort
		/// index 10 in place of Period; ApplyStrategyProperties turns it back into Period and its
		/// companions.
		/// </summary>
		public static ArrayList GetStrategyProperties(Strategy strat)
		{
			var exposedProperties = new ArrayList();

			PropertyItem item = null;
			ArrayList tempProperties = strat.Properties;

			// Every property but the hidden ones is first put into the input category. Account and
			// Symbol are then moved to the main parameters group.
			for (int i = 0; i < tempProperties.Count; i++)
				if (((PropertyItem)tempProperties[i]).Group != "property.hidden")
					((PropertyItem)tempProperties[i]).Group = "2_input";

			for (int i = 0; i < tempProperties.Count; i++)
			{
				PropertyItem property = (PropertyItem)tempProperties[i];
				if (property.Group == "property.hidden")
					continue;

				if (property.Name == "Period")
					continue;

				// Account's caption is the translated name when IsHidden reports true for its
				// resource key, otherwise the raw name; it is disabled when the account resource
				// is hidden or the trade manager is in offline mode.
				if (property.Name == "Account")
				{
					property.Group = "6_main_params";
					property.Caption = Resources.IsHidden("property." + property.Name) ? Localization2.Translate("property." + property.Name) : property.Name;

					if (property.Name == "Account" && (Resources.IsHidden("builder.panel.properties.Account") || TradeHistory.TradeApplication.Instance.TradeManager.IsOfflineMode))
						property.Enabled = false;
				}

				// Symbol's item choices are emptied and its caption is chosen as for Account.
				if (property.Name == "Symbol")
				{
					property.Group = "6_main_params";
					IEnumerable<string> values = new List<string>();
					property.Items = values.ToArray();
					property.Caption = Resources.IsHidden("property." + property.Name) ? Localization2.Translate("property." + property.Name) : property.Name;
				}

				exposedProperties.Add(property);
			}

			var timeFrameProperties = new ArrayList();
			item = new PropertyItem("TFInfo", strat.TimeFrameInfo, 175, "property.General");
			item.Caption = Localization2.Translate("property.Time Frame");
			item.SortIndex = 10;
			timeFrameProperties.Add(item);

			for (int i = 0; i < timeFrameProperties.Count; i++)
				((PropertyItem)timeFrameProperties[i]).Group = "6_main_params";

			exposedProperties.AddRange(timeFrameProperties);

			return exposedProperties;
		}

		/// <summary>
		/// Tells whether an order, position or trade belongs to the strategy by asking the strategy
		/// whether it contains a key; nulls and other object types give false.
		/// </summary>
		public static bool IsStrategyTrading(Strategy strat, object trading)
		{
			if (trading == null || strat == null)
				return false;

			OrderTypes.ProtectiveOrder order = trading as OrderTypes.ProtectiveOrder;
			if (order != null)
			{
				// A protective order's key is its comment, or its strategy id when the comment is
				// empty.
				string key = order.GetComment();
				if (string.IsNullOrEmpty(key))
					key = order.GetStrategyId();

				return strat.Contains(key);
			}

			Position position = trading as Position;
			if (position != null)
				return strat.Contains(position.GetStrategyId())
					|| position.OpenOrderId != "-1" && strat.Contains(position.OpenOrderId);

			Trade trade = trading as Trade;
			// A trade matches by its order id.
			return trade != null && strat.Contains(trade.OrderId);
		}

		/// <summary>
		/// The default strategy is added only when the localized value of this key is exactly the
		/// text true; it is read once, when the class is first used.
		/// </summary>
		static AutoTradingPanel()
		{
			addDefaultStrategy = Localization2.Translate("panels.AutoTradingPanel.IsAddDefaultStrategy") == "true";
		}

		private static bool addDefaultStrategy;

		/// <summary>
		/// Row button images, loaded from the active theme in ThemeChanged and used by
		/// SetupRowButtons and OnCellClick.
		/// </summary>
		private Image settingsImage;
		private Image settingsHoverImage;
		private Image startImage;
		private Image startHoverImage;
		private Image stopImage;
		private Image stopHoverImage;
		private Image moreActionImage;
		private Image moreActionHoverImage;
		private Image removeImage;
		private Image removeHoverImage;

		/// <summary>
		/// Item menu entries shown from a row's column 3; made in the constructor before jbInit
		/// wires them.
		/// </summary>
		private ToolStripMenuItem editMenuItem;
		private ToolStripMenuItem updateMenuItem;
		private ToolStripMenuItem clearStatsMenuItem;
		private ToolStripMenuItem importMenuItem;
		private ToolStripMenuItem exportMenuItem;
		private ToolStripMenuItem consoleMenuItem;

		/// <summary>
		/// The strategies.
		/// </summary>
		private TableControl strategiesTable;

		private bool isPerformanceVisible;

		private AutoTradingLayout layout;

		private StrategyPositionsPanel positionsPanel;
		private StrategyOrdersPanel ordersPanel;
		private LogPanel logPanel;
		private TradeHistoryPanel tradeHistoryPanel;
		private OrderBookPanel orderBookPanel;
		private StatisticsPanel statisticsPanel;
		private BacktesterPanel backtesterPanel;

		private AdvancedButton fullscreenButton;

		// Made before the base constructor, which localizes and themes the panel (and so its sub-panels) already.
		private List<BasePanel> subPanels = new List<BasePanel>();

		/// <summary>
		/// The strategy the embedded panels and the chart follow; only the CurrentStrategy setter
		/// assigns it, so its event subscriptions move together with it.
		/// </summary>
		private Strategy currentStrategy;

		/// <summary>
		/// Set by RemoveStrategyRows and cleared by UpdatePerformanceVisibility.
		/// </summary>
		private bool strategyRemoved;

		/// <summary>
		/// Chart indicators added while no strategy is selected; the next strategy made current
		/// takes them.
		/// </summary>
		private List<IndicatorInfo> pendingIndicators;

		/// <summary>
		/// False only during the constructor's ThemeChanged call, when the sub-panels are not
		/// themed.
		/// </summary>
		private bool themeSubPanels;

		private TableControl activeTable;

		/// <summary>
		/// Makes the CurrentStrategy setter run for an unchanged value; set only inside
		/// RefreshCurrentStrategy.
		/// </summary>
		private bool forceUpdate;
	}
}
