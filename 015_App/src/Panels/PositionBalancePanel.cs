/*
 * Shows the user's open positions as rows of a balance table, one row per BalanceItem keyed by
 * BalanceKey, grouped by symbol when aggregateBySymbol is set, with an optional account filter in
 * a toolbar. Position cache events feed OnPositionChanged and OnPositionRemoved, which keep
 * balanceItemsByKey and the table rows in step. RebuildTable clears both and replays every cached
 * position through OnPositionChanged; populate, account-filter changes and aggregation changes
 * queue it as background work. The selectedAccounts list, filled by ApplyAccountFilter, decides
 * through IsPositionVisible which positions get rows, and a null list means every position is
 * shown.
 */
namespace Panels;

[ControlName("BalancePanel")]
public partial class PositionBalancePanel : ApplicationPanel
{
	public override bool ShowToolBar
	{
		get
		{
			return base.ShowToolBar;
		}
		// Besides the base flag, the setter shows or hides the toolbar panel and moves the search
		// control into the toolbar, or detaches it when the toolbar is hidden.
		set
		{
			base.ShowToolBar = value;
			if (toolBarPanel != null)
			{
				toolBarPanel.Visible = value;
			}
			SetUpSearchControl(null, ShowToolBar ? toolBarPanel : null, firstOpened: false);
		}
	}

	public override string PanelHeader => Localization.Localizer.GetString("panel.balance");

	/// <summary>
	/// True only when the user has several accounts and branding is not in single-account mode;
	/// this gates the account selector, its population and its visibility.
	/// </summary>
	private bool IsAccountFilterAvailable
	{
		get
		{
			if (FeatureFlags != null && FeatureFlags.FunctionAccess.GetAccountsInfo().IsMultiAccount())
			{
				return !AppContext2.BrandingSettings.IsSingleAccountMode();
			}
			return false;
		}
	}

	/// <summary>
	/// The order matters: the dictionary, menu and table are built before jbInit adds the toolbar,
	/// and the position listeners are attached last because their handlers touch balanceItemsByKey,
	/// balanceTable and accountSelector.
	/// </summary>
	public PositionBalancePanel(AppContext2.AppContext app)
		: base(app)
	{
		aggregateBySymbol = true;
		SymbolInfoEnabled = true;
		viewMode = ApplicationPanel.SelectionState.MultiSelect;
		InitializeLayout();
		balanceItemsByKey = new global::System.Collections.Generic.Dictionary<AccountsPanel.BalanceKey, AccountsPanel.BalanceItem>();
		allowSymbolLinking = true;
		allowAccountLinking = true;
		InitializeMenu();
		balanceTable = new QuickTables.QuickTable2();
		balanceTable.InitializeTable(new AccountsPanel.BalanceItem(), this);
		balanceTable.MultiSelect = true;
		balanceTable.Dock = global::System.Windows.Forms.DockStyle.Fill;
		balanceTable.RowDoubleClicked += OnRowDoubleClicked;
		balanceTable.SelectionChanged += OnSelectionChanged;
		balanceTable.ShowTotalRow = true;
		balanceTable.PopupMenu = toolStrip;
		balanceTable.AmountFormatter = SetAmountText;
		Controls.Add(balanceTable);
		balanceTable.BringToFront();
		ResizePanel(794, 350);
		CenterOnOwner();
		// Column 0 gets a style with symbol linking turned off, so clicks on that cell do not
		// trigger linking.
		balanceTable.tableColumns[0].Style = new QuickTables.ColumnStyle(symbolLinkingEnabled: false);
		ProcessHotkeysMenu();
		jbInit();
		AppContext2.AppContext.CurrentUser().FunctionAccess.GetPositionCache().AddPositionOpenedListener(new AppContext2.PositionEventHandler(OnPositionChanged));
		AppContext2.AppContext.CurrentUser().FunctionAccess.GetPositionCache().AddPositionUpdatedListener(new AppContext2.PositionEventHandler(OnPositionChanged));
		AppContext2.AppContext.CurrentUser().FunctionAccess.GetPositionCache().AddPositionClosedListener(new AppContext2.PositionRemovedHandler(OnPositionRemoved));
		IsCustomTitle = true;
		HelpTopic = "balancePanel.helpIndex";
		UpdatePanelName();
	}

	/// <summary>
	/// Builds the table's popup menu. The close item's Tag is its localization key, which
	/// preparePopup later looks up with GetMenuCommandById; each open-panel item's Tag is the panel
	/// id that OnOpenPanelClick passes to PanelFactory.
	/// </summary>
	private void InitializeMenu()
	{
		global::System.Windows.Forms.ToolStripMenuItem toolStripMenuItem = new global::System.Windows.Forms.ToolStripMenuItem(Localization.Localizer.GetString("panel.PositionBalance.menu.CloseAllPositions"));
		toolStripMenuItem.Click += CloseAllPositions;
		toolStripMenuItem.Tag = "panel.PositionBalance.menu.CloseAllPositions";
		toolStrip.Items.Add(toolStripMenuItem);
		toolStripMenuItem.Visible = !FeatureFlags.FunctionAccess.HasFunction("FUNCTION_CLOSE_POSITIONS_DISABLE", (com.TalnoNor.Trading.cache.Account)null);
		// The separator is added only when at least one of the four open-panel items below is not
		// hidden, so it never ends the menu on its own.
		if (!Localization.Localizer.IsHidden("panel.PositionBalance.showChartMI") || !Localization.Localizer.IsHidden("panel.PositionBalance.showMDMI") || !Localization.Localizer.IsHidden("panel.PositionBalance.showTSMI") || !Localization.Localizer.IsHidden("panel.PositionBalance.showOEMI"))
		{
			toolStrip.Items.Add(new global::System.Windows.Forms.ToolStripSeparator());
		}
		if (!Localization.Localizer.IsHidden("panel.PositionBalance.showChartMI"))
		{
			chartMenuItem = new global::System.Windows.Forms.ToolStripMenuItem(Localization.Localizer.GetString("panel.PositionBalance.showChartMI"));
			chartMenuItem.Tag = "CHARTPANEL";
			chartMenuItem.Click += OnOpenPanelClick;
			toolStrip.Items.Add(chartMenuItem);
		}
		if (!Localization.Localizer.IsHidden("panel.PositionBalance.showMDMI"))
		{
			level2MenuItem = new global::System.Windows.Forms.ToolStripMenuItem(Localization.Localizer.GetString("panel.PositionBalance.showMDMI"));
			level2MenuItem.Tag = "LEVEL2PANEL";
			level2MenuItem.Click += OnOpenPanelClick;
			toolStrip.Items.Add(level2MenuItem);
		}
		if (!Localization.Localizer.IsHidden("panel.PositionBalance.showTSMI"))
		{
			tradesMenuItem = new global::System.Windows.Forms.ToolStripMenuItem(Localization.Localizer.GetString("panel.PositionBalance.showTSMI"));
			tradesMenuItem.Tag = "TRADESPANEL";
			tradesMenuItem.Click += OnOpenPanelClick;
			toolStrip.Items.Add(tradesMenuItem);
		}
		if (!Localization.Localizer.IsHidden("panel.PositionBalance.showOEMI"))
		{
			orderEntryMenuItem = new global::System.Windows.Forms.ToolStripMenuItem(Localization.Localizer.GetString("panel.PositionBalance.showOEMI"));
			orderEntryMenuItem.Tag = "NAME_ADVANCED_ORDER_ENTRY_PANEL";
			orderEntryMenuItem.Click += OnOpenPanelClick;
			toolStrip.Items.Add(orderEntryMenuItem);
		}
		BuildPopupMenu(enableForcibly: true);
	}

	/// <summary>
	/// A double-click opens the same close dialog as the menu item, under the same trading and FIFO
	/// checks that preparePopup uses to hide that item.
	/// </summary>
	private void OnRowDoubleClicked(QuickTables.QuickTable2 table, QuickTables.TreeRow row)
	{
		if (!AppContext2.OrderService.CanTrade(ignoreInstrumentUnavailableForTrading: true, ignoreManageActivePanel: true).IsAllowed || FeatureFlags.FunctionAccess.IsFunctionEnabled("FUNCTION_FIFO_POSITIONS"))
		{
			return;
		}
		CloseAllPositions(null, null);
	}

	/// <summary>
	/// When the panel belongs to a link group (nonzero linkGroup), publishes the first selected
	/// row's instrument to linked panels; rows without an item or instrument are skipped.
	/// </summary>
	private void OnSelectionChanged(object sender, global::System.EventArgs e)
	{
		if (balanceTable.SelectedRows.Count > 0 && linkGroup != 0 && balanceTable.SelectedRows[0].Item != null && ((AccountsPanel.BalanceItem)balanceTable.SelectedRows[0].Item).Instrument != null)
		{
			SymbolLinking_Out(((AccountsPanel.BalanceItem)balanceTable.SelectedRows[0].Item).Instrument?.InstrumentDescription);
		}
	}

	private void OnOpenPanelClick(object sender, global::System.EventArgs e)
	{
		global::System.Windows.Forms.ToolStripMenuItem toolStripMenuItem = sender as global::System.Windows.Forms.ToolStripMenuItem;
		if (toolStripMenuItem != null)
		{
			PanelFactory.CreatePanel(toolStripMenuItem.Tag.ToString(), this, e);
		}
	}

	public override void jbInit()
	{
		base.jbInit();
		InitializeToolBar();
		UpdateFilterVisibility();
	}

	/// <summary>
	/// The selector starts at "All", which ApplyAccountFilter treats as no filter. Its lookup is
	/// the only entry left in linkedAccounts after the Clear.
	/// </summary>
	private void InitializeToolBar()
	{
		toolBarPanel = new global::System.Windows.Forms.Panel();
		toolBarPanel.Dock = global::System.Windows.Forms.DockStyle.Top;
		toolBarPanel.Size = new global::System.Drawing.Size(224, 26);
		Controls.Add(toolBarPanel);
		accountSelector = new HotKeys.UserSelector(FeatureFlags.FunctionAccess);
		accountSelector.Dock = global::System.Windows.Forms.DockStyle.Fill;
		// The user list is loaded only when the account filter can be shown; otherwise the
		// selector stays empty.
		if (IsAccountFilterAvailable)
		{
			accountSelector.PopulateUsers(com.TalnoNor.Trading.util.Utils.CurrentLogin, forceReload: true);
		}
		accountSelector.SelectedLogins = "All";
		accountSelector.UserChanged += OnUserChanged;
		accountSelector.UpdateTooltip();
		toolBarPanel.Controls.Add(accountSelector);
		InitializeSearchControl(null, null);
		SetUpSearchControl(null, !AppContext2.BrandingSettings.IsSingleAccountMode() ? toolBarPanel : null, firstOpened: false);
		linkedAccounts.Clear();
		linkedAccounts.Add((AccountLookup.AdvancedLookup)accountSelector.lookup);
	}

	private void UpdateFilterVisibility()
	{
		bool balanceFilterIsVisible;
		// The chained assignment gives the toolbar, the selector and accountFilterVisible the same
		// value, IsAccountFilterAvailable.
		toolBarPanel.Visible = (accountSelector.Visible = balanceFilterIsVisible = IsAccountFilterAvailable);
		accountFilterVisible = balanceFilterIsVisible;
		SetUpSearchControl(null, !AppContext2.BrandingSettings.IsSingleAccountMode() ? toolBarPanel : null, firstOpened: false);
	}

	/// <summary>
	/// Called before the popup opens. The close item is shown only when FIFO is off, trading is
	/// allowed and its text is not hidden. The four open-panel items are enabled only when at least
	/// one row is selected; otherwise they get the no-rows reason. Any exception is logged and the
	/// menu is left as it is.
	/// </summary>
	public override void preparePopup()
	{
		try
		{
			base.preparePopup();
			global::System.Windows.Forms.ToolStripMenuItem menuCommandById = GetMenuCommandById("panel.PositionBalance.menu.CloseAllPositions");
			if (menuCommandById != null && FeatureFlags != null)
			{
				menuCommandById.Visible = !FeatureFlags.FunctionAccess.IsFunctionEnabled("FUNCTION_FIFO_POSITIONS") && AppContext2.OrderService.CanTrade(ignoreInstrumentUnavailableForTrading: true, ignoreManageActivePanel: true).IsAllowed && !Localization.Localizer.IsHidden("panel.PositionBalance.menu.CloseAllPositions");
			}
			AppContext2.MenuState isAllowedResponseReason = (balanceTable.SelectedItems.Count > 0) ? AppContext2.MenuState.Allowed() : AppContext2.MenuState.Denied(Localization.Localizer.GetString("IsAllowedResponceReason.NoRowsSelected"));
			if (chartMenuItem != null)
			{
				AppContext2.MenuItemStateHelper.ApplyState(chartMenuItem, isAllowedResponseReason);
			}
			if (level2MenuItem != null)
			{
				AppContext2.MenuItemStateHelper.ApplyState(level2MenuItem, isAllowedResponseReason);
			}
			if (tradesMenuItem != null)
			{
				AppContext2.MenuItemStateHelper.ApplyState(tradesMenuItem, isAllowedResponseReason);
			}
			if (orderEntryMenuItem != null)
			{
				AppContext2.MenuItemStateHelper.ApplyState(orderEntryMenuItem, isAllowedResponseReason);
			}
		}
		catch (global::System.Exception ex)
		{
			global::com.TalnoNor.Trading.util.Utils.LogException(ex);
		}
	}

	/// <summary>
	/// Drops the account filter (selectedAccounts null shows every position), reloads the selector
	/// and reapplies its current choice through OnUserChanged.
	/// </summary>
	public override void ReInitialize()
	{
		base.ReInitialize();
		selectedAccounts = null;
		UpdateFilterVisibility();
		mainLayout.Padding = new global::System.Windows.Forms.Padding(1, 0, 1, 1);
		if (accountSelector != null && IsAccountFilterAvailable)
		{
			accountSelector.RefreshUsers(forceReload: true);
			OnUserChanged(null, null);
		}
		if (balanceTable != null)
		{
			// Column 18's visibility follows the global ShowExtendedColumns setting.
			balanceTable.tableColumns[18].Hidden = !com.TalnoNor.Trading.util.Utils.ShowExtendedColumns;
			balanceTable.ApplyColumnSettings();
			balanceTable.UpdateTable();
		}
	}

	public override void Localize()
	{
		base.Localize();
		if (accountSelector != null)
		{
			accountSelector.UpdateTooltip();
		}
		// Rewrites the first cell of each row with the instrument display name for the new
		// language; any exception during the loop is ignored.
		if (balanceTable != null)
		{
			try
			{
				foreach (QuickTables.TreeRow row in balanceTable.Rows)
				{
					AccountsPanel.BalanceItem balanceItem = row.Item as AccountsPanel.BalanceItem;
					if (balanceItem != null)
					{
						UpdateInstrumentCell(balanceItem);
					}
				}
			}
			catch
			{
			}
		}
	}

	private static void UpdateInstrumentCell(AccountsPanel.BalanceItem balanceItem)
	{
		if (balanceItem != null)
		{
			balanceItem.Row.Cells[0].DisplayText = com.TalnoNor.Trading.util.Utils.GetInstrumentDisplayName(balanceItem.Instrument);
		}
	}

	/// <summary>
	/// If the first selected row has an instrument, the dialog gets the distinct instruments of the
	/// selection, or just that row's instrument if none were gathered, plus the selector's logins.
	/// With no usable selection, the dialog opens unfiltered, but only when DCache is present.
	/// </summary>
	public void CloseAllPositions(object event_sender, global::System.EventArgs e)
	{
		try
		{
			AccountsPanel.BalanceItem balanceItem = ((balanceTable != null && balanceTable.SelectedItems.Count > 0) ? (balanceTable.SelectedItems[0] as AccountsPanel.BalanceItem) : null);
			if (balanceItem != null && balanceItem.Instrument != null)
			{
				global::System.Collections.Generic.List<global::LorbeVik.Cache.Instruments.InstrumentDescription> list = GetSelectedInstruments();
				if (list.Count == 0)
				{
					list = new global::System.Collections.Generic.List<global::LorbeVik.Cache.Instruments.InstrumentDescription> { balanceItem.Instrument?.InstrumentDescription };
				}
				NetTrader.ClosePositionsForm.ShowCloseDialog(false, null, list, (accountSelector != null) ? accountSelector.SelectedLogins : null);
			}
			else if (AppContext2.AppContext.CurrentUser().FunctionAccess.DCache != null)
			{
				NetTrader.ClosePositionsForm.ShowCloseDialog(false, null, null, null);
			}
		}
		catch (global::System.Exception ex)
		{
			global::com.TalnoNor.Trading.util.Utils.LogException(ex);
		}
	}

	/// <summary>
	/// Gathers distinct instruments from the selected BalanceItems, skipping other item types. The
	/// size check runs after each add, so at most 11 instruments come back: with 15 distinct
	/// selections the loop stops once the 11th is added. A null instrument can be kept and maps to
	/// a null description. On an empty selection or an exception the list is empty.
	/// </summary>
	private global::System.Collections.Generic.List<global::LorbeVik.Cache.Instruments.InstrumentDescription> GetSelectedInstruments()
	{
		try
		{
			global::System.Collections.ArrayList selectedItems = balanceTable.SelectedItems;
			if (selectedItems.Count >= 1)
			{
				global::System.Collections.Generic.List<Calendar.Instrument2> list = new global::System.Collections.Generic.List<Calendar.Instrument2>();
				for (int i = 0; i < selectedItems.Count; i++)
				{
					if (!(selectedItems[i] is AccountsPanel.BalanceItem))
					{
						continue;
					}
					Calendar.Instrument2 instrument = ((AccountsPanel.BalanceItem)selectedItems[i]).Instrument;
					if (!list.Contains(instrument))
					{
						list.Add(instrument);
					}
					if (list.Count > 10)
					{
						break;
					}
				}
				return global::System.Linq.Enumerable.ToList(global::System.Linq.Enumerable.Select(list, (Calendar.Instrument2 x) => x?.InstrumentDescription));
			}
			return new global::System.Collections.Generic.List<global::LorbeVik.Cache.Instruments.InstrumentDescription>();
		}
		catch (global::System.Exception ex)
		{
			global::com.TalnoNor.Trading.util.Utils.LogException(ex);
			return new global::System.Collections.Generic.List<global::LorbeVik.Cache.Instruments.InstrumentDescription>();
		}
	}

	/// <summary>
	/// The position's key is rebuilt with the current aggregation flag. The row and dictionary
	/// entry are dropped only when that key is found, its item holds the position's id and
	/// removePosition returns true.
	/// </summary>
	private void OnPositionRemoved(DataCache sender, Calendar.IPosition position)
	{
		try
		{
			bool flag = false;
			// The key must be built the same way as in OnPositionChanged, or lookups miss the
			// existing item.
			AccountsPanel.BalanceKey key = new AccountsPanel.BalanceKey(position, aggregateBySymbol);
			if (balanceItemsByKey.TryGetValue(key, out var value) && value.ContainsPosition(((Calendar.Order)position).GetId()) && value.removePosition(position))
			{
				flag = true;
			}
			if (flag)
			{
				balanceTable.RemoveRow(key.ToString());
				balanceItemsByKey.Remove(key);
			}
		}
		catch (global::System.Exception ex)
		{
			global::com.TalnoNor.Trading.util.Utils.LogException(ex);
		}
	}

	/// <summary>
	/// Adds a position to the item for its key, creating the item and its table row on first sight,
	/// and then fires the item's update. Positions hidden by the account filter are ignored.
	/// </summary>
	private void OnPositionChanged(DataCache sender, Calendar.IPosition position)
	{
		try
		{
			// The account worked out here is stored only on newly created items. In single-account
			// setups it is always the position's account.
			com.TalnoNor.Trading.cache.Account account = null;
			try
			{
				if (!FeatureFlags.FunctionAccess.GetAccountsInfo().IsMultiAccount())
				{
					account = ((Calendar.Order)position).GetAccount();
				}
				else if (accountSelector != null)
				{
					// For multi-account users, the position's account is used only when the
					// selector text has one comma-separated entry and selectedAccounts has exactly
					// one name. "A1" with selectedAccounts ["A1"] gives the account; "A1,A2" gives
					// null; a group entry "[G]" that expands to three names also gives null.
					account = ((accountSelector.SelectedLogins.Split(new char[1] { ',' }, global::System.StringSplitOptions.RemoveEmptyEntries).Length != 1) ? null : ((selectedAccounts != null && selectedAccounts.Count == 1) ? ((Calendar.Order)position).GetAccount() : null));
				}
				else
				{
					account = null;
				}
			}
			catch
			{
			}
			if (IsPositionVisible(position))
			{
				AccountsPanel.BalanceKey key = new AccountsPanel.BalanceKey(position, aggregateBySymbol);
				if (!balanceItemsByKey.TryGetValue(key, out var value))
				{
					// A new item needs the instrument from the cache. If the symbol and exchange
					// pair is not found, no row is made, and value stays null, which the
					// null-conditional fireUpdate allows.
					Calendar.Instrument2 instrument = AppContext2.AppContext.CurrentUser().FunctionAccess.GetInstrumentCache().FindInstrument(((Calendar.Order)position).GetSymbol(), ((Calendar.Order)position).GetExchange());
					if (instrument != null)
					{
						value = new AccountsPanel.BalanceItem(instrument, FeatureFlags.GetDataCache(), key, aggregateBySymbol);
						value.Account = account;
						balanceItemsByKey[key] = value;
						value.addPosition(position);
						balanceTable.AddRow(value);
						UpdateInstrumentCell(value);
					}
				}
				else
				{
					value.addPosition(position);
				}
				value?.fireUpdate();
			}
		}
		catch (global::System.Exception ex)
		{
			global::com.TalnoNor.Trading.util.Utils.LogException(ex);
		}
	}

	public override void ThemeChanged()
	{
		base.ThemeChanged();
		if (accountSelector != null)
		{
			accountSelector.ThemeChanged();
		}
	}

	private void InitializeLayout()
	{
		AutoScaleBaseSize = new global::System.Drawing.Size(5, 13);
		ClientSize = new global::System.Drawing.Size(450, 300);
		Name = "Balance";
		StartPosition = global::System.Windows.Forms.FormStartPosition.Manual;
	}

	/// <summary>
	/// Reads the order list once and hands it to every item before each recalculates, then lets the
	/// base compute totals. Errors in the loop are swallowed, so the base step still runs.
	/// </summary>
	public override void RecalculateTotal()
	{
		try
		{
			global::System.Collections.Generic.List<Calendar.Order> list = ((AppContext2.ConfigCache)(object)AppContext2.AppContext.CurrentUser().FunctionAccess.GetPositionCache()).GetOrders(true);
			foreach (AccountsPanel.BalanceItem value in balanceItemsByKey.Values)
			{
				value.UpdateOrders(list);
				value.Recalculate();
			}
		}
		catch
		{
		}
		base.RecalculateTotal();
	}

	public override string GetLinkingAccount()
	{
		return getAccount()?.ToString();
	}

	public override Calendar.Instrument2 GetLinkingSymbol()
	{
		return getInstrument();
	}

	/// <summary>
	/// The aggregate-by-symbol option is offered only to users with the TERMINAL_HTML function. The
	/// setter ignores its value; changes arrive through callBack. On an exception the getter logs
	/// and returns null.
	/// </summary>
	public override global::System.Collections.ArrayList Properties
	{
		get
		{
			try
			{
				bool p = AppContext2.AppContext.CurrentUser().FunctionAccess.HasFunction("TERMINAL_HTML", (com.TalnoNor.Trading.cache.Account)null);
				global::System.Collections.ArrayList arrayList = base.Properties;
				if (p)
				{
					global::com.TalnoNor.Trading.util.DynProperty dynProperty = new global::com.TalnoNor.Trading.util.DynProperty("property.aggregateBySymbol", aggregateBySymbol, 4, "property.appearance");
					dynProperty.SortIndex = 20;
					arrayList.Add(dynProperty);
				}
				return arrayList;
			}
			catch (global::System.Exception ex)
			{
				global::com.TalnoNor.Trading.util.Utils.LogException(ex);
				return null;
			}
		}
		set
		{
		}
	}

	/// <summary>
	/// Applies edited properties. A valid bool aggregateBySymbol from an entitled user replaces the
	/// flag; any other case resets it to true. Because BalanceKey depends on this flag, existing
	/// keys no longer match, so the table is rebuilt, but only when the last rebuild has finished
	/// (isSnapshotReady).
	/// </summary>
	public override void callBack(global::System.Collections.ArrayList properties)
	{
		base.callBack(properties);
		try
		{
			bool p = AppContext2.AppContext.CurrentUser().FunctionAccess.HasFunction("TERMINAL_HTML", (com.TalnoNor.Trading.cache.Account)null);
			global::com.TalnoNor.Trading.util.DynProperty propertyByName = global::com.TalnoNor.Trading.util.DynProperty.FindProperty(properties, "property.aggregateBySymbol");
			if (propertyByName != null && propertyByName.Value is bool && p)
			{
				aggregateBySymbol = (bool)propertyByName.Value;
				if (isSnapshotReady)
				{
					global::com.TalnoNor.Trading.util.Utils.QueueWork(new Localization.BackgroundTask(new global::System.Threading.WaitCallback(RebuildTable), null));
				}
			}
			else
			{
				aggregateBySymbol = true;
			}
		}
		catch
		{
		}
	}

	/// <summary>
	/// An incoming linked account goes into the selector when the filter is available; otherwise it
	/// is applied straight to selectedAccounts.
	/// </summary>
	public override void AccountLinking_In(string account, ApplicationPanel app = null)
	{
		base.AccountLinking_In(account, app);
		if (accountSelector != null && IsAccountFilterAvailable)
		{
			accountSelector.SelectedLogins = account;
		}
		else
		{
			ApplyAccountFilter(account);
		}
	}

	/// <summary>
	/// isPopulatingUsers suppresses this handler while RefreshAccountSelector reloads the selector,
	/// so the reload does not refilter or push linking out.
	/// </summary>
	private void OnUserChanged(object sender, global::System.EventArgs e)
	{
		if (!isPopulatingUsers)
		{
			ApplyAccountFilter(accountSelector.SelectedLogins);
			AccountLinking_Out(accountSelector.SelectedLogins);
		}
	}

	/// <summary>
	/// Turns the selector text into selectedAccounts. "All" sets the list to null, so every
	/// position shows. Other text is split on commas, and an entry in brackets is expanded to its
	/// group's account names, so "A1,[Desk]" gives A1 plus every name in Desk. Text that yields no
	/// entries leaves an existing list cleared, which hides every position, or leaves a null list
	/// null.
	/// </summary>
	private void ApplyAccountFilter(string newName)
	{
		if (selectedAccounts != null)
		{
			selectedAccounts.Clear();
		}
		if (!(newName == "All"))
		{
			string[] array = newName.Split(new char[1] { ',' }, global::System.StringSplitOptions.RemoveEmptyEntries);
			for (int i = 0; i < array.Length; i++)
			{
				if (selectedAccounts == null)
				{
					selectedAccounts = new global::System.Collections.Generic.List<string>();
				}
				if (array[i].StartsWith("["))
				{
					string[] array2 = FeatureFlags.FunctionAccess.GetAccountGroups().GetAccountNames(array[i].TrimStart('[').TrimEnd(']'));
					for (int j = 0; j < array2.Length; j++)
					{
						selectedAccounts.Add(array2[j]);
					}
				}
				else
				{
					selectedAccounts.Add(array[i]);
				}
			}
		}
		else
		{
			selectedAccounts = null;
		}
		// The rebuild is queued only once the panel has been populated; before that, populate
		// builds the table itself.
		if (IsPopulated)
		{
			com.TalnoNor.Trading.util.Utils.QueueWork(new Localization.BackgroundTask(new global::System.Threading.WaitCallback(RebuildTable), null));
		}
	}

	/// <summary>
	/// Detaches the selector and double-click handlers and the three position-cache listeners
	/// before the base teardown, so cache events stop reaching this panel.
	/// </summary>
	public override void destroy()
	{
		if (accountSelector != null)
		{
			accountSelector.UserChanged -= OnUserChanged;
		}
		if (balanceTable != null)
		{
			balanceTable.RowDoubleClicked -= OnRowDoubleClicked;
		}
		AppContext2.AppContext.CurrentUser().FunctionAccess.GetPositionCache().RemovePositionOpenedListener(new AppContext2.PositionEventHandler(OnPositionChanged));
		AppContext2.AppContext.CurrentUser().FunctionAccess.GetPositionCache().RemovePositionClosedListener(new AppContext2.PositionRemovedHandler(OnPositionRemoved));
		AppContext2.AppContext.CurrentUser().FunctionAccess.GetPositionCache().RemovePositionUpdatedListener(new AppContext2.PositionEventHandler(OnPositionChanged));
		base.destroy();
	}

	/// <summary>
	/// Matches the position's account by its ToString text against the names in selectedAccounts.
	/// </summary>
	public bool IsPositionVisible(Calendar.IPosition p)
	{
		if (selectedAccounts == null)
		{
			return true;
		}
		return selectedAccounts.Contains(((Calendar.Order)p).GetAccount().ToString());
	}

	/// <summary>
	/// The getter adds an account element carrying the lookup's selected items as Name when that
	/// text is non-empty, and sets the name attribute to "BALANCEPANEL". On an exception it logs
	/// and returns null.
	/// </summary>
	public override global::System.Xml.XmlElement XmlSettings
	{
		get
		{
			try
			{
				global::System.Xml.XmlElement xmlElement = base.XmlSettings;
				global::System.Xml.XmlElement xmlElement2 = Localization.XmlDocumentFactory.Document.CreateElement("account");
				string text = accountSelector?.lookup.SelectedItems;
				if (!string.IsNullOrEmpty(text))
				{
					xmlElement2.SetAttribute("Name", text);
				}
				xmlElement.AppendChild(xmlElement2);
				xmlElement.Attributes["name"].Value = ToString();
				return xmlElement;
			}
			catch (global::System.Exception ex)
			{
				global::com.TalnoNor.Trading.util.Utils.LogException(ex);
				return null;
			}
		}
		set
		{
			try
			{
				base.XmlSettings = value;
				// The selector is reloaded first so SetAccount can find the saved account. Only
				// the first account element's first attribute is read, and it is ignored in
				// single-account mode.
				RefreshAccountSelector();
				for (int i = 0; i < value.ChildNodes.Count; i++)
				{
					if (value.ChildNodes[i].Name == "account" && value.ChildNodes[i].Attributes.Count > 0 && !AppContext2.BrandingSettings.IsSingleAccountMode())
					{
						accountSelector.SetAccount(value.ChildNodes[i].Attributes[0].Value);
						break;
					}
				}
			}
			catch (global::System.Exception ex)
			{
				global::com.TalnoNor.Trading.util.Utils.LogException(ex);
			}
		}
	}

	/// <summary>
	/// isPopulating stays true while DoPopulate runs on a thread-pool task. Exceptions there are
	/// logged, so the await does not throw.
	/// </summary>
	public override async void populate()
	{
		isPopulating = true;
		await RunPopulateTask();
		isPopulating = false;
	}

	private global::System.Threading.Tasks.Task RunPopulateTask()
	{
		return global::System.Threading.Tasks.Task.Run((global::System.Action)delegate
		{
			try
			{
				DoPopulate();
			}
			catch (global::System.Exception ex)
			{
				global::com.TalnoNor.Trading.util.Utils.LogException(ex, "PositionBalancePanel::Populate");
			}
		});
	}

	/// <summary>
	/// Does nothing unless the panel is active and the user is connected. It then reloads the
	/// selector, queues the table rebuild and runs the base populate.
	/// </summary>
	private void DoPopulate()
	{
		if (panelState != PanelState.Active)
		{
			return;
		}
		bool metricsWorks = AppContext2.AppContext.CurrentUser().FunctionAccess.IsConnected();
		if (metricsWorks)
		{
			RefreshAccountSelector();
			com.TalnoNor.Trading.util.Utils.QueueWork(new Localization.BackgroundTask(new global::System.Threading.WaitCallback(RebuildTable), null));
			base.populate();
		}
	}

	/// <summary>
	/// Reloads the selector with the first filtered account, or none, and in multi-select mode
	/// reselects every filtered account. The finally block always clears isPopulatingUsers, even
	/// when an error is swallowed.
	/// </summary>
	private void RefreshAccountSelector()
	{
		if (accountSelector != null && IsAccountFilterAvailable)
		{
			try
			{
				isPopulatingUsers = true;
				accountSelector.PopulateUsers((selectedAccounts == null || selectedAccounts.Count == 0) ? null : selectedAccounts[0], forceReload: true);
				if (accountSelector.lookup.IsMultiSelect)
				{
					accountSelector.SelectAccounts(selectedAccounts);
					accountSelector.RefreshUsers(forceReload: true);
				}
			}
			catch
			{
			}
			finally
			{
				isPopulatingUsers = false;
			}
		}
	}

	/// <summary>
	/// Clears all items and rows, then replays every cached position through OnPositionChanged with
	/// table updates suspended, and marks the snapshot ready when done. If the panel is destroyed
	/// partway, it returns at once and leaves IsUpdating and isSnapshotReady as they were.
	/// </summary>
	private void RebuildTable(object obj)
	{
		isSnapshotReady = false;
		balanceItemsByKey.Clear();
		balanceTable.ClearRows();
		balanceTable.IsUpdating = true;
		foreach (Calendar.IPosition position in FeatureFlags.FunctionAccess.GetPositionCache().GetAllPositions())
		{
			OnPositionChanged(((global::com.TalnoNor.Trading.cache.DataCacheBusinessObject)position).DataCache, position);
			if (isDestroyed)
			{
				return;
			}
		}
		balanceTable.IsUpdating = false;
		balanceTable.UpdateTable();
		isSnapshotReady = true;
	}

	public override string ToString()
	{
		return "BALANCEPANEL";
	}

	/// <summary>
	/// The linking symbol comes from the first selected item, or null when nothing is selected.
	/// </summary>
	public override Calendar.Instrument2 getInstrument()
	{
		global::System.Collections.IEnumerator enumerator = balanceTable.SelectedItems.GetEnumerator();
		if (enumerator.MoveNext())
		{
			return ((AccountsPanel.BalanceItem)enumerator.Current).Instrument;
		}
		return null;
	}

	/// <summary>
	/// The linking account is the lookup's selected item when it is an Account, otherwise null.
	/// </summary>
	public override global::com.TalnoNor.Trading.cache.Account getAccount()
	{
		return accountSelector?.lookup.SelectedItem as global::com.TalnoNor.Trading.cache.Account;
	}
}
