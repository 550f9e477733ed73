/*
 * Shows one side of an option chain for one expiration series as a table with one row per strike;
 * the side is put when putCall is 1 and call otherwise. The constructor sets up the table and its
 * column colours, then builds a row for each strike, matching it against the per-strike settings
 * and loading last quotes for strikes enabled on this side. Editing column 3 creates, changes or
 * clears a paper position on the row and raises PaperPositionChanged, while selecting a row passes
 * a one-strike request to the trader. Double-click and the context menu open other panels linked
 * to the row's instrument and the trader's account, and public methods recolour rows, set row
 * states and react to theme and language changes. The two trader subscriptions made in the
 * constructor are removed in Dispose.
 */
namespace OrderEntry;

public partial class OptionChainControl : System.Windows.Forms.Control, Localization.IThemedComponent, Localization.ILocalizedComponent
{
	/// <summary>
	/// The only child control; every row's tfy is cast to OptionExpDateItem throughout this class.
	/// </summary>
	private QuickTables.QuickTable2 table;

	private Calendar.ExpirationSeriesInfo expirationSeries;

	private __nc9c88cbf811d2d0d4c4c0d31.OptionTrader trader;

	/// <summary>
	/// Column indexes hidden by ArrangeColumns; null means no column is hidden.
	/// </summary>
	private System.Collections.Generic.List<int> hiddenColumns;

	/// <summary>
	/// 1 selects the put side for tickers, ids and quote colouring; any other value selects the
	/// call side.
	/// </summary>
	private int putCallType;

	/// <summary>
	/// Raised only from OnCellEdited, with the row's paper (possibly null) and the kind of change.
	/// </summary>
	public event apk PaperPositionChanged;

	/// <summary>
	/// Handlers are moved from the old menu to the new one, so replacing the menu never leaves two
	/// menus driving this control. The value is cast to ToolStripDropDown, so it must be one, and a
	/// null value or a missing table leaves the current menu in place.
	/// </summary>
	public Grid.AccountToolStrip ContextMenuSource
	{
		set
		{
			if (value == null || table == null)
			{
				return;
			}
			if (table.sdo != null)
			{
				((System.Windows.Forms.ToolStrip)table.sdo).ItemClicked -= new System.Windows.Forms.ToolStripItemClickedEventHandler(OnContextMenuItemClicked);
				((System.Windows.Forms.ToolStripDropDown)table.sdo).Opening -= new System.ComponentModel.CancelEventHandler(OnContextMenuOpening);
			}
			table.sdo = value;
			((System.Windows.Forms.ToolStrip)table.sdo).ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(OnContextMenuItemClicked);
			((System.Windows.Forms.ToolStripDropDown)table.sdo).Opening += new System.ComponentModel.CancelEventHandler(OnContextMenuOpening);
		}
	}

	/// <summary>
	/// When strikes is not null, strikesCurrent must be non-null too, because every strike is
	/// looked up in it; a null strikes gives an empty table. notVisibleColumns is stored as passed
	/// and read later by ArrangeColumns.
	/// </summary>
	public OptionChainControl(__nc9c88cbf811d2d0d4c4c0d31.OptionTrader optionTrader, Calendar.ExpirationSeriesInfo expDateSerieInfo, System.Collections.Generic.List<decimal> strikes, int putCall, System.Collections.Generic.List<com.TalnoNor.Trading.cache.StrikePriceSettings> strikesCurrent, System.Collections.Generic.List<int> notVisibleColumns = null)
	{
		hiddenColumns = notVisibleColumns;
		trader = optionTrader;
		// Both subscriptions here are undone in Dispose.
		trader.__n0aaf950475535fc9a9c5a280 += OnShowLotsChanged;
		optionTrader.__nf1e30dde67d2c9fca9d41de5(OnStyleChanged);
		expirationSeries = expDateSerieInfo;
		putCallType = putCall;
		Size = new System.Drawing.Size(300, 100);
		table = new QuickTables.QuickTable2();
		// A placeholder item with strike zero, side 0 and an empty tradable id goes to smq before
		// any of the column settings below.
		table.smq(new OptionTraderPanels.OptionExpDateItem(optionTrader, AppContext2.AppContext.CurrentUser().__ne4c9b87fb64783130bfcac02(), new Calendar.ExpirationSeriesInfo(com.TalnoNor.Trading.util.Utils.__n9974e059938eb57de1800c8c()), decimal.Zero, 0, string.Empty), null);
		table.AfterEdit += OnCellEdited;
		table.Dock = System.Windows.Forms.DockStyle.Fill;
		table.shk = true;
		table.scp = false;
		table.sil = false;
		table.scs = false;
		table.Tag = putCall;
		table.sgl = true;
		table.sig = false;
		table.tableColumns[0].Hidden = true;
		table.MouseDoubleClick += OnTableMouseDoubleClick;
		table.apug += OnSelectionChanged;
		Controls.Add(table);
		// Every column first gets Previous colouring, and column 3 is then switched to Signed with
		// bid and ask colours. ThemeChanged reads these four colours again.
		for (int i = 0; i < table.tableColumns.Count; i++)
		{
			table.tableColumns[i].apvk = com.TalnoNor.Trading.gui.element.ColouringModes.Previous;
		}
		table.tableColumns[3].apvk = com.TalnoNor.Trading.gui.element.ColouringModes.Signed;
		table.tableColumns[3].apva = AppContext2.ThemeManager.Current2().ThemePalette.Scalper_MarketDepth_BidBackgroundColor;
		table.tableColumns[3].apvb = AppContext2.ThemeManager.Current2().ThemePalette.Scalper_MarketDepth_BidTextColor;
		table.tableColumns[3].apvc = AppContext2.ThemeManager.Current2().ThemePalette.Scalper_MarketDepth_AskBackgroundColor;
		table.tableColumns[3].apvd = AppContext2.ThemeManager.Current2().ThemePalette.Scalper_MarketDepth_AskTextColor;
		// Display order and hidden columns are set before ski, ssd and spe run.
		ArrangeColumns();
		table.ski();
		table.ssd();
		table.spe();
		// If the cast or its DataCache is null, instrument lookups below give null and UpdateQuote
		// receives null.
		DataCache dataCache = ((Calendar.__n0ce9f1bb822788dcca55e969)optionTrader.__n739bf869415965297caa802f())?.DataCache;
		dataCache?.__n4d6e2a57ceead00b4505786a();
		if (strikes != null)
		{
			// A row is created for every strike, whether or not strikesCurrent mentions it.
			for (int j = 0; j < strikes.Count; j++)
			{
				bool isStrikeExist = false;
				string putTicker = null;
				string callTicker = null;
				string putId = null;
				string callId = null;
				int k;
				// All settings are scanned. If several entries share a strike, the last enabled
				// one wins for ticker and id. Example with putCall 1: an entry for 100 with only
				// PutEnabled gives isStrikeExist true and the put ticker and id; with only
				// CallEnabled, isStrikeExist is false and tradableId stays null.
				for (k = 0; k < strikesCurrent.Count; k++)
				{
					if (strikesCurrent[k].StrikePrice != strikes[j])
					{
						continue;
					}
					isStrikeExist = strikesCurrent.Find((com.TalnoNor.Trading.cache.StrikePriceSettings x) => x.StrikePrice == strikes[j] && ((putCall == 1) ? x.PutEnabled : x.CallEnabled)) != null;
					if (strikesCurrent[k].PutEnabled)
					{
						putTicker = strikesCurrent[k].PutTicker;
						putId = strikesCurrent[k].TradableIdPut;
					}
					if (strikesCurrent[k].CallEnabled)
					{
						callTicker = strikesCurrent[k].CallTicker;
						callId = strikesCurrent[k].TradableIdCall;
					}
				}
				string tradableId = ((putCall == 1) ? putId : callId);
				OptionTraderPanels.OptionExpDateItem row = new OptionTraderPanels.OptionExpDateItem(optionTrader, AppContext2.AppContext.CurrentUser().__ne4c9b87fb64783130bfcac02(), expDateSerieInfo, strikes[j], putCall, tradableId);
				// The row is added before its flags and ticker are set.
				table.snh(row);
				row.adsx = isStrikeExist;
				row.adta = ((putCall == 1) ? putTicker : callTicker);
				// Quotes are fetched only for strikes enabled on this side, looked up by the row's
				// TradableId and the trader's RouteId.
				if (isStrikeExist)
				{
					Calendar.Instrument2 instrument = dataCache?.Instruments.__ncbc3c37551c09dc8541a922b(row.TradableId, optionTrader.__n7043ac29d1bf9e4e50c08f5a().RouteId);
					row.UpdateQuote(instrument?.GetLastQuote());
				}
			}
		}
		// srn(false) runs once after all rows are added, not per row.
		table.srn(false);
	}

	/// <summary>
	/// Needs a selection and the FUNCTION_TRADING permission. TryGetPrice uses the column under the
	/// mouse, and only when it yields a price is an order panel requested, linked to symbol and
	/// account, and given that price.
	/// </summary>
	private void OnTableMouseDoubleClick(object sender, System.Windows.Forms.MouseEventArgs e)
	{
		if (table.apte.Count <= 0 || !AppContext2.AppContext.CurrentUser().__n9da5bb750a8199ca7dc13853.DCache.__n7022926e06a0f9862871e01d().isAllowedForMyUser("FUNCTION_TRADING"))
		{
			return;
		}
		OptionTraderPanels.OptionExpDateItem item = table.apte[0].tfy as OptionTraderPanels.OptionExpDateItem;
		QuickTables.GridHitInfo hitInfo = table.spk(e.Location);
		double price;
		if (item.TryGetPrice(hitInfo.tbx, out price))
		{
			string tradableId = item.Instrument.TradableId;
			Calendar.Instrument2 instrument = trader.__nfb244a4d3e70cc3bef8f419e(tradableId);
			// Same window-manager call as the context menu's new-order item, here with all three
			// flags true.
			Panels.ApplicationPanel panel = Panels.PanelFactory.WindowManager.__n65a341630a8eb7fd70ae44f0(true, true, true, System.Windows.Forms.Screen.FromControl(this));
			if (panel != null && instrument != null)
			{
				panel.SymbolLinking_In((instrument != null) ? instrument.InstrumentDescription : null);
			}
			if (panel != null && trader.__nc09964f415e8477b2caad9a0() != null)
			{
				panel.AccountLinking_In(trader.__nc09964f415e8477b2caad9a0().ToString());
			}
			// The price is pushed only when the panel's afkv is a NewStyleOrderEntryPanel2; the
			// double is converted to decimal.
			if (panel != null && ((Panels.AdvancedOrderEntryPanel)panel).afkv is OrderEntry2.NewStyleOrderEntryPanel2 orderEntryPanel)
			{
				orderEntryPanel.SetPriceProperty((decimal)price);
			}
		}
	}

	/// <summary>
	/// Does nothing while xvo is true. Otherwise it sends the first selected row's strike as a
	/// single StrikePriceSettings. Example: a call row (adsw 0) at strike 50 with ticker T becomes
	/// (50, false, true, null, T).
	/// </summary>
	private void OnSelectionChanged(object sender, System.EventArgs e)
	{
		if (table == null || table.apte.Count == 0 || xvo)
		{
			return;
		}
		OptionTraderPanels.OptionExpDateItem item = table.apte[0].tfy as OptionTraderPanels.OptionExpDateItem;
		com.TalnoNor.Trading.cache.InstrDateSettings request = new com.TalnoNor.Trading.cache.InstrDateSettings();
		request.ExpirationDate = item.adsu.__n81a45d805e05f83160c284ff;
		request.StrikePricesList = new System.Collections.Generic.List<com.TalnoNor.Trading.cache.StrikePriceSettings>();
		bool isPut = item.adsw == 1;
		com.TalnoNor.Trading.cache.StrikePriceSettings strikeSettings = new com.TalnoNor.Trading.cache.StrikePriceSettings(item.adsv, isPut, !isPut, isPut ? item.adta : null, !isPut ? item.adta : null);
		request.StrikePricesList.Add(strikeSettings);
		trader.__n365b0fae023be582c67419ce(request);
	}

	/// <summary>
	/// The key is built from expiration and strike the same way as in SetPaperPosition; an unknown
	/// key is ignored.
	/// </summary>
	public void SetRowState(Calendar.ExpirationSeriesInfo expDate, decimal strike, apl state = apl.None)
	{
		string key = __nc9c88cbf811d2d0d4c4c0d31.OptionTrader.__n88099c2c6e22ec94781502bc(expDate.__n81a45d805e05f83160c284ff, strike);
		QuickTables.TreeRow row = table.smo(key);
		if (row == null)
		{
			return;
		}
		OptionTraderPanels.OptionExpDateItem item = row.tfy as OptionTraderPanels.OptionExpDateItem;
		item.adtc = state;
		// Resetting to None reapplies the position format only for enabled strikes not past
		// expiry. The expiry test uses the control's expirationSeries, not expDate. TotalDays is
		// truncated toward zero before adding 1, so -1.5 days gives 0 and passes, while -2.5 gives
		// -1 and fails.
		if (state == apl.None)
		{
			ApplyPositionCellFormat(row, item.adsx && (int)(expirationSeries.__n81a45d805e05f83160c284ff - com.TalnoNor.Trading.util.Utils.__n9974e059938eb57de1800c8c()).TotalDays + 1 >= 0);
		}
		row.updateItem(row.tfy);
	}

	/// <summary>
	/// Only rows whose state is not None are reset and redrawn.
	/// </summary>
	public void ClearRowStates()
	{
		foreach (QuickTables.TreeRow row in table.apsh)
		{
			OptionTraderPanels.OptionExpDateItem item = row.tfy as OptionTraderPanels.OptionExpDateItem;
			if (item.adtc != apl.None)
			{
				item.adtc = apl.None;
				row.updateItem(row.tfy);
			}
		}
	}

	/// <summary>
	/// Does nothing when strikeExist is false, so that cell keeps its earlier format. Column 3
	/// values are bounded to plus or minus 1,000,000.
	/// </summary>
	private void ApplyPositionCellFormat(QuickTables.TreeRow row, bool strikeExist)
	{
		if (strikeExist)
		{
			QuickTables.CellFormat format = new QuickTables.CellFormat();
			format.tdc = 1;
			format.tdh = 1000000m;
			format.tdg = -1000000m;
			// In Default mode with an instrument, tdi is multiplied by LotSize unless the user
			// flag __n19a550423512f3220f3ffab1 is set. OnCellEdited divides an entered amount by
			// LotSize under the same condition.
			if (com.TalnoNor.Trading.util.Utils.__naee6a85cd2d909afe7504f87 == Localization.__n770c947a49f5e3129cc944b4.Default && row.tfy is OptionTraderPanels.OptionExpDateItem { Instrument: var instrument } && instrument != null)
			{
				format.tdj = ((Calendar.__n0ce9f1bb822788dcca55e969)instrument).DataCache.__nb42c4cfff0afabdf782d90c7(instrument, AppContext2.AppContext.CurrentUser().__ne4c9b87fb64783130bfcac02().__n19a550423512f3220f3ffab1(), com.TalnoNor.Trading.util.Utils.__nc8f62d78fb8b090c7c905f28);
				format.tdi = (decimal)((Calendar.__n0ce9f1bb822788dcca55e969)instrument).DataCache.__n2f930fc1b1710ac709982e16(instrument?.InstrumentDescription) * (decimal)((!AppContext2.AppContext.CurrentUser().__ne4c9b87fb64783130bfcac02().__n19a550423512f3220f3ffab1()) ? instrument.LotSize : 1);
			}
			else
			{
				format.tdi = 1m;
				format.tdj = 0;
			}
			row.tfs[3].sve = format;
			// OnShowLotsChanged reads apuu back, negated, as the strike-enabled flag.
			row.tfs[3].apuu = !strikeExist;
		}
	}

	/// <summary>
	/// remove true clears the row's paper; a paper whose expiration and strike match no row is
	/// ignored.
	/// </summary>
	public void SetPaperPosition(Calendar.Paper paper, bool remove = false)
	{
		QuickTables.TreeRow row = table.smo(__nc9c88cbf811d2d0d4c4c0d31.OptionTrader.__n88099c2c6e22ec94781502bc(paper.ExpDate, (decimal)paper.StrikePrice));
		if (row != null && row.tfy != null)
		{
			OptionTraderPanels.OptionExpDateItem item = row.tfy as OptionTraderPanels.OptionExpDateItem;
			item.adsy = (remove ? null : paper);
			row.RefreshAllCells(item);
			table.srn(false);
		}
	}

	/// <summary>
	/// Exceptions, including any from base.Dispose, are logged and not rethrown. trader is set to
	/// null after unsubscribing.
	/// </summary>
	protected override void Dispose(bool disposing)
	{
		try
		{
			trader.__n5dceb10fd56976131a49f0b7(OnStyleChanged);
			trader.__n0aaf950475535fc9a9c5a280 -= OnShowLotsChanged;
			trader = null;
			base.Dispose(disposing);
		}
		catch (System.Exception ex)
		{
			com.TalnoNor.Trading.util.Utils.__n78510eb8c502b5d74fec6973("OptionChainControl::Dispose::" + ex.Message);
		}
	}

	private void OnStyleChanged(Calendar.__n9ddc825d487e5be0d91905aa style)
	{
		table?.srn(true);
	}

	private void OnCellEdited(object sender, GridItem item, int index, object value, int comboIndex)
	{
		try
		{
			OptionTraderPanels.OptionExpDateItem optionItem = item as OptionTraderPanels.OptionExpDateItem;
			if (index == 3)
			{
				double amount = System.Convert.ToDouble(value);
				__nc9c88cbf811d2d0d4c4c0d31.__nd77158cc3e67ba4fbfb95c9f tp = __nc9c88cbf811d2d0d4c4c0d31.__nd77158cc3e67ba4fbfb95c9f.__n77816a71ab3470e9ea1c0940;
				// Example: LotSize 100 and an entry of 500 give an amount of 5 when lots are not
				// shown.
				if (com.TalnoNor.Trading.util.Utils.__naee6a85cd2d909afe7504f87 == Localization.__n770c947a49f5e3129cc944b4.Default && optionItem.Instrument != null)
				{
					amount = ((!AppContext2.AppContext.CurrentUser().__ne4c9b87fb64783130bfcac02().__n19a550423512f3220f3ffab1()) ? (amount / optionItem.Instrument.LotSize) : amount);
				}
				// A positive amount buys at AskPrice (10000) and a negative one sells at BidPrice
				// (10001); the paper always stores the absolute amount. tp marks a new paper, a
				// changed paper, or a removal when zero is entered over an existing paper.
				if (amount != 0.0)
				{
					if (optionItem.adsy == null)
					{
						double price = ((amount > 0.0) ? optionItem.AskPrice : optionItem.BidPrice);
						optionItem.adsy = new Calendar.Paper(optionItem.Instrument, trader, optionItem.adsw, 10030, (double)optionItem.adsv, price, price, 0, (amount > 0.0) ? 10000 : 10001, System.Math.Abs(amount), optionItem.adsu.__n81a45d805e05f83160c284ff);
						tp = __nc9c88cbf811d2d0d4c4c0d31.__nd77158cc3e67ba4fbfb95c9f.__n243cb0ba11b9e044d2aaaa31;
					}
					else
					{
						optionItem.adsy.Amount = System.Math.Abs(amount);
						optionItem.adsy.BuySell = ((amount > 0.0) ? 10000 : 10001);
						optionItem.adsy.Price = ((amount > 0.0) ? optionItem.AskPrice : optionItem.BidPrice);
						tp = __nc9c88cbf811d2d0d4c4c0d31.__nd77158cc3e67ba4fbfb95c9f.__nd9858b2a12abb321f94bf6e9;
					}
				}
				else if (optionItem.adsy != null)
				{
					tp = __nc9c88cbf811d2d0d4c4c0d31.__nd77158cc3e67ba4fbfb95c9f.__n345e3685469b52d53b493cf5;
				}
				// Raised even when zero is entered on a row without paper, with a null paper and
				// the default tp.
				PaperPositionChanged?.Invoke(optionItem.adsy, tp);
				// Cleared only after the event, so handlers still receive the paper being removed.
				if (amount == 0.0)
				{
					optionItem.adsy = null;
				}
			}
			optionItem.gpf.RefreshAllCells(optionItem);
			table.skx();
		}
		catch (System.Exception ex)
		{
			com.TalnoNor.Trading.util.Utils.__n78510eb8c502b5d74fec6973("OptionChainControl::OnCellEdited::" + ex.Message);
		}
	}

	/// <summary>
	/// Each item is cast to ToolStripMenuItem, so the menu may hold only those. Known tags are
	/// shown by permission; new order needs trading or positions-admin rights. Every item is
	/// enabled only while a row is selected.
	/// </summary>
	private void OnContextMenuOpening(object sender, System.ComponentModel.CancelEventArgs e)
	{
		bool value = table.apte.Count != 0;
		foreach (System.Windows.Forms.ToolStripMenuItem item in ((System.Windows.Forms.ToolStrip)table.sdo).Items)
		{
			if (item.Tag != null)
			{
				switch (item.Tag.ToString())
				{
				case "panel.neworder":
					item.Visible = AppContext2.AppContext.CurrentUser().__n9da5bb750a8199ca7dc13853.__nb961f9c3f98c7ace7eb4e4cb("FUNCTION_TRADING") || AppContext2.AppContext.CurrentUser().__n9da5bb750a8199ca7dc13853.__nb961f9c3f98c7ace7eb4e4cb("FUNCTION_POSITIONSADMIN");
					break;
				case "panel.chart":
					item.Visible = AppContext2.AppContext.CurrentUser().__n9da5bb750a8199ca7dc13853.__nb961f9c3f98c7ace7eb4e4cb("FUNCTION_CHART");
					break;
				case "panel.LadderViewPanel":
					item.Visible = AppContext2.AppContext.CurrentUser().__n9da5bb750a8199ca7dc13853.__nb961f9c3f98c7ace7eb4e4cb("FUNCTION_SUPER_DOM");
					break;
				case "panel.level2":
					item.Visible = AppContext2.AppContext.CurrentUser().__n9da5bb750a8199ca7dc13853.__nb961f9c3f98c7ace7eb4e4cb("FUNCTION_LEVEL2");
					break;
				}
			}
			item.Enabled = value;
		}
	}

	/// <summary>
	/// Uses the first selected row's instrument. A tag matching no case leaves panel null and
	/// nothing opens.
	/// </summary>
	private void OnContextMenuItemClicked(object sender, System.Windows.Forms.ToolStripItemClickedEventArgs e)
	{
		if (table.apte.Count <= 0)
		{
			return;
		}
		LorbeVik.Cache.Instruments.InstrumentDescription instrumentDescription = (table.apte[0].tfy as OptionTraderPanels.OptionExpDateItem)?.Instrument?.InstrumentDescription;
		Panels.ApplicationPanel panel = null;
		switch (e.ClickedItem.Tag.ToString())
		{
		case "panel.neworder":
			panel = Panels.PanelFactory.WindowManager.__n65a341630a8eb7fd70ae44f0(isSelectLine: false, isCopyLine: true, isSell: false, System.Windows.Forms.Screen.FromControl(this));
			break;
		case "panel.chart":
			panel = Panels.PanelFactory.WindowManager.__n25a489fd79e6a8a0028ff316("CHARTPANEL", isVisible: false, isActive: true, isDuplicate: true);
			break;
		case "panel.LadderViewPanel":
			panel = Panels.PanelFactory.WindowManager.__n25a489fd79e6a8a0028ff316("LADDER_VIEW", isVisible: false, isActive: true, isDuplicate: true);
			break;
		case "panel.level2":
			panel = Panels.PanelFactory.WindowManager.__n25a489fd79e6a8a0028ff316("LEVEL2PANEL", isVisible: false, isActive: true, isDuplicate: true);
			break;
		}
		if (panel != null)
		{
			panel.populate();
			if (instrumentDescription != null)
			{
				panel.SymbolLinking_In(instrumentDescription);
			}
			if (trader.__nc09964f415e8477b2caad9a0() != null)
			{
				panel.AccountLinking_In(trader.__nc09964f415e8477b2caad9a0().ToString());
			}
			panel.Focus();
		}
	}

	/// <summary>
	/// A null quote clears every row colour. Otherwise rows are compared with the bid/ask midpoint.
	/// Example: bid 99, ask 101 gives 100, so a put row at 105 or a call row at 95 gets
	/// __n2ae65630fae60506bf5a5fb4, and a row at exactly 100 gets __nc09e931120ff1bc3e2920d8b on
	/// either side. Any exception is swallowed without logging.
	/// </summary>
	public void UpdateQuotes(com.TalnoNor.Trading.message.Quote1Message quote)
	{
		try
		{
			for (int i = 0; i < table.apsh.Count; i++)
			{
				QuickTables.TreeRow row = table.apsh[i];
				OptionTraderPanels.OptionExpDateItem item = (OptionTraderPanels.OptionExpDateItem)row.tfy;
				if (quote == null)
				{
					row.BackColour = System.Drawing.Color.Empty;
					continue;
				}
				double middle = 0.0;
				if (middle == 0.0)
				{
					middle = (quote.Bid + quote.Ask) / 2.0;
				}
				if (putCallType == 1)
				{
					if ((double)item.adsv > middle)
					{
						row.BackColour = trader.__n2ae65630fae60506bf5a5fb4;
					}
					else
					{
						row.BackColour = trader.__nc09e931120ff1bc3e2920d8b;
					}
				}
				else if ((double)item.adsv < middle)
				{
					row.BackColour = trader.__n2ae65630fae60506bf5a5fb4;
				}
				else
				{
					row.BackColour = trader.__nc09e931120ff1bc3e2920d8b;
				}
			}
			table.skx();
		}
		catch
		{
		}
	}

	/// <summary>
	/// All colours are cleared first. Later calls overwrite earlier ones, so the underlier colour
	/// wins over the second range, which wins over the first.
	/// </summary>
	public void ApplyRangeColours(__nc9c88cbf811d2d0d4c4c0d31.__ne6a77aea7658baa92f2d0e10 data)
	{
		foreach (QuickTables.TreeRow row in table.apsh)
		{
			row.BackColour = System.Drawing.Color.Empty;
		}
		ColourRange(data.__na567dd78cc15a985e22c356d, data.__n4fbc61e30567e32d9f57d09b);
		ColourRange(data.__n614e2a4cca850fb083c392ba, data.__n9cad63f125908825ca4b402b);
		ColourUnderlier(data.__n2eb5f2d82eb45a12df4280b7, data.__nc5738c38711c48bf38d212a1);
	}

	/// <summary>
	/// An Empty or fully transparent colour leaves rows untouched. Membership is tested on the
	/// strike as a double.
	/// </summary>
	private void ColourRange(__nc9c88cbf811d2d0d4c4c0d31.__nfff727320de8a457872b1c8c range, System.Drawing.Color color)
	{
		if (table.apsh == null || !(color != System.Drawing.Color.Empty) || color.A == 0)
		{
			return;
		}
		foreach (QuickTables.TreeRow row in table.apsh)
		{
			double strike = (double)(row.tfy as OptionTraderPanels.OptionExpDateItem).adsv;
			if (range.__n72b8661aac5f622613853d03(strike))
			{
				row.BackColour = color;
			}
		}
	}

	/// <summary>
	/// An exact strike match colours only that row. Otherwise the scan stops at the first strike at
	/// or above the underlier and colours it and the last row below. This gives the bracketing pair
	/// only when rows are in ascending strike order. Example: strikes 95, 100, 105 and an underlier
	/// of 102 colour 100 and 105; below all strikes only the first row is coloured, and above all
	/// only the last.
	/// </summary>
	private void ColourUnderlier(double underlier, System.Drawing.Color color)
	{
		if (table.apsh == null || !(color != System.Drawing.Color.Empty) || color.A == 0)
		{
			return;
		}
		QuickTables.TreeRow below = null;
		QuickTables.TreeRow above = null;
		foreach (QuickTables.TreeRow row in table.apsh)
		{
			double p = (double)(row.tfy as OptionTraderPanels.OptionExpDateItem).adsv;
			if (p == underlier)
			{
				row.BackColour = color;
				return;
			}
			if (underlier - p > 0.0)
			{
				below = row;
				continue;
			}
			above = row;
			break;
		}
		if (below != null)
		{
			below.BackColour = color;
		}
		if (above != null)
		{
			above.BackColour = color;
		}
	}

	/// <summary>
	/// Column 3's bid and ask colours were copied at construction, so they are read again from the
	/// current palette before ssc. Errors are logged.
	/// </summary>
	public void ThemeChanged()
	{
		try
		{
			table.ThemeChanged();
			if (table.tableColumns.Count > 3)
			{
				table.tableColumns[3].apva = AppContext2.ThemeManager.Current2().ThemePalette.Scalper_MarketDepth_BidBackgroundColor;
				table.tableColumns[3].apvb = AppContext2.ThemeManager.Current2().ThemePalette.Scalper_MarketDepth_BidTextColor;
				table.tableColumns[3].apvc = AppContext2.ThemeManager.Current2().ThemePalette.Scalper_MarketDepth_AskBackgroundColor;
				table.tableColumns[3].apvd = AppContext2.ThemeManager.Current2().ThemePalette.Scalper_MarketDepth_AskTextColor;
			}
			table.ssc();
		}
		catch (System.Exception ex)
		{
			com.TalnoNor.Trading.util.Utils.__n78510eb8c502b5d74fec6973("OptionChainControl::ThemeChanged::" + ex.Message);
		}
	}

	/// <summary>
	/// Menu texts are looked up by each item's Tag. Without a menu nothing happens, and the same
	/// ToolStripMenuItem cast applies.
	/// </summary>
	public void Localize()
	{
		if (table?.sdo == null)
		{
			return;
		}
		foreach (System.Windows.Forms.ToolStripMenuItem item in ((System.Windows.Forms.ToolStrip)table.sdo).Items)
		{
			if (item.Tag != null)
			{
				item.Text = Localization.Localizer.__n8d65d341c7c2363f50df522e(item.Tag.ToString());
			}
		}
	}

	/// <summary>
	/// Reapplies the position format from the saved apuu flag, so rows without an enabled strike
	/// stay unchanged, then redraws with srn(false) and ssg.
	/// </summary>
	private void OnShowLotsChanged(bool showLots)
	{
		if (table == null)
		{
			return;
		}
		foreach (QuickTables.TreeRow row in table.apsh)
		{
			ApplyPositionCellFormat(row, !row.tfs[3].apuu);
		}
		table.srn(false);
		table.ssg();
	}

	/// <summary>
	/// Columns 1, 2, 3, 5, 6, 7, 8, 9, 4, 11, 10, 16 and 13 take display positions 0 to 12, so the
	/// table needs at least 17 columns. Every index in hiddenColumns must be a valid column.
	/// </summary>
	public void ArrangeColumns()
	{
		table.tableColumns[1].DisplayIndex = 0;
		table.tableColumns[2].DisplayIndex = 1;
		table.tableColumns[3].DisplayIndex = 2;
		table.tableColumns[5].DisplayIndex = 3;
		table.tableColumns[6].DisplayIndex = 4;
		table.tableColumns[7].DisplayIndex = 5;
		table.tableColumns[8].DisplayIndex = 6;
		table.tableColumns[9].DisplayIndex = 7;
		table.tableColumns[4].DisplayIndex = 8;
		table.tableColumns[11].DisplayIndex = 9;
		table.tableColumns[10].DisplayIndex = 10;
		table.tableColumns[16].DisplayIndex = 11;
		table.tableColumns[13].DisplayIndex = 12;
		if (hiddenColumns == null)
		{
			return;
		}
		foreach (int column in hiddenColumns)
		{
			table.tableColumns[column].Visible = false;
		}
	}
}
