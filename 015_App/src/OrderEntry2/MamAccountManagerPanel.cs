/*
 * Shows a group of MAM member accounts in a QuickTable, links each member to the session account
 * with the same login, and works out each member's margin and validation errors for the group's
 * pending order. Assigning AccountGroup rebuilds the rows through RefreshAccounts. Group changes,
 * cell edits and account operations from the session data cache only set needsRefresh.
 * RecalculateMargin uses that flag to decide whether margin numbers are fetched again; it also
 * recolours cells, counts errors and updates the warning links. BindWarningControls must supply
 * the warning controls before any warning can show, and DetachHandlers removes the subscriptions
 * made by the constructor, the setter and the binding.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using AccountSelection;
using App.Panels;
// The panel that hosts the MAM accounts table: an application panel (its table is bound to it).
using MamManagerPanel = App.Panels.ApplicationPanelBase;
using Charting;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using Instruments2;
using QuickTableControls;
using TableRow = QuickTableControls.TableRow;

using AccountGroup = OrderTypes.AccountGroup;
using Condition2 = OrderTypes.Condition;
using MarginParameters = Core2.MarginParameters;
using static Core2.MarginCalculations;
namespace OrderEntry2
{
	/// <summary>
	/// Rows carry MamAccountItem objects, and the per-account figures and flags (IsActive,
	/// HasError, MarginRequirement and others) live on each item's AccountItem, not in the table.
	/// </summary>
	public class MamAccountManagerPanel : UserControl, IThemeable
	{
		#region Variables, Events и т.д.
		/// <summary>
		/// Created once in the constructor and never replaced, so the null checks on it elsewhere
		/// only matter during construction.
		/// </summary>
		private QuickTable	tableView;

		public 	QuickTable 	TableView
		{
			get
			{
				return this.tableView;
			}
		}

		/// <summary>
		/// The group whose Accounts become the table rows; the margin pass reads its Instrument,
		/// OrderType, OperationType, Quantity and price.
		/// </summary>
		private AccountGroup	accountGroup;

		public AccountGroup AccountGroup
		{
			get { return accountGroup; }
			// The old group is unsubscribed before the swap so it stops flagging this panel. Rows
			// are rebuilt for the new value, or the table is emptied when it is null, before the
			// new group is subscribed.
			set
			{
				if(accountGroup != null)
				{
					accountGroup.Changed -= new Action(ToUpdateAccounts);
				}
				accountGroup = value;
				RefreshAccounts();
				if(accountGroup != null)
				{
					accountGroup.Changed += new Action(ToUpdateAccounts);
				}
			}
		}

		/// <summary>
		/// Runs on the group's Changed event and only defers the work: the next RecalculateMargin
		/// fetches the margin figures again.
		/// </summary>
		private void ToUpdateAccounts()
		{
			needsRefresh = true;
		}

		/// <summary>
		/// Both accessors go to infoPresenter, which the constructor creates, so they work only
		/// after construction.
		/// </summary>
		public 	Trading.Orders.IInstrument	SelectedInstrument
		{
			get { return ((IInstrumentView)infoPresenter).Instrument; }
			set { infoPresenter.TryApplyInstrument(value); }
		}

		/// <summary>
		/// True, чтоб при следующем пересчете заново рассчитать маржу по счетам в таблице.
		/// </summary>
		private 	bool 			        needsRefresh;

		/// <summary>
		/// The panel the table is bound to in the constructor; DetachHandlers clears it.
		/// </summary>
		private 	MamManagerPanel 	    parentPanel;
		private 	Image 			        removeIcon;
		private 	Image 			        removeHoverIcon;
		private 	InfoPresenter 	        infoPresenter;
		private 	Panel 			        warningPanel;
		private 	AdvancedLabel 	        warningLabel;
		private 	AdvancedButton 	viewLink;
		private 	AdvancedButton 	prevLink;
		private 	AdvancedButton 	nextLink;
		private 	AdvancedButton 	excludeLink;
		/// <summary>
		/// Set when rows, the filter or a checkbox change. RecalculateMargin clears it after
		/// recomputing the currency columns in SetUsdAndSingleColumn.
		/// </summary>
		private 	bool 			        accountsChanged;
		/// <summary>
		/// Filter for cache account operations. It holds every defined enum value, so only a raw
		/// value outside the enum is dropped.
		/// </summary>
		private readonly HashSet<AccountOperationType> operationTypes;

		/// <summary>The MAM manager control this table sits in (none when it is shown on its own, as in the confirmation form).</summary>
		private MamManagerControl HostManager()
		{
			// Walks up the parent chain and returns the nearest match, or null when the panel is
			// not yet parented.
			for (Control c = Parent; c != null; c = c.Parent)
			{
				if (c is MamManagerControl manager)
					return manager;
			}
			return null;
		}

		/// <summary>
		/// The order matters here. InitializeComponent creates accountTablePanel and infoPanel,
		/// which are used below. ApplyColumnLayout needs tableView to exist. ThemeChanged calls
		/// into infoPresenter, so it must run after the presenter is created.
		/// </summary>
		public MamAccountManagerPanel( MamManagerPanel parentPanel )
		{
			// Every kind of account operation (trading, deposit, withdrawal, brokerage ...) moves
			// the account's funds, so each one makes the group's margins due for a recalculation
			// (this version's operation kinds are the money operations, not record changes).
			operationTypes = new HashSet<AccountOperationType>((AccountOperationType[])Enum.GetValues(typeof(AccountOperationType)));

			InitializeComponent();
			this.parentPanel				= parentPanel;

			infoPanel.Visible       = false;

			this.tableView				= new QuickTable();

			// A blank MamAccountItem serves as the template for binding the table to parentPanel.
			this.tableView.BindTable(new MamAccountItem(), this.parentPanel);
			// The table finds its form through its parents (QuickTable keeps no owner form).
			this.tableView.UseFastRow  = true;
			ApplyColumnLayout();
			this.tableView.AfterEditItem += new QuickTable.AfterEditHandler( OnCellValueChanged );

			this.accountTablePanel.Controls.Add( this.tableView );

			this.tableView.Dock		= DockStyle.Fill;
			this.tableView.BringToFront();
			// Totals are computed once on the still-empty table so the totals row starts from
			// zero.
			this.tableView.UpdateAggregates();

			this.tableView.TablePainted += new PaintEventHandler( tableView_TablePainted );
			this.tableView.MouseMove += tableView_MouseMove;
			this.tableView.MouseClick += tableView_MouseClick;
			this.tableView.FilterUpdated += ToDoAfterTableUpdated;

			// The session cache keeps a reference to this handler until DetachHandlers removes it.
			UserSession.Current.DCache.AccountOperation += TradeCacheObject_OnAccountChanged;
			infoPresenter = new InfoPresenter(this);

			ThemeChanged();
		}

		// Показываем покупаемость по клику в ячейку
		private void tableView_MouseClick(object sender, MouseEventArgs e)
		{
			// Hit-testing uses the bounds the presenter last received in tableView_TablePainted.
			if (infoPresenter.Contains(e.X, e.Y))
			{
				infoPresenter.SetToolTipVisible(true);
			}
		}

		private void tableView_MouseMove(object sender, MouseEventArgs e)
		{
			((IInstrumentView)infoPresenter).MouseMove(e.X, e.Y);
		}

		/// <summary>
		/// Pins the presenter's two rectangles to the bottom-left of the painted clip area on every
		/// paint, then draws it. Example: clip height 400 with AllowReorder on, totals off and
		/// RowHeight 20 gives an offset of 20. The wide box is 300x94 at y = 400-94-20 = 286, and
		/// the small one is 92x24 at y = 400-24-20 = 356.
		/// </summary>
		private void tableView_TablePainted( object sender, PaintEventArgs e )
		{
			QuickTable qt = sender as QuickTable;
			if( qt == null ) return;

			Graphics g = e.Graphics;
			int height = e.ClipRectangle.Height;
			int _toolTipOffset = 0;

			// The offset is one row height only when reordering is allowed and no totals row is
			// shown; otherwise it stays 0.
			if( (qt.AllowReorder) && !(qt.ShowTotals) )
			{
				_toolTipOffset = qt.RowHeight;
			}

			Rectangle rw = new Rectangle( 0, height - ( 100 - 6 ) - _toolTipOffset, 300, 100 - 6 );
			Rectangle rh = new Rectangle( 0, height - 24 - _toolTipOffset, 92, 24 );
			infoPresenter.SetBounds( rh, rw );
			((IInstrumentView)infoPresenter).Draw( g );
		}

		// Подбор ширины и скрытие ненужных столбцов для mam account manager
		public void ApplyColumnLayout()
		{
			if(this.tableView != null)
			{
				this.tableView.AllowColumnReorder = true;
				this.tableView.IsPureSorting      = true;
				this.tableView.ClickToColumn      = true;
				this.tableView.AllowReorder       = true;
				this.tableView.CalcMinRowWidth    = false;

				// Сначала делаем так, чтобы все анализировались при подборе ширины.
				for(int i = 1; i < 11; i++)
				{
					if(i != 9)
					{
						tableView.tableColumns[i].CalcBestColumnWidth  = true;
						tableView.tableColumns[i].TotalType = TotalAggregation.None;
					}
				}
				tableView.tableColumns[0].Width = 50;
				tableView.tableColumns[2].Hidden  = true;
				tableView.tableColumns[3].Visible = false;
				tableView.tableColumns[12].Visible = false;
				tableView.tableColumns[13].Visible = false;
				tableView.tableColumns[19].Visible = false;

				// Column 15 moves to display position 20 and column 19 to position 15. SortColumns
				// then applies the new order, and CollectUpdateColumns runs after all layout
				// changes.
				tableView.tableColumns[15].DisplayIndex = 20;
				tableView.tableColumns[19].DisplayIndex	= 15;

				tableView.SortColumns();
				tableView.CollectUpdateColumns();
			}
		}

		// Отписываемся от событий
		public void DetachHandlers()
		{
			((IInstrumentView)infoPresenter).Dispose();
			// The link handlers are removed only when the links were bound through
			// BindWarningControls.
			UserSession.Current.DCache.AccountOperation -= TradeCacheObject_OnAccountChanged;
			if(viewLink != null && nextLink != null)
			{
				viewLink.Click -= buttonView_Click;
				excludeLink.Click			-= btnLinkExclude_Click;
				nextLink.Click		-= buttonView_Click;
				prevLink.Click -= buttonView_Click;
			}

			// The group is released by writing the field directly, not through the setter, so the
			// rows are not reset here.
			parentPanel = null;
			if (accountGroup != null)
			{
				accountGroup.Changed -= new Action(ToUpdateAccounts);
			}
			accountGroup = null;
		}

		//локализация
		public void Localize2()
		{
			((IInstrumentView)infoPresenter).Localize();
		}

		// Смена темы
		public void ThemeChanged()
		{
			// Icons are reloaded on every theme change. Existing rows with a styled cell in column
			// 6 get the new images, and rows styled later take them from these fields.
			removeIcon = AppContext2.Instance.ThemeColors.GetBitmap("common_icons.16x16_icon_remove_default.png", false);
			removeHoverIcon   = AppContext2.Instance.ThemeColors.GetBitmap("common_icons.16x16_icon_remove_hover.png", false);
			if(this.tableView != null)
			{
				this.tableView.ThemeChanged();
				foreach (TableRow row in this.tableView.Rows)
				{
					// Rows with no item or no style on that cell are skipped; unlinked members,
					// for instance, get no styles from SetRowReadableSettings.
					if (row.Item != null && row.Cells[6, true].Style != null)
					{
						row.Cells[6, true].Style.Image = removeIcon;
						row.Cells[6, true].Style.HoverImage = removeHoverIcon;
					}
				}
			}
			this.BackColor				= AppContext2.Instance.ThemeColors.Colors.Window_BackgroundColor;
			accountTablePanel.BackColor	= this.BackColor;

			if(this.tableView != null)
			{
				this.tableView.ThemeChanged();
			}

			((IInstrumentView)infoPresenter).ThemeChanged();
		}

		//обновление
		public void RefreshAccounts()
		{
			// Any exception is logged and needsRefresh is still set, so the next margin pass runs
			// even after a failed rebuild.
			try
			{
				if( accountGroup == null)
				{
					this.tableView.ResetRows();
					this.tableView.UpdateAggregates();
					return;
				}

				AccountGroup Mgr = accountGroup;
				// Session accounts keyed by login. A member whose login is missing gets
				// SetAccount(null), becomes unlinked, and RefreshRow then makes it inactive.
				Dictionary <string,Account> accs =  UserSession.Current.GetAccounts();
				this.tableView.ResetRows();
				// Each member is linked to the session's account of its login; linking loads the
				// member's fee terms from the user's own bindings (SetAccount), as this version
				// keeps no fee allocations per main account to hand over.
				for( int i = 0; i < Mgr.Accounts.Count; i++ )
				{
					Mgr.Accounts[ i ].SetAccount(accs.ContainsKey(Mgr.Accounts[i].AccountLogin)?accs[Mgr.Accounts[i].AccountLogin]:null);
					MamAccountItem item_acc_member = new MamAccountItem( Mgr.Accounts[ i ], Charting.AppContext.Instance.GetSettings() );
					RefreshRow(item_acc_member);
				}

				// The group is recalculated once after all rows exist. accountsChanged makes the
				// next margin pass redo the currency columns.
				accountGroup.Recalculate(true);
				accountsChanged = true;
			}
			catch(Exception ex)
			{
				Utils.LogException(ex);
			}

			needsRefresh = true;
		}

		/// <summary>
		/// Gets the item's row through GetOrCreateRow, then colours and styles it. Null table, item
		/// or AccountItem returns at once, but needsRefresh is still set.
		/// </summary>
		public void RefreshRow(MamAccountItem accountMember)
		{
			try
			{
				if(this.tableView == null || accountMember == null || accountMember.AccountItem == null)
					return;
				// Исключенные из РС
				if (accountMember.AccountItem.LinkedAccount == null)
					accountMember.AccountItem.IsActive = false;

				TableRow row = this.tableView.GetOrCreateRow(accountMember);
				// InitRowColorSettings reads accountMember.Row, so it must come after
				// GetOrCreateRow.
				InitRowColorSettings(accountMember);
				SetRowReadableSettings (row);

				if(accountMember.AccountItem.LinkedAccount == null)
				{
					// For an unlinked member the checkbox cell is explicitly enabled.
					row.Cells[0, true].IsEnabled = true;
				}
			}
			catch(Exception ex)
			{
				Utils.LogException(ex);
			}

			needsRefresh  = true;
		}

		/// <summary>
		/// Установка начального цвета для строки, в зависимости от Enebled (например, чтоб серым было, если счет исключен из фильтра)
		/// </summary>
		private void InitRowColorSettings(MamAccountItem accountMember)
		{
			try
			{
				if ( accountMember == null || accountMember.AccountItem == null || accountMember.Row == null)
					return;

				TableRow row = accountMember.Row;

				// Inactive members, including every unlinked one, get the theme's disabled fore
				// colour; the others get the normal table colour.
				if (!accountMember.AccountItem.IsActive)
				{
					row.ForeColor = AppContext2.Instance.ThemeColors.Colors.MamAccountMrg_QuickTableRow_Disabled_ForeColor;
				}
				else
				{
					row.ForeColor = AppContext2.Instance.ThemeColors.Colors.TableForeColor;
				}
			}
			catch(Exception ex)
			{
				Utils.LogException(ex);
			}
		}

		// Устанавливаем свойства ячеек для читабельности кода
		private void SetRowReadableSettings(TableRow row)
		{
			try
			{
				// Unlinked members return here and keep the table's default cell styles.
				if (this.tableView == null || row == null || !(row.Item is MamAccountItem))
					return;
				MamAccountItem accountMember = (MamAccountItem)row.Item;
				if (accountMember == null || accountMember.AccountItem == null || accountMember.AccountItem.LinkedAccount == null)
					return;
				// Only columns 0, 5 and 15 get a style; every other cell is left as it is.
				for(int i = 0; i < tableView.tableColumns.Count; i++ )
				{
					CellStyle el = null;
					bool custom = true;
					switch (i)
					{
						case 0: // Checkbox
							el = new CellStyle();
							el.Kind = 4;
							break;
						// Quantity editor: 0.01 to 1000 in steps of 0.01, shown with two decimals.
						case 5: // Количество
							el = new CellStyle();
							el.Kind = 1;
							el.Maximum = 1000.0M;
							el.Minimum = 0.01M;
							el.DecimalPlaces = 2;
							el.Increment = 0.01M;
							break;
						case 15:
							el = new CellStyle();
							el.Kind = 174;
							el.Image = removeIcon;
							el.HoverImage = removeHoverIcon;
							break;
					}

					if (el != null) {
						// With custom left true, each styled cell is set to IsEnabled = false.
						row.Cells[i, true].IsEnabled = (!custom);
						row.Cells[i, true].Style = el;
					}
				}
			}
			catch(Exception ex)
			{
				Utils.LogException(ex);
			}
		}

		/// <summary>
		/// Margin figures are fetched only when needsRefresh is set, while validation and colouring
		/// run on every call. needsRefresh is cleared only at the end, so an exception earlier
		/// leaves it set and the next call tries again.
		/// </summary>
		public void RecalculateMargin()
		{
			try
			{
				if (tableView == null || accountGroup == null || accountGroup.Instrument == null)
					return;

				// The counters are reset so they describe only this pass.
				accountGroup.ErrorCount = 0;
				accountGroup.ActiveCount = 0;
				accountGroup.HasTypeMismatch = false;
				// The first linked row with an account sets the reference account type that every
				// later row is compared against.
				bool wasActiveUsd = false;
				bool referenceTypeSet = false;
				for(int i = 0; i < tableView.Rows.Count; i++ )
				{
					TableRow row = tableView.Rows[i];
					if (row.Item is MamAccountItem)
					{
						MamAccountItem accountMember = (MamAccountItem)row.Item;
						if (accountMember.AccountItem != null)
						{
							// раскрашиваем строки, если включены в РС
							InitRowColorSettings(accountMember);
							row.NeedsRefresh = true;
							if (accountMember.AccountItem.LinkedAccount != null) // если не исключен
							{
								#region Аккаунт связан с реальным счетом, поэтому расчет возможен
								Account account = accountMember.AccountItem.LinkedAccount;
								if (needsRefresh)
								{
									// When the order type is 10031 a last quote is required. Other
									// order types go ahead with bid and ask at 0 when no quote
									// exists.
									if (account != null && account.DataCache != null && ((accountGroup.Instrument.LastQuote != null) || (accountGroup.OrderType != 10031)))
									{
										decimal ask = accountGroup.Instrument.LastQuote != null ? (decimal)Utils.Round(accountGroup.Instrument.LastQuote.AskSpread(account, accountGroup.Instrument, true), 0d) : 0;
										decimal bid = accountGroup.Instrument.LastQuote != null ? (decimal)Utils.Round(accountGroup.Instrument.LastQuote.BidSpread(account, accountGroup.Instrument, true), 0d) : 0;

										// The group's nominal cost goes in as the last price,
										// while the member's own quantity goes in as the quantity.
										// Operation type 10000 is passed as the buy flag, and a
										// missing price becomes 0.
										double cost = (double)CalculateNominalCost(accountGroup.OrderType, accountGroup.OperationType == 10000, bid, ask, (decimal)accountGroup.Quantity, (decimal)(accountGroup.GetPrice() ?? 0d));
										MarginParameters l = new MarginParameters();
										l.SetAccount(account);
										l.SetInstrument(accountGroup.Instrument);
										l.SetQuantity(accountMember.AccountItem.GetQuantity());
										l.SetSide(accountGroup.OperationType);
										l.SetLastPrice(cost);
										l.SetPriceType(accountGroup.OrderType);
										l.SetDealPrice((double?)accountGroup.GetPrice());
										l.SetTradeState(accountGroup.TradeState);
										// One parameter set is sent per account, in ServerCalc
										// mode.
										Core2.MarginResult calc = account.DataCache?.CalculateMargin(new List<MarginParameters>() { l }, Core2.MarginCalcMode.ServerCalc);
										Core2.MarginItem del = calc.GetMarginItem(accountGroup.OperationType);
										double finInst = calc.GetFundsAfterTrade(accountGroup.OperationType);
										// Example: available margin 1000 and funds after trade 700
										// give an impact of 300. Without a balance, the previous
										// ImpactOnPortfolio is kept.
										double diff = accountMember.AccountItem.Balance != null ? accountMember.AccountItem.Balance.AvailableMargin - finInst : accountMember.AccountItem.ImpactOnPortfolio;
										// Results are stored only when the enabling cost is
										// non-zero; otherwise the previous figures stay.
										if (del.CostForEnabling != 0d)
										{
											accountMember.AccountItem.MarginRequirement = del.CostForEnabling;
											accountMember.AccountItem.MarginReleased = del.CostForDisabling;

											accountMember.AccountItem.AfterTradeFunds = finInst;
											accountMember.AccountItem.ImpactOnPortfolio  = diff;
										}
									}
									else
									{
										// No data cache or a missing required quote zeroes all
										// four figures.
										accountMember.AccountItem.MarginRequirement   = 0;
										accountMember.AccountItem.MarginReleased   = 0;
										accountMember.AccountItem.ImpactOnPortfolio  = 0;
										accountMember.AccountItem.AfterTradeFunds = 0;
									}
								}
								#endregion

								#region Проверка полей на корректность
								// HasError is reset each pass. errorMessageTooltip keeps the last
								// failed check, and the checks run in the order margin (cell 11),
								// after-trade funds (14), quantity (1), then account type (4).
								accountMember.AccountItem.HasError = false;
								string errorMessageTooltip = null;
								if (accountMember.AccountItem.IsActive)
								{
									// The margin and funds checks are skipped when
									// FUNCTION_DO_NOT_MARGIN is allowed for the account. The
									// quantity check applies to every active row.
									bool checkDenyModule = !UserSession.Current.IsFunctionAllowed("FUNCTION_DO_NOT_MARGIN", account);
									accountGroup.ActiveCount++;
									if (checkDenyModule == true && accountMember.AccountItem.Balance != null && accountMember.AccountItem.MarginRequirement > accountMember.AccountItem.Balance.AvailableMargin)
									{
										row.Cells[11, true].FillColor = AppContext2.Instance.ThemeColors.Colors.TableValueRedBackColor;
										accountMember.AccountItem.HasError = true;
										errorMessageTooltip = "panel.MamAccountMrg.Warning.Not enough margin";
									}
									else
									{
										// A passing check takes the checkbox cell's fill colour,
										// which serves as the row's default.
										row.Cells[11, true].FillColor = row.Cells[0, true].FillColor;
									}
									if (checkDenyModule && accountMember.AccountItem.AfterTradeFunds < 0)
									{
										row.Cells[14, true].FillColor = AppContext2.Instance.ThemeColors.Colors.TableValueRedBackColor;
										accountMember.AccountItem.HasError = true;
										errorMessageTooltip = "panel.MamAccountMrg.Warning.AfterTradeFunds<0";
									}
									else
									{
										row.Cells[14, true].FillColor = row.Cells[0, true].FillColor;
									}
									if (accountMember.AccountItem.GetQuantity() <= 0)       // Неверное количество
									{
										row.Cells[1, true].FillColor = AppContext2.Instance.ThemeColors.Colors.TableValueRedBackColor;
										accountMember.AccountItem.HasError = true;
										errorMessageTooltip = "panel.MamAccountMrg.Warning.Wrong quantity";
									}
									else
									{
										row.Cells[1, true].FillColor = row.Cells[0, true].FillColor;
									}
								}
								// The type check does not depend on IsActive, so inactive linked
								// rows are compared too.
								if (account != null)
								{
									// Each account's type is compared with the type of the first
									// linked account. Any row whose multi-asset status differs from it
									// is marked as a type mismatch (the other version split the
									// exchange (MMVB) accounts off here; this version's accounts
									// split into multi-asset and single-currency ones).
									if (!referenceTypeSet)
									{
										// Example: the first row is multi-asset and a later row is
										// single-currency, so only the later row is flagged. The
										// reference row itself is never flagged.
										wasActiveUsd = (account.AccountType == AccountType.MultiAsset);
										referenceTypeSet = true;
									}
									else
									{
										bool currentActiveUsd = (account.AccountType == AccountType.MultiAsset);
										if (wasActiveUsd != currentActiveUsd)
										{
											row.Cells[4, true].FillColor = AppContext2.Instance.ThemeColors.Colors.TableValueRedBackColor;
											accountGroup.HasTypeMismatch = true;
											accountMember.AccountItem.HasError = true;
											errorMessageTooltip = "panel.MamAccountMrg.Warning.Wrong account type";
										}
									}
								}
								#endregion
								// ErrorCount counts rows, not failed checks, and ErrorText holds
								// the translated text of the last failed check.
								if (accountMember.AccountItem.HasError)
								{
									accountGroup.ErrorCount++;
									accountMember.AccountItem.ErrorText = Localization2.Translate(errorMessageTooltip);
								}
								else
								{
									// Error-free rows have all four highlight cells reset.
									row.Cells[1, true].FillColor = row.Cells[0, true].FillColor;
									row.Cells[4, true].FillColor = row.Cells[0, true].FillColor;
									row.Cells[11, true].FillColor = row.Cells[0, true].FillColor;
									row.Cells[14, true].FillColor = row.Cells[0, true].FillColor;
									accountMember.AccountItem.ErrorText = null;
								}
							}
						}
					}
				}

				for(int i = 0; i < tableView.Rows.Count; i++)
				{
					// Every row's checkbox is enabled only when a type mismatch was found,
					// replacing any earlier setting from RefreshRow.
					tableView.Rows[i].Cells[0, true].IsEnabled = accountGroup.HasTypeMismatch;
				}

				// The warning panel reads ErrorCount, so it must run after the loop.
				CalcWarningPanelText();
				needsRefresh = false;
				tableView.UpdateAggregates();

				if (accountsChanged)
				{
					accountsChanged = false;
					SetUsdAndSingleColumn();
				}

				// ProcessUpdates repaints the rows marked NeedsRefresh above.
				this.tableView.ProcessUpdates();
			}
			catch(Exception ex)
			{
				Utils.LogException(ex);
			}
		}

		/// <summary>
		/// Uses only visible, active rows. If all their balances share one asset, IsBaseCurrency is
		/// true and that asset is the common one. At the first differing asset it becomes false and
		/// the common asset becomes the cache's base asset. Example: USD, USD gives true and USD;
		/// USD, EUR gives false and the base asset.
		/// </summary>
		private void SetUsdAndSingleColumn()
		{
			bool useAccountCurrency = true; // if all accounts currencies are equal
			Asset commonAccountCurrency = null;
			MamAccountItem gridSelectedAccount = tableView.CurrentItem as MamAccountItem;

			List<MamAccountItem> visibleMamAccounts = tableView.Rows
				.Where(row => row.Visible)
				.Select(row => row.Item as MamAccountItem)
				.Where(item => item?.AccountItem.IsActive == true)
				.ToList();

			foreach (MamAccountItem visibleItem in visibleMamAccounts)
			{
				if (useAccountCurrency)
				{
					// A first balance with a null asset leaves the reference null, so the next
					// row's asset becomes the reference.
					if (commonAccountCurrency == null)
					{
						commonAccountCurrency = visibleItem.AccountItem.Balance?.Asset;
					}
					else if (commonAccountCurrency != visibleItem.AccountItem.Balance?.Asset)
					{
						useAccountCurrency = false;
						commonAccountCurrency = UserSession.Current.DCache.GetBaseAsset();
					}
				}
			}
			// save to singular columns
			visibleMamAccounts.ForEach(visibleItem =>
			{
				// With no visible active rows, the flag stays true and the common currency stays
				// null.
				visibleItem.IsBaseCurrency = useAccountCurrency;
			});

			// save last selected item state
			if (gridSelectedAccount != null)
			{
				// Only the table's current item gets SingleCurrency; the other rows get only
				// IsBaseCurrency.
				gridSelectedAccount.SingleCurrency = commonAccountCurrency;
				gridSelectedAccount.IsBaseCurrency = useAccountCurrency;
			}
		}

		//отрисовка и расчет ошибок на панели Ошибки
		private void CalcWarningPanelText()
		{
			try
			{
				// Returns quietly until BindWarningControls has supplied the controls.
				if (accountGroup == null || warningPanel == null || warningLabel == null )
					return;
				if (warningLabel.InvokeRequired)
				{
					// Off the UI thread, the same method is queued on the label's thread and this
					// call returns without waiting.
					warningLabel.BeginInvoke(new MethodInvoker(CalcWarningPanelText));
					return;
				}

				if(accountGroup.ErrorCount > 0)
				{
					warningPanel.Visible = true;
					// The manager control that holds this table (the host panel's content) lays itself out again.
					HostManager()?.PerformLayout();
					// One error shows only the view link; two or more show previous and next
					// instead.
					prevLink.Visible = nextLink.Visible = accountGroup.ErrorCount > 1;
					viewLink.Visible = !prevLink.Visible;
				}
				else
				{
					warningPanel.Visible = false;
				}
			}
			catch(Exception ex)
			{
				Utils.LogException(ex);
			}
		}

		/// <summary>
		/// A filter change can change which rows are visible, so the currency columns are marked
		/// stale.
		/// </summary>
		private void ToDoAfterTableUpdated(QuickTable arg1, List<Condition2> arg2, bool arg3) => accountsChanged = true;

		#endregion
		#region Обработчики событий
		// Изменять выбор в checkbox и выбор количества
		public void OnCellValueChanged(object sender, ITableItem item, int index, object value, int comboIndex)
		{
			// The early returns come before the try, so they skip the finally block.
			if(this.tableView == null)
				return;
			MamAccountItem accountMember = item as MamAccountItem;
			if(accountMember == null || accountMember.AccountItem == null)
				return;
			try
			{
				// Изменяем состояние флажка (состояние аккаунта "вкл", "выкл" в данной РС)
				switch(index)
				{
					case 0:	// flag checkbox
						if(accountMember != null)
						{
							// value is cast directly; a wrong type throws, is logged, and the
							// finally block still runs.
							accountMember.AccountItem.IsActive = (bool)value;
							accountsChanged = true;
						}
						break;
					case 5: // Изменяем количество доли
						// using this method for editing number of portfolio shares
                        accountMember.AccountItem.SetQuantity((double)value);
						break;
				}
			}
			catch(Exception ex)
			{
				Utils.LogException(ex);
			}
			finally
			{
				// Whatever the edit, the row is redrawn and the group recalculated.
				// RaiseRecalculated fires only for checkbox edits.
				needsRefresh = true;
				if(accountMember.Row != null)
				{
					accountMember.Row.RefreshColumns(accountMember);
					tableView.RequestRepaint();
				}

				accountGroup.Recalculate(true);
				if(index == 0)
				{
					accountGroup.RaiseRecalculated();
				}
			}
		}

		/// <summary>
		/// Marks the next pass for margin refetch when an operation hits any linked member account,
		/// matched by AccountId. Unlinked members never match.
		/// </summary>
		private void TradeCacheObject_OnAccountChanged(TradeHistory.DataCache2 sender, AccountOperationMessage accOperMessage)
		{
			if (accountGroup == null)
				return;
			AccountOperationType opType = (AccountOperationType)accOperMessage.OperationType;
			if (!operationTypes.Contains(opType))
				return;

			if (accountGroup.Accounts.Any(acc => acc.LinkedAccount?.AccountId == accOperMessage.AccountID))
			{
				needsRefresh = true;
			}
		}
		#endregion

		#region Ошибки

		/// <summary>
		/// Shared by the view, previous and next links, with sender choosing the search range, and
		/// it selects the first erroneous row it finds. Example with 5 rows and row 2 selected:
		/// next searches 3 to 4, previous searches 1 down to 0. With no selection, next and view
		/// search the whole table, and previous searches from the last row down.
		/// </summary>
		private void buttonView_Click(object sender, EventArgs e)
		{
			try
			{
				// Определяем индекс первой строки
				int indexFirst = -1;
				MamAccountItem itemMem = null;
				if (tableView.SelectedRows.Count > 0)
				{
					itemMem = (MamAccountItem) tableView.SelectedRows[0];
				}
				if(itemMem != null)
				{
					indexFirst = tableView.Rows.IndexOf((itemMem.Row));
				}
				// Определяем индекс строки для перехода
				int indexStart = 0;
				int	indexEnd = 0;
				if(sender == nextLink)
				{
					// Next wraps to the top only when the last row is selected; otherwise it
					// searches to the end only.
					if(indexFirst == tableView.Rows.Count - 1)
					{
						indexStart = 0;
						indexEnd = indexFirst;
					}
					else
					{
						indexStart = indexFirst + 1;
						indexEnd = tableView.Rows.Count - 1;
					}
				}
				else if(sender == viewLink)
				{
					indexStart = 0;
					indexEnd = tableView.Rows.Count - 1;
				}
				else if(sender == prevLink)
				{
					if(indexFirst > 0)
					{
						indexStart = indexFirst - 1;
						indexEnd = 0;
					}
					else
					{
						indexStart = tableView.Rows.Count-1;
						indexEnd = 0;
					}
				}
				// Start at or below end means a forward search; otherwise the loop runs backward.
				if(indexStart <= indexEnd)
				{
					// The bounds are clamped so an empty or edge selection cannot index outside
					// the rows.
					if (indexEnd == tableView.Rows.Count)
						indexEnd--;
					if (indexStart < 0)
						indexStart = 0;
					for (int i = indexStart; i <= indexEnd; i++)
					{
						MamAccountItem accountMember = tableView.Rows[i].Item as MamAccountItem;
						if(accountMember != null && accountMember.AccountItem != null && accountMember.AccountItem.HasError)
						{
							tableView.ClearSelectedItems();
							tableView.SelectItem(tableView.Rows[i]);
							break;
						}
					}
				}
				else
				{
					if (indexStart == tableView.Rows.Count)
						indexStart--;
					if (indexEnd < 0)
						indexEnd = 0;
					for (int i = indexStart; i >= indexEnd; i--)
					{
						MamAccountItem accountMember = tableView.Rows[i].Item as MamAccountItem;
						if(accountMember != null && accountMember.AccountItem != null && accountMember.AccountItem.HasError)
						{
							tableView.ClearSelectedItems();
							tableView.SelectItem(tableView.Rows[i]);
							break;
						}
					}
				}
				// Выделяем и устанавливаем на него фокус
				if(tableView.SelectedTableRows.Count > 0)
				{
					tableView.ScrollToRow((tableView.SelectedTableRows[0]));
				}
				tableView.RequestRepaint();
			}
			catch(Exception ex)
			{
				Utils.LogException(ex);
			}
		}

		/// <summary>
		/// Deactivates every row with an error and marks the currency columns stale. HasError flags
		/// stay until the next RecalculateMargin, and the type check still runs on the now inactive
		/// rows.
		/// </summary>
		private void btnLinkExclude_Click(object sender, EventArgs e)
		{
			try
			{
				for(int i = 0;  i < tableView.Rows.Count; i++)
				{
					MamAccountItem accountMember = tableView.Rows[i].Item as MamAccountItem;
					if(accountMember != null && accountMember.AccountItem != null && accountMember.AccountItem.HasError)
					{
						accountMember.AccountItem.IsActive = false;
						accountMember.Row.NeedsRefresh = true;
						accountsChanged = true;
					}
				}
				tableView.ProcessUpdates();
			}
			catch(Exception ex)
			{
				Utils.LogException(ex);
			}
		}
		#endregion

		private IContainer          components = null;
		private Panel               commonPanel;
		private Panel               mainPanel;
		private Panel               accountTablePanel;
		private Controls2.HeaderPanel infoPanel;

		/// <summary>
		/// The controls belong to the host. Each call adds the click handlers again, so it is meant
		/// to be called once before DetachHandlers.
		/// </summary>
		internal void BindWarningControls(
			Panel               panelIncorrectAcc,
			AdvancedLabel       labWarning,
			AdvancedButton      linkView,
			AdvancedButton      linkPrev,
			AdvancedButton      linkNext,
			AdvancedButton      linkExclude)
		{
			warningPanel     = panelIncorrectAcc;
			warningLabel      = labWarning;
			viewLink    = linkView;
			prevLink    = linkPrev;
			nextLink    = linkNext;
			excludeLink = linkExclude;

			viewLink.Click    += buttonView_Click;
			excludeLink.Click += btnLinkExclude_Click;
			nextLink.Click    += buttonView_Click;
			prevLink.Click    += buttonView_Click;
		}

		// Чистим удаленные счета
		internal void RemoveUnknownAccounts()
		{
			// Affects every group in the session, not just accountGroup, and drops members whose
			// login no session account has. The table is not rebuilt here.
			var allAccounts = UserSession.Current.GetAccounts().Values.ToList();
			UserSession.Current.AccountGroups.GetGroups().ForEach(group => group.Accounts.RemoveAll(accountInGroup => !allAccounts.Any(account => account.AccountLogin == accountInGroup.AccountLogin)));
		}

		protected override void Dispose(bool disposing)
		{
			// Only the designer components are disposed; event subscriptions remain until
			// DetachHandlers is called.
			if (disposing && (components != null)) {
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
			commonPanel = new Panel();
			mainPanel = new Panel();
			accountTablePanel = new Panel();
			infoPanel = new Controls2.HeaderPanel();
			this.commonPanel.SuspendLayout();
			this.mainPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// commonPanel
			// 
			commonPanel.Controls.Add(mainPanel);
			commonPanel.Controls.Add(infoPanel);
			commonPanel.Dock = DockStyle.Fill;
			commonPanel.Location = new Point(0, 0);
			commonPanel.Name = "panelCommon";
			commonPanel.Size = new Size(635, 308);
			commonPanel.TabIndex = 121;
			// 
			// mainPanel
			// 
			mainPanel.Controls.Add(accountTablePanel);
			mainPanel.Dock = DockStyle.Fill;
			mainPanel.Location = new Point(0, 58);
			mainPanel.Name = "panelMain";
			mainPanel.Size = new Size(635, 250);
			mainPanel.TabIndex = 115;
			// 
			// accountTablePanel
			// 
			accountTablePanel.Dock = DockStyle.Fill;
			accountTablePanel.Location = new Point(0, 0);
			accountTablePanel.Name = "panelAccountTable";
			accountTablePanel.Size = new Size(635, 250);
			accountTablePanel.TabIndex = 116;
			// 
			// infoPanel
			// 
			infoPanel.Dock = DockStyle.Top;
			infoPanel.Location = new Point(0, 0);
			infoPanel.Name = "panelInfo";
			infoPanel.Size = new Size(635, 58);
			infoPanel.TabIndex = 116;
			// 
			// MamAccountManagerPanel
			// 
			this.Controls.Add(commonPanel);
			this.Name = "MamAccountMrg";
			this.Size = new Size(635, 308);
			this.commonPanel.ResumeLayout(false);
			this.mainPanel.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The order's nominal cost: volume times the price it deals at - the ask for a buy and
		/// the bid for a sell at market (10031), else the order's own price.
		/// </summary>
		private static decimal CalculateNominalCost(int priceType, bool isBuy, decimal bid, decimal ask, decimal volume, decimal price)
		{
			// Example: order type 10031, buy, ask 105 and volume 2 give 210. Any other type with
			// price 100 and volume 2 gives 200.
			decimal dealPrice = priceType == 10031 ? (isBuy ? ask : bid) : price;
			return volume * dealPrice;
		}
	}
}
