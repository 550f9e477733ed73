/*
 * Shows a two-column grid, docked to the right of its parent, listing account funds, margin
 * requirements and fee rows for an order, grouped under a risk group and a fee group whose headers
 * carry a currency. The owner passes the order's account, balances, instrument, side, prices,
 * amount and product type through SetOrderContext, which only marks the control for refresh.
 * RefreshAsync rebuilds the row list on the UI thread. SetControlVariableValue then asks the
 * account's data cache for one server margin object and fills every row's value through
 * GetInfoBlockValue. The shared UI timer advances a refresh ring and recomputes values every 10
 * ticks while a refresh is pending, and every 300 ticks otherwise; the refresh button recomputes
 * at once. Custom cell drawing paints proportional bars behind balance rows and colors fee and
 * result rows by sign.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Linq;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.cache.Comissions;
using com.TalnoNor.Trading.util;
using GridCellEditors;
using AccountPerformance;
using App.ConnectionSetup;
using Account = com.TalnoNor.Trading.cache.Account;
using CellPaintEventArgs = QuickTableControls.CellPaintEventArgs;

namespace App.Trading.Ui
{
	/// <summary>
	/// Description of MarginInfoControl.
	/// </summary>
	public class MarginInfoControl : UserControl, AppPaths.IAreaSelector, AppPaths.IAreaLayer
	{
		/// <summary>
		/// Trading type code that, when there is no last quote, turns the margin, impact and
		/// after-trade rows into "---".
		/// </summary>
		private const int OtcTradingType = 10034;

		/// <summary>
		/// Trading type code for which the tick cost row is priced by the larger of order and stop
		/// price, not by the computed market price.
		/// </summary>
		private const int McpTradingType = 10076;

		/// <summary>
		/// Currency type index code; whether the processor matches it is passed as a flag to the
		/// commission plan when fee currency and commission values are picked.
		/// </summary>
		private const int OtcCurrencyType = 10000;

		/// <summary>
		/// Row objects for the current instrument, rebuilt by ReloadControlValue.
		/// SetControlVariableValue writes each one's Value, including rows whose key is forbidden
		/// and so never added to the grid.
		/// </summary>
		private List<MarginInfoRow> fieldsSource = new List<MarginInfoRow>();

		/// <summary>
		/// Counts shared UI timer ticks since the last value refresh. SetControlVariableValue
		/// resets it to 0, and it also drives the refresh ring progress.
		/// </summary>
		private int tickCounter;

		/// <summary>
		/// Suffix for the risk group header: the asset name, or " - " plus the account base
		/// currency when there is no asset balance.
		/// </summary>
		private string currencyForFormatGroup;

		/// <summary>
		/// Suffix for the fee group header. It is set from the commission plan's target currency on
		/// reload, then replaced by the server's first commission currency when one is given.
		/// </summary>
		private string feeCurrencyForFormatGroup;

		/// <summary>
		/// Last initial margin read from the server margin. GetInfoBlockValue updates it by
		/// reference, and it is one of the scales for balance bars.
		/// </summary>
		private double lastMarginInit;

		/// <summary>
		/// Funds after the trade from the server margin, or -1 when none is known yet.
		/// SetOrderContext resets it to -1, and value rows treat -1 as no result.
		/// </summary>
		private double afterTradeFunds;

		/// <summary>
		/// These brushes start empty and are replaced from the brush cache in ThemeChanged.
		/// </summary>
		private System.Drawing.Brush greenDownBrush = new SolidBrush(Color.Empty);

		private System.Drawing.Brush redForeBrush = new SolidBrush(Color.Empty);

		private System.Drawing.Brush orangeForeBrush = new SolidBrush(Color.Empty);

		/// <summary>
		/// Backs PanelVisible; UpdateWidth gives the control 0 width while it is false.
		/// </summary>
		private bool panelVisible;

		private BrokerModels.IOrderProcessor orderProcessor;

		private Settings settings;

		private Account account;

		private AssetBalance assetBalance;

		private AssetBalance feeAssetBalance;

		private BrokerModels.Instrument instrument;

		private bool buySide;

		private decimal? price;

		private decimal? stopPrice;

		/// <summary>
		/// Order quantity, stored in lots unless margin is shown in cash; see SetOrderContext.
		/// </summary>
		private decimal amount;

		private ProductType productType;

		private QuickTable grdFields;

		private System.Windows.Forms.Panel bottomPanel;

		private RefreshRing btnRefreshMarginReq;

		private System.ComponentModel.IContainer components;

		private Forms2.PanelControl borderedPanel;

		public bool PanelVisible
		{
			// Sets both the field and Visible; a hidden control skips value refreshes in
			// SetControlVariableValue.
			set { panelVisible = this.Visible = value; }
			get { return panelVisible; }
		}

		/// <summary>
		/// Set by SetOrderContext and cleared after a completed refresh. While it is true, every
		/// tenth timer tick recomputes values.
		/// </summary>
		public bool NeedsRefresh { get; internal set; }

		public MarginInfoControl(Settings settings, BrokerModels.IOrderProcessor orderProcessor)
		{
			// InitializeComponent must run first because it creates borderedPanel, which the grid
			// and bottom panel are added to.
			InitializeComponent();
			this.settings = settings;
			this.orderProcessor = orderProcessor;
			this.Width = 220;
			this.Dock = DockStyle.Right;
			borderedPanel.Padding = new Padding(2, 5, 5, 0);
			borderedPanel.TabStop = false;

			grdFields = new QuickTable();
			grdFields.AddColumn(new MarginInfoRow(), null);
			grdFields.AutoGenerateColumns = true;
			grdFields.AutomaticHeight = true;
			grdFields.HeaderStyle = GridFlags.None;
			grdFields.HeaderVisible = false;
			grdFields.AllowTotal = false;
			grdFields.TotalBold = false;
			grdFields.HsbVisible = false;
			grdFields.AutoRefreshOnTimer = false;
			grdFields.CheckBoxes = true;
			grdFields.RowColors = false;
			grdFields.ShowRowTotals = true;
			grdFields.Selectable = true;
			grdFields.RowsWidth = GridVisibility.Visible;
			grdFields.ColumnsWidth = 2;
			grdFields.VerticalSeparatorDrawStyle = 3;
			grdFields.Dock = DockStyle.Fill;
			grdFields.VscbVisible = false;
			grdFields.TabStop = false;
			// Cell painting and group header text are hooked here. Group headers call
			// FormatGroupName, which reads the currency fields set on reload.
			grdFields.CustomDrawCell += grdFields_OnCustomDrawCell;
			grdFields.GetGroupText = FormatGroupName;
			grdFields.GroupView = true;
			grdFields.columns[0].Alignment = DataGridViewContentAlignment.MiddleLeft;
			grdFields.columns[0].ColumnAlignment = DataGridViewContentAlignment.MiddleLeft;
			grdFields.columns[1].Alignment = DataGridViewContentAlignment.MiddleLeft;
			grdFields.columns[1].ColumnAlignment = DataGridViewContentAlignment.MiddleLeft;
			grdFields.SelectedRowIndexChanged = false;
			grdFields.RowHeight = 23;
			borderedPanel.Controls.Add(grdFields);

			// The bottom strip holds only the refresh ring, docked right inside the strip's
			// padding.
			this.bottomPanel = new System.Windows.Forms.Panel();
			this.bottomPanel.Height = 51;
			this.bottomPanel.BackColor = Color.Transparent;
			this.bottomPanel.Dock = DockStyle.Bottom;
			this.bottomPanel.Padding = new Padding(0, 16, 11, 16);
			this.borderedPanel.Controls.Add(this.bottomPanel);

			btnRefreshMarginReq = new RefreshRing(30f, 1f);
			btnRefreshMarginReq.BackColor = Color.Transparent;
			btnRefreshMarginReq.Size = new Size(19, 19);
			btnRefreshMarginReq.Dock = DockStyle.Right;
			btnRefreshMarginReq.Click += btnRefreshMarginReq_Click;
			btnRefreshMarginReq.TabStop = false;
			this.bottomPanel.Controls.Add(btnRefreshMarginReq);
			tickCounter = 0;

			this.currencyForFormatGroup = string.Empty;
			this.feeCurrencyForFormatGroup = string.Empty;
			this.lastMarginInit = 0.0;
			// The timer is shared with the main form; Dispose removes this handler again so the
			// timer stops calling into this control.
			var timer = MainForm.UiTimer;
			timer.Tick += OnTimerTick;
			// Theme and localization are applied after the grid and ring exist, since ThemeChanged
			// does nothing without the grid.
			this.ThemeChanged();
			this.Localize();
			// The control starts hidden with PanelVisible false, so UpdateWidth sets width 0 until
			// the owner shows it.
			PanelVisible = false;
		}
		/// <summary>
		/// ThemeChanged.
		/// </summary>
		public void ThemeChanged()
		{
			// Column colors, background and the three custom-draw brushes all come from the
			// current theme, so calling this again after a theme switch repaints with the new
			// colors.
			if (grdFields != null)
			{
				grdFields.ThemeChanged();
				ThemeColors colors = ThemeManager.Instance().ThemeBrushes.Colors;
				grdFields.columns[0].ForeColor = colors.TableVerticalNameForegroundColor;
				grdFields.columns[1].ForeColor = colors.TableVerticalValueForegroundColor;
				grdFields.BackgroundColor = colors.Window_BackgroundColor;
				greenDownBrush = AppPaths.BrushCache.GetBrush(colors.TableValueBlueBackColor);
				orangeForeBrush = AppPaths.BrushCache.GetBrush(colors.TableValueUpForeColor);
				redForeBrush = AppPaths.BrushCache.GetBrush(colors.TableValueDownForeColor);
			}
		}
		/// <summary>
		/// Localize.
		/// </summary>
		public void Localize()
		{
			// The tooltip text comes from a localization key, so calling Localize again after a
			// language change updates it.
			Forms2.ToolTipService.Instance().SetToolTip(btnRefreshMarginReq, AppPaths.LocalizationKeys.Get("panel.newOrderEntry.RefreshMarginReq"), false, false);
		}
		/// <summary>
		/// SetOrderContext.
		/// </summary>
		/// <param name="acc"></param>
		/// <param name="assBal"></param>
		/// <param name="feeAssBal"></param>
		/// <param name="instr"></param>
		/// <param name="buySide"></param>
		/// <param name="price"></param>
		/// <param name="stopPrice"></param>
		/// <param name="amount"></param>
		/// <param name="productType"></param>
		public void SetOrderContext(Account acc, AssetBalance assBal, AssetBalance feeAssBal, BrokerModels.Instrument instr, bool buySide, decimal? price, decimal? stopPrice, decimal amount, ProductType productType)
		{
			// Only stores the order context and marks it stale. Values are recomputed on a later
			// timer tick or refresh, and rows are rebuilt only by RefreshAsync.
			this.account = acc;
			this.assetBalance = assBal;
			this.feeAssetBalance = feeAssBal;
			this.instrument = instr;
			this.buySide = buySide;
			this.price = price;
			this.stopPrice = stopPrice;
			// When margin is not shown in cash, the amount is converted to lots: an amount of 500
			// with a lot size of 100 shares becomes 5.
			this.amount = !settings.DisplayMarginInCash()
				? amount / (decimal)BrokerModels.InstrumentHelper.GetLotSizeShares(this.instrument)
				: amount;
			this.productType = productType;
			this.NeedsRefresh = true;
			// -1 marks after-trade funds as unknown until the next server margin arrives.
			this.afterTradeFunds = -1d;

		}
		/// <summary>
		/// GetInfoBlockValue.
		/// </summary>
		/// <param name="key"></param>
		/// <param name="prrrice"></param>
		/// <param name="instrument"></param>
		/// <param name="account"></param>
		/// <param name="assetBalance"></param>
		/// <param name="feeAssetBalance"></param>
		/// <param name="orderProcessor"></param>
		/// <param name="amount"></param>
		/// <param name="priceValue"></param>
		/// <param name="stopPriceValue"></param>
		/// <param name="sessionSettings"></param>
		/// <param name="lastMarginInit"></param>
		/// <param name="productType"></param>
		/// <param name="serverMargin"></param>
		/// <param name="afterTradeFunds"></param>
		public string GetInfoBlockValue(string key, double prrrice, BrokerModels.Instrument instrument, Account account, AssetBalance assetBalance, AssetBalance feeAssetBalance, BrokerModels.IOrderProcessor orderProcessor, decimal amount, decimal? priceValue, decimal? stopPriceValue, Settings sessionSettings, ref double lastMarginInit, ProductType productType, CommissionForInstrument serverMargin, double afterTradeFunds)
		{
			// With no account, no instrument or no quote, every row gets a null value.
			if (account == null || instrument == null || instrument.GetLastQuote(QuoteValid.Auto) == null)
			{
				return null;
			}

			switch (key)
			{
				// Each fund row reads one fund type from the asset balance and shows "---" when
				// the order has no asset balance.
				case "OrderEntry.InfoBlock.Balance":
					return assetBalance == null ? "---" : assetBalance.formatTruncatePrice(
						Utils.AssetBalanceBalance(BrokerModels.FundType.Balance, account, assetBalance));
				case "OrderEntry.InfoBlock.Availible funds":
					return assetBalance == null ? "---" : assetBalance.formatTruncatePrice(
						Utils.AssetBalanceBalance(BrokerModels.FundType.Free, account, assetBalance));
				case "OrderEntry.InfoBlock.Incoming funds":
					return assetBalance == null ? "---" : assetBalance.formatTruncatePrice(
						Utils.AssetBalanceBalance(BrokerModels.FundType.ForSettlement, account, assetBalance));
				case "OrderEntry.InfoBlock.Margin availible":
					return assetBalance == null ? "---" : assetBalance.formatTruncatePrice(
						Utils.AssetBalanceBalance(BrokerModels.FundType.Available, account, assetBalance));
				case "OrderEntry.InfoBlock.BlockedForStocksNew":
					return assetBalance == null ? "---" : assetBalance.formatTruncatePrice(
						Utils.AssetBalanceBalance(BrokerModels.FundType.Reserved, account, assetBalance));
				// The three margin rows share the server margin entry for the order processor's
				// currency type index. The initial margin is also written back through
				// lastMarginInit for bar scaling.
				case "OrderEntry.InfoBlock.Init. margin":
				case "OrderEntry.InfoBlock.Maint. margin":
				case "OrderEntry.InfoBlock.WarningMargin":
				{
					if (orderProcessor.TradingType() == OtcTradingType && instrument.LastQuote == null)
					{
						return "---";
					}

					CommissionForCurrency commissionForInstrument = serverMargin.GetComissionForInstrument(orderProcessor.GetCurrencyTypeIndex());

					double result = 0;
					switch (key)
					{
						case "OrderEntry.InfoBlock.Init. margin":
							{
								lastMarginInit = commissionForInstrument.InitMarginOption;
								result = lastMarginInit;
								break;
							}

						case "OrderEntry.InfoBlock.Maint. margin":
							{
								result = commissionForInstrument.MaintMarginOption;
								break;
							}

						case "OrderEntry.InfoBlock.WarningMargin":
							{
								result = commissionForInstrument.WarningMarginOption;
								break;
							}
					}
					return FormatPrice(result, assetBalance, account);
				}
				case "OrderEntry.InfoBlock.Impact on portfolio":
				case "OrderEntry.InfoBlock.After trade funds":
				{
					if (orderProcessor.TradingType() == OtcTradingType && instrument.LastQuote == null)
					{
						return "---";
					}
					if (key == "OrderEntry.InfoBlock.Impact on portfolio")
					{
						// Impact is the change from the current available margin: after-trade
						// funds of 1200 against available margin of 1000 give 200, shown with a
						// leading "+". A zero price or unknown after-trade funds shows 0. The
						// subtraction is done in decimal, so a difference such as 0.3 minus 0.1
						// comes out as 0.2 without binary rounding digits.
						double val1 = (double)(assetBalance != null
							? (decimal)afterTradeFunds - (decimal)assetBalance.AvailableMargin
							: (decimal)afterTradeFunds - (decimal)account.MarginAvailable);

						string str = ((prrrice == 0.0 || afterTradeFunds == -1d) ? FormatPrice(0, assetBalance, account) : FormatPrice(val1, assetBalance, account));
						return prrrice != 0 && afterTradeFunds != -1d && val1 > 0 ? "+" + str : str;
					}
					
					// After-trade funds subtract the Total fee row, which is obtained by calling
					// this method recursively. If that text does not parse as a number the fee
					// stays 0, and unknown funds show 0.
					double.TryParse(GetInfoBlockValue("OrderEntry.InfoBlock.Total fee", prrrice,
						instrument, account, assetBalance, feeAssetBalance, orderProcessor, amount,
						priceValue, stopPriceValue, sessionSettings, ref lastMarginInit,
						productType, serverMargin, afterTradeFunds), out var fee);

					return afterTradeFunds != -1d
						? FormatPrice(afterTradeFunds - fee, assetBalance,
							account)
						: FormatPrice(0, assetBalance, account);
				}
				// This guarded case must come before the general Spread in loss case, so a missing
				// last quote shows "---" instead of reading a null quote.
				case "OrderEntry.InfoBlock.Spread in loss" when instrument?.LastQuote == null:
					return "---";
				case "OrderEntry.InfoBlock.Spread in loss":
				{
					var bidSpread = instrument.LastQuote.BidSpread(account, instrument);
					var askSpread = instrument.LastQuote.AskSpread(account, instrument);
					if (double.IsNaN(bidSpread) || double.IsNaN(askSpread))
					{
						return "---";
					}
					// The loss is the negated ask-minus-bid spread times the quantity in units,
					// converted to the balance or base currency and scaled by the lot multiplier.
					// A spread of 0.02 on 5 lots of 100, at cross rate 1 and multiplier 1, gives
					// -10.
					var prc = -(double)((decimal)askSpread - (decimal)bidSpread) * ((double)amount * instrument.LotSize) *
						ApplicationContext.TerminalContext().ConfigurationMain.DCache.CashCrossCurrencyConverter.GetCrossPrice(instrument.Exp2, assetBalance != null ? assetBalance.Asset.Name : account.BaseCurrency, BrokerModels.CrossRateMode.Default) * BrokerModels.CachedOrder.GetMultiplyLotSizeShares(instrument);
					return FormatPrice(prc, assetBalance, account);
				}
				case "OrderEntry.InfoBlock.Tick cost * Qty.":
				{
					// Takes the larger of order price and stop price; a null order price makes the
					// comparison false, so the stop price, or 0, is used. Only the McpTradingType
					// path uses this value; other types use the computed market price passed as
					// prrrice.
					double val = priceValue > stopPriceValue.GetValueOrDefault() ? (double)priceValue.Value : (double)stopPriceValue.GetValueOrDefault();
					return FormatPrice((double)Utils.GetTickcostValue(instrument, account, amount * (decimal)instrument.LotSize, assetBalance, orderProcessor.TradingType() == McpTradingType ? val : prrrice), assetBalance, account);
				}
				case "InstrumentDetailsPanel.AllowShortPositions":
					return AllowShortPositionsOperationsCaptionByInstrumentTypeGetter.GetAllowShortPositionsOperationsCaption(instrument, productType, sessionSettings);
				// The today result rows read the asset balance directly; an exception here becomes
				// "---" through the catch in SetControlVariableValue.
				case "OrderEntry.InfoBlock.Gross":
					return FormatPrice(assetBalance.TodayGrossPNL, assetBalance, account);
				case "OrderEntry.InfoBlock.Net":
					return FormatPrice(assetBalance.TodayRealizedPNL, assetBalance, account);
				case "OrderEntry.InfoBlock.Fee":
					return FormatPrice(assetBalance.TodayFees, assetBalance, account);
				case "OrderEntry.InfoBlock.Trades":
				{
					// A null trade count shows the localized Calculating text.
					if (assetBalance != null)
					{
						return assetBalance.TodayTrades == null ? AppPaths.LocalizationKeys.Get("general.Calculating") : assetBalance.TodayTrades.ToString();
					}
					return account.TodayTrades == null ? AppPaths.LocalizationKeys.Get("general.Calculating") : account.TodayTrades.ToString();
				}
				case "OrderEntry.InfoBlock.SwapBuy":
				case "OrderEntry.InfoBlock.SwapSell":
				{
					// Swap rows take the long or short swap from the server margin and show "---"
					// when none is set.
					var value = key == "OrderEntry.InfoBlock.SwapBuy"
						? serverMargin?.SwapPositionLong()
						: serverMargin?.SwapPositionShort();
					return !value.HasValue ? "---" : FormatPriceWithOutAssetCurrency(value.Value, assetBalance, account);
				}
				default:
				{
					// Other keys are tried first as commission types, then as instant delivery
					// tool kinds. Fee values are formatted with the fee asset balance, and unknown
					// keys show "---".
					if (CommissionItem.TryGetComissionTypeByKey(key, out var comissionType))
					{
						var val = CommissionPlan.GetComission(comissionType, null, serverMargin, orderProcessor.GetCurrencyTypeIndex() == OtcCurrencyType);
						return !val.HasValue ? "---" : FormatPriceWithOutAssetCurrency(val.Value, feeAssetBalance, account);
					}
					var commissionInstantDeliveryToolKind = default(InstantDeliveryToolKind);
					if (CommissionItem.TryGetInstantDeliveryToolType(key, ref commissionInstantDeliveryToolKind))
					{
						var val = CommissionPlan.GetComissionForInstantDelivery(commissionInstantDeliveryToolKind, orderProcessor, amount, priceValue, stopPriceValue, account, instrument, serverMargin);
						return !val.HasValue ? "---" : FormatPriceWithOutAssetCurrency(val.Value, feeAssetBalance, account);
					}
					return "---";
				}
			}
		}

		public void UpdateWidth(int parentWidth, bool isDetached)
		{
			if (grdFields != null && PanelVisible)
			{
				// The panel takes what is left of the parent after a fixed 342 pixels. A detached
				// window that leaves 0 or less falls back to 334 pixels.
				int width = parentWidth - 342;

				if(isDetached && width <= 0)
				{
					width = 334;
				}

				this.Width = width;
			}
			else
			{
				this.Width = 0;
			}
		}

		/// <summary>
		/// RefreshControlAsync
		/// </summary>
		public void RefreshAsync()
		{
			// The rebuild is queued on the UI thread, so the grid and currency fields are
			// changed only there.
			if (IsHandleCreated)
			{
				BeginInvoke(new Action(() => ReloadControlValue(null)));
			}
			else
			{
				// Before the handle exists, the reload runs directly on the calling thread.
				ReloadControlValue(null);
			}
		}
		/// <summary>
		/// ReloadControlValue.
		/// </summary>
		/// <param name="obj"></param>
		private void ReloadControlValue(object obj)
		{
			if (grdFields == null)
			{
				return;
			}

			// Header currencies are set before the rows are rebuilt, because group headers read
			// them through FormatGroupName when the grid updates its groups.
			this.feeCurrencyForFormatGroup = CommissionPlan.GetTargetCurrency(account, instrument,
				orderProcessor.GetCurrencyTypeIndex() == OtcCurrencyType);

			if (assetBalance != null)
			{
				this.currencyForFormatGroup = assetBalance.Asset.Name;
			}
			else
			{
				this.currencyForFormatGroup = account != null ? " - " + account.BaseCurrency : string.Empty;
			}

			this.fieldsSource = GetFildsSource(this.instrument, this.account, this.buySide, this.settings,
				this.productType);
			// Row updates stay suspended while rows and groups are cleared and refilled.
			this.grdFields.ClearRows();
			this.grdFields.RowsDataSourceSuspended = true;
			this.grdFields.ClearGroups();

			// Without an account no rows are added and the grid stays cleared.
			if (account != null)
			{
				for (int i = 0; i < this.fieldsSource.Count; i++)
				{
					// Rows whose key is forbidden by the localization keys are left out of the
					// grid.
					if (!AppPaths.LocalizationKeys.IsForbidden(fieldsSource[i].Key))
					{
						grdFields.AddRow(this.fieldsSource[i]);
					}
				}

				this.grdFields.VerticalSeparatorDrawStyle = 3;
				this.grdFields.ColumnsWidth = 2;
				this.grdFields.UpdateGroupValueMethod(null);
				this.grdFields.RowsDataSourceSuspended = false;
			}

			// Values are filled right after the rebuild; with no rows or a hidden control, this
			// only resets the tick counter.
			SetControlVariableValue();
		}

		/// <summary>
		/// GetFildsSource.
		/// </summary>
		/// <param name="instrument"></param>
		/// <param name="account"></param>
		/// <param name="isBuySide"></param>
		/// <param name="sessionSettings"></param>
		/// <param name="productType"></param>
		private List<MarginInfoRow> GetFildsSource(BrokerModels.Instrument instrument, Account account, bool isBuySide,
			Settings sessionSettings, ProductType productType = default(ProductType))
		{
			if (instrument == null)
			{
				return new List<MarginInfoRow>();
			}

			// One counter numbers rows across both groups, so fee rows continue after the last
			// risk row.
			int i = 0;

			var list = new List<MarginInfoRow>();

			var rGroup = GetRiskRows(instrument, account, isBuySide, productType);
			foreach (string item in rGroup)
			{
				list.Add(new MarginInfoRow(item, "OrderEntry.InfoBlock.1.RiskGroup", i++, sessionSettings));
			}

			var fGroup = GetFeeRows(instrument, account);
			foreach (string item in fGroup)
			{
				list.Add(new MarginInfoRow(item, "OrderEntry.InfoBlock.2.FeeGroup", i++, sessionSettings));
			}

			return list;
		}
		/// <summary>
		/// GetFeeRows.
		/// </summary>
		/// <param name="instrument"></param>
		/// <param name="account"></param>
		private List<string> GetFeeRows(BrokerModels.Instrument instrument, Account account)
		{
			// The fee group is empty when its group key is forbidden or there is no account.
			// Otherwise it lists the commission plan's keys followed by the two swap rows, unless
			// those keys are forbidden.
			if (AppPaths.LocalizationKeys.IsForbidden("OrderEntry.InfoBlock.2.FeeGroup"))
			{
				return new List<string>();
			}

			if (account == null)
			{
				return new List<string>();
			}

			// The list returned by the commission plan is extended in place with the swap keys.
			var ret = CommissionPlan.GetGroupRowComissionKeys(account, instrument);

			if (!AppPaths.LocalizationKeys.IsForbidden("OrderEntry.InfoBlock.SwapBuy"))
			{
				ret.Add("OrderEntry.InfoBlock.SwapBuy");
			}
			if (!AppPaths.LocalizationKeys.IsForbidden("OrderEntry.InfoBlock.SwapSell"))
			{
				ret.Add("OrderEntry.InfoBlock.SwapSell");
			}
			
			return ret;
		}
		/// <summary>
		/// GetRiskRows.
		/// </summary>
		/// <param name="instrument"></param>
		/// <param name="account"></param>
		/// <param name="isBuySide"></param>
		private List<string> GetRiskRows(BrokerModels.Instrument instrument, Account account, bool isBuySide, ProductType productType)
		{
			// The risk group is empty when its group key is forbidden or the instrument is a news
			// instrument.
			if (AppPaths.LocalizationKeys.IsForbidden("OrderEntry.InfoBlock.1.RiskGroup"))
			{
				return new List<string>();
			}

			if (instrument is BrokerModels.NewsInstrument)
			{
				return new List<string>();
			}

			// A trading balance of 254 selects the cash layout.
			bool isCash = (instrument.TradingBalance == 254);

			var marginTypes = RiskPlan.GetCalculateMarginType(account, instrument, productType);

			var group = new List<string>();

			// For example, a non-cash instrument whose margin type is not PositionValue lists the
			// four fund rows, the three margin rows, Impact on portfolio, After trade funds,
			// BlockedForStocksNew, Spread in loss and Tick cost * Qty. A cash one lists the four
			// fund rows, its pay or receive rows, After trade funds (again unless PositionValue)
			// and BlockedForStocksNew.
			group.Add("OrderEntry.InfoBlock.Balance");
			group.Add("OrderEntry.InfoBlock.Availible funds");
			group.Add("OrderEntry.InfoBlock.Incoming funds");
			group.Add("OrderEntry.InfoBlock.Margin availible");
			if (!isCash && marginTypes != MarginTypes.PositionValue)
			{
				group.Add("OrderEntry.InfoBlock.Init. margin");
				group.Add("OrderEntry.InfoBlock.Maint. margin");
				group.Add("OrderEntry.InfoBlock.WarningMargin");
				group.Add("OrderEntry.InfoBlock.Impact on portfolio");
			}
			if(isCash)
			{
				group.AddRange(GetTradingFieldsRows(instrument, account, isBuySide));	
			}
			if(marginTypes != MarginTypes.PositionValue)
			{
				group.Add("OrderEntry.InfoBlock.After trade funds");
			}
			group.Add("OrderEntry.InfoBlock.BlockedForStocksNew");
			if (!isCash)
			{
				group.Add("OrderEntry.InfoBlock.Spread in loss");
				group.Add("OrderEntry.InfoBlock.Tick cost * Qty.");
			}
			// The short position row is added only for instruments that the caption getter does
			// not allow.
			if(!AllowShortPositionsOperationsCaptionByInstrumentTypeGetter.IsInstrumentAllow(instrument))
			{
				group.Add("InstrumentDetailsPanel.AllowShortPositions");
			}
			
			return group;
		}
		/// <summary>
		/// GetTradingFieldsRows
		/// </summary>
		/// <param name="instrument"></param>
		/// <param name="account"></param>
		/// <param name="isBuySide"></param>
		private List<string> GetTradingFieldsRows(BrokerModels.Instrument instrument, Account account, bool isBuySide)
		{
			var keys = new List<string>();

			// A net row is shown only when the account's commission plan has a non-empty item for
			// this instrument. The gross row is always shown, as pay for buys and receive for
			// sells.
			bool hasNetCommission = account != null && !account.CommissionPlan.GetCommissionItem(instrument).IsEmpty;
			if (isBuySide)
			{
				if (hasNetCommission)
				{
					keys.Add("OrderEntry.InfoBlock.Net pay");
				}
				keys.Add("OrderEntry.InfoBlock.Gross pay");
			}
			else
			{
				if (hasNetCommission)
				{
					keys.Add("OrderEntry.InfoBlock.Net receive");
				}
				keys.Add("OrderEntry.InfoBlock.Gross receive");
			}
			return keys;
		}
		/// <summary>
		/// OnTimerTick.
		/// </summary>
		private void OnTimerTick()
		{
			// Every 10 ticks the ring progress grows by 1, reaching 30 at tick 300. Values are
			// recomputed then if a refresh is pending, or at tick 300 regardless, and that refresh
			// resets the counter to 0.
			tickCounter++;
			if ((tickCounter % 10) == 0)
			{
				btnRefreshMarginReq.Progress = (tickCounter / 10.0f);

				if (NeedsRefresh || tickCounter % 300 == 0)
				{
					this.SetControlVariableValue();
				}
			}
		}
		/// <summary>
		/// SetControlVariableValue.
		/// </summary>
		private void SetControlVariableValue()
		{
			// Resetting first means even a skipped refresh restarts the 300-tick cycle and the
			// ring progress.
			tickCounter = 0;
			if (grdFields == null || Visible == false || grdFields.Rows.Count == 0 || instrument == null)
			{
				return;
			}
			grdFields.RowsDataSourceSuspended = true;


			// Spreads default to -1 when there is no last quote or a spread is NaN.
			double bidSpread = -1;
			double askSpread = -1;

			if (instrument.LastQuote != null)
			{
				var bidSpreadVal = instrument.LastQuote.BidSpread(account, instrument);
				var askSpreadVal = instrument.LastQuote.AskSpread(account, instrument);

				bidSpread = Utils.SetValueIfNan(bidSpreadVal, -1);
				askSpread = Utils.SetValueIfNan(askSpreadVal, -1);
			}

			// The order price is picked from the side, trading type and spreads; a result of -1
			// becomes NaN so it is not taken as a real price.
			var price = (double)Utils.GetPriceByOrderType(null, orderProcessor.TradingType(), buySide, (decimal)bidSpread, (decimal)askSpread, this.price ?? 0, this.stopPrice ?? 0);

			price = price == -1 ? double.NaN : price;

			// One server margin lookup serves every row in this refresh and may be null. The
			// amount passed is in lots or cash, as set by SetOrderContext.
			var serverMargin = this.account.DataCache.GetServerMargin(this.account, this.instrument, (double)this.amount, orderProcessor.GetCurrencyTypeIndex(), price, orderProcessor.TradingType(), (double?)this.stopPrice, this.productType);

			// The fee header currency is updated from the server's commission list for the order
			// side.
			FormatFeeCurrency(serverMargin, ref this.feeCurrencyForFormatGroup, buySide);

			// -1 when there is no server margin, which the value rows show as 0.
			afterTradeFunds = serverMargin?.QuickMarginPrice(orderProcessor.GetCurrencyTypeIndex()) ?? -1;

			foreach (var pair in fieldsSource)
			{
				// Each row is computed separately, so a failing row shows "---" and the rest are
				// still filled.
				try
				{
					pair.Value = GetInfoBlockValue(pair.ItemId, price, instrument,
						account, assetBalance, feeAssetBalance, orderProcessor, amount,
						this.price, this.stopPrice,
						settings, ref lastMarginInit, productType, serverMargin, afterTradeFunds);
				}
				catch
				{
					pair.Value = "---";
				}
			}

			// Updates resume before RefreshData so the grid repaints with the new values.
			// NeedsRefresh is cleared only after a full pass.
			grdFields.RowsDataSourceSuspended = false;
			grdFields.RefreshData(true);
			NeedsRefresh = false;
		}

		private void btnRefreshMarginReq_Click(object sender, EventArgs e)
		{
			// Recomputes values at once and restarts the timer cycle.
			SetControlVariableValue();
		}
		/// <summary>
		/// grdFields_OnCustomDrawCell.
		/// </summary>
		/// <param name="gr"></param>
		/// <param name="ev"></param>
		private void grdFields_OnCustomDrawCell(System.Drawing.Graphics gr, CellPaintEventArgs ev)
		{
			try
			{
				// Only the value column is custom drawn, and only when there is an asset balance.
				// Other cells keep default painting because IsHandled stays false.
				if (assetBalance == null)
				{
					return;
				}

				if (ev.ColumnIndex != 1)
				{
					return;
				}

				string key = ((MarginInfoRow) ev.RowSource).Key;
				switch (key)
				{
					case "OrderEntry.InfoBlock.Balance":
					case "OrderEntry.InfoBlock.Availible funds":
					case "OrderEntry.InfoBlock.Incoming funds":
					case "OrderEntry.InfoBlock.Margin availible":
					case "OrderEntry.InfoBlock.WarningMargin":
					case "OrderEntry.InfoBlock.Maint. margin":
					case "OrderEntry.InfoBlock.Init. margin":
					case "OrderEntry.InfoBlock.Impact on portfolio":
					case "OrderEntry.InfoBlock.After trade funds":
						grdFields_CustomDrawCell_Balances(key, gr, ev);
						break;
					case "OrderEntry.InfoBlock.Spread in loss":
					case "OrderEntry.InfoBlock.Gross":
					case "OrderEntry.InfoBlock.Net":
					case "OrderEntry.InfoBlock.Fee":
						grdFields_CustomDrawCell_AddParameterFields(gr, ev);
						break;
				}
			}
			catch (Exception ex)
			{
				// Drawing errors are logged so they do not escape the paint handler.
				Utils.LogException(ex);
			}
		}
		/// <summary>
		/// grdFields_CustomDrawCell_Balances.
		/// </summary>
		/// <param name="key"></param>
		/// <param name="gr"></param>
		/// <param name="ev"></param>
		private void grdFields_CustomDrawCell_Balances(string key, Graphics gr, CellPaintEventArgs ev)
		{
			// Bars are scaled to the largest of available margin, balance and last initial margin.
			// With a scale of 1000, a value of 250 and a cell 103 pixels wide, the bar is 25
			// pixels wide.
			double availableMargin = assetBalance.AvailableMargin;

			double maxX = Math.Max(Math.Max(availableMargin, assetBalance.Balance), lastMarginInit);
			// The value is parsed back from the cell text; a non-number or a zero scale leaves the
			// cell to default painting.
			var val = Utils.Str2double(ev.Cell.Text);
			if (double.IsNaN(val))
			{
				return;
			}

			if(maxX == 0)
			{
				return;
			}

			var brush = greenDownBrush;
			// Margin and impact rows turn red when their value exceeds available margin and
			// after-trade funds are 0 or less, which includes the unknown -1.
			if (key == "OrderEntry.InfoBlock.Init. margin" || key == "OrderEntry.InfoBlock.Maint. margin" || key == "OrderEntry.InfoBlock.Impact on portfolio")
			{
				if (val > availableMargin && afterTradeFunds <= 0)
				{
					brush = ThemeManager.Instance().ThemeBrushes.Brushes.Red();
				}
				else
				{
					brush = greenDownBrush;
				}
			}

			// Negative after-trade funds are drawn as a red bar of their absolute size.
			if(key == "OrderEntry.InfoBlock.After trade funds" && val < 0)
			{
				brush = ThemeManager.Instance().ThemeBrushes.Brushes.Red();
				val = Math.Abs(val);
			}

			int w = Convert.ToInt32(val / maxX * (ev.Cell.Bounds.Width - 3));
			gr.FillRectangle(brush, ev.Cell.Bounds.X, ev.Cell.Bounds.Y + 2, w, ev.Cell.Bounds.Height - 4);
			// The text is drawn over the bar, and IsHandled stops the grid from painting the cell
			// again.
			gr.DrawString(ev.Cell.Text, ev.CellFont, ev.CellBrush, ev.CellBounds, ev.ContentFormat);
			ev.IsHandled = true;
		}
		/// <summary>
		/// grdFields_CustomDrawCell_AddParameterFields.
		/// </summary>
		/// <param name="gr"></param>
		/// <param name="ev"></param>
		private void grdFields_CustomDrawCell_AddParameterFields(Graphics gr, CellPaintEventArgs ev)
		{
			System.Drawing.Brush b;
			// Text color follows the sign: a leading minus is red, text starting with 0 that
			// parses to 0 keeps the cell brush, and anything else, such as 0.5 or 12, is orange.
			if (ev.Cell.Text.StartsWith("-"))
			{
				b = redForeBrush;
			}
			else if (ev.Cell.Text.StartsWith("0") && Utils.Str2double(ev.Cell.Text) == 0)
			{
				b = ev.CellBrush;
			}
			else
			{
				b = orangeForeBrush;
			}

			gr.DrawString(ev.Cell.Text, ev.CellFont, b, ev.CellBounds, ev.ContentFormat);
			ev.IsHandled = true;
		}
		/// <summary>
		/// FormatGroupName.
		/// </summary>
		/// <param name="groupValue"></param>
		private string FormatGroupName(string groupValue)
		{
			// Group header callback for the grid; it uses the currencies stored by
			// ReloadControlValue and SetControlVariableValue.
			return FormatGroupName(groupValue, this.currencyForFormatGroup, this.feeCurrencyForFormatGroup);
		}
		/// <summary>
		/// FormatGroupName.
		/// </summary>
		/// <param name="groupValue"></param>
		/// <param name="currencyForFormatGroup"></param>
		/// <param name="feeCurrencyForFormatGroup"></param>
		public string FormatGroupName(string groupValue, string currencyForFormatGroup, string feeCurrencyForFormatGroup)
		{
			// The localized group title gets the risk currency, or the fee currency unless
			// HideFeeCurrency is enabled. The results group and any other group keep the plain
			// title.
			string curGroupValue = AppPaths.LocalizationKeys.Get(groupValue);

			switch (groupValue)
			{
				case "OrderEntry.InfoBlock.1.RiskGroup":
				{
					curGroupValue += " " + currencyForFormatGroup;
					break;
				}
				case "OrderEntry.InfoBlock.2.FeeGroup":
				{
					if (!AppPaths.LocalizationKeys.IsEnabled("OrderEntry.InfoBlock.2.FeeGroup.HideFeeCurrency"))
					{
						curGroupValue += " " + feeCurrencyForFormatGroup;
					}
					break;
				}
				case "OrderEntry.InfoBlock.3.TodayResultsGroup":
				{
					break;
				}
			}
			return curGroupValue;
		}
		/// <summary>
		/// FormatFeeCurrency.
		/// </summary>
		/// <param name="serverMargin"></param>
		/// <param name="feeCurrencyForFormatGroup"></param>
		/// <param name="isBuy"></param>
		private static void FormatFeeCurrency(CommissionForInstrument serverMargin, ref string feeCurrencyForFormatGroup, bool isBuy)
		{
			// The isBuy argument receives the order side.
			// True reads the long commission list and false reads the short one.
			var brokerageDataLong = !isBuy ? serverMargin?.BrokerCommissionListPartialDataShort() : serverMargin?.BrokerCommissionListPartialDataLong();
			// Only the first entry's currency is used; an empty or missing one keeps the previous
			// header currency.
			string payVal = brokerageDataLong != null && brokerageDataLong.Count > 0 ? brokerageDataLong.FirstOrDefault().Currency() : null;

			if (!string.IsNullOrEmpty(payVal))
			{
				feeCurrencyForFormatGroup = payVal;
			}
		}
		/// <summary>
		/// FormatPriceWithOutAssetCurrency.
		/// </summary>
		/// <param name="val"></param>
		/// <param name="assetBalance"></param>
		/// <param name="account"></param>
		private static string FormatPriceWithOutAssetCurrency(double val, AssetBalance assetBalance, Account account)
		{
			// Commission and swap values use this variant; with no asset balance, both formatters
			// fall back to the account's formatting.
			if (assetBalance == null)
			{
				return account.formatTruncatePrice(val);
			}
			return assetBalance.formatTruncatePriceWithOutAssetCurrency(val);
		}
		/// <summary>
		/// FormatPrice.
		/// </summary>
		/// <param name="val"></param>
		/// <param name="AssetBalance"></param>
		/// <param name="account"></param>
		private static string FormatPrice(double val, AssetBalance AssetBalance, Account account)
		{
			// With an asset balance, values are formatted by that balance; otherwise by the
			// account.
			if (AssetBalance == null)
			{
				return account.formatTruncatePrice(val);
			}
			return AssetBalance.formatTruncatePrice(val);

		}
		/// <summary>
		/// Dispose.
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose(bool disposing)
		{
			if (btnRefreshMarginReq != null)
			{
				btnRefreshMarginReq.Click -= new EventHandler(btnRefreshMarginReq_Click);
			}

			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			// The shared UI timer handler is removed whether or not disposing is true, so the
			// timer no longer calls OnTimerTick on this control.
			var timer = MainForm.UiTimer;
			timer.Tick -= this.OnTimerTick;
			base.Dispose(disposing);
		}

		/// <summary>
		/// Creates only the bordered panel that fills the control; everything else is added in the
		/// constructor.
		/// </summary>
		private void InitializeComponent()
		{
			this.borderedPanel = new Forms2.PanelControl();
			this.SuspendLayout();
			this.borderedPanel.Dock = DockStyle.Fill;
			this.borderedPanel.Location = new Point(0, 0);
			this.borderedPanel.Name = "borderedPanel";
			this.borderedPanel.Size = new Size(293, 377);
			this.borderedPanel.TabIndex = 0;
			this.Controls.Add(this.borderedPanel);
			this.Name = "MarginInfoControl";
			this.Size = new Size(293, 377);
			this.ResumeLayout(false);
		}
	}
}
