/*
 * Shows one table row per account and asset balance pair, with a toolbar for account filtering,
 * order entry, withdrawal, transfer and reports, plus an optional favorites view. jbInit builds
 * the table, the column layout and the toolbar. populate runs PopulateCore on a background task,
 * which either fills the whole table through FillTable or only favorite accounts. Core add and
 * remove account events keep rows in step, using keys of the form login:balance. These handlers
 * are attached in OnConnectToCore and detached in OnDisconnectFromCore, so the two calls must stay
 * paired.
 */
using AccountsPanel;
using AccountLookup;
using RssManagement;
using HotKeys;
using OrderEntry;
using Panels;
using PanelEnums;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;
using NetTrader;
using QuickTables;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Localization;
using Orders2;
using Calendar;

namespace AccountsUi
{
	// AssetBalances_Panel
	[ControlName("AssetBalancesPanel")]
	public partial class AssetBalancesPanel : ApplicationPanel
    {
		private void OnSelectionChanged(object sender, EventArgs e)
		{
			// Only the first selected row drives linking. When the BrandingSettings flag is off,
			// or more than one row is selected, the account buttons keep whatever state they had
			// before.
			if (SelectionState != null && SelectionState.aptd != null && SelectionState.aptd.Count > 0)
			{
				AccountTableRow accountRow = SelectionState.aptd[0] as AccountTableRow;
				if (accountRow != null && accountRow.gro != null)
				{
					if (kdb != null)
					{
						kdb.aqgg = accountRow.gro.AccountLogin;
					}
					AccountLinking_Out(accountRow.gro.AccountLogin);
				}
				if (BrandingSettings.__n2ae09ab3596a3c2e706aa2a1() && SelectionState.aptd.Count == 1)
				{
					EnableAccountButtons(true);
					return;
				}
			}
			else
			{
				// With nothing selected, the text of the lookup filter is linked out instead of an
				// account login.
				if (BrandingSettings.__n2ae09ab3596a3c2e706aa2a1() && SelectionState != null && SelectionState.aptd.Count == 0)
				{
					AccountLinking_Out(kde.SelectedItems);
				}
				EnableAccountButtons(false);
			}
		}

        /// <summary>
        /// ahkf stays true for the whole awaited background fill and is reset only after
        /// PopulateInBackground completes.
        /// </summary>
        public async override void populate()
		{
			ahkf = true;
			await PopulateInBackground();
			ahkf = false;
		}

		public override bool ShowToolBar
		{
			get
			{
				return base.ShowToolBar;
			}
			// When the flag is off, only the toolbar panel kdc is hidden; base.ShowToolBar is not
			// assigned.
			set
			{
				if (BrandingSettings.__n2ae09ab3596a3c2e706aa2a1())
				{
					kdc.Visible = (base.ShowToolBar = value);
					return;
				}
				kdc.Visible = false;
			}
		}

		public AssetBalancesPanel(AppContext2.AppContext application) : base(application)
		{
			kda = new ToolStripSeparator();
			// kdj must exist before jbInit, because jbInit passes it to SelectionState.smq as the
			// row template.
			kdj = new AccountTableRow((SessionSettings)null);
			// kdk starts true, so rows are not filtered by emptiness until FillTable recomputes
			// it.
			kdk = true;
			StartPosition = FormStartPosition.Manual;
			jbInit();
			UpdatePanelName();
			ahkl = true;
			ahka = BrandingSettings.__n2ae09ab3596a3c2e706aa2a1();
			Localize();
			ResizePanel(794, 350);
			CenterOnOwner();
		}

        public override void ReInitialize()
		{
			base.ReInitialize();
			if (kdb != null && FeatureFlags != null)
			{
				kdb.aqgi = FeatureFlags.FunctionAccess.__n83c54a18d2cbbdeeab854ca9("FUNCTION_PHONEDEALER") && FeatureFlags.FunctionAccess.__nb961f9c3f98c7ace7eb4e4cb("FUNCTION_USERSADMIN", null);
			}
			if (SelectionState != null)
			{
				// A fresh template row supplies the default column parameters. Hidden flags are
				// copied only when the column counts match, so a differing column set is left
				// untouched instead of indexing past the end.
				AccountTableRow templateRow = new AccountTableRow((SessionSettings)null);
				int num = templateRow.ColumnCount();
				if (SelectionState.tableColumns.Count == num)
				{
					for (int i = 0; i < num; i++)
					{
						ColumnParams columnParams = templateRow.GetColumnParams(i);
						SelectionState.tableColumns[i].Hidden = columnParams.aons;
					}
				}
			}
		}

        public override void jbInit()
		{
			// Clearing first keeps a repeated jbInit from adding a second import item.
			toolStrip.Items.Clear();
			ahqg = new ToolStripMenuItem(Localizer.__n8d65d341c7c2363f50df522e("panel.accounts.menu.ImportAccountOperations"))
			{
				Tag = "panel.accounts.menu.ImportAccountOperations"
			};
			ahqg.Click += OnImportOperationsClick;
			toolStrip.Items.Add(ahqg);
			// Each link of the chain is null-checked, and the import item is disabled whenever any
			// of them is missing.
			if (CoreApp != null && CoreApp.FunctionAccess != null && CoreApp.FunctionAccess.DCache != null && CoreApp.FunctionAccess.DCache.__n7022926e06a0f9862871e01d() != null)
			{
				ahqg.Enabled = CoreApp.FunctionAccess.DCache.__n7022926e06a0f9862871e01d().isAllowedForMyUser("FUNCTION_FUNDING");
			}
			else
			{
				ahqg.Enabled = false;
			}
			BuildPopupMenu(true);
			// The table is created before CreateToolbar, and the search control is set up last
			// because it needs both the table and kdc.
			SelectionState = new QuickTable2();
			SelectionState.smq(kdj, this);
			SelectionState.sgl = true;
			SelectionState.Dock = DockStyle.Fill;
			SelectionState.sjc = true;
			SelectionState.AllowTotal = true;
			SelectionState.sha = true;
			SelectionState.sdo = toolStrip;
			SelectionState.sce = SetAmountText;
			SelectionState.apug += OnSelectionChanged;
			Controls.Add(SelectionState);
			CreateToolbar();
			if (BrandingSettings.__n2ae09ab3596a3c2e706aa2a1())
			{
				SelectionState.apsg = QuickTables.SelectionMode.AssetBalance;
				SelectionState.sav = true;
			}
			// Columns not in the visible set are hidden and given display positions from 40
			// upward, in enumeration order (40, 41, 42 and so on). This keeps them behind the
			// explicit positions assigned below.
			int num = 40;
			foreach (TableColumn column in SelectionState.tableColumns)
			{
				if (column.columnIndex == 1 || column.columnIndex == 64 || column.columnIndex == 2 || column.columnIndex == 66 || column.columnIndex == 20 || column.columnIndex == 32 || column.columnIndex == 33 || column.columnIndex == 67 || column.columnIndex == 24 || column.columnIndex == 42)
				{
					column.Visible = true;
				}
				else
				{
					column.Visible = false;
					column.DisplayIndex = num++;
				}
			}
			// These positions then override the defaults for the listed columns. Column 100 is
			// marked Hidden rather than only invisible.
			SelectionState.tableColumns[1].DisplayIndex = 0;
			SelectionState.tableColumns[64].DisplayIndex = 1;
			SelectionState.tableColumns[65].DisplayIndex = 2;
			SelectionState.tableColumns[2].DisplayIndex = 6;
			SelectionState.tableColumns[20].DisplayIndex = 8;
			SelectionState.tableColumns[42].DisplayIndex = 9;
			SelectionState.tableColumns[66].DisplayIndex = 10;
			SelectionState.tableColumns[32].DisplayIndex = 11;
			SelectionState.tableColumns[33].DisplayIndex = 12;
			SelectionState.tableColumns[67].DisplayIndex = 21;
			SelectionState.tableColumns[24].DisplayIndex = 22;
			SelectionState.tableColumns[69].DisplayIndex = 23;
			SelectionState.tableColumns[70].DisplayIndex = 24;
			SelectionState.tableColumns[100].Hidden = true;
			SelectionState.ssd();
			SelectionState.ski();
			base.jbInit();
			// kdb is created after base.jbInit and sent to the back so it docks below the table.
			kdb = new art();
			kdb.Dock = DockStyle.Bottom;
			kdb.Height = 30;
			Controls.Add(kdb);
			kdb.SendToBack();
			// The same access rule is reapplied in ReInitialize, so the two expressions must stay
			// identical.
			if (FeatureFlags != null)
			{
				kdb.aqgi = (FeatureFlags.FunctionAccess.__n83c54a18d2cbbdeeab854ca9("FUNCTION_PHONEDEALER") && FeatureFlags.FunctionAccess.__nb961f9c3f98c7ace7eb4e4cb("FUNCTION_USERSADMIN", null));
			}
			ProcessHotkeysMenu();
			HelpTopic = "accountsPanel.helpIndex";
			ThemeChanged();
			// Under the flag, the search control is bound to the toolbar panel kdc; otherwise it
			// gets no host control.
			if (BrandingSettings.__n2ae09ab3596a3c2e706aa2a1())
			{
				InitializeSearchControl(SelectionState, kdc);
				return;
			}
			InitializeSearchControl(SelectionState, null);
		}

        public override ArrayList Properties
		{
			get
			{
				return base.Properties;
			}
			set
			{
				base.Properties = value;
			}
		}

        public override void callBack(ArrayList properties)
		{
			base.callBack(properties);
		}

		private Task PopulateInBackground()
		{
			// Exceptions from PopulateCore are logged with the tag below and do not surface
			// through the returned task.
			return Task.Run(delegate()
			{
				try
				{
					PopulateCore();
				}
				catch (Exception ex)
				{
					Utils.__n78510eb8c502b5d74fec6973(ex, "AccountsPanel::Populate");
				}
			});
		}

        private void PopulateCore()
		{
			// In any state other than AllAccounts, the method only calls SelectionState.smz and
			// returns without loading data.
			if (ahlh != PanelState.AllAccounts)
			{
				if (SelectionState != null)
				{
					SelectionState.smz();
				}
				return;
			}
			if (!AppContext2.AppContext.CurrentUser().FunctionAccess.__n3da1af5a18c5eb2093c4ca3f())
			{
				return;
			}
			base.populate();
			// kdm selects the favorites view, which replaces the full fill entirely.
			if (kdm)
			{
				PopulateFavorites();
				return;
			}
			// FillTable is handed to Utils as a WaitCallback with a null state, so it runs apart
			// from the rest of this method.
			Utils.__ne0e69a98cd0349d99ac453e6(new __naba7d9b56c8e68c42d305e5b(new WaitCallback(FillTable), null));
			if (kdb != null)
			{
				kdb.zis();
			}
			if (kde != null)
			{
				// The account lookup is refilled with the current user's accounts and the "All"
				// entry.
				kde.AddItemsWithClear(AccountQueries.__nb26fedd0488565810d53f610(AppContext2.AppContext.CurrentUser().FunctionAccess, null), true, "All");
			}
			// With linking enabled in Normal mode, the row whose account matches the one shown in
			// the account details panel (compared with ==) is reselected.
			if (BrandingSettings.__n23850d292cf9976df6accd1f() == TerminalMode.Normal && AccountDetailsPanel.AccountLinkingEnabled)
			{
				Account selectedAccount = MainForm.Instance.AccountDetails.aqan;
				if (selectedAccount != null)
				{
					TreeRow treeRow = SelectionState.apsh.FirstOrDefault((TreeRow row) => (row.tfy as AccountTableRow) != null && (row.tfy as AccountTableRow).gro == selectedAccount);
					if (treeRow != null)
					{
						SelectionState.snb(treeRow);
					}
				}
			}
		}

        private void FillTable(object obj)
		{
			SelectionState.srt();
			SelectionState.smz();
			// apsj is set while rows are added and cleared afterwards. Because the catch is empty,
			// the lines after it run even when filling throws.
			SelectionState.apsj = true;
			try
			{
				// kdk is true when the user lacks TERMINAL_HTML access. In that case empty
				// balances on Real accounts are still shown.
				kdk = !FeatureFlags.FunctionAccess.__n83c54a18d2cbbdeeab854ca9("TERMINAL_HTML");
				List<Account> accounts = GetAccounts();
				for (int i = 0; i < accounts.Count; i++)
				{
					using (Dictionary<string, AssetBalance>.ValueCollection.Enumerator enumerator = accounts[i].assetBalances.Values.GetEnumerator())
					{
						while (enumerator.MoveNext())
						{
							AssetBalance assetBalance = enumerator.Current;
							// A row is skipped only when the account is Real, kdk is false and the
							// balance is empty. For example, a Real account with an empty balance
							// while TERMINAL_HTML is granted gets no row.
							if (accounts[i].AccountType != AccountType.Real || kdk || !assetBalance.IsEmpty)
							{
								SelectionState.snh(new AccountTableRow(accounts[i], FeatureFlags.__ne4c9b87fb64783130bfcac02(), assetBalance, assetBalance.Asset));
							}
						}
					}
				}
			}
			catch
			{
			}
			SelectionState.srs(null);
			SelectionState.apsj = false;
			SelectionState.skx();
		}

        public override void AccountLinking_In(string account, ApplicationPanel app = null)
		{
			// The value is compared first, so an unchanged account is not reassigned to the
			// lookup.
			if (BrandingSettings.__n2ae09ab3596a3c2e706aa2a1() && kde.SelectedItems != account)
			{
				kde.SelectedItems = account;
			}
		}
        
        /// <summary>
        /// Virtual, so derived panels can supply a different account list to both FillTable and
        /// PopulateFavorites.
        /// </summary>
        protected virtual List<Account> GetAccounts()
		{
			return FeatureFlags.FunctionAccess.__nce0a6b083da71160b7fdc80d(true, true);
		}

        public override void ThemeChanged()
		{
			base.ThemeChanged();
			if (kde != null)
			{
				kde.ThemeChanged();
			}
			if (kdf != null)
			{
				// Each button image is reloaded from the current theme palette, and buttons that
				// are still null are skipped.
				kdf.Image = (Image)ThemeManager.Current2().ThemePalette.GetBitmap("b_toolbar.menu.action_button_oe.png", false);
			}
			if (kdg != null)
			{
				kdg.Image = (Image)ThemeManager.Current2().ThemePalette.GetBitmap("b_toolbar.menu.action_button_withdrawal.png", false);
			}
			if (kdh != null)
			{
				kdh.Image = (Image)ThemeManager.Current2().ThemePalette.GetBitmap("b_toolbar.menu.action_button_transfer.png", false);
			}
			if (kdi != null)
			{
				kdi.Image = (Image)ThemeManager.Current2().ThemePalette.GetBitmap("b_toolbar.menu.action_button_reports.png", false);
			}
			if (kdb != null)
			{
				kdb.ThemeChanged();
			}
		}
        
        public override void Localize()
		{
			base.Localize();
			if (kdb != null)
			{
				kdb.zir();
			}
		}

		public override string PanelHeader
		{
			get
			{
				return Localizer.__n8d65d341c7c2363f50df522e("panel.assetBalances");
			}
		}

        public override void destroy()
		{
			if (SelectionState != null)
			{
				// The callback and handler set in jbInit are detached before teardown. kdb is
				// released through ziq and then nulled, so later calls such as Localize skip it.
				SelectionState.sce = null;
				SelectionState.apug -= OnSelectionChanged;
			}
			if (kdb != null)
			{
				kdb.ziq();
				kdb = null;
			}
			base.destroy();
		}

        public override void RecalculateTotal()
		{
			base.RecalculateTotal();
			// Under the flag, the refresh runs only on every sixth call. Calls 1 to 5 increment
			// kdl and return; call 6 finds 6 % 6 == 0, resets kdl to 0 and refreshes.
			if (BrandingSettings.__n2ae09ab3596a3c2e706aa2a1())
			{
				kdl++;
				if (kdl % 6 == 0)
				{
					kdl = 0;
				}
				else
				{
					return;
				}
			}
			if (SelectionState != null)
			{
				SelectionState.srn(false);
			}
		}

        public override string ToString()
		{
			return "ASSET_BALANCES_PANEL";
		}

		private void MultiDataCache_OnRemoveAccountEvent(DataCache sender, Account acc)
		{
			if (SelectionState == null || acc == null)
			{
				return;
			}
			// For Real accounts, every balance row is removed by login:balance key. For other
			// accounts, only the default balance row is removed, keyed by its Id.
			if (acc.AccountType == AccountType.Real)
			{
				using (Dictionary<string, AssetBalance>.ValueCollection.Enumerator enumerator = acc.assetBalances.Values.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						AssetBalance assetBalance = enumerator.Current;
						SelectionState.snl(string.Concat(new object[]
						{
							acc.AccountLogin,
							":",
							assetBalance
						}));
					}
					return;
				}
			}
			if (acc.assetBalanceDefault != null)
			{
				SelectionState.snl(acc.AccountLogin + ":" + ((DataCacheBusinessObject)acc.assetBalanceDefault).Id);
			}
		}

        protected virtual void MultiDataCache_OnAddAccountEvent(DataCache sender, Account acc)
		{
			if (SelectionState == null || acc == null)
			{
				return;
			}
			foreach (AssetBalance assetBalance in acc.assetBalances.Values)
			{
				// The key built here must match the key used on removal. An existing row is
				// updated in place; a new row is added only under the same emptiness rule as
				// FillTable.
				TreeRow treeRow = SelectionState.smo(acc.AccountLogin + ":" + assetBalance);
				if (treeRow != null)
				{
					treeRow.updateItem(treeRow.tfy);
				}
				else if (acc.AccountType != AccountType.Real || kdk || !assetBalance.IsEmpty)
				{
					SelectionState.snh(new AccountTableRow(acc, FeatureFlags.__ne4c9b87fb64783130bfcac02(), assetBalance, assetBalance.Asset));
				}
			}
		}

        public override string GetLinkingAccount()
		{
			// Returns the lookup text unless the other BrandingSettings flag is set, in which case
			// it returns null.
			if (!BrandingSettings.__ne76b939b2eb89b8363627739())
			{
				return kde.SelectedItems;
			}
			return null;
		}

        public override Account getAccount()
		{
			// Returns the account of the first selected row, or null when nothing is selected.
			ArrayList aptd = SelectionState.aptd;
			if (aptd.Count > 0)
			{
				return ((AccountTableRow)aptd[0]).gro;
			}
			return null;
		}

		private void OnImportOperationsClick(object event_sender, EventArgs e)
		{
			try
			{
				using (aml dialog = new aml())
				{
					dialog.ShowDialog();
				}
			}
			catch
			{
			}
		}

		private void OnShowFavoritesClick(object event_sender, EventArgs e)
		{
			// Acts as a toggle. Unchecking leaves favorites mode and reloads everything through
			// populate; checking enters it and fills only favorites.
			if (event_sender is ToolStripMenuItem)
			{
				if ((event_sender as ToolStripMenuItem).Checked)
				{
					(event_sender as ToolStripMenuItem).Checked = false;
					kdm = false;
					populate();
					return;
				}
				(event_sender as ToolStripMenuItem).Checked = true;
				kdm = true;
				PopulateFavorites();
			}
		}

		private void OnAddToFavoritesClick(object event_sender, EventArgs e)
		{
			// Favorites are stored as one string of entries, each followed by ';', for example
			// "A;B;".
			List<string> list = new List<string>();
			if (SelectionState.aptd.Count > 0)
			{
				foreach (AccountTableRow accountRow in SelectionState.aptd)
				{
					if (accountRow.gro != null)
					{
						list.Add(accountRow.gro.ToString());
					}
				}
				for (int i = 0; i < list.Count; i++)
				{
					// Prefixing ';' makes every entry searchable as ";X;". With "A;B;", the search
					// for ";B;" succeeds on ";A;B;", and a new account C is appended to give
					// "A;B;C;".
					if (list[i] != null && (";" + AppContext2.AppContext.CurrentUser().__ne4c9b87fb64783130bfcac02().__n5ceb4c5d938dc80220447bfb()).IndexOf(";" + list[i] + ";") == -1)
					{
						SessionSettings settings = AppContext2.AppContext.CurrentUser().__ne4c9b87fb64783130bfcac02();
						settings.__nfaabc4385958554705872f22(settings.__n5ceb4c5d938dc80220447bfb() + list[i] + ";");
					}
				}
			}
		}

		private void OnRemoveFromFavoritesClick(object event_sender, EventArgs e)
		{
			List<string> list = new List<string>();
			if (SelectionState.aptd.Count > 0)
			{
				foreach (AccountTableRow accountRow in SelectionState.aptd)
				{
					if (accountRow.gro != null)
					{
						list.Add(accountRow.gro.ToString());
					}
				}
				for (int i = 0; i < list.Count; i++)
				{
					// Removal example: ";A;B;" with ";A;" replaced by ";" gives ";B;", and
					// Substring(1) leaves "B;".
					if (list[i] != null && (";" + AppContext2.AppContext.CurrentUser().__ne4c9b87fb64783130bfcac02().__n5ceb4c5d938dc80220447bfb()).IndexOf(";" + list[i] + ";") > -1)
					{
						// Removes the whole "account;" entries from the stored string.
						AppContext2.AppContext.CurrentUser().__ne4c9b87fb64783130bfcac02().__nfaabc4385958554705872f22((";" + AppContext2.AppContext.CurrentUser().__ne4c9b87fb64783130bfcac02().__n5ceb4c5d938dc80220447bfb()).Replace(";" + list[i] + ";", ";").Substring(1));
					}
				}
				// The favorites view is refreshed only while it is the active view.
				if (kdm)
				{
					PopulateFavorites();
				}
			}
		}

		private void PopulateFavorites()
		{
			if (!AppContext2.AppContext.CurrentUser().FunctionAccess.__n3da1af5a18c5eb2093c4ca3f())
			{
				return;
			}
			SelectionState.smz();
			SelectionState.apsj = true;
			List<Account> list = GetAccounts();
			// Accounts are matched by their ToString value against the split entries, and each
			// account is added at most once because of the break.
			string[] array = AppContext2.AppContext.CurrentUser().__ne4c9b87fb64783130bfcac02().__n5ceb4c5d938dc80220447bfb().Split(new char[]
			{
				';'
			});
			List<Account> list2 = new List<Account>();
			for (int i = 0; i < list.Count; i++)
			{
				for (int j = 0; j < array.Length; j++)
				{
					if (list[i].ToString() == array[j])
					{
						list2.Add(list[i]);
						break;
					}
				}
			}
			list = list2;
			// Unlike FillTable, every balance of a favorite account is added, including empty
			// ones.
			for (int k = 0; k < list.Count; k++)
			{
				foreach (AssetBalance assetBalance in list[k].assetBalances.Values)
				{
					SelectionState.snh(new AccountTableRow(list[k], FeatureFlags.__ne4c9b87fb64783130bfcac02(), assetBalance, assetBalance.Asset));
				}
			}
			SelectionState.apsj = false;
			SelectionState.skx();
		}

		public override List<PanelAction> GetActions
		{
			get
			{
				// Returns the kdn list itself, not a copy.
				return kdn;
			}
		}
        
        protected override void OnConnectToCore()
		{
			// Both handlers are attached through the FeatureFlags cache. OnDisconnectFromCore
			// detaches the same pair.
			if (FeatureFlags != null)
			{
				FeatureFlags.FunctionAccess.__n3d81d068e3257c14fb59f8d2().__ndada38ede5311fa2fccc0225(MultiDataCache_OnAddAccountEvent);
				FeatureFlags.FunctionAccess.__n3d81d068e3257c14fb59f8d2().__n16f663d6e5851b1d82830984(MultiDataCache_OnRemoveAccountEvent);
			}
			base.OnConnectToCore();
		}

        protected override void OnDisconnectFromCore()
		{
			if (FeatureFlags != null)
			{
				FeatureFlags.FunctionAccess.__n3d81d068e3257c14fb59f8d2().__nb560590a306682cb6b669c77(MultiDataCache_OnAddAccountEvent);
				FeatureFlags.FunctionAccess.__n3d81d068e3257c14fb59f8d2().__na116e4561e64bfd7a541687b(MultiDataCache_OnRemoveAccountEvent);
			}
			base.OnDisconnectFromCore();
		}

        public override void preparePopup()
        {
            try
			{
				base.preparePopup();
				ToolStripMenuItem menuCommandById = GetMenuCommandById("panel.accounts.menu.ImportAccountOperations");
				// The import item is shown only with FUNCTION_FUNDING access, and the separator
				// kda is shown only with FUNCTION_USERSADMIN. Any exception here is dropped,
				// leaving the menu as the base prepared it.
				menuCommandById.Visible = FeatureFlags.FunctionAccess.DCache.__n7022926e06a0f9862871e01d().isAllowedForMyUser("FUNCTION_FUNDING");
				menuCommandById.Enabled = true;
				kda.Visible = FeatureFlags.FunctionAccess.__n83c54a18d2cbbdeeab854ca9("FUNCTION_USERSADMIN");
			}
			catch
			{
			}
		}

        private void CreateToolbar()
		{
			// The 27-pixel top panel holds an auto-hide strip with the account lookup and four
			// action buttons. Its visibility follows the flag and is also stored in ahlu.
			kdc = new Panel();
			kdc.Dock = DockStyle.Top;
			kdc.Height = 27;
			Controls.Add(kdc);
			kdd = new AutoHideToolstrip();
			kdd.Dock = DockStyle.Fill;
			kdd.xhp = 4;
			kdc.Controls.Add(kdd);
			kde = new AdvancedAccountLookup();
			kde.Margin = Padding.Empty;
			kde.Width = 150;
			kde.SelectedItemsChanged += OnAccountFilterChanged;
			kde.pyy = true;
			kde.pyz = true;
			kde.pzb = true;
			kdd.aqap.Add(kde);
			kdf = CreateToolbarButton("panel.accounts.menu.OrderEntry");
			kdf.Click += OnOrderEntryClick;
			kdd.aqap.Add(kdf);
			kdg = CreateToolbarButton("panel.accounts.menu.Withdrawal");
			kdg.Click += OnWithdrawalClick;
			kdd.aqap.Add(kdg);
			kdh = CreateToolbarButton("panel.accounts.menu.Transfer");
			kdh.Click += OnTransferClick;
			kdd.aqap.Add(kdh);
			kdi = CreateToolbarButton("panel.accounts.menu.Reports");
			kdi.Click += OnReportsClick;
			kdd.aqap.Add(kdi);
			ahlu = (kdc.Visible = BrandingSettings.__n2ae09ab3596a3c2e706aa2a1());
			// All four buttons start disabled until a single row is selected.
			EnableAccountButtons(false);
		}
        
        private AdvancedButton CreateToolbarButton(string localizationKey)
		{
			// Gives all toolbar buttons the same style, with 20 pixels of left padding and a
			// minimum height of 21.
			return new AdvancedButton
			{
				Text = Localizer.__n8d65d341c7c2363f50df522e(localizationKey),
				AutoSize = true,
				TextAlign = ContentAlignment.MiddleRight,
				MinimumSize = new Size(0, 21),
				Padding = new Padding(20, 0, 0, 0),
				AdvancedButtonStyle = AdvancedButtonStyle.XP
			};
		}
        
        private void EnableAccountButtons(bool oneAccountSelected)
		{
			// The chained assignments give all four buttons, kdg, kdi, kdh and kdf, the same
			// enabled state.
			bool enabled = kdg.Enabled = (kdi.Enabled = oneAccountSelected);
			bool enabled2 = kdh.Enabled = enabled;
			kdf.Enabled = enabled2;
		}

		public void OnReportsClick(object sender, EventArgs evargs)
		{
			OpenReports();
		}

		private void OpenReports()
		{
			ArrayList aptd = SelectionState.aptd;
			if (aptd == null || aptd.Count == 0)
			{
				return;
			}
			// Selected account names are joined with commas and the trailing comma is trimmed. For
			// example, rows A and B give "A,B".
			string text = "";
			foreach (AccountTableRow accountRow in aptd)
			{
				text = text + accountRow.gro.ToString() + ",";
			}
			if (text.Length > 0)
			{
				text = text.Substring(0, text.Length - 1);
			}
			// Under the flag a new report is opened; otherwise only an allowed report is offered
			// for the same account list.
			if (BrandingSettings.__n2ae09ab3596a3c2e706aa2a1())
			{
				ReportPanel.OpenNewReport(text);
				return;
			}
			ReportPanel.OpenAllowedReport(null, text);
		}

		public void OnPlaceholderClick(object sender, EventArgs evargs)
		{
			PlaceholderAction();
		}
        
        private void PlaceholderAction()
		{
		}

		public void OnChatClick(object sender, EventArgs evArgs)
		{
			// Chat opens only when all three of FUNCTION_CHAT, TERMINAL_HTML and
			// FUNCTION_CHATANADMIN are granted.
			if (!CoreApp.FunctionAccess.__n83c54a18d2cbbdeeab854ca9("FUNCTION_CHAT") || !AppContext2.AppContext.CurrentUser().FunctionAccess.__n83c54a18d2cbbdeeab854ca9("TERMINAL_HTML") || !AppContext2.AppContext.CurrentUser().FunctionAccess.__n83c54a18d2cbbdeeab854ca9("FUNCTION_CHATANADMIN"))
			{
				return;
			}
			User user = this.GetSelectedUser();
			if (user != null)
			{
				XmppChatPanel.ShowMessagesPanel(__n8ada4be2cc5fee9fc092d28e.__n4dd5c56270961969256e971b(user.Pin));
			}
		}

		private User GetSelectedUser()
		{
			// Returns the first non-null AccountUser among the selected rows, or null when none
			// has one.
			IEnumerator enumerator = SelectionState.aptd.GetEnumerator();
			while (enumerator.MoveNext())
			{
				User accountUser = (enumerator.Current as AccountTableRow).AccountUser;
				if (accountUser != null)
				{
					return accountUser;
				}
			}
			return null;
		}

		public void OnShowAccountInfo(object event_sender, EventArgs e)
		{
			if (SelectionState.aptd.Count > 0)
			{
				AccountTableRow accountRow = SelectionState.aptd[0] as AccountTableRow;
				// Uses only the first selected row's account name.
				ClosePositionsForm.ShowCloseDialog(false, null, null, accountRow.gro.ToString());
			}
		}

		private void OnAccountFilterChanged(string s)
		{
			// The lookup text is parsed with argument 1 and applied to the table. When the result
			// leaves no row selected, the lookup text itself is linked out.
			List<__n43fafa32fcbddcfcad8b864c> list = ParseAccountFilter(kde.SelectedItems, 1);
			SelectionState.sno(list, false, true);
			if (SelectionState.aptd.Count == 0)
			{
				AccountLinking_Out(kde.SelectedItems);
			}
		}

		public void OnOrderEntryClick(object sender, EventArgs evArgs)
		{
			// The order ticket opens only with FUNCTION_TRADING access.
			if (CoreApp.FunctionAccess.__n83c54a18d2cbbdeeab854ca9("FUNCTION_TRADING"))
			{
				showOrder(sender, evArgs);
			}
		}

		public void OnOpenBbxPanelClick(object sender, EventArgs evArgs)
		{
			ApplicationPanel panel = WorkspaceRegistry.Current2.aoyf.mcu(typeof(AdvancedChartPanel2));
			if (panel != null)
			{
				panel.ckr();
			}
		}

		private void OnTransferClick(object sender, EventArgs e)
		{
			Account account = null;
			// An account is passed only when exactly one row is in apte; otherwise the transfer
			// screen opens with null.
			if (SelectionState.apte.Count == 1)
			{
				account = (SelectionState.apte[0].tfy as AccountTableRow).gro;
			}
			TransferScreen.OpenTransferScreen(account);
		}

		private void OnWithdrawalClick(object sender, EventArgs e)
		{
			if (__n0bf6d335e1f3f8dfaf516803.__n74047e1fe6366884c3d84693() != null)
			{
				// A value containing "http" is opened in the browser panel. Any other non-null
				// value opens the withdrawal form, passing the account and balance of a single row
				// when exactly one row is in apte.
				if (!__n0bf6d335e1f3f8dfaf516803.__n74047e1fe6366884c3d84693().Contains("http"))
				{
					Account account = null;
					AssetBalance assetBalance = null;
					if (SelectionState.apte.Count == 1)
					{
						AccountTableRow accountRow = SelectionState.apte[0].tfy as AccountTableRow;
						account = accountRow.gro;
						assetBalance = accountRow.grp;
					}
					WithdrawalForm.Show(account, assetBalance);
					return;
				}
				BrowserPanel.OpenUrl(__n0bf6d335e1f3f8dfaf516803.__n74047e1fe6366884c3d84693());
			}
		}

		/// <summary>
		/// Does the same as PopulateInBackground, but on the calling thread.
		/// </summary>
		private void PopulateSafe()
		{
			try
			{
				PopulateCore();
			}
			catch (Exception ex)
			{
				Utils.__n78510eb8c502b5d74fec6973(ex, "AccountsPanel::Populate");
			}
		}
	}
}
