/*
 * Shows a docked side panel of balance, margin and fee figures for the order being entered, as a
 * two-group table (risk rows, then fee rows) with a refresh button underneath. UpdateMarginData
 * and SetServerMargin store the order parameters, balances and the server's margin answer in
 * fields. ScheduleRecalculation rebuilds the row list on a pool thread, and RefreshGrid fills each
 * row's text through CalculateValue. Rows computed by the server read "Calculating" until an
 * answer is stored. A GUI tick advances the button's progress, raises RefreshRequested after 300
 * ticks without a grid refresh, and redraws while a refresh is pending.
 */
using App.Panels;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.cache.Comissions;
using com.TalnoNor.Trading.util;
using Controls2;
using Core2;
using ICSharpCode.NRefactory;
using InstantDelivery;
using Instruments2;
using QuickTableControls;
using Resources;
using Screens;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
// The "no data" picture with its caption (016's control: its ImageRelation / LineAlignment).
using PictureBoxWithText = AdvancedControls.PictureBoxWithText;
// The server's margin answer for the order (its figures by side).
using MXCPresentAccountCurrencyCommissionFields = Core2.MarginResult;

namespace OrderEntry2
{
	public partial class MarginInfoControl : UserControl, IThemeable, ILocalizable
	{
		/// <summary>
		/// Rows that are hidden while their text is empty or "---". IsHiddenWhenEmpty also requires
		/// the key to be server-calculated, so a key listed here that IsServerCalculated rejects is
		/// not hidden this way.
		/// </summary>
		private static HashSet<string> hiddenWhenEmptyKeys = new HashSet<string>
		{
			"OrderEntry.InfoBlock.SwapInfo",
			"OrderEntry.InfoBlock.AfterTradeCash",
			"OrderEntry.InfoBlock.FreeCommission",
			CommissionItem.KEY_CareOrder
		};

		/// <summary>
		/// Mirrors Visible as set through IsShown; ApplyParentWidth reads it to choose between a
		/// computed width and zero.
		/// </summary>
		private bool isShown;

		/// <summary>
		/// Set when new data arrives and cleared only at the end of a RefreshGrid pass that gets
		/// past its guards; OnGuiTick keeps redrawing while it stays set.
		/// </summary>
		private bool refreshPending;

		private OrderBuilder orderBuilder;

		private SessionSettings sessionSettings;

		private MarginParameters marginParameters;

		/// <summary>
		/// Null means no answer for the current parameters, which makes every server-calculated row
		/// show "Calculating". UpdateMarginData clears it; SetServerMargin keeps the old one when
		/// handed null.
		/// </summary>
		private MXCPresentAccountCurrencyCommissionFields serverMargin;

		private AssetBalance assetBalance;

		private AssetBalance feeAssetBalance;

		private QuickTable table;

		private Panel bottomPanel;

		private ProgressRefreshButton refreshButton;

		/// <summary>
		/// Built by CreateRows. RefreshGrid updates all of them, including rows that
		/// RecalculateRows did not add to the table because Localizer hides their key.
		/// </summary>
		private List<QuickTableRow> rows;

		/// <summary>
		/// GUI ticks since the last RefreshGrid call; it drives the refresh button's progress and
		/// the periodic refresh request.
		/// </summary>
		private int tickCounter;

		/// <summary>
		/// Suffix for the risk group title: the asset name, " - " plus the account currency, or
		/// empty.
		/// </summary>
		private string currencyForFormatGroup;

		/// <summary>
		/// Suffix for the fee group title. RecalculateRows first sets it from the commission plan's
		/// target currency, and UpdateFeeCurrency then replaces it with the first server commission
		/// item's currency when that is non-empty.
		/// </summary>
		private string feeCurrencyForFormatGroup;

		private double lastMarginInit;

		private Brush blueBackBrush;

		/// <summary>
		/// upBrush and downBrush colour positive and negative values in DrawColoredValue. The
		/// constructor creates them with an empty colour, and ThemeChanged replaces them with theme
		/// colours.
		/// </summary>
		private Brush downBrush;

		private Brush upBrush;

		/// <summary>
		/// Draws the name column; RefreshGrid sets its TooltipText after each pass.
		/// </summary>
		private InfoBlockCellRenderer cellRenderer;

		private IContainer components;

		private AdvancedControls.AdvancedPanel borderedPanel;

		private AdvancedControls.AdvancedPanel noDataPanel;

		private PictureBoxWithText noDataPictureBoxWithText;

		/// <summary>
		/// Setting it also sets Visible, so a hidden control makes RefreshGrid return early.
		/// </summary>
		public bool IsShown
		{
			set
			{
				this.isShown = (base.Visible = value);
			}
			get
			{
				return this.isShown;
			}
		}

		public bool RefreshPending
		{
			get
			{
				return this.refreshPending;
			}
			internal set
			{
				this.refreshPending = value;
			}
		}

		/// <summary>
		/// True only when parameters exist and their default side is 10000. CalculateValue uses the
		/// same value on the order builder's side to pick the Buy fields of the server answer.
		/// </summary>
		private bool IsBuySide
		{
			get
			{
				return this.marginParameters != null && this.marginParameters.DefaultSide == 10000;
			}
		}

		/// <summary>
		/// Raised with false when the refresh button is clicked, and from OnGuiTick after 300 ticks
		/// without a grid refresh. The control does nothing else in response.
		/// </summary>
		public event Action<bool> RefreshRequested;

		/// <summary>
		/// Builds the table and the bottom refresh strip inside the bordered panel and subscribes
		/// to the main form's GUI tick. It then applies the theme and the texts and starts hidden.
		/// The brushes exist before InitializeComponent, and ThemeChanged replaces them at the end.
		/// </summary>
		public MarginInfoControl(SessionSettings settings, OrderBuilder orderProcessor)
		{
			this.rows = new List<QuickTableRow>();
			this.blueBackBrush = new SolidBrush(Color.Empty);
			this.downBrush = new SolidBrush(Color.Empty);
			this.upBrush = new SolidBrush(Color.Empty);
			this.cellRenderer = new InfoBlockCellRenderer();
			this.InitializeComponent();
			this.sessionSettings = settings;
			this.orderBuilder = orderProcessor;
			// Initial width only; ApplyParentWidth sets the width from the parent later.
			base.Width = 220;
			base.Dock = DockStyle.Right;
			this.borderedPanel.Padding = new Padding(2, 5, 5, 0);
			this.borderedPanel.TabStop = false;
			this.table = new QuickTable();
			this.table.BindTable(new QuickTableRow(), null);
			this.table.MergeAllEqualColumnsInRow = true;
			this.table.AllowUserToAddRows = true;
			this.table.DisplayMode = TableSelectionMode.None;
			this.table.HeaderVisible = false;
			this.table.AllowTotal = false;
			this.table.DetailGrouped = false;
			this.table.ShowRowHeaders = false;
			this.table.ColoringRowsEnabled = false;
			this.table.AllowGrouping = true;
			this.table.GroupsDefaultCollapsed = false;
			this.table.GroupAndMergeVisible = true;
			this.table.AllowGrouping = true;
			this.table.ColumnSelectMode = ColumnSelectMode.Single;
			// Rows are ordered by column 3, then column 2. RecalculateRows sets the same pair
			// again after each rebuild.
			this.table.SortColumnIndex2 = 2;
			this.table.SortColumnIndex = 3;
			this.table.Dock = DockStyle.Fill;
			this.table.AllowColumnResize = false;
			this.table.TabStop = false;
			this.table.DrawCell += this.OnDrawCell;
			// Group titles are produced at draw time, so they pick up the currency fields as they
			// change.
			this.table.GroupTextProvider = (string item) => this.GetGroupTitle(item);
			this.table.AllowSorting = true;
			this.table.tableColumns[0].CellAlignment = DataGridViewContentAlignment.MiddleLeft;
			this.table.tableColumns[0].HeaderAlignment = DataGridViewContentAlignment.MiddleLeft;
			this.table.tableColumns[1].CellAlignment = DataGridViewContentAlignment.MiddleLeft;
			this.table.tableColumns[1].HeaderAlignment = DataGridViewContentAlignment.MiddleLeft;
			this.table.LinkExpandingToRowCollapsingEnabled = false;
			this.table.RowHeight = 23;
			this.table.tableColumns[0].CellRenderer = this.cellRenderer;
			this.borderedPanel.Controls.Add(this.table);
			this.bottomPanel = new Panel();
			this.bottomPanel.Height = 51;
			this.bottomPanel.BackColor = Color.Transparent;
			this.bottomPanel.Dock = DockStyle.Bottom;
			this.bottomPanel.Padding = new Padding(0, 16, 11, 16);
			this.borderedPanel.Controls.Add(this.bottomPanel);
			// OnGuiTick sets Elapsed to tickCounter / 10, which reaches 30 at the 300th tick, the
			// tick at which a refresh is requested.
			this.refreshButton = new ProgressRefreshButton(30f, 1f);
			this.refreshButton.BackColor = Color.Transparent;
			this.refreshButton.Size = new Size(19, 19);
			this.refreshButton.Dock = DockStyle.Right;
			this.refreshButton.Click += this.OnRefreshButtonClick;
			this.refreshButton.TabStop = false;
			this.bottomPanel.Controls.Add(this.refreshButton);
			this.tickCounter = 0;
			this.currencyForFormatGroup = string.Empty;
			this.feeCurrencyForFormatGroup = string.Empty;
			this.lastMarginInit = 0.0;
			// Dispose removes this handler; otherwise the main form would keep calling into the
			// disposed control.
			MainForm.Instance.GuiTick1 += this.OnGuiTick;
			this.ThemeChanged();
			this.Localize();
			// Hidden at start. IsShown also clears Visible, so RefreshGrid does nothing until the
			// owner shows the control.
			this.IsShown = false;
		}

		/// <summary>
		/// Reapplies theme colours to the table columns, brushes, no-data picture and cell
		/// renderer. The table and renderer are null-checked before use.
		/// </summary>
		public void ThemeChanged()
		{
			com.TalnoNor.Trading.ThemeColors themeColors = AppContext2.Instance.ThemeColors.Colors;
			if (this.table != null)
			{
				this.table.ThemeChanged();
				this.table.tableColumns[0].ForeColor = themeColors.TableVerticalNameForegroundColor;
				this.table.tableColumns[1].ForeColor = themeColors.TableVerticalValueForegroundColor;
				this.table.BorderColor = themeColors.Window_BackgroundColor;
				// New brushes replace the old ones; DrawColoredValue picks them up on the next
				// paint.
				this.blueBackBrush = BrushFactory.CreateSolidBrush(themeColors.TableValueBlueBackColor);
				this.upBrush = BrushFactory.CreateSolidBrush(themeColors.TableValueUpForeColor);
				this.downBrush = BrushFactory.CreateSolidBrush(themeColors.TableValueDownForeColor);
			}
			this.noDataPictureBoxWithText.Image = AppContext2.Instance.ThemeColors.GetBitmap("i_messagebox.32x32_icon_info.png", false);
			this.noDataPictureBoxWithText.ForeColor = themeColors.LabelForeColor;
			InfoBlockCellRenderer infoBlockCellRenderer = this.cellRenderer;
			if (infoBlockCellRenderer == null)
			{
				return;
			}
			infoBlockCellRenderer.ThemeChanged();
		}

		/// <summary>
		/// Sets the refresh button tooltip and the no-data caption and font from the translation
		/// tables.
		/// </summary>
		public void Localize()
		{
			TooltipTypes.ToolTipR.Instance().SetToolTip(this.refreshButton, Charting.Localization2.Translate("panel.newOrderEntry.RefreshMarginReq"), false, false);
			this.noDataPictureBoxWithText.Text = Charting.Localization2.Translate("MarginInfoControl.NotAllowedForSynth");
			this.noDataPictureBoxWithText.Font = AppContext2.Instance.GetFonts().Font15;
		}

		/// <summary>
		/// Marshals to the UI thread with Invoke. It then stores the new parameters and balances
		/// and drops the previous server answer, so server-calculated rows read "Calculating" until
		/// SetServerMargin supplies a fresh one. RefreshPending is set so the next tick redraws
		/// even if this RefreshGrid returns early.
		/// </summary>
		public void UpdateMarginData(MarginParameters marginParameters, AssetBalance assBal, AssetBalance feeAssBal)
		{
			if (base.InvokeRequired)
			{
				base.Invoke(new Action(delegate()
				{
					this.UpdateMarginData(marginParameters, assBal, feeAssBal);
				}));
				return;
			}
			this.marginParameters = marginParameters;
			this.assetBalance = assBal;
			this.feeAssetBalance = feeAssBal;
			this.serverMargin = null;
			this.RefreshPending = true;
			this.RefreshGrid();
		}

		/// <summary>
		/// Hide-when-empty applies only to listed keys that are also server-calculated.
		/// </summary>
		private static bool IsHiddenWhenEmpty(string key)
		{
			return MarginInfoControl.hiddenWhenEmptyKeys.Contains(key) && MarginInfoControl.IsServerCalculated(key);
		}

		/// <summary>
		/// Matches the fixed impact, after-trade, swap and free-commission keys, plus any key that
		/// CommissionItem maps to a commission type or an instant-delivery tool. The out values are
		/// discarded; only the match matters.
		/// </summary>
		private static bool IsServerCalculated(string key)
		{
			CommissionTypes commissionTypes = default(CommissionTypes);
			global::Trading.CommissionSettings.InstantDeliveryTool deliveryToolType = default(global::Trading.CommissionSettings.InstantDeliveryTool);
			return key == "OrderEntry.InfoBlock.Impact on portfolio" || key == "OrderEntry.InfoBlock.Impact on margin" || key == "OrderEntry.InfoBlock.After trade funds" || key == "OrderEntry.InfoBlock.After trade margin" || key == "OrderEntry.InfoBlock.SwapBuy" || key == "OrderEntry.InfoBlock.SwapSell" || key == "OrderEntry.InfoBlock.SwapInfo" || key == "OrderEntry.InfoBlock.AfterTradeCash" || key == "OrderEntry.InfoBlock.FreeCommission" || CommissionItem.TryGetComissionTypeByKey(key, out commissionTypes) || CommissionItem.TryGetInstantDeliveryToolType(key, out deliveryToolType);
		}

		/// <summary>
		/// Stores parameters and balances without redrawing. A null answer keeps the previous one
		/// instead of clearing it, and RefreshPending is set only for a non-null answer, so the
		/// next GUI tick shows it.
		/// </summary>
		public void SetServerMargin(MarginParameters marginParameters, MXCPresentAccountCurrencyCommissionFields serverMargin, AssetBalance assBal, AssetBalance feeAssBal)
		{
			this.marginParameters = marginParameters;
			this.serverMargin = serverMargin ?? this.serverMargin;
			this.assetBalance = assBal;
			this.feeAssetBalance = feeAssBal;
			this.RefreshPending = (serverMargin != null);
		}

		/// <summary>
		/// Turns one row key into display text. It returns null without an account, an instrument
		/// or a last quote, and the translated "Calculating" for server keys while no answer
		/// exists. Otherwise each key reads a balance field, a Buy or Sell field of the answer, or
		/// a commission figure, and "---" marks a missing value. flag selects the Buy fields when
		/// the order side is 10000.
		/// </summary>
		public string CalculateValue(string key, double prrrice, IInstrument instrument, Account account, AssetBalance assetBalance, AssetBalance feeAssetBalance, OrderBuilder orderProcessor, decimal amount, decimal priceValue, decimal? stopPriceValue, SessionSettings sessionSettings, ref double lastMarginInit, ProductType productType, MXCPresentAccountCurrencyCommissionFields serverMargin)
		{
			if (account == null || instrument == null || instrument.GetLastQuote(QuoteValid.ANY) == null)
			{
				return null;
			}
			if (serverMargin == null && MarginInfoControl.IsServerCalculated(key))
			{
				return Charting.Localization2.Translate("general.Calculating");
			}
			bool flag = orderProcessor.Side == 10000;
			CommissionTypes commissionType = default(CommissionTypes);
			global::Trading.CommissionSettings.InstantDeliveryTool deliveryToolType = default(global::Trading.CommissionSettings.InstantDeliveryTool);
			switch (key)
			{
				case "OrderEntry.InfoBlock.Balance":
					if (assetBalance == null)
					{
						return "---";
					}
					// The plain balance rows read the named field through Utils.GetAssetValue and
					// format it with the asset's currency; a missing balance gives "---".
					return assetBalance.formatTruncatePrice(Utils.GetAssetValue(AssetField.Balance, account, assetBalance, null));
				case "OrderEntry.InfoBlock.Availible funds":
					if (assetBalance == null)
					{
						return "---";
					}
					return assetBalance.formatTruncatePrice(Utils.GetAssetValue(AssetField.AvailableFunds, account, assetBalance, null));
				case "OrderEntry.InfoBlock.Incoming funds":
					if (assetBalance == null)
					{
						return "---";
					}
					return assetBalance.formatTruncatePrice(Utils.GetAssetValue(AssetField.IncomingFunds, account, assetBalance, null));
				case "OrderEntry.InfoBlock.Margin availible":
					if (assetBalance == null)
					{
						return "---";
					}
					return assetBalance.formatTruncatePrice(Utils.GetAssetValue(AssetField.MarginAvailable, account, assetBalance, null));
				case "OrderEntry.InfoBlock.BlockedForStocksNew":
					if (assetBalance == null)
					{
						return "---";
					}
					return assetBalance.formatTruncatePrice(Utils.GetAssetValue(AssetField.BlockedForStocks, account, assetBalance, null));
				case "OrderEntry.InfoBlock.BlockedForFixedIncome":
					if (assetBalance == null)
					{
						return "---";
					}
					return assetBalance.formatTruncatePrice(Utils.GetAssetValue(AssetField.BlockedForFixedIncome, account, assetBalance, null));
				case "OrderEntry.InfoBlock.Impact on portfolio":
				{
					// Server figures come in Buy/Sell pairs and the order side picks one. For
					// example, with side 10000 this reads TaCashBuy.
					double? impactOnPortfolio = flag ? serverMargin?.TaCashBuy : serverMargin?.TaCashSell;
					if (impactOnPortfolio == null)
					{
						return "---";
					}
					return MarginInfoControl.FormatWithCurrency(impactOnPortfolio.Value, assetBalance, account);
				}
				case "OrderEntry.InfoBlock.Impact on margin":
				{
					double? impactOnMargin = flag ? serverMargin?.TaMarginBuy : serverMargin?.TaMarginSell;
					if (impactOnMargin == null)
					{
						return "---";
					}
					return MarginInfoControl.FormatWithCurrency(impactOnMargin.Value, assetBalance, account);
				}
				case "OrderEntry.InfoBlock.After trade funds":
				{
					double? afterTradeFunds = flag ? serverMargin?.AfterTradeCashBuy : serverMargin?.AfterTradeCashSell;
					if (afterTradeFunds == null)
					{
						return "---";
					}
					return MarginInfoControl.FormatWithCurrency(afterTradeFunds.Value, assetBalance, account);
				}
				case "OrderEntry.InfoBlock.After trade margin":
				{
					double? afterTradeMargin = flag ? serverMargin?.AfterTradeMarginBuy : serverMargin?.AfterTradeMarginSell;
					if (afterTradeMargin == null)
					{
						return "---";
					}
					return MarginInfoControl.FormatWithCurrency(afterTradeMargin.Value, assetBalance, account);
				}
				// Cost of crossing the spread: (ask spread − bid spread) × quantity in units ×
				// cross rate × contract factor, shown negated. For example, spreads 0.0001 and
				// 0.0003, 2 lots of 100000, rate 1 and factor 1 give 0.0002 × 200000 = 40, shown
				// as -40. The difference is taken in decimal to avoid double rounding tails.
				case "OrderEntry.InfoBlock.Spread in loss":
				{
					if (instrument?.LastQuote == null)
					{
						return "---";
					}
					double num6 = instrument.LastQuote.BidSpread(account, instrument, true);
					double num7 = instrument.LastQuote.AskSpread(account, instrument, true);
					if (double.IsNaN(num6) || double.IsNaN(num7))
					{
						return "---";
					}
					// The cross rate converts into the asset's currency when a balance exists, and
					// into the account currency otherwise.
					string baseCurrency = (assetBalance != null) ? assetBalance.Asset.Name : account.Currency;
					// The mid rate in the automatic mode: the cross-rate cache's default rate for the pair.
					double crossPrice = global::Charting.UserSession.Current.DCache.CrossRates.GetCrossPrice(instrument.Exp2, baseCurrency);
					double num8 = (double)amount * instrument.LotSize;
					double num9 = (double)((decimal)num7 - (decimal)num6) * num8 * crossPrice * OrderTypes.Position2.GetContractFactor(instrument);
					return MarginInfoControl.FormatWithCurrency(-num9, assetBalance, account);
				}
				// Tick cost for the whole quantity in units. For order type 10076 the price is the
				// larger of price and stop, with a missing stop counting as 0; for example, price
				// 1.5 and stop 1.7 give 1.7. For other types the prrrice argument is used, which
				// RefreshGrid fills with SmallestTick.
				case "OrderEntry.InfoBlock.Tick cost * Qty.":
				{
					decimal defaultValue = stopPriceValue.GetValueOrDefault();
					double num4 = (priceValue > defaultValue) ? ((double)priceValue) : ((double)defaultValue);
					double num5 = (double)Utils.GetTickCost(instrument, account, amount * (decimal)instrument.LotSize, assetBalance, (orderProcessor.OrderType != 10076) ? prrrice : num4);
					return MarginInfoControl.FormatWithCurrency(num5, assetBalance, account);
				}
				case "InstrumentDetailsPanel.AllowShortPositions":
					return InstrumentDetailsPanel2.GetShortPositionText(instrument, productType, account);
				case "OrderEntry.InfoBlock.Gross":
					return MarginInfoControl.FormatWithCurrency(assetBalance.TodayGrossPNL, assetBalance, account);
				case "OrderEntry.InfoBlock.Net":
					return MarginInfoControl.FormatWithCurrency(assetBalance.TodayRealizedPNL, assetBalance, account);
				case "OrderEntry.InfoBlock.Fee":
					return MarginInfoControl.FormatWithCurrency(assetBalance.TodayFees, assetBalance, account);
				// Prefers the asset balance's trade count and falls back to the account's. A null
				// count reads "Calculating", not "---".
				case "OrderEntry.InfoBlock.Trades":
				{
					int? todayTrades;
					if (assetBalance != null)
					{
						if (assetBalance.TodayTrades == null)
						{
							return Charting.Localization2.Translate("general.Calculating");
						}
						todayTrades = assetBalance.TodayTrades;
						return todayTrades.ToString();
					}
					if (account.TodayTrades == null)
					{
						return Charting.Localization2.Translate("general.Calculating");
					}
					todayTrades = account.TodayTrades;
					return todayTrades.ToString();
				}
				// Swap values are shown without the currency suffix.
				case "OrderEntry.InfoBlock.SwapBuy":
				case "OrderEntry.InfoBlock.SwapSell":
				{
					double? swap = (key == "OrderEntry.InfoBlock.SwapBuy") ? serverMargin?.SwapBuy : serverMargin?.SwapSell;
					if (swap == null)
					{
						return "---";
					}
					return MarginInfoControl.FormatWithoutCurrency(swap.Value, assetBalance, account);
				}
				case "OrderEntry.InfoBlock.SwapInfo":
					if (string.IsNullOrEmpty(serverMargin?.SwapInfo))
					{
						return "---";
					}
					return serverMargin.SwapInfo;
				// serverMargin is non-null here: this key is server-calculated, and the null case
				// already returned "Calculating". The answer picks the side itself from the order
				// side.
				case "OrderEntry.InfoBlock.AfterTradeCash":
				{
					double? afterTradeCash = serverMargin.GetAfterTradeCash(orderProcessor.Side);
					if (afterTradeCash == null)
					{
						return "---";
					}
					return MarginInfoControl.FormatWithCurrency(afterTradeCash.Value, assetBalance, account);
				}
				case "OrderEntry.InfoBlock.FreeCommission":
				{
					double? freeCommission = serverMargin.GetFreeCommission(orderProcessor.Side);
					if (freeCommission == null)
					{
						return "---";
					}
					return MarginInfoControl.FormatWithoutCurrency(freeCommission.Value, assetBalance, account);
				}
				// Adds up the care-order commission over every commission plan of the account.
				// Plans without an item give null, which the nullable Sum skips. Sum returns 0
				// rather than null when no plan contributes, so such an account shows 0.
				case "InstrumentDetailsPanel.CareOrderCommission":
				{
					double? careOrderCommission = (account == null) ? null : account.CommissionPlansList.Select((CommissionPlan plan) => plan.GetCommissionItem(instrument)?.GetCareOrderCommission()).Sum();
					if (careOrderCommission == null)
					{
						return "---";
					}
					return MarginInfoControl.FormatWithoutCurrency(careOrderCommission.Value, assetBalance, account);
				}
				// Remaining keys are tried in order: a commission type, then an instant-delivery
				// tool (both formatted with the fee balance), then a buying-power item of the
				// asset balance. Anything else is "---".
				default:
				{
					if (CommissionItem.TryGetComissionTypeByKey(key, out commissionType))
					{
						double? comission = CommissionPlan.GetComission(commissionType, serverMargin, orderProcessor.Side == 10000);
						if (comission == null)
						{
							return "---";
						}
						return MarginInfoControl.FormatWithoutCurrency(comission.Value, feeAssetBalance, account);
					}
					if (CommissionItem.TryGetInstantDeliveryToolType(key, out deliveryToolType))
					{
						double? comissionForInstantDelivery = CommissionPlan.GetComissionForInstantDelivery(deliveryToolType, orderProcessor, amount, priceValue, stopPriceValue, account, instrument, serverMargin);
						if (comissionForInstantDelivery == null)
						{
							return "---";
						}
						return MarginInfoControl.FormatWithoutCurrency(comissionForInstantDelivery.Value, feeAssetBalance, account);
					}
					double num3;
					if (assetBalance != null && assetBalance.BuyingPowerAvailableFundsItems.TryGetValue(key, out num3))
					{
						return assetBalance.formatTruncatePrice(num3);
					}
					return "---";
				}
			}
		}

		/// <summary>
		/// When shown, the width is the parent width minus 342; for example, a parent of 562 gives
		/// 220. A detached parent that leaves exactly 0 gets 334 instead. A hidden or tableless
		/// control collapses to zero.
		/// </summary>
		public void ApplyParentWidth(int parentWidth, bool isDetached)
		{
			if (this.table != null && this.IsShown)
			{
				int num = parentWidth - 342;
				if (isDetached && num == 0)
				{
					num = 334;
				}
				base.Width = num;
				return;
			}
			base.Width = 0;
		}

		/// <summary>
		/// Precondition: marginParameters must already be stored by UpdateMarginData or
		/// SetServerMargin, because RecalculateRows dereferences it on the pool thread.
		/// </summary>
		public void ScheduleRecalculation()
		{
			ThreadPool2.QueueUserWorkItem(new WaitCallback(this.RecalculateRows));
		}

		/// <summary>
		/// Recomputes the group-title currencies, rebuilds the row list and reloads the table:
		/// group expansion is saved, rows are reset and then re-added unless Localizer hides their
		/// key. Rows are added only when an account exists. Without one the table stays empty and
		/// RefreshGrid, which needs table rows, does nothing.
		/// </summary>
		private void RecalculateRows(object obj)
		{
			if (this.table == null)
			{
				return;
			}
			this.feeCurrencyForFormatGroup = CommissionPlan.GetTargetCurrency(this.marginParameters.Account, this.marginParameters.Instrument, this.orderBuilder.Side == 10000);
			if (this.assetBalance != null)
			{
				this.currencyForFormatGroup = this.assetBalance.Asset.Name;
			}
			else
			{
				this.currencyForFormatGroup = ((this.marginParameters.Account != null) ? (" - " + this.marginParameters.Account.Currency) : string.Empty);
			}
			this.rows = this.CreateRows(this.marginParameters.Instrument, this.marginParameters.Account, this.IsBuySide, this.sessionSettings, this.marginParameters.ProductType);
			this.table.SaveGroupExpansion();
			this.table.IsLiveUpdating = true;
			this.table.ResetRows();
			if (this.marginParameters.Account != null)
			{
				for (int i = 0; i < this.rows.Count; i++)
				{
					if (!Localizer.IsHidden(this.rows[i].LocalizationKey))
					{
						this.table.GetOrCreateRow(this.rows[i]);
					}
				}
				// Sorting is set again after the rows are re-added, before the groups are rebuilt.
				this.table.SortColumnIndex = 3;
				this.table.SortColumnIndex2 = 2;
				this.table.RebuildGroups(null);
				this.table.IsLiveUpdating = false;
			}
			this.UpdateNoDataPanel();
			this.RefreshGrid();
		}

		/// <summary>
		/// Acts only when the synthetic-instrument state differs from the panel's current
		/// visibility. It marshals to the UI thread because RecalculateRows calls it from the pool.
		/// </summary>
		private void UpdateNoDataPanel()
		{
			bool flag = this.marginParameters.Instrument is SynthInstrument;
			if (flag == this.noDataPanel.Visible)
			{
				return;
			}
			if (base.InvokeRequired)
			{
				base.Invoke(new Action<bool>(this.ShowNoData), new object[]
				{
					flag
				});
				return;
			}
			this.ShowNoData(flag);
		}

		/// <summary>
		/// Risk keys come first, then fee keys, numbered by one running counter across both groups
		/// so the combined order is kept. Hide-when-empty rows start invisible, and RefreshGrid may
		/// show them once they have values.
		/// </summary>
		private List<QuickTableRow> CreateRows(IInstrument instrument, Account account, bool isBuySide, SessionSettings sessionSettings, ProductType productType)
		{
			if (instrument == null)
			{
				return new List<QuickTableRow>();
			}
			int num = 0;
			List<QuickTableRow> list = new List<QuickTableRow>();
			foreach (string key in this.GetRiskGroupKeys(instrument, account, isBuySide, productType))
			{
				QuickTableRow row = new QuickTableRow(key, "OrderEntry.InfoBlock.1.RiskGroup", num++, sessionSettings);
				row.IsVisible = !MarginInfoControl.IsHiddenWhenEmpty(key);
				list.Add(row);
			}
			foreach (string key2 in this.GetFeeGroupKeys(instrument, account))
			{
				QuickTableRow row2 = new QuickTableRow(key2, "OrderEntry.InfoBlock.2.FeeGroup", num++, sessionSettings);
				row2.IsVisible = !MarginInfoControl.IsHiddenWhenEmpty(key2);
				list.Add(row2);
			}
			return list;
		}

		/// <summary>
		/// Empty when Localizer hides the fee group or there is no account. Otherwise it holds the
		/// plan's commission keys, SwapInfo only when the instrument has swap text, and SwapBuy and
		/// SwapSell unless they are hidden.
		/// </summary>
		private List<string> GetFeeGroupKeys(IInstrument instrument, Account account)
		{
			if (Localizer.IsHidden("OrderEntry.InfoBlock.2.FeeGroup"))
			{
				return new List<string>();
			}
			if (account == null)
			{
				return new List<string>();
			}
			List<string> groupRowComissionKeys = CommissionPlan.GetGroupRowComissionKeys(account, instrument);
			if (!instrument.ShortSwapInfo.IsNullOrWhiteSpace())
			{
				groupRowComissionKeys.Add("OrderEntry.InfoBlock.SwapInfo");
			}
			if (!Localizer.IsHidden("OrderEntry.InfoBlock.SwapBuy"))
			{
				groupRowComissionKeys.Add("OrderEntry.InfoBlock.SwapBuy");
			}
			if (!Localizer.IsHidden("OrderEntry.InfoBlock.SwapSell"))
			{
				groupRowComissionKeys.Add("OrderEntry.InfoBlock.SwapSell");
			}
			return groupRowComissionKeys;
		}

		/// <summary>
		/// Empty when the risk group is hidden, or for a synthetic instrument, which gets the
		/// no-data panel instead. Otherwise the order is fixed, starting with balance, available
		/// funds and each buying-power item of this.assetBalance, which must therefore be set.
		/// Margin-dependent rows are dropped for MARGIN_NONE.
		/// </summary>
		private List<string> GetRiskGroupKeys(IInstrument instrument, Account account, bool isBuySide, ProductType productType)
		{
			if (Localizer.IsHidden("OrderEntry.InfoBlock.1.RiskGroup"))
			{
				return new List<string>();
			}
			if (instrument is SynthInstrument)
			{
				return new List<string>();
			}
			// TradingBalance 254 swaps the impact rows for pay/receive rows and drops the spread
			// and tick-cost rows.
			bool flag = instrument.TradingBalance == 254;
			// The margin rows (impact on margin, after-trade funds/margin) are left out when the
			// instrument has no margin calculation (MARGIN_NONE, which the details panel shows as "-").
			MarginTypes calculateMarginType = RiskPlan.GetCalculateMarginType(account, instrument, productType);
			List<string> list = new List<string>();
			list.Add("OrderEntry.InfoBlock.Balance");
			list.Add("OrderEntry.InfoBlock.Availible funds");
			foreach (KeyValuePair<string, double> keyValuePair in this.assetBalance.BuyingPowerAvailableFundsItems)
			{
				list.Add(keyValuePair.Key);
			}
			list.Add("OrderEntry.InfoBlock.Incoming funds");
			list.Add("OrderEntry.InfoBlock.Margin availible");
			if (!flag && calculateMarginType != MarginTypes.MARGIN_NONE)
			{
				list.Add("OrderEntry.InfoBlock.Impact on portfolio");
				list.Add("OrderEntry.InfoBlock.Impact on margin");
			}
			if (flag)
			{
				list.AddRange(this.GetPayReceiveKeys(instrument, account, isBuySide));
			}
			if (calculateMarginType != MarginTypes.MARGIN_NONE)
			{
				list.Add("OrderEntry.InfoBlock.After trade funds");
				list.Add("OrderEntry.InfoBlock.After trade margin");
			}
			list.Add("OrderEntry.InfoBlock.BlockedForStocksNew");
			if (!flag)
			{
				list.Add("OrderEntry.InfoBlock.Spread in loss");
				list.Add("OrderEntry.InfoBlock.Tick cost * Qty.");
			}
			if (!InstrumentDetailsPanel2.IsTradableInstrument(instrument))
			{
				list.Add("InstrumentDetailsPanel.AllowShortPositions");
			}
			list.Add("OrderEntry.InfoBlock.AfterTradeCash");
			list.Add("OrderEntry.InfoBlock.BlockedForFixedIncome");
			return list;
		}

		/// <summary>
		/// The buy side gets pay rows and the sell side gets receive rows. The net row is added
		/// only when the account's plan has a non-empty item for the instrument; the gross row
		/// always is. CalculateValue has no case for these keys, so they go through its default
		/// branch.
		/// </summary>
		private List<string> GetPayReceiveKeys(IInstrument instrument, Account account, bool isBuySide)
		{
			List<string> list = new List<string>();
			bool flag = account != null && !account.CommissionPlan.GetCommissionItem(instrument).IsEmpty;
			if (isBuySide)
			{
				if (flag)
				{
					list.Add("OrderEntry.InfoBlock.Net pay");
				}
				list.Add("OrderEntry.InfoBlock.Gross pay");
			}
			else
			{
				if (flag)
				{
					list.Add("OrderEntry.InfoBlock.Net receive");
				}
				list.Add("OrderEntry.InfoBlock.Gross receive");
			}
			return list;
		}

		/// <summary>
		/// Works only on every tenth tick; for example, tick 150 sets the button to 15. Any
		/// RefreshGrid call resets the counter, so the request at 300 fires only after 300 ticks
		/// without a redraw.
		/// </summary>
		private void OnGuiTick()
		{
			this.tickCounter++;
			if (this.tickCounter % 10 != 0)
			{
				return;
			}
			this.refreshButton.Elapsed = this.tickCounter / 10f;
			if (this.tickCounter % 300 == 0)
			{
				Action<bool> action = this.RefreshRequested;
				if (action != null)
				{
					action(false);
				}
			}
			if (this.RefreshPending)
			{
				this.RefreshGrid();
			}
		}

		/// <summary>
		/// Resets the tick counter first, even when it then returns early for a hidden control, no
		/// table rows or no instrument. Each row's text comes from CalculateValue, and a row that
		/// throws shows "---" without stopping the others. RefreshPending is cleared only when the
		/// pass completes.
		/// </summary>
		private void RefreshGrid()
		{
			this.tickCounter = 0;
			if (this.table == null || !base.Visible || this.table.Rows.Count == 0 || this.marginParameters?.Instrument == null)
			{
				return;
			}
			// The fee group title follows the first commission item of the server answer on the
			// order's side.
			MarginInfoControl.UpdateFeeCurrency(this.serverMargin, ref this.feeCurrencyForFormatGroup, this.orderBuilder.Side == 10000);
			this.table.IsLiveUpdating = true;
			// num starts at -1 and rises after each fee row. The total-fee row, when the answer
			// has no free commission, shows only if num > 1 at that point. Three fee rows before
			// it make num 2, so it shows; two make it 1, so it stays hidden.
			int num = -1;
			foreach (QuickTableRow row in this.rows)
			{
				try
				{
					double? limitValue = this.marginParameters.LimitValue;
					// The parameters' LimitValue is passed as the stop price and SmallestTick as
					// prrrice; a missing limit stays null.
					decimal? stopPriceValue = (limitValue == null) ? null : new decimal?((decimal)limitValue.GetValueOrDefault());
					row.ValueText = this.CalculateValue(row.ItemId, this.marginParameters.SmallestTick, this.marginParameters.Instrument, this.marginParameters.Account, this.assetBalance, this.feeAssetBalance, this.orderBuilder, (decimal)this.marginParameters.Amount, (decimal)this.marginParameters.Price, stopPriceValue, this.sessionSettings, ref this.lastMarginInit, this.marginParameters.ProductType, this.serverMargin);
					if (MarginInfoControl.IsHiddenWhenEmpty(row.ItemId) && (row.ValueText == "---" || row.ValueText.IsNullOrWhiteSpace()))
					{
						row.IsVisible = false;
					}
					else if (row.ItemId == "OrderEntry.InfoBlock.Total fee" && this.serverMargin != null && this.serverMargin.GetFreeCommission(this.orderBuilder.Side) == null)
					{
						row.IsVisible = (num > 1);
					}
					else if (this.serverMargin != null)
					{
						// Any other row becomes visible once a server answer exists; before that
						// it keeps its current visibility.
						row.IsVisible = true;
					}
					if (row.GroupText == "OrderEntry.InfoBlock.2.FeeGroup")
					{
						num++;
					}
				}
				catch
				{
					row.ValueText = "---";
				}
			}
			this.table.IsLiveUpdating = false;
			this.table.UpdateAllItems(true);
			// The name column's tooltip shows the answer's buying-power currency only when the
			// balance has buying-power items and an answer exists. Otherwise it is cleared.
			this.cellRenderer.TooltipText = (this.assetBalance.BuyingPowerAvailableFundsItems.Any<KeyValuePair<string, double>>() && this.serverMargin != null) ? this.serverMargin.BuyingPowerCurrency : string.Empty;
			this.RefreshPending = false;
		}

		/// <summary>
		/// Asks the owner for fresh data, the same request OnGuiTick makes periodically.
		/// </summary>
		private void OnRefreshButtonClick(object sender, EventArgs e)
		{
			Action<bool> action = this.RefreshRequested;
			if (action != null)
			{
				action(false);
			}
		}

		/// <summary>
		/// Colours only the value column (index 1) of the listed money rows. Other cells are left
		/// with Handled unset, and nothing is coloured without an asset balance. Exceptions are
		/// logged rather than thrown out of the paint handler.
		/// </summary>
		private void OnDrawCell(Graphics gr, CellPaintEventArgs ev)
		{
			try
			{
				if (this.assetBalance == null)
				{
					return;
				}
				if (ev.ColumnIndex != 1)
				{
					return;
				}
				switch (((QuickTableRow)ev.Item).LocalizationKey)
				{
					case "OrderEntry.InfoBlock.Balance":
					case "OrderEntry.InfoBlock.Availible funds":
					case "OrderEntry.InfoBlock.Incoming funds":
					case "OrderEntry.InfoBlock.Spread in loss":
					case "OrderEntry.InfoBlock.AfterTradeCash":
					case "OrderEntry.InfoBlock.Margin availible":
					case "OrderEntry.InfoBlock.Impact on margin":
					case "OrderEntry.InfoBlock.Tick cost * Qty.":
					case "OrderEntry.InfoBlock.Impact on portfolio":
					case "OrderEntry.InfoBlock.BlockedForStocksNew":
					case "OrderEntry.InfoBlock.After trade funds":
					case "OrderEntry.InfoBlock.After trade margin":
					case "OrderEntry.InfoBlock.BlockedForFixedIncome":
						this.DrawColoredValue(gr, ev);
						break;
				}
			}
			catch (Exception e)
			{
				Utils.LogException(e);
			}
		}

		/// <summary>
		/// Looks at the first space-separated token, the number before any currency suffix. Zero or
		/// "---" keeps the default brush, a leading minus uses downBrush, and anything else uses
		/// upBrush. For example, "-40.00 USD" draws in the down colour, "0.00 USD" in the default
		/// colour and "0.50 USD" in the up colour.
		/// </summary>
		private void DrawColoredValue(Graphics gr, CellPaintEventArgs ev)
		{
			string text = ev.Cell.Text;
			string[] array = text.Split(new char[]
			{
				' '
			});
			string text2 = (array.Length > 1) ? array[0] : text;
			Brush brush;
			if ((text2.StartsWith("0") && Utils.ParseNumber(text2) == 0.0) || text2 == "---")
			{
				brush = ev.Brush;
			}
			else if (text2.StartsWith("-"))
			{
				brush = this.downBrush;
			}
			else
			{
				brush = this.upBrush;
			}
			gr.DrawString(text, ev.Font, brush, ev.Bounds, ev.Format);
			ev.Handled = true;
		}

		/// <summary>
		/// Uses the current currency fields, which RecalculateRows and RefreshGrid keep updated.
		/// </summary>
		private string GetGroupTitle(string groupValue)
		{
			return this.GetGroupTitle(groupValue, this.currencyForFormatGroup, this.feeCurrencyForFormatGroup);
		}

		/// <summary>
		/// Translates the group key, then appends the currency. The risk group always gets it; the
		/// fee group gets it unless Localizer's HideFeeCurrency flag is set. Other groups get the
		/// bare translation.
		/// </summary>
		public string GetGroupTitle(string groupValue, string currencyForFormatGroup, string feeCurrencyForFormatGroup)
		{
			string @string = Charting.Localization2.Translate(groupValue);
			string text = groupValue;
			if (text != null)
			{
				if (text == "OrderEntry.InfoBlock.1.RiskGroup")
				{
					@string = @string + " " + currencyForFormatGroup;
				}
				else if (text == "OrderEntry.InfoBlock.2.FeeGroup")
				{
					if (!Localizer.GetBoolean("OrderEntry.InfoBlock.2.FeeGroup.HideFeeCurrency"))
					{
						@string = @string + " " + feeCurrencyForFormatGroup;
					}
				}
			}
			return @string;
		}

		/// <summary>
		/// Takes the currency of the first commission item on the order's side. A null answer, an
		/// empty list or an empty currency leaves the current value, which then stays at the plan's
		/// target currency from RecalculateRows.
		/// </summary>
		private static void UpdateFeeCurrency(MXCPresentAccountCurrencyCommissionFields serverMargin, ref string feeCurrencyForFormatGroup, bool isBuy)
		{
			List<CommissionItemField> list;
			if (!isBuy)
			{
				list = serverMargin?.GetCommissionItemsSell();
			}
			else
			{
				list = serverMargin?.GetCommissionItemsBuy();
			}
			List<CommissionItemField> list2 = list;
			string text = (list2 != null && list2.Count > 0) ? list2.FirstOrDefault<CommissionItemField>().GetCurrency() : null;
			if (!string.IsNullOrEmpty(text))
			{
				feeCurrencyForFormatGroup = text;
			}
		}

		/// <summary>
		/// Without an asset balance both formatters fall back to the account's formatTruncatePrice,
		/// so they differ only when a balance exists.
		/// </summary>
		private static string FormatWithoutCurrency(double val, AssetBalance assetBalance, Account account)
		{
			if (assetBalance == null)
			{
				return account.formatTruncatePrice(val);
			}
			return assetBalance.formatTruncatePriceWithOutAssetCurrency(val);
		}

		private static string FormatWithCurrency(double val, AssetBalance AssetBalance, Account account)
		{
			if (AssetBalance == null)
			{
				return account.formatTruncatePrice(val);
			}
			return AssetBalance.formatTruncatePrice(val);
		}

		/// <summary>
		/// Detaches the click handler and the main-form GUI tick handler whether or not disposing
		/// is true, then disposes the components.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (this.refreshButton != null)
			{
				this.refreshButton.Click -= this.OnRefreshButtonClick;
			}
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			MainForm.Instance.GuiTick1 -= this.OnGuiTick;
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds the bordered panel holding a hidden no-data panel with the info picture. The
		/// constructor then adds the table and the bottom strip into the same bordered panel.
		/// </summary>
		private void InitializeComponent()
		{
			this.borderedPanel = new AdvancedControls.AdvancedPanel();
			this.noDataPictureBoxWithText = new PictureBoxWithText();
			this.noDataPanel = new AdvancedControls.AdvancedPanel();
			base.SuspendLayout();
			this.borderedPanel.Dock = DockStyle.Fill;
			this.borderedPanel.Location = new Point(0, 0);
			this.borderedPanel.Name = "borderedPanel";
			this.borderedPanel.Size = new Size(293, 377);
			this.borderedPanel.TabIndex = 0;
			this.noDataPictureBoxWithText.Dock = DockStyle.Fill;
			this.noDataPictureBoxWithText.Name = "_noDataPictureBoxWithText";
			this.noDataPictureBoxWithText.ImageRelation = TextImageRelation.ImageAboveText;
			this.noDataPictureBoxWithText.LineAlignment = StringAlignment.Near;
			this.noDataPanel.Dock = DockStyle.Fill;
			this.noDataPanel.BackColor = Color.Transparent;
			this.noDataPanel.Visible = false;
			this.noDataPanel.Name = "_noDataPanel";
			this.noDataPanel.Controls.Add(this.noDataPictureBoxWithText);
			this.borderedPanel.Controls.Add(this.noDataPanel);
			base.Controls.Add(this.borderedPanel);
			base.Name = "MarginInfoControl";
			base.Size = new Size(293, 377);
			base.ResumeLayout(false);
		}

		/// <summary>
		/// True comes from UpdateNoDataPanel for synthetic instruments. The no-data panel and the
		/// table with its refresh strip are shown in turn, never together.
		/// </summary>
		private void ShowNoData(bool isMultiInstrument)
		{
			this.noDataPanel.Visible = isMultiInstrument;
			this.bottomPanel.Visible = (this.table.Visible = !isMultiInstrument);
		}
	}
}
