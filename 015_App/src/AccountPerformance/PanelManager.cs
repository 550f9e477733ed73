/*
 * Creates, configures and opens the trading application's panels, and handles drag-and-drop and
 * cross-panel open requests between them. CreatePanel maps a panel name to one of the Create
 * methods. Most of those build the panel, add it to the active workspace of WorkspaceManager, set
 * its mode and optionally populate it. Request handlers such as OnChartPanelRequested read the
 * instrument, account and simulation flag from the sending panel and link them into the new one.
 * The static Instance, set by the constructor, is what LinkPanelToOptions and RouteOpenPanel call
 * through, so a PanelManager must exist before they run.
 */
using System;
using System.Collections.Generic;
using AppPaths;
using App.Trading.Ui;
using BrokerMessageKind;
using BrokerModels;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.commons.external;
using com.TalnoNor.Trading.controls.element;
using com.TalnoNor.Trading.util;
using OrderEntry;
using OrderSupport;
using PortfolioManagement;
using Positions;
using Reports;
using Scripting;
using ScriptHistory;
using TalnoNor.Workspaces;
using Trading.Plugins;
using TradePanel = App.Panels.ApplicationPanelBase;
using ExternalComponentPanel = ExternalComponentPanels.ExternalComponentPanel;
// The loader of the plug-in panels (Trading.Plugins), as the factory asks it for panels it does not make itself.
using ExternalComponentsManager = Trading.Plugins.ExternalComponentLoader;
using AssetsPanel = App.Panels.AssetsPanel;
using BasketPanel = App.Panels.BasketPanel;
using BrowserPanel = App.Panels.BrowserPanel;
using RiskCalculatorPanel = App.Panels.RiskCalculatorPanel;
using InstrumentDetailsPanel = App.Panels.InstrumentDetailsPanel2;
using ProductsPanel = App.Panels.ProductsPanel;
using TradingCentralPanel = App.Panels.TradingCentralPanelHost;
using HighLowListPanel = App.Panels.HighLowListPanel;
using GainersLosersListPanel = App.Panels.GainersLosersListPanel;
using DividendsCalendarPanel = App.Panels.DividendsCalendarPanel;
using NotificationsPanel = App.Panels.NotificationsPanel;
using HeatmapPanel = App.Panels.HeatmapPanel;
using AccountOperationPanel = App.Panels.AccountOperationPanel;
using Lang = Localization.Localizer;
using OrderHistoryPanel = App.Panels.OrderBookPanel;
using ExpositionPanel = App.Panels.CurrencyExposurePanel;
// A trade item (an order or a position) as the panels hand it on: the positions' base class.
using TradeItem = OrderTypes.PositionBase;
using AccountBalanceTraderPanel = App.Panels.PositionBalancePanel;
using TradesPanel = Positions.TimeSalesPanel;
using InformerPanel = Positions.WatchlistPanel;
using EventsPanel = Positions.EventLogPanel;
// The portfolio models panel (its name, NAME_PORTFOLIO_MANAGEMENT_MODELS_PANEL, is what ModelsManagementPanel.ToString gives).
using PortfolioModelsPanel = App.ModelCards.ModelsManagementPanel;
using NewTradesPanel = App.Panels.FilledOrdersPanel;
// The economic calendar panel (its ControlName is "EconomicCalendarPanel").
using EconomicCalendarPanel = Panels.EconomicCalendar;
using NewTradePerformancePanel = App.Panels.AccountPerformancePanel;
using RSSNews = App.Panels.RssPanel;
using TradePanelFullLogs = App.Panels.FullLogsPanel;
using PanelGroup = App.Panels.GridPanel;
using ReportsPanel = App.Panels.ReportPanel;
using ScalpPanel = App.Panels.ScalperPanel;
using OptionTradersPanel = App.Panels.OptionTraderPanel;
using BinaryDbViewerPanel = App.Panels.ViewBinaryDataPanel;
using PortfolioInstrumentPanel = App.Panels.PortfolioInstrumentsPanel;
using MarketMakerController = App.Panels.MamManagerPanel;
using MatrixControlV2 = App.Panels.MatrixPanel;
using IpoCalendarPanel = App.Panels.IpoCalendarPanel;
using TradingIdeasPanel = TradingIdeas.TradingIdeasPanelV2;
using SymbolDescription = LorbeVik.Cache.Instruments.InstrumentDescription;
using ResizableHostForm = App.Panels.AdvancedOrderEntryPanel;
using AddOnChart = OrderEntry.AdvancedOrderEntry;
using OrderParamTable = Instruments2.OrderParameters;
using ChartPanel = App.Panels.AdvancedChartPanel2;
using PanelKind = App.Panels.PanelKind;
using LazyNewsStories = App.Panels.NewsPanel;
using OmnibusAccountManagementPanel = App.Panels.OmnibusAccountsManagementPanel;
using PortfolioAccountsPanel = PortfolioPanels.PortfolioAccountsPanel;
using MarketConsensusPanel = AccountDetails.MarketConsensusPanel;
using UsersPanel = Positions.AssetBalancesPanel;
using TerPanelLadder = App.Panels.LadderViewPanel;
// The panels' rows a drag carries: the positions, orders, news and watchlist rows of this build.
using PositionRow = Accounts.PositionRow;
using OrderRow = Accounts.OrderTableModel;
using NewsRow = Accounts.NewsItemRow;
using InstrumentRow = Accounts.WatchlistItem;
// A server report (its code and lines), the session's settings and the connection's data cache it comes with.
using TradeMsgResponse = App.Messages2.DetailMessage;
using TradeMsgResponseSessionSettings = TradeHistory.SessionSettings;
using TradeMsgResponseDataCache = TradeHistory.DataCache2;
// The script explorer is the scripts lookup window (its name is "SCRIPTEXPLORER"), listing scripts of a kind.
using ControlExplorerWindow = App.Panels.ScriptsLookupScreen;
using ExplorerKind = Resources.ScriptLookupMode;

namespace AccountPerformance
{

	public partial class PanelManager
	{
		/// <summary>
		/// Holds the last PanelManager built. The constructor overwrites it, and the static methods
		/// here use it without a null check.
		/// </summary>
		private static PanelManager instance;
		public static PanelManager Instance
		{ get { return instance; } set { instance = value; } }

		public AppContext App { get { return app; } }

		public static bool IsPanelLocked;

		/// <summary>
		/// Setup fields for generic panel
		/// </summary>
		/// <param name="p">TradePanel</param>
		public virtual void ConfigurePanel(TradePanel p)
		{
			// HandleDragEnter compares each dragged object's exact runtime type to this list with
			// ==, so a subclass of a listed type is refused. string is listed so that an
			// instrument description dragged as text is accepted.
			p.singleTypes = new Type[] {
typeof(DragGroup),
typeof(Trading.Orders.CachedInstrument),
typeof(DescriptionRow),
typeof(SymbolDescription),
typeof(InstrumentRow),
typeof(OrderRow),
typeof(string),
typeof(Indicators.CustomColumnFactory),
typeof(ScriptProcess),
typeof(IndexRow),
typeof(TraderRow),
typeof(User),
typeof(OrderTicket),
typeof(PositionRow),
typeof(NewsRow),
typeof(TradeItem)
			};
			// The item is looked up by its command id. When the panel has no such item, the
			// visibility step is skipped.
			System.Windows.Forms.ToolStripMenuItem p_LinkFunctionrRouter = p.GetMenuCommandById("subscr.popup.create_strategy");
			if (p_LinkFunctionrRouter != null)
			{
				// The item is shown only when the session allows FUNCTION_BUILDER and hidden
				// otherwise, so each call resets it to the current permission.
				p_LinkFunctionrRouter.Visible = global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_BUILDER", null);
			}
		}

		/// <summary>
		/// DragDrop for GenericPanel
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="droppedItems"></param>
		public virtual void HandleDroppedItems(TradePanel sender, object[] droppedItems)
		{
			// Items whose types are not tested below are ignored. Each handled item calls
			// SymbolLinking_In or AccountLinking_In on the sender, in the order of the array.
			foreach (object d in droppedItems)
			{
				if (d is DragGroup)
				{
					// A drag group links its current instrument. A group with no current
					// instrument is skipped.
					IInstrument p = ((DragGroup)d).GetCurrentInstrument();
					if (p != null)
					{
						sender.SymbolLinking_In(p.InstrumentDescription, null);
					}
				}
				else if (d is IInstrument)
				{
					IInstrument i = (IInstrument)d;
					sender.SymbolLinking_In(i.InstrumentDescription, null);
				}
				else if (d is string)
				{
					// Text is read as a serialized instrument description by
					// SymbolDescription.Deserialize before it is linked.
					sender.SymbolLinking_In(SymbolDescription.Deserialize((string)d), null);
				}
				else if (d is User)
				{
					// A user links all of its accounts in one call. A trader row links its
					// account's accounts only when it has an account.
					sender.AccountLinking_In(((User)d).Accounts, null);
				}
				else if (d is TraderRow)
				{
					if (((TraderRow)d).Account != null)
					{
						sender.AccountLinking_In(((TraderRow)d).Account.Accounts, null);
					}
				}
				else if (d is OrderTicket)
				{
					// An order ticket links its order's instrument. If the order has no
					// instrument, null is passed on as the symbol.
					IInstrument k = ((OrderTicket)d).Order.Instrument;
					sender.SymbolLinking_In(k != null ? k.InstrumentDescription : null, null);
				}
			}
		}

		/// <summary>
		/// Validation of DropItems for GenercPanel
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		public virtual void HandleDragEnter(TradePanel sender, System.Windows.Forms.DragEventArgs e)
		{
			// An object array in the drag data is preferred. Plain text is wrapped as a one-item
			// array, so both forms go through the same type check.
			object[] droppedItems = null;
			if (e.Data.GetDataPresent(typeof(object[])))
			{
				droppedItems = ((object[])(e.Data.GetData(typeof(object[]))));
			}
			else if (e.Data.GetDataPresent(typeof(string)))
			{
				droppedItems = new object[] { e.Data.GetData(typeof(string)) };
			}
			// If the panel has no type list, or the data holds neither form, the drop is refused
			// with None.
			if ((sender.singleTypes != null) && droppedItems != null)
			{
				// Each pass of this loop returns, so the effect is decided by the first item: Copy
				// if its exact type is in singleTypes, None if it is not or if it is null. An
				// empty array reaches the Copy after the loop.
				foreach (object o in droppedItems)
				{
					bool isNotDrop = true;
					foreach (Type allowedType in sender.singleTypes)
					{
						if ((o != null) && (o.GetType() == allowedType))
						{
							isNotDrop = false;
						}
					}
					if (isNotDrop)
					{
						e.Effect = System.Windows.Forms.DragDropEffects.None;
						return;
					}
					else
					{
						e.Effect = System.Windows.Forms.DragDropEffects.Copy;
						return;
					}
				}
				e.Effect = System.Windows.Forms.DragDropEffects.Copy;
				return;
			}
			e.Effect = System.Windows.Forms.DragDropEffects.None;
		}

		/// <summary>
		/// Do when panel repsonds to server
		/// </summary>
		/// <param name="repMsg"></param>
		/// <param name="sesSettings"></param>
		/// <param name="dataCache"></param>
		public void HandleReportMessage(TradeMsgResponse repMsg, TradeMsgResponseSessionSettings sesSettings, TradeMsgResponseDataCache dataCache)
		{
			// Only a report with code 0 and at least one data item is shown, as an info entry in
			// the events panel through MessageFormatter.GetText. Any other code, or empty data, is
			// ignored.
			if (((repMsg.Code == 0) && (repMsg.Data != null)) && (repMsg.Data.Length > 0))
			{
				EventsPanel.ShowInfo(MessageFormatter.GetText(repMsg));
			}
		}

		public virtual void OnOpenSymbolPanel(object sender, EventArgs e)
		{
			// The sender is cast to TradePanel with no options. A sender of another type becomes
			// null, which opens an order entry with no instrument and with symbol selection on.
			PanelManager.LinkPanelToOptions(sender as TradePanel, null);
		}

		/// <summary>
		/// Create order entry panel linked to the instrument and account of the source panel
		/// </summary>
		/// <param name="p"></param>
		/// <param name="options"></param>
		public static void LinkPanelToOptions(TradePanel p, OrderFilter options)
		{
			LorbeVik.Cache.Instruments.InstrumentDescription extInstrument = null;
			Account acc = null;
			System.Windows.Forms.Screen screen = null;

			if (p != null)
			{
				var controlInstrument = p.getInstrument();
				// Values in options win over the source panel's. With options.Instrument set, the
				// panel's own instrument is read but not used. A null options, or a null
				// instrument in it, falls back to the panel's.
				var targetInstrument = options?.Instrument ?? controlInstrument;
				extInstrument = targetInstrument?.InstrumentDescription;
				acc = options?.TradingAccount ?? p.GetAccount();
				// The source panel's screen is handed through CreateOrderEntryPanel to ShowPanel,
				// which places the new order entry within that screen's bounds.
				screen = System.Windows.Forms.Screen.FromControl(p);
			}

			// Example: with no source panel, or with neither the options nor the panel holding an
			// instrument, this is true and the order entry opens with symbol selection. The flag
			// reaches only the ResizableHostForm branch of CreateOrderEntryPanel.
			bool showSymbolSelectDialog = extInstrument == null;
			TradePanel o = Instance.CreateOrderEntryPanel(true, true, showSymbolSelectDialog, screen, extInstrument);

			if ((o != null) && (acc != null))
			{
				// The account is passed as acc.ToList(), the list form that AccountLinking_In
				// takes.
				o.AccountLinking_In(acc.ToList(), null);
			}

			if ((o != null) && (p != null))
			{
				// The new panel copies its source's simulation flag and is refreshed after the
				// flag is set.
				o.isSimulation = p.isSimulation;
				o.Refresh();
			}

			// Quantity, product and amount from the options reach only a ResizableHostForm, which
			// hosts an order entry. A RiskCalculatorPanel ignores them.
			AddOnChart addOnChart = (o as ResizableHostForm)?.OrderEntryControl;
			if (addOnChart != null)
			{
				if (options != null)
				{
					var optParams = new OrderParamTable();
					optParams.SetQuantity(options.Quantity);
					optParams.SetProductType(options.Product);
					optParams.SetQuantity(options.Amount);
					addOnChart.ApplyParams(optParams);
				}
			}
		}

		public virtual void OnChartPanelRequested(object sender, EventArgs e)
		{
			// Without FUNCTION_CHART the request ends silently, with no message, unlike the count
			// checks below.
			if (!global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_CHART", null))
			{
				return;
			}
			// IsPanelCountExceeded returning false means the limit for that panel name is reached.
			// A throttle message with the panel's title is then shown and nothing opens. Both
			// chart names are checked, so either limit blocks the chart.
			if (WorkspaceManager.IsPanelCountExceeded("CHARTPANEL", -1) == false)
			{
				OrderEntry2.AdvancedMessageBox.ShowWithFocus(Lang.GetString("error.Throtling.Count", new string[] { Utils.GetPanelTitle("CHARTPANEL") }, null), "Info");
				return;
			}
			if (WorkspaceManager.IsPanelCountExceeded("NAME_TERCERACHART_PANEL", -1) == false)
			{
				OrderEntry2.AdvancedMessageBox.ShowWithFocus(Lang.GetString("error.Throtling.Count", new string[] { Utils.GetPanelTitle("NAME_TERCERACHART_PANEL") }, null), "Info");
				return;
			}
			LorbeVik.Cache.Instruments.InstrumentDescription extInstrument = null;
			Account acc = null;
			TradePanel p = sender as TradePanel;
			// The sending panel's launchedFromDesktop flag is cleared as soon as it asks for a
			// chart.
			if (p != null && p.launchedFromDesktop)
				p.launchedFromDesktop = false;

			if (p != null)
			{
				IInstrument t = p.getInstrument();
				if (t != null)
				{
					extInstrument = t.InstrumentDescription;
				}
				else
				{
					// When the sender has no instrument, getLinked() decides. A value of 1 links
					// the default instrument description into the new chart. Any other value
					// leaves the chart without a symbol.
					if (p.getLinked() != 1)
					{
						extInstrument = null;
					}
					else
					{
						extInstrument = LorbeVik.Cache.Instruments.InstrumentDescription.DefaultInstrumentDescription;
					}
				}
				acc = p.GetAccount();
			}

			// CreateChartPanel is called directly, so the two count checks above are the only ones
			// made for this request.
			TradePanel o = Instance.CreateChartPanel(true, true);
			if ((o != null) && (extInstrument != (LorbeVik.Cache.Instruments.InstrumentDescription)null))
			{
				o.SymbolLinking_In(extInstrument, null);
			}
			if ((o != null) && (acc != null))
			{
				o.AccountLinking_In(acc.ToList(), null);
			}
			if ((o != null) && (p != null))
			{
				o.isSimulation = p.isSimulation;
			}
		}

		public virtual void OnLevel2PanelRequested(object sender, EventArgs e)
		{
			// The count check runs before the sender is looked at, so a blocked request shows the
			// message even when the sender is not a TradePanel.
			if (WorkspaceManager.IsPanelCountExceeded("LEVEL2PANEL", -1) == false)
			{
				OrderEntry2.AdvancedMessageBox.ShowWithFocus(Lang.GetString("error.Throtling.Count", new string[] { Utils.GetPanelTitle("LEVEL2PANEL") }, null), "Info");
				return;
			}

			TradePanel p = sender as TradePanel;
			// Only a TradePanel sender opens a market depth panel. It takes over the sender's
			// instrument, simulation flag and account, each linked only when present.
			if (p != null)
			{
				if (p.launchedFromDesktop)
					p.launchedFromDesktop = false;

				TradePanel o = CreateLevel2Panel(true, true);
				if (o != null)
				{
					IInstrument i = p.getInstrument();
					if (i != null)
					{
						o.SymbolLinking_In(i.InstrumentDescription, null);
					}
					o.isSimulation = p.isSimulation;
					Account acc = p.GetAccount();
					if (acc != null)
					{
						o.AccountLinking_In(acc.ToList(), null);
					}
				}
			}
		}

		public virtual void OnNewTradesRequested(object sender, EventArgs e)
		{
			// Unlike the chart and depth requests, no panel count check is made here. The trades
			// panel opens as a standalone panel, not a blotter part, and takes the sender's
			// instrument, simulation flag and account.
			TradePanel p = sender as TradePanel;
			if (p != null)
			{
				if (p.launchedFromDesktop)
					p.launchedFromDesktop = false;

				TradePanel o = CreateNewTradesPanel(true, true, false);
				if (o != null)
				{
					IInstrument i = p.getInstrument();
					if (i != null)
					{
						o.SymbolLinking_In(i.InstrumentDescription, null);
					}
					o.isSimulation = p.isSimulation;
					Account acc = p.GetAccount();
					if (acc != null)
					{
						o.AccountLinking_In(acc.ToList(), null);
					}
				}
			}
		}

		public virtual void OnTradesPanelRequested(object sender, EventArgs e)
		{

			// Any exception while opening the trades panel is caught and logged.
			try
			{
				// The null-conditional reads give null when the sender is not a TradePanel or has
				// no instrument. The panel then opens without a symbol.
				LorbeVik.Cache.Instruments.InstrumentDescription extInstrument = (sender as TradePanel)?.getInstrument()?.InstrumentDescription;
				// This goes through CreatePanel with the count check on. When the limit is
				// reached, CreatePanel shows its message and returns null, so nothing is linked.
				TradePanel o = CreatePanel("TRADESPANEL", true, true, true);
				if ((o != null) && (extInstrument != (LorbeVik.Cache.Instruments.InstrumentDescription)null))
				{
					o.SymbolLinking_In(extInstrument, null);
				}
			}
			catch (Exception ee)
			{
				Utils.LogException(ee, "PanelManager.OnTradesPanelRequested");
			}
		}

		internal static void RouteOpenPanel(string panel, TradePanel fromPanel, EventArgs e)
		{
			// Only these four names are routed; any other name does nothing.
			// NAME_ADVANCED_ORDER_ENTRY_PANEL goes to the order entry path, which links both the
			// instrument and the account of fromPanel.
			if (panel == "CHARTPANEL")
			{
				Instance.OnChartPanelRequested(fromPanel, e);
			}
			else if (panel == "LEVEL2PANEL")
			{
				Instance.OnLevel2PanelRequested(fromPanel, e);
			}
			else if (panel == "TRADESPANEL")
			{
				Instance.OnTradesPanelRequested(fromPanel, e);
			}
			else if (panel == "NAME_ADVANCED_ORDER_ENTRY_PANEL")
			{
				Instance.OnOpenSymbolPanel(fromPanel, e);
			}
		}

		public OrderHistoryPanel CreateOrderHistoryPanel(bool populate, bool show)
		{
			// Like most creators here, this adds the panel to the active workspace before
			// SetPanelMode and populate run. The panel is returned even when it is not populated.
			OrderHistoryPanel b = new OrderHistoryPanel(AppContext.Instance);
			WorkspaceManager.Instance.ActiveWorkspace.AddPanel(b, show, false);
			b.SetPanelMode(null);
			if (populate)
			{
				b.populate();
			}
			return b;
		}

		/// <summary>
		/// Panel for autotrading
		/// </summary>
		/// <param name="populate"></param>
		/// <param name="show"></param>
		/// <returns></returns>
		public App.AutoTrading.AutoTradingPanel CreateAutoTradingPanel(bool populate, bool show)
		{
			App.AutoTrading.AutoTradingPanel b = new App.AutoTrading.AutoTradingPanel(AppContext.Instance);
			WorkspaceManager.Instance.ActiveWorkspace.AddPanel(b, show, false);
			b.SetPanelMode(null);
			if (populate)
			{
				b.populate();
			}
			return b;
		}

		public AssetsPanel CreateAssetsPanel(bool populate, bool show)
		{
			AssetsPanel b = new AssetsPanel(AppContext.Instance);
			WorkspaceManager.Instance.ActiveWorkspace.AddPanel(b, show, false);
			b.SetPanelMode(null);
			if (populate)
			{
				b.populate();
			}
			return b;
		}

		/// <summary>
		/// BlotterPanel for rss news
		/// </summary>
		/// <returns></returns>
		public RSSNews CreateRssPanel(bool show)
		{
			// The RSS panel has no populate step. isLimitedToAccount_security is true only while
			// the panel is added and its mode is set.
			RSSNews g = new RSSNews();
			g.isLimitedToAccount_security = true;
			WorkspaceManager.Instance.ActiveWorkspace.AddPanel(g, show, false);
			g.SetPanelMode(null);
			g.isLimitedToAccount_security = false;
			return g;
		}

		public virtual ExpositionPanel CreateExposurePanel(bool populate, bool show)
		{
			ExpositionPanel b = new ExpositionPanel(AppContext.Instance);
			// isLimitedToAccount_security is held true across adding, setting the mode and
			// populating, and cleared before the panel is returned. The same bracket recurs in
			// many creators below.
			b.isLimitedToAccount_security = true;
			WorkspaceManager.Instance.ActiveWorkspace.AddPanel(b, show, false);
			b.SetPanelMode(null);
			if (populate)
			{
				b.populate();
			}
			b.isLimitedToAccount_security = false;
			return b;
		}

		public TradePanel CreateInstrumentDetailsPanel(bool populate, bool show)
		{
			TradePanel b = new InstrumentDetailsPanel(AppContext.Instance, false);
			b.isLimitedToAccount_security = true;
			WorkspaceManager.Instance.ActiveWorkspace.AddPanel(b, show, false);
			b.SetPanelMode(null);
			if (populate)
			{
				b.populate();
			}
			b.isLimitedToAccount_security = false;
			return b;
		}

		public virtual AccountBalanceTraderPanel CreateBalancePanel(bool populate, bool show)
		{
			// No SetPanelMode call is made for the balance panel, unlike most creators here.
			AccountBalanceTraderPanel b = new AccountBalanceTraderPanel(AppContext.Instance);
			b.isLimitedToAccount_security = true;
			WorkspaceManager.Instance.ActiveWorkspace.AddPanel(b, show, false);
			if (populate)
			{
				b.populate();
			}
			b.isLimitedToAccount_security = false;
			return b;
		}

		/// <summary>
		/// BlotterPanel for news
		/// </summary>
		/// <param name="populate"></param>
		/// <param name="show"></param>
		/// <param name="blotterPartPanel"></param>
		/// <returns></returns>
		public virtual LazyNewsStories CreateNewsPanel(bool populate, bool show, bool blotterPartPanel = false)
		{
			LazyNewsStories b = new LazyNewsStories(app);
			// blotterPartPanel goes to AddPanel's third argument. CreatePanel passes true only for
			// NEWS_BLOTTER_PANEL.
			WorkspaceManager.Instance.ActiveWorkspace.AddPanel(b, show, blotterPartPanel);
			b.SetPanelMode(null);
			if (populate)
			{
				b.populate();
			}
			return b;
		}

		public virtual TradesPanel CreateTradesPanel(bool populate, bool show)
		{
			TradesPanel b = new TradesPanel(app, false, false, false, false, false);
			WorkspaceManager.Instance.ActiveWorkspace.AddPanel(b, show, false);
			b.SetPanelMode(null);
			if (populate)
			{
				b.populate();
			}
			return b;
		}

		/// <summary>
		/// Add Panel for event calendar
		/// </summary>
		/// <param name="populate"></param>
		/// <param name="show"></param>
		/// <returns></returns>
		public virtual EconomicCalendarPanel CreateEconomicCalendarPanel(bool populate, bool show)
		{
			EconomicCalendarPanel c = new EconomicCalendarPanel(app);
			WorkspaceManager.Instance.ActiveWorkspace.AddPanel(c, show, false);
			c.SetPanelMode(null);
			if (populate)
			{
				c.populate();
			}
			return c;
		}

		public BasketPanel CreateBasketPanel(bool populate, bool show)
		{
			BasketPanel b = new BasketPanel(app);
			// The basket panel, like the balance panel, is not given a SetPanelMode call.
			b.isLimitedToAccount_security = true;
			WorkspaceManager.Instance.ActiveWorkspace.AddPanel(b, show, false);
			if (populate)
			{
				b.populate();
			}
			b.isLimitedToAccount_security = false;
			return b;
		}

		public virtual BrowserPanel CreateBrowserPanel(bool populate, bool show)
		{
			BrowserPanel b = new BrowserPanel(app, false);
			// useCustomSize and the 1024 by 768 initial size are set before the panel is added.
			// ApplyInitialBounds runs last, after adding and populating.
			b.useCustomSize = true;
			b.SetInitialSize(1024, 768);
			WorkspaceManager.Instance.ActiveWorkspace.AddPanel(b, show, false);
			if (populate)
			{
				b.populate();
			}
			b.ApplyInitialBounds();
			return b;
		}

		internal virtual MarketDepthPanel CreateLevel2Panel(bool populate, bool show)
		{
			MarketDepthPanel b = new MarketDepthPanel(app);
			WorkspaceManager.Instance.ActiveWorkspace.AddPanel(b, show, false);
			b.SetPanelMode(null);
			if (populate)
			{
				b.populate();
			}
			return b;
		}

		public TradePanel FindPanel(AppContext app, LorbeVik.Cache.Instruments.InstrumentDescription symbol)
		{
			return null;
		}

		public TradePanel OpenPanelForSymbol(AppContext app, LorbeVik.Cache.Instruments.InstrumentDescription name, bool show, bool populate)
		{
			TradePanel p = FindPanel(app, name);
			if (p != null)
			{
				WorkspaceManager.Instance.ActiveWorkspace.AddPanel(p, show, false);
				if (name != (LorbeVik.Cache.Instruments.InstrumentDescription)null)
				{
					p.SymbolLinking_In(name, null);
				}
				p.SetPanelMode(null);
				if (populate)
				{
					p.populate();
				}
			}
			return p;
		}

		public virtual TradePanel CreateSymbolPanel(bool populate, bool show)
		{
			// Builds an order entry host with symbol lookup selection on, and hands it to
			// ShowPanel with no screen.
			TradePanel p = new ResizableHostForm(AppContext.Instance, null, false, true);
			return ShowPanel(populate, show, p, null);
		}

		public virtual TradePanel CreateOrderEntryPanel(bool populate, bool show, bool useDefaultSymbolLookupSelection = true, System.Windows.Forms.Screen parentScreen = null, LorbeVik.Cache.Instruments.InstrumentDescription defaultSymbol = null)
		{
			// The PROTECTIVE_ORDERS feature flag picks the panel type. With the flag, a
			// RiskCalculatorPanel is built; without it, a ResizableHostForm whose last argument is
			// useDefaultSymbolLookupSelection.
			TradePanel p = global::Charting.UserSession.Current.HasFeatureFlag("PROTECTIVE_ORDERS")
				? new RiskCalculatorPanel(AppContext.Instance)
				: new ResizableHostForm(AppContext.Instance, null, false, useDefaultSymbolLookupSelection);
			// The default symbol is linked before ShowPanel runs, so it is already set when the
			// panel is populated and added.
			if (defaultSymbol != (LorbeVik.Cache.Instruments.InstrumentDescription)null)
			{
				p.SymbolLinking_In(defaultSymbol, null);
			}
			return ShowPanel(populate, show, p, parentScreen);
		}

		private TradePanel ShowPanel(bool populate, bool show, TradePanel p, System.Windows.Forms.Screen parentScreen = null)
		{
			// ShowPanel places the panel within the parent screen's bounds, sets its mode,
			// populates it, and only then adds it to the active workspace. This is the reverse of
			// the add-first order the other creators use. A null panel gives null.
			if (p == null)
			{
				return null;
			}
			if (parentScreen != null)
			{
				p.PlaceOnScreen(parentScreen.Bounds);
			}
			p.SetPanelMode(null);
			if (populate)
			{
				p.populate();
			}
			WorkspaceManager.Instance.ActiveWorkspace.AddPanel(p, show, false);
			return p;
		}

		/// <summary>
		/// Create new TradePanel depends on the name
		/// </summary>
		/// <param name="name"></param>
		/// <param name="populate"></param>
		/// <param name="show"></param>
		/// <returns></returns>
		public virtual TradePanel CreatePanel(string name, bool populate, bool show, bool needRecountOfPanels = true)
		{
			try
			{
				// With needRecountOfPanels true, a reached limit for this name shows the throttle
				// message and returns null before any panel is built.
				if ((needRecountOfPanels) && !WorkspaceManager.IsPanelCountExceeded(name, -1))
				{
					OrderEntry2.AdvancedMessageBox.ShowWithFocus(Lang.GetString("error.Throtling.Count", new string[] { Utils.GetPanelTitle(name) }, null), "Info", System.Windows.Forms.MessageBoxButtons.OK, AdvancedMessageBoxIcon.None);
					return null;
				}
				// True when the session's account cache holds at least one account. It gates the
				// two news branches below.
				bool hasRightForAccessModules = global::Charting.UserSession.Current.DCache.AccountCache.GetAccounts().Count > 0; // (the cache's account list)

				// The names are tested in order and the first match wins. Both chart names build
				// the same chart panel.
				if (name == "NAME_TERCERACHART_PANEL" || name == "CHARTPANEL")
				{
					return CreateChartPanel(populate, show);

				}
				else if (name == "NEW_TRADEPERFORMANCEPANEL")
				{
					return CreateTradePerformancePanel(populate, show);

				}
				else if (name == "LEVEL2PANEL")
				{
					return CreateLevel2Panel(populate, show);

				}
				else if (name == "NAME_ADVANCED_ORDER_ENTRY_PANEL" || name == "NAME_ORDERCOMPOSIT_PANEL")
				{
					// Both order entry names open an order entry with symbol lookup selection on,
					// no parent screen and no default symbol.
					return CreateOrderEntryPanel(populate, show, true, null, null);

				}
				else if (name == "BASKETPANEL")
				{
					return CreateBasketPanel(populate, show);

				}
				else if (name == "TRADESPANEL")
				{
					return CreateTradesPanel(populate, show);

				}
				else if (name == "NAME_ORDERHISTORY_PANEL")
				{
					return CreateOrderHistoryPanel(populate, show);

				}
				else if (name == "BROWSERPANEL")
				{
					return CreateBrowserPanel(populate, show);

				}
				else if (name == "INFORMERPANEL")
				{
					return CreateInformerPanel(populate, show);

				}
				else if (name == "EVENTSPANEL" && EventsPanel.IsRegistered)
				{
					// When EventsPanel is not registered, this branch is skipped and the name
					// falls through to the later branches, ending in the component lookup at the
					// end.
					return CreateEventsPanel(populate, show);

				}
				else if (name == "OPTION_STRATEGY_PANEL")
				{
					return null;

				}
				else if (name == "NEWSPANEL" & hasRightForAccessModules)
				{
					return CreateNewsPanel(populate, show, false);

				}
				else if (name == "NEWS_BLOTTER_PANEL")
				{
					// For the news blotter a panel is always built: populated when accounts exist,
					// unpopulated otherwise. Example: with no accounts the first test adds
					// nothing, so Count is 0 and CreateNewsPanel(false, show, true) is added, then
					// activated and returned.
					List<TradePanel> ps = new List<TradePanel>();
					if (hasRightForAccessModules)
					{
						ps.Add(CreateNewsPanel(populate, show, true));
					}
					if (ps.Count == 0) // if no right for news
					{
						ps.Add(CreateNewsPanel(false, show, true));
					}
					ps[0].Activate();
					return ps[0];

				}
				else if (name == "ECONOMICCALENDARPANEL")
				{
					// Without FUNCTION_ECONOMIC_CALENDAR, this name returns null with no message.
					if (global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_ECONOMIC_CALENDAR", null))
					{
						return CreateEconomicCalendarPanel(populate, show);
					}
					return null;

				}
				else if (name == "RSS_PANEL")
				{
					return CreateRssPanel(show);

				}
				else if (name == "ASSETS_PANEL")
				{
					return CreateAssetsPanel(populate, show);

				}
				else if (name == "TRADING_IDEAS_PANEL_V2")
				{
					// These branches hand a newly built panel to InitializeStandardPanel, which
					// adds it, sets its mode and populates it inside the
					// isLimitedToAccount_security bracket.
					return InitializeStandardPanel(new TradingIdeasPanel(AppContext.Instance), populate, show);

				}
				else if (name == "EXPOSITIONPANEL")
				{
					return CreateExposurePanel(populate, show);

				}
				else if (name == "BALANCEPANEL")
				{
					return CreateBalancePanel(populate, show);

				}
				else if (name == "GENINFOPANEL")
				{
					return CreateGeneralInfoPanel(populate, show);

				}
				else if (name == "AUTOTRADINGPANEL")
				{
					return CreateAutoTradingPanel(populate, show);

				}
				else if (name == "SCRIPTEXPLORER")
				{
					// The script explorer opens as its own window, so CreatePanel returns null for
					// it even though a window is shown.
					CreateScriptExplorerPanel(populate, show);
					return null;

				}
				else if (name == "ORDERSPANEL")
				{
					return CreateOrdersPanel(populate, show, false);

				}
				else if (name == "POSITIONSPANEL")
				{
					return CreatePositionsPanel(populate, show, false);

				}
				else if (name == "OPTIONTRADERPANEL")
				{
					return CreateOptionTraderPanel(populate, show);

				}
				else if (name == "USERSPANEL")
				{
					// USERSPANEL, ACCOUNTSPANEL and, through CreateGeneralInfoPanel, GENINFOPANEL
					// all build the same asset balances panel type.
					return CreateUsersPanel(populate, show);
				}
				else if (name == "ACCOUNTSPANEL")
				{
					return CreateUsersPanel(populate, show);
				}
				else if (name == "INSTRUMENTDETAILSPANEL")
				{
					return CreateInstrumentDetailsPanel(populate, show);
				}
				else if (name == "ASSET_BALANCES_PANEL")
				{
					return CreateAssetBalancesPanel(populate, show);
				}
				else if (name == "NEWTRADESPANEL")
				{
					return CreateNewTradesPanel(populate, show, false);

				}
				else if (name == "NEW_MATRIXPANEL")
				{
					return CreateMatrixPanel(populate, show);

				}
				else if (name == "LADDER_VIEW")
				{
					return CreateLadderPanel(populate, show);

				}
				else if (name == "PORTFOLIOINSTRUMENTPANEL")
				{
					return CreatePortfolioPanel(populate, show);

				}
				else if (name == "NAME_FULL_LOGS_PANEL")
				{
					return CreateFullLogsPanel(populate, show);

				}
				else if (ExternalComponentsManager.Instance != null && ExternalComponentsManager.Instance.IsExternalPanel(name))
				{

					return ExternalComponentsManager.Instance.CreateExternalPanel(name, populate, show, "");
				}
				else if (name == "SYSTEMMONITORPANEL")
				{
					return null;
				}
				else if (name == "NAMEMAMMANAGERPANEL")
				{
					return CreateMamManagerPanel(populate, show);
				}
				else if (name == "NAMEACCOUNTOPERATIONPANEL")
				{
					return CreateAccountOperationPanel(populate, show);
				}
				else if (name == "NAME_PRODUCTS_PANEL")
				{
					return InitializeStandardPanel(new ProductsPanel(AppContext.Instance, false), populate, show);

				}
				else if (name == "NEWREPORTSPANEL")
				{
					return CreateReportsPanel(populate, show);

				}
				else if (name == "GRIDPANEL")
				{
					return CreateGridPanel(populate, show);

				}
				else if (name == "SCALPERPANEL")
				{
					return CreateScalperPanel(populate, show);

				}
				else if (name == "BLOTTERPANEL")
				{
					// Up to four panels are built, each only if its permission allows: positions,
					// trades and orders as blotter parts, then the order book through
					// CreateOrderHistoryPanel as a standalone panel. The order book needs both
					// FUNCTION_ORDER_BOOK and FUNCTION_SHOW_ORDERS. The first panel built is
					// activated and returned, and with no permission at all the result is null.
					// Example: with only FUNCTION_SHOW_ORDERS, the orders panel is built and
					// returned.
					List<TradePanel> ps = new List<TradePanel>();
					if (global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_SHOW_POSITIONS", null))
					{
						ps.Add(CreatePositionsPanel(populate, show, true));
					}
					if (global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_TRADES", null))
					{
						ps.Add(CreateNewTradesPanel(populate, show, true));
					}
					if (global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_SHOW_ORDERS", null))
					{
						ps.Add(CreateOrdersPanel(populate, show, true));
					}
					if (global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_ORDER_BOOK", null)
						&& global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_SHOW_ORDERS", null))
					{
						ps.Add(CreateOrderHistoryPanel(populate, show));
					}
					if (ps.Count == 0)
					{
						return null;
					}
					ps[0].Activate();
					return ps[0];
				}
				else if (name == "NAME_AGGRESSOR_BALANCE_PANEL_NEW")
				{
					return CreateAggressorBalancePanel(populate, show);
				}
				else if (name == "NAME_OMNIBUS_ACCOUNT_MANAGEMENT_PANEL")
				{
					return InitializeStandardPanel(new OmnibusAccountManagementPanel(AppContext.Instance, false), populate, show);

				}
				else if (name == "NAME_TRADING_CENTRAL_PANEL")
				{
					return InitializeStandardPanel(new TradingCentralPanel(AppContext.Instance, false), populate, show);

				}
				else if (name == "NAME_PORTFOLIO_MANAGEMENT_ACCOUNTS_PANEL")
				{
					return InitializeStandardPanel(new PortfolioAccountsPanel(AppContext.Instance, false), populate, show);
				}
				else if (name == "NAME_PORTFOLIO_MANAGEMENT_MODELS_PANEL")
				{
					return InitializeStandardPanel(new PortfolioModelsPanel(AppContext.Instance, false), populate, show);

				}
				else if (name == "NAME_VIEW_BINARY_DB_PANEL")
				{
					return InitializeStandardPanel(new BinaryDbViewerPanel(app), populate, show);

				}
				else if (name == "NAME_ALGORITHM_MARKET_CONSENSUS_PANEL")
				{
					return InitializeStandardPanel(new MarketConsensusPanel(AppContext.Instance), populate, show);
				}
				else if (name == "NAME_ALGORITHM_HIGH_LOW_LIST_PANEL")
				{
					return InitializeStandardPanel(new HighLowListPanel(AppContext.Instance), populate, show);
				}
				else if (name == "NAME_ALGORITHM_GAINERS_LOSERS_LIST_PANEL")
				{
					return InitializeStandardPanel(new GainersLosersListPanel(AppContext.Instance), populate, show);
				}
				else if (name == "NAME_IPO_CALENDAR_PANEL")
				{
					return InitializeStandardPanel(new IpoCalendarPanel(AppContext.Instance), populate, show);
				}
				else if (name == "NAME_DIVIDENDS_CALENDAR_PANEL")
				{
					return InitializeStandardPanel(new DividendsCalendarPanel(AppContext.Instance), populate, show);
				}
				else if (name == "NAME_HEATMAP_PANEL")
				{
					return InitializeStandardPanel(new HeatmapPanel(AppContext.Instance), populate, show);
				}
				else if (name == "NAME_RISK_CALCULATOR_PANEL")
				{
					return InitializeStandardPanel(new RiskCalculatorPanel(AppContext.Instance), populate, show);
				}
				else if (name == "NAME_NOTIFICATIONS_PANEL")
				{
					return InitializeStandardPanel(new NotificationsPanel(AppContext.Instance), populate, show);

				}
				else
				{
					// Any name not matched above is looked up as a component in
					// ExternalComponentLoader. A found component is wrapped by
					// CreateExternalPanel; otherwise the result is null.
					IExternalComponent contentPanel = ExternalComponentLoader.Instance.GetComponent(name);
					if (contentPanel != null)
					{
						return CreateExternalPanel(contentPanel, populate, show);
					}
				}
				return null;
			}
			catch (Exception ee)
			{
				// Any exception from a creator, including the ArgumentException from
				// InitializeStandardPanel, is logged with the panel name and turned into a null
				// result.
				Utils.LogException(ee, "TradePanel.AddPanel - " + name);
				return null;
			}
		}

		public PortfolioInstrumentPanel CreatePortfolioPanel(bool populate, bool show)
		{
			PortfolioInstrumentPanel b = new PortfolioInstrumentPanel(app);
			WorkspaceManager.Instance.ActiveWorkspace.AddPanel(b, show, false);
			b.SetPanelMode(null);
			if (populate)
			{
				b.populate();
			}
			return b;
		}

		/// <summary>
		/// Find an already opened MarketMakerController
		/// </summary>
		/// <returns></returns>
		public static MarketMakerController FindOpenPanel()
		{
			// Searches every workspace in order, then the application's open forms, and returns
			// the first MarketMakerController it finds, or null.
			MarketMakerController p = null;
			for (int u = 0; u < WorkspaceManager.Instance.Workspaces.Count; u++)
			{
				for (int ctrls = 0; ctrls < WorkspaceManager.Instance.Workspaces[u].PanelList.Count; ctrls++)
				{
					if (WorkspaceManager.Instance.Workspaces[u].PanelList[ctrls] is MarketMakerController)
					{
						p = (MarketMakerController)WorkspaceManager.Instance.Workspaces[u].PanelList[ctrls];
						// This break leaves only the inner loop; the test below stops the outer
						// one.
						break;
					}
				}
				if (p != null)
				{
					break;
				}
			}
			if (p == null)
			{
				foreach (object c in System.Windows.Forms.Application.OpenForms)
				{
					if (c is MarketMakerController)
					{
						p = (MarketMakerController)c;
						break;
					}
				}
			}
			return p;
		}

		/// <summary>
		/// Add MarketMakerController (only one)
		/// </summary>
		/// <param name="populate"></param>
		/// <param name="show"></param>
		/// <returns></returns>
		public MarketMakerController CreateMamManagerPanel(bool populate, bool show)
		{
			// Keeps a single MarketMakerController. An existing one is returned instead of
			// building a new one. It is activated only when it sits in the active workspace; one
			// found in another workspace, or as a free form, is returned as it is.
			MarketMakerController p = FindOpenPanel();
			if (p == null)
			{
				p = new MarketMakerController(app);
				WorkspaceManager.Instance.ActiveWorkspace.AddPanel(p, show, false);
				p.SetPanelMode(null);
				if (populate)
				{
					p.populate();
				}
			}
			else
			{
				if (WorkspaceManager.Instance.ActiveWorkspace.PanelList.Contains(p))
				{
					p.Activate();
				}
			}
			return p;
		}

		/// <summary>
		/// InformerPanel for Blotter Terminal
		/// Active trading orders, logs, trades
		/// </summary>
		/// <param name="populate"></param>
		/// <param name="show"></param>
		/// <returns></returns>
		public InformerPanel CreateInformerPanel(bool populate, bool show)
		{
			// The shorter overloads pass false for ignoreDefLayout and isSatelite.
			return CreateInformerPanel(populate, show, false);
		}

		/// <summary>
		/// InformerPanel for Blotter Terminal
		/// Active trading orders, logs, trades
		/// </summary>
		/// <param name="populate"></param>
		/// <param name="show"></param>
		/// <returns></returns>
		public InformerPanel CreateInformerPanel(bool populate, bool show, bool ignoreDefLayout)
		{
			return CreateInformerPanel(populate, show, ignoreDefLayout, false);
		}

		public InformerPanel CreateInformerPanel(bool populate, bool show, bool ignoreDefLayout, bool isSatelite)
		{
			InformerPanel panel = null;
			// Construction errors are logged. The result may be null, or a panel that was only
			// partly set up.
			try
			{
				panel = new InformerPanel(app, isSatelite);
				// ignoreDefaultLayout is set before AddPanel, so it is already in place when the
				// panel joins the workspace.
				panel.ignoreDefaultLayout = ignoreDefLayout;
				WorkspaceManager.Instance.ActiveWorkspace.AddPanel(panel, show, false); panel.SetPanelMode(null);
				if (populate)
				{
					panel.populate();
				}
			}
			catch (Exception ee)
			{
				Utils.LogException(ee, "PanelManager.CreateInformerPanel");
			}
			return panel;
		}

		public TradePanel CreateGeneralInfoPanel(bool populate, bool show)
		{
			return CreateUsersPanel(populate, show);
		}

		/// <summary>
		/// BlotterPanel for events
		/// </summary>
		/// <param name="populate"></param>
		/// <param name="show"></param>
		/// <returns></returns>
		public TradePanel CreateEventsPanel(bool populate, bool show)
		{
			EventsPanel b = new EventsPanel(AppContext.Instance);
			WorkspaceManager.Instance.ActiveWorkspace.AddPanel(b, show, false);
			b.SetPanelMode(null);
			if (populate)
			{
				b.populate();
			}
			return b;
		}

		/// <summary>
		/// Add new TradePanel (Reports)
		/// </summary>
		/// <param name="populate"></param>
		/// <param name="show"></param>
		/// <returns></returns>
		public TradePanel CreateReportsPanel(bool populate, bool show)
		{
			ReportsPanel b = new ReportsPanel(app);
			WorkspaceManager.Instance.ActiveWorkspace.AddPanel(b, show, false);
			b.SetPanelMode(null);
			if (populate)
			{
				b.populate();
			}
			return b;
		}

		/// <summary>
		/// Add new TradePanel (Scalp)
		/// </summary>
		/// <param name="populate"></param>
		/// <param name="show"></param>
		/// <returns></returns>
		public TradePanel CreateScalperPanel(bool populate, bool show)
		{
			ScalpPanel b = new ScalpPanel(app);
			WorkspaceManager.Instance.ActiveWorkspace.AddPanel(b, show, false);
			b.SetPanelMode(null);
			if (populate)
			{
				b.populate();
			}
			return b;
		}

		/// <summary>
		/// Add new TradePanel (GRID)
		/// </summary>
		/// <param name="populate"></param>
		/// <param name="show"></param>
		/// <returns></returns>
		public TradePanel CreateGridPanel(bool populate, bool show)
		{
			PanelGroup b = new PanelGroup(app);
			WorkspaceManager.Instance.ActiveWorkspace.AddPanel(b, show, false);
			b.SetPanelMode(null);
			if (populate)
			{
				b.populate();
			}
			return b;
		}

		/// <summary>
		/// Add new chart panel
		/// </summary>
		/// <param name="populate"></param>
		/// <param name="show"></param>
		/// <returns></returns>
		public TradePanel CreateChartPanel(bool populate, bool show)
		{
			// Built with PanelKind.Default. CreatePanel uses it for both chart names, and
			// OnChartPanelRequested calls it directly.
			ChartPanel c = new ChartPanel(app, false, PanelKind.Default);
			WorkspaceManager.Instance.ActiveWorkspace.AddPanel(c, show, false);
			c.SetPanelMode(null);
			if (populate)
			{
				c.populate();
			}
			return c;
		}

		public TradePanel CreateUsersPanel(bool populate, bool show)
		{
			TradePanel b = new UsersPanel(AppContext.Instance);
			b.isLimitedToAccount_security = true;
			WorkspaceManager.Instance.ActiveWorkspace.AddPanel(b, show, false);
			b.SetPanelMode(null);
			if (populate)
			{
				b.populate();
			}
			b.isLimitedToAccount_security = false;
			return b;
		}

		public TradePanel CreateAssetBalancesPanel(bool populate, bool show)
		{
			// Builds the same panel type, with the same steps, as CreateUsersPanel. CreatePanel
			// reaches it through ASSET_BALANCES_PANEL.
			TradePanel b = new UsersPanel(AppContext.Instance);
			b.isLimitedToAccount_security = true;
			WorkspaceManager.Instance.ActiveWorkspace.AddPanel(b, show, false);
			b.SetPanelMode(null);
			if (populate)
			{
				b.populate();
			}
			b.isLimitedToAccount_security = false;
			return b;
		}

		public TradePanel CreateAccountOperationPanel(bool populate, bool show)
		{
			TradePanel b = new AccountOperationPanel(AppContext.Instance);
			b.isLimitedToAccount_security = true;
			WorkspaceManager.Instance.ActiveWorkspace.AddPanel(b, show, false);
			b.SetPanelMode(null);
			if (populate)
			{
				b.populate();
			}
			b.isLimitedToAccount_security = false;
			return b;
		}

		public TradePanel CreatePositionsPanel(bool populate, bool show, bool blotterPartPanel = false)
		{
			PositionsPanel b = new PositionsPanel(AppContext.Instance, false);
			b.isLimitedToAccount_security = true;
			WorkspaceManager.Instance.ActiveWorkspace.AddPanel(b, show, blotterPartPanel);
			b.SetPanelMode(null);
			if (populate)
			{
				b.populate();
			}
			b.isLimitedToAccount_security = false;
			return b;
		}

		/// <summary>
		/// Add Option Trader Panel
		/// </summary>
		/// <param name="populate"></param>
		/// <param name="show"></param>
		/// <returns></returns>
		public TradePanel CreateOptionTraderPanel(bool populate, bool show)
		{
			OptionTradersPanel b = new OptionTradersPanel(app);
			b.isLimitedToAccount_security = true;
			WorkspaceManager.Instance.ActiveWorkspace.AddPanel(b, show, false);
			b.SetPanelMode(null);
			if (populate)
			{
				b.populate();
			}
			b.isLimitedToAccount_security = false;
			return b;
		}

		public TradePanel CreateOrdersPanel(bool populate, bool show, bool blotterPartPanel = false)
		{
			OrdersPanel b = new OrdersPanel(app);
			b.isLimitedToAccount_security = true;
			WorkspaceManager.Instance.ActiveWorkspace.AddPanel(b, show, blotterPartPanel);
			b.SetPanelMode(null);
			if (populate)
			{
				b.populate();
			}
			b.isLimitedToAccount_security = false;
			return b;
		}

		public virtual NewTradesPanel CreateNewTradesPanel(bool populate, bool show, bool blotterPartPanel = false)
		{
			NewTradesPanel b = new NewTradesPanel(app);
			b.isLimitedToAccount_security = true;
			WorkspaceManager.Instance.ActiveWorkspace.AddPanel(b, show, blotterPartPanel);
			b.SetPanelMode(null);
			if (populate)
			{
				b.populate();
			}
			b.isLimitedToAccount_security = false;
			return b;
		}

		public virtual NewTradePerformancePanel CreateTradePerformancePanel(bool populate, bool show)
		{
			NewTradePerformancePanel b = new NewTradePerformancePanel(app);
			b.isLimitedToAccount_security = true;
			WorkspaceManager.Instance.ActiveWorkspace.AddPanel(b, show, false);
			b.SetPanelMode(null);
			if (populate)
			{
				b.populate();
			}
			b.isLimitedToAccount_security = false;
			return b;
		}

		public virtual TradePanelFullLogs CreateFullLogsPanel(bool populate, bool show)
		{
			TradePanelFullLogs panel = new TradePanelFullLogs();
			panel.isLimitedToAccount_security = true;
			// When the host is a web browser, the panel goes into the web container's main panel;
			// otherwise it goes into the active workspace. If the chosen container is missing, the
			// panel is still populated and returned without being added. No SetPanelMode call is
			// made here.
			if (Utils.IsHostWebBrowser)
			{
				if (WebContainer.ContainerInst != null && WebContainer.ContainerInst.MainPanel != null)
				{
					WebContainer.ContainerInst.MainPanel.AddPanel(panel, show, false);
				}
			}
			else
			{
				if (WorkspaceManager.Instance.ActiveWorkspace != null)
				{
					WorkspaceManager.Instance.ActiveWorkspace.AddPanel(panel, show, false);
				}
			}
			if (populate)
			{
				panel.populate();
			}
			panel.isLimitedToAccount_security = false;
			return panel;
		}

		public virtual TradePanel CreateMatrixPanel(bool populate, bool show)
		{
			TradePanel p = new MatrixControlV2(app);
			p.isLimitedToAccount_security = true;
			WorkspaceManager.Instance.ActiveWorkspace.AddPanel(p, show, false);
			p.SetPanelMode(null);
			if (populate)
			{
				p.populate();
			}
			p.isLimitedToAccount_security = false;
			// After setup the matrix panel takes focus, and the ladder panel below does the same.
			p.Focus();
			return p;
		}

		public virtual TradePanel CreateLadderPanel(bool populate, bool show)
		{
			TradePanel p = new TerPanelLadder(app);
			p.isLimitedToAccount_security = true;
			WorkspaceManager.Instance.ActiveWorkspace.AddPanel(p, show, false);
			p.SetPanelMode(null);
			if (populate)
			{
				p.populate();
			}
			p.isLimitedToAccount_security = false;
			p.Focus();
			return p;
		}

		public virtual ControlExplorerWindow CreateScriptExplorerPanel(bool populate, bool show)
		{
			// Lists scripts of every kind with ScriptLookupMode.All. The window is shown with Show
			// and not added to any workspace, and populate means RefreshTree.
			ControlExplorerWindow p_ControlExplorerWindow = new ControlExplorerWindow(global::Resources.ScriptLookupMode.All, app, false);
			if (populate)
			{
				p_ControlExplorerWindow.RefreshTree();
			}
			p_ControlExplorerWindow.Show();
			return p_ControlExplorerWindow;
		}

		/// <summary>
		/// Show and add external component in TradePanel
		/// </summary>
		/// <param name="content"></param>
		/// <param name="populate"></param>
		/// <param name="show"></param>
		/// <returns></returns>
		internal ExternalComponentPanel CreateExternalPanel(IExternalComponent content, bool populate, bool show)
		{
			bool showPanel = show;
			bool onlySinleInstance = false;

			// A component that implements ISingleInstanceApp decides through OnlySinleInstance
			// whether a second copy may open. Any other component may open any number of times.
			ISingleInstanceApp widget = content as ISingleInstanceApp;
			if (widget != null)
			{
				onlySinleInstance = widget.OnlySinleInstance;
			}


			if (onlySinleInstance)
			{
				// When a single instance is already open, no panel is built and null is returned.
				// IsExternalPanelOpen has already activated the open one if it is in the active
				// workspace.
				if (IsExternalPanelOpen(content))
				{
					return null;
				}
			}

			ExternalComponentPanel panel = new ExternalComponentPanel(app, content);

			// Unlike most creators here, no SetPanelMode call is made.
			WorkspaceManager.Instance.ActiveWorkspace.AddPanel(panel, showPanel, false);
			if (populate)
			{
				panel.populate();
			}
			return panel;
		}

		/// <summary>
		/// Check if external component is already exists
		/// Return true if exists and bring external panel front
		/// </summary>
		/// <param name="content"></param>
		/// <returns></returns>
		private bool IsExternalPanelOpen(IExternalComponent content)
		{
			// Returns true when a panel hosting this component type exists anywhere. Activate runs
			// only when that panel is in the active workspace, so one in another workspace still
			// counts as open.
			ExternalComponentPanel panelObject = FindExternalPanel(content);
			if (panelObject == null)
			{
				return false;
			}
			if (WorkspaceManager.Instance.ActiveWorkspace.PanelList.Contains(panelObject))
			{
				panelObject.Activate();
			}
			return true;
		}

		private ExternalComponentPanel FindExternalPanel(IExternalComponent content)
		{
			// Workspaces are searched first, then open forms. The first panel whose controls hold
			// the component's type is returned.
			for (int u = 0; u < WorkspaceManager.Instance.Workspaces.Count; u++)
			{
				for (int index = 0; index < WorkspaceManager.Instance.Workspaces[u].PanelList.Count; index++)
				{
					ExternalComponentPanel panelObject = WorkspaceManager.Instance.Workspaces[u].PanelList[index] as ExternalComponentPanel;
					if (panelObject != null)
					{
						if (ContainsComponent(panelObject, content))
						{
							return panelObject;
						}
					}
				}
			}

			foreach (object f in System.Windows.Forms.Application.OpenForms)
			{
				ExternalComponentPanel panelObject = f as ExternalComponentPanel;
				if (panelObject != null)
				{
					if (ContainsComponent(panelObject, content))
					{
						return panelObject;
					}
				}
			}

			return null;
		}


		/// <summary>
		/// Check if we have external component panel with the same content
		/// </summary>
		/// <param name="externalComponentPanel"></param>
		/// <param name="content"></param>
		/// <returns></returns>
		private bool ContainsComponent(ExternalComponentPanel externalComponentPanel, IExternalComponent content)
		{
			// Matching is by type, not by instance. Any control of exactly the component's runtime
			// type, found among the children of the panel's children, counts; deeper controls and
			// subclasses do not.
			Type externalComponentType = content.GetType();
			foreach (System.Windows.Forms.Control t1 in externalComponentPanel.Controls)
			{
				foreach (System.Windows.Forms.Control t2 in t1.Controls)
				{
					if (t2.GetType() == externalComponentType)
					{
						return true;
					}
				}
			}
			return false;
		}

		public TradePanel CreateAggressorBalancePanel(bool populate, bool show)
		{
			AggressorBalancePanel b = new AggressorBalancePanel(AppContext.Instance, false);
			b.isLimitedToAccount_security = true;
			WorkspaceManager.Instance.ActiveWorkspace.AddPanel(b, show, false);
			b.SetPanelMode(null);
			if (populate)
			{
				b.populate();
			}
			b.isLimitedToAccount_security = false;
			return b;
		}

		public TradePanel InitializeStandardPanel(TradePanel p, bool populate, bool show)
		{
			// A null panel throws here. CreatePanel catches the exception, logs it and returns
			// null.
			if (p == null)
				throw new ArgumentException("addStandartPanel::Can't creat panel");

			p.isLimitedToAccount_security = true;
			WorkspaceManager.Instance.ActiveWorkspace.AddPanel(p, show, false);
			p.SetPanelMode(null);
			if (populate)
			{
				p.populate();
			}
			p.isLimitedToAccount_security = false;
			return p;
		}

		public PanelManager(AppContext a)
		{
			// app is set before Instance, and the newest manager replaces any earlier one as
			// Instance.
			app = a;
			Instance = this;
		}
	}
}
