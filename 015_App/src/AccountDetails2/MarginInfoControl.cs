/*
 * Shows a side panel of funds, margin, fee and swap figures for the order being entered. A caller
 * first passes the order through SetOrderContext and then calls QueueRefresh. CalculateGroups then
 * runs on the UI thread, where it works out the row keys and fills the grid. UpdateGroup asks the
 * account's data cache for server margin data and writes each row's text through GetInfoValue. The
 * same row values are refreshed again on marshaller ticks, by the refresh button, or right after a
 * rebuild. The fields hold the current order context, and both the rebuild and the refresh read
 * it.
 */
namespace AccountDetails2
{
    using AccountDetails;
    using App.ModifyOrders;
    using com.TalnoNor.Trading.cache;
    using com.TalnoNor.Trading.cache.Comissions;
    using com.TalnoNor.Trading.util;
    using Globals;
    using Grid;
    using Orders2;
    using PanelNameAttribute;
    using Session;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;

    /// <summary>
    /// Side panel listing funds, margin, fees and swaps for the order being entered. Rows are
    /// rebuilt on the UI thread after a call to QueueRefresh, and their values are refreshed on the
    /// marshaller tick, on the refresh button, or when a new order context is set.
    /// </summary>
    public class MarginInfoControl : UserControl, IThemeLocalizable, ILocalizableScreen
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MarginInfoControl"/> class.
        /// </summary>
        public MarginInfoControl(SessionSettings settings, OrderProcessor orderProcessor)
        {
            // The list, brushes and renderer exist before InitializeComponent and ThemeChanged
            // run. This keeps them non-null for the grid callbacks and for the null-conditional
            // ThemeChanged call on valueRenderer.
            items = new List<InfoBlockItem>();
            blueBrush = new SolidBrush(Color.Empty);
            downBrush = new SolidBrush(Color.Empty);
            upBrush = new SolidBrush(Color.Empty);
            valueRenderer = new ValueColumnRenderer();
            InitializeComponent();

            sessionSettings = settings;
            this.orderProcessor = orderProcessor;
            Width = 220;
            Dock = DockStyle.Right;

            //1
            borderedPanel.Padding = new Padding(2, 5, 5, 0);
            borderedPanel.TabStop = false;
            // Builds a read-only, headerless grid with one InfoBlockItem column. Row labels come
            // from FormatGroupName and values from each item's CurrentValue. Column 0 gets the
            // custom value renderer.
            grid = new GridControl();
            {
                grid.AddColumn(new InfoBlockItem(), null);
                {
                    grid.IsReadOnly = true;
                    grid.AllowOnlyOneColumnSelection = true;
                    grid.DisplayMode = GridDisplayMode.Default;
                    grid.HeaderVisible = false;
                    grid.AllowTotal = false;
                    grid.ShowMinMaxScrollBarButtons = false;
                    grid.UseBorderedPanel = false;
                    grid.UseTableColorSettings = false;
                    grid.RowResizeEnabled = true;
                    grid.UseOldDrawingRowsAndBorders = false;
                    grid.StretchColumns = true;
                    grid.AutoRowHeight = true;
                    grid.SelectionMode = GridSelectionMode.FullRow;
                    grid.ResizeStep = 2; 
                    grid.CaptionResizeStep = 3;
                    grid.Dock = DockStyle.Fill;
                    grid.UseXTD = false;
                    grid.TabStop = false;
                    
                    // The first-cell draw hook lets DrawColors paint chosen risk rows in up or
                    // down colours instead of the default text colour.
                    grid.FirstCellsDrawAction += _firstCellsDrawAction;
                    grid.GetCellText = FormatGroupName;

                    grid.IsVerticalLinesVisible = true;

                    // tableColumns holds two entries once AddColumn has run, and both are aligned
                    // to the left here.
                    grid.tableColumns[0].Alignment = DataGridViewContentAlignment.MiddleLeft;
                    grid.tableColumns[0].CaptionAlignment = DataGridViewContentAlignment.MiddleLeft;
                    grid.tableColumns[1].Alignment = DataGridViewContentAlignment.MiddleLeft;
                    grid.tableColumns[1].CaptionAlignment = DataGridViewContentAlignment.MiddleLeft;

                    grid.ShowRefreshPanel = false;
                    grid.VisibleBottomUnitials = 23;
                }

                grid.tableColumns[0].CellStuff = valueRenderer;
            }
            borderedPanel.Controls.Add(grid);

            //2
            footerPanel = new Panel();
            footerPanel.Height = 51;
            footerPanel.BackColor = Color.Transparent;
            footerPanel.Dock = DockStyle.Bottom;
            footerPanel.Padding = new Padding(0,16,11,16);
            borderedPanel.Controls.Add(footerPanel);
            {
                // The refresh button sits in the bottom footer. Clicking it recalculates values at
                // once, without waiting for the next qualifying marshaller tick.
                refreshButton = new RefreshButton(30f, 1f);
                refreshButton.BackColor = Color.Transparent;
                refreshButton.Size = new Size(19, 19);
                refreshButton.Dock = DockStyle.Right;
                refreshButton.Click += _refreshButtonClick;
                refreshButton.TabStop = false;
                footerPanel.Controls.Add(refreshButton);
            }

            tickCounter = 0;
            currencyForFormat = String.Empty;
            feeCurrency = String.Empty;
            lastMarginInitCache = 0;

            // The handler runs on every marshaller tick for as long as the control lives. Dispose
            // removes it, so the marshaller no longer calls into a disposed control.
            MainWindow.Marshaller.ChecksTick += _marshallerChecksTick;

            // ThemeChanged and Localize touch grid, refreshButton and noDataPictureBox. They must
            // run only after all three have been created above.
            ThemeChanged();
            Localize();

            // The panel starts hidden. UpdateGroup checks Visible, so nothing is calculated until
            // a caller shows the panel.
            IsPanelVisible = false;
        }

        /// <summary>
        /// The setter changes both the requested flag and the real Visible property. The getter
        /// returns the flag, because WinForms reports Visible as false whenever a parent is hidden,
        /// even if this control was asked to show.
        /// </summary>
        public bool IsPanelVisible
        { 
            set 
            {
                visibleFlag = Visible = value;
            }
            get => visibleFlag;
        }

        /// <summary>
        /// When set, the next marshaller tick that is a multiple of ten runs UpdateGroup.
        /// UpdateGroup clears the flag when it finishes.
        /// </summary>
        public bool IsRecalcPending 
        {
            get => recalcPending; 
            internal set => recalcPending = value;
        }

        public void ThemeChanged()
        {
            // Brushes and column colours are looked up again from the current theme on every call,
            // so switching themes also repaints the coloured values.
            var Colors = AppStyle.GetInstance().Theme.Colors;
            if (grid != null)
            {
                grid.ThemeChanged();
                grid.tableColumns[0].VerticalNameForegroundColor = Colors.TableVerticalNameForegroundColor;
                grid.tableColumns[1].VerticalNameForegroundColor = Colors.TableVerticalValueForegroundColor;
                grid.InitialBackColor = Colors.Window_BackgroundColor;
                
                blueBrush = BrushFactory.GetBrush(Colors.TableValueBlueBackColor);
                upBrush = BrushFactory.GetBrush(Colors.TableValueUpForeColor);
                downBrush = BrushFactory.GetBrush(Colors.TableValueDownForeColor);
            }

            noDataPictureBox.Image = AppStyle.GetInstance().Theme.GetBitmap(@"i_messagebox.32x32_icon_info.png", IconSize.Default);
            noDataPictureBox.ForeColor = Colors.LabelForeColor;

            valueRenderer?.ThemeChanged();
        }

        public void Localize()
        {
            ToolTipManager.GetInstance().SetToolTip(refreshButton, Localization.Localize("panel.newOrderEntry.RefreshMarginReq"), false, false);
            noDataPictureBox.Text = Localization.Localize("MarginInfoControl.NotAllowedForSynth");
            noDataPictureBox.Font = AppStyle.GetInstance().GetFonts().FontText();
        }

        /// <summary>
        /// Stores the whole order context in fields. It calculates nothing itself: the caller must
        /// follow with QueueRefresh to rebuild rows, or let the pending flag trigger a value
        /// refresh.
        /// </summary>
        public void SetOrderContext(Account acc, AssetBalance assBal, AssetBalance feeAssBal, Instrument2 instr, bool buySide, decimal? price, decimal? stopPrice, decimal amount, ProductType productType, short? leverage)
        {
            account = acc;
            assetBalance = assBal;
            feeAssetBalance = feeAssBal;
            instrument = instr;
            this.buySide = buySide;
            this.price = price;
            this.stopPrice = stopPrice;
            // Outside the contracts model, the entered amount is divided by the instrument's tick
            // value in base currency. For example, 100 with a tick value of 10 is stored as 10.
            this.amount = !sessionSettings.IsContractsModel() ?
                amount / (decimal)PriceFormatter.GetFuturesTickValueInBaseCurrency(instrument) : amount;
            this.productType = productType;
            // -1 marks after-trade funds as not yet known. UpdateGroup replaces it with the server
            // value, or with -1 again when the cache returns nothing.
            serverMarginValue = -1;
            this.leverage = leverage;
            // Forces a recalculation on the next tenth marshaller tick, even if the rows are not
            // rebuilt.
            IsRecalcPending = true;
        }

        /// <summary>
        /// Gets the group value.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="prrrice">The prrrice.</param>
        /// <param name="instrument">The instrument.</param>
        /// <param name="account">The account.</param>
        /// <param name="assetBalance">The asset balance.</param>
        /// <param name="orderProcessor">The order processor.</param>
        /// <param name="amount">The amount.</param>
        /// <param name="priceValue">The price value.</param>
        /// <param name="stopPriceValue">The stop price value.</param>
        /// <param name="sessionSettings">The session settings.</param>
        /// <param name="lastMarginInit">The last margin init.</param>
        /// <returns></returns>
        public string GetInfoValue(string key, double prrrice, Instrument2 instrument, Account account, AssetBalance assetBalance, AssetBalance feeAssetBalance, OrderProcessor orderProcessor, decimal amount, decimal? priceValue, decimal? stopPriceValue, SessionSettings sessionSettings, ref double lastMarginInit, ProductType productType, ServerMargin serverMargin, double afterTradeFunds)
        {
            // Returns null when there is no account, no instrument, or no quote of any validity.
            // The row then has no value text rather than "---".
            if (account == null || instrument == null || instrument.GetLastQuote(QuoteValid.Any) == null)
                return null;

            switch (key)
            {
                // The five fund rows read one FundItems value from the asset balance and truncate
                // it to the asset's format. Without an asset balance they show "---".
                case FormatGroupBalance: 
                    return (assetBalance == null
                        ? "---"
                        : assetBalance.formatTruncatePrice(Utils.GetFundValue(FundItems.Balance, account, assetBalance, null)));

                case FormatGroupAvvilible:
                    return (assetBalance == null
                        ? "---"
                        : assetBalance.formatTruncatePrice(Utils.GetFundValue(FundItems.AvailableFunds, account, assetBalance, null)));

                case FormatGroupIncoming:
                    return (assetBalance == null
                        ? "---"
                        : assetBalance.formatTruncatePrice(Utils.GetFundValue(FundItems.IncomingFunds, account, assetBalance, null)));

                case FormatGroupMarginAvailible:
                    return (assetBalance == null
                        ? "---"
                        : assetBalance.formatTruncatePrice(Utils.GetFundValue(FundItems.AvailableMargin, account, assetBalance, null)));

                case FormatGroupBlockedForStocksNew:
                    return (assetBalance == null
                     ? "---"
                     : assetBalance.formatTruncatePrice(Utils.GetFundValue(FundItems.TotalBlockingComissions, account, assetBalance, null)));

                case FormatGroupInit:
                case FormatGroupMaint:
                case FormatGroupWarning:
                    // When the order type is 10034 and there is no last quote, the margin rows
                    // show "---" instead of reading the server rate.
                    if (orderProcessor.GetOrderType() == 10034
                        && instrument.LastQuote == null)
                        return "---";
                    // All three margin rows read fields of the same MarginRequirement for the
                    // current trading mode. The Init case also writes the value back through
                    // lastMarginInit.
                    MarginRequirement rate = serverMargin.GetMarginRate(orderProcessor.GetTradingMode());
                    var val = 0d;
                    switch (key)
                    {
                        case FormatGroupInit:
                            val = lastMarginInit = rate.InitMarginOptionBuying;
                            break;
                        case FormatGroupMaint:
                            val = rate.MaintMarginOptionBuying;
                            break;
                        case FormatGroupWarning:
                            val = rate.WarningMarginOptionBuying;
                            break;
                    }
                    return GetValueWithAssetFormat(val, assetBalance, account);

                case FormatGroupImpactOnPortfolio:
                case FormatGroupAfterTradeFunds:
                    if (orderProcessor.GetOrderType() == 10034
                    && instrument.LastQuote == null)
                        return "---";
                    // Impact on portfolio is the after-trade funds minus the current available
                    // funds. The available figure is the buying-power item for the server's base
                    // currency when present, otherwise AvailableMargin; with no asset balance, it
                    // is the account's MarginAvailable.
                    if (key == FormatGroupImpactOnPortfolio)
                    {
                        var delta = 0d;
                        if (assetBalance != null)
                        {
                            var availableFunds = assetBalance.BuyingPowerAvailableFundsItems.TryGetValue(serverMargin.GetBaseCurrencyForAssetBalanceBuyingPower(), out var tmpDouble) ? tmpDouble : double.NaN;
                            // The subtraction is done in decimal and then converted back to
                            // double. For example, 900 after trade against 1000 available gives a
                            // delta of -100.
                            delta = (double)((decimal)afterTradeFunds - (decimal)(!double.IsNaN(availableFunds)
                              ? availableFunds
                              : assetBalance.AvailableMargin));
                        }
                        else
                        {
                            delta = (double)((decimal)afterTradeFunds - (decimal)account.MarginAvailable);
                        }
                        
                        // With no price (0) or unknown after-trade funds (-1), the row shows a
                        // formatted zero instead of a delta.
                        var value = (prrrice == 0
                            || afterTradeFunds == -1
                            ? GetValueWithAssetFormat(0, assetBalance, account)
                            : GetValueWithAssetFormat(delta, assetBalance, account));
                        // Only a real, strictly positive delta gets a leading "+". Negative values
                        // already carry their own sign from the formatter, and zero gets no sign.
                        return prrrice != 0
                           && afterTradeFunds != -1
                           && (delta > 0)
                            ? "+" + value
                            : value;
                    }
                    // After-trade funds subtract the total fee, obtained by calling this method
                    // again with the Total fee key. That key falls through to the default branch.
                    // A result that is "---" or otherwise does not parse as a double counts as 0.
                    double.TryParse(
                        GetInfoValue(FormatGroupTotalFee, prrrice, instrument, account,
                            assetBalance, feeAssetBalance, orderProcessor, amount, priceValue,
                            stopPriceValue, sessionSettings, ref lastMarginInit, productType, serverMargin, afterTradeFunds), out double totalFeeValue);
                    // For example, after-trade funds of 5000 and a fee text of "12.5" show 4987.5.
                    // Funds of -1 show a formatted zero.
                    return afterTradeFunds != -1
                        ? GetValueWithAssetFormat(afterTradeFunds - totalFeeValue, assetBalance, account)
                        : GetValueWithAssetFormat(0, assetBalance, account);

                case FormatGroupMarginDelta:
                    // Spread in loss needs both spread-adjusted sides of the last quote. If either
                    // one is NaN, the row shows "---".
                    if (instrument?.LastQuote == null) return "---";
                    var lastQuote = instrument.LastQuote;
                    var bidSpread = lastQuote.BidSpread(account, instrument, true);
                    var askSpread = lastQuote.AskSpread(account, instrument, true);
                    if (double.IsNaN(bidSpread) || double.IsNaN(askSpread)) return "---";
                    // Spread times amount times lot size. The subtraction is done in decimal so
                    // tiny spreads keep their digits. For example, ask 1.1002, bid 1.1000, amount
                    // 2 and lot 100000 give 40.
                    var value1 = (double)((decimal)askSpread - (decimal)bidSpread) *
                                 ((double)amount * instrument.LotSize);
                    // The cost is negated and converted from the instrument's Exp2 currency into
                    // the asset or account base currency at the mid cross rate, then scaled by the
                    // position price multiplier. The 40 above becomes -40 at a cross rate and
                    // multiplier of 1.
                    value1 = (-value1) * Session.AppContext.GetCurrent().Connection.DCache.CrossRates.GetCrossPrice(instrument.Exp2, assetBalance != null
                                      ? assetBalance.Asset.Name
                                      : account.BaseCurrency, CrossPriceMode.Mid, RateSource.Default) * Position2.GetPriceMultiplier(instrument);
                    return GetValueWithAssetFormat(value1, assetBalance, account);

                case FormatGroupTickValue:
                    // A missing stop price counts as 0. A null priceValue makes the comparison
                    // false, so limitPrice becomes the stop value. For example, price 50 with stop
                    // 52 gives 52.
                    decimal stopValue = stopPriceValue ?? 0;
                    double limitPrice = priceValue > stopValue ? (double)priceValue.Value : (double)stopValue;
                    // The tick cost uses the order amount times lot size. The price passed is the
                    // current price, except for order type 10076, where the larger of the limit
                    // and stop prices above is used.
                    double tickCost = (double)Utils.GetMaxTickValueInTradingCurrencies(instrument, account, amount * (decimal)instrument.LotSize, assetBalance,
                        orderProcessor.GetOrderType() != 10076
                            ? prrrice
                            : limitPrice);
                    return GetValueWithAssetFormat(tickCost, assetBalance, account);
                case FormatGroupAllowShortPositions:
                    return InstrumentRules.GetShortFutNotAllowed(instrument, productType, account);

                case FormatGroupGross:
                    return GetValueWithAssetFormat(assetBalance.TodayGrossPNL, assetBalance, account);

                case FormatGroupNet:
                    return GetValueWithAssetFormat(assetBalance.TodayRealizedPNL, assetBalance, account);

                case FormatGroupFee:
                    return GetValueWithAssetFormat(assetBalance.TodayFees, assetBalance, account);

                // Trade counts come from the asset balance when there is one, otherwise from the
                // account. A null count shows the localized "Calculating" text.
                case FormatGroupTrades:
                    return assetBalance != null
                        ? assetBalance.TodayTrades == null
                            ? Localization.Localize("general.Calculating")
                            : assetBalance.TodayTrades.ToString()
                        : account.TodayTrades == null
                            ? Localization.Localize("general.Calculating")
                            : account.TodayTrades.ToString();

                case FormatGroupSwapBuy:
                case FormatGroupSwapSell: 
                    // Swap rows use the buy or sell swap from the server margin data. If there is
                    // no margin data or no swap value, the row shows "---".
                    var swapValue = key == FormatGroupSwapBuy 
                        ? serverMargin?.GetBuyingCurrencySwap() 
                        : serverMargin?.GetSellingCurrencySwap();
                    if (!swapValue.HasValue) return "---";
                    return GetValueWithCommissionAssetFormat(swapValue.Value, assetBalance, account);
                case FormatGroupSwapInfo:
                    if (string.IsNullOrEmpty(serverMargin?.GetSwapDescription()))
                        return "---";
                    return serverMargin.GetSwapDescription();
                case FormatGroupAfterTradeCash:
                    // Cash after trade uses the current trading mode. A missing value shows "---",
                    // and UpdateGroup then hides that row.
                    var cash = serverMargin.GetCashAfterTrade(orderProcessor.GetTradingMode());

                    if (!cash.HasValue) return "---";
                    return GetValueWithAssetFormat(cash.Value, assetBalance, account);
                default:
                    // Keys that match none of the named cases are tried in turn: first as a
                    // commission type, then as an instant-delivery tool type, then as a
                    // buying-power item name on the asset balance. The first match wins.
                    CommissionTypes comType = default;
                    if (CommissionItem.TryGetComissionTypeByKey(key, ref comType))
                    {
                        // The commission is looked up in the server margin data, with a flag that
                        // is true when the trading mode equals 10000. It is formatted against the
                        // fee asset balance, not the order's asset balance.
                        var commission = CommissionPlan.GetComission(comType, serverMargin , orderProcessor.GetTradingMode() == 10000);
                        if (!commission.HasValue)
                            return "---";
                        return GetValueWithCommissionAssetFormat(commission.Value,
                            feeAssetBalance, account);
                    }
                    InstantDeliveryToolType payTax = default;
                    if (CommissionItem.TryGetInstantDeliveryToolType(key, ref payTax))
                    {
                        var commission = CommissionPlan.GetComissionForInstantDelivery(payTax, orderProcessor, amount, priceValue, stopPriceValue, account, instrument, serverMargin);
                        if (!commission.HasValue)
                            return "---";
                        return GetValueWithCommissionAssetFormat(commission.Value,
                            feeAssetBalance, account);
                    }
                    // Buying-power item names are added as row keys by GetRiskGroupFormatValues,
                    // so their values come back here by name.
                    if (assetBalance != null)
                        if (assetBalance.BuyingPowerAvailableFundsItems.TryGetValue(key, out var res))
                        {
                            return assetBalance.formatTruncatePrice(res);
                        }
                    // Any key still unmatched, including one with no asset balance, shows "---".
                    return "---";
            }
        }

        /// <summary>
        /// Resizes the instrument details panel.
        /// </summary>
        public void UpdateWidth(int parentWidth, bool isDetached)
        {
            if (grid != null && IsPanelVisible)
            {
                // The panel takes whatever width the parent has beyond 342 px. A detached window
                // whose width comes out at 0 or less falls back to 334 px.
                int width = parentWidth - 342;
                if (isDetached && width <= 0)
                {
                    width = 334;
                }
                Width = width;
            }
            else
            {
                Width = 0;
            }
        }

        /// <summary>
        /// Calculations the groups.
        /// </summary>
        public void QueueRefresh()
        {
            // The refresh is queued on the thread pool, and CalculateGroups marshals its work
            // back to the UI thread through Invoke.
            ThreadPoolRunner.QueueUserWorkItem(CalculateGroups);
        }

        /// <summary>
        /// Calculates the groups.
        /// </summary>
        void CalculateGroups(object obj)
        {
            // Without a grid there is nothing to fill, so the method returns before switching
            // threads.
            if (grid == null)
                return;

            // When called from the thread pool, the method re-enters itself on the UI thread.
            // Everything below touches controls, so it must run there.
            if (InvokeRequired)
            {
                Invoke(new Action<object>(CalculateGroups), obj);
                return;
            }
           
            // The fee currency is worked out before the rows are rebuilt. UpdateFeeCurrency can
            // later replace it with the first commission currency sent by the server.
            feeCurrency = CommissionPlan.GetTargetCurrency(account, instrument, orderProcessor.GetTradingMode() == 10000);

            // The risk title suffix is the asset name. Without an asset balance, it is " - " plus
            // the account's base currency. FormatGroupName adds a further space, so "Title"
            // becomes "Title  - USD".
            currencyForFormat = assetBalance != null
                ? assetBalance.Asset.Name
                : account != null
                    ? " - " + account.BaseCurrency
                    : String.Empty;

            // items is replaced by new InfoBlockItem objects each time. Any visibility changes
            // UpdateGroup made to the old items are dropped.
            items = LoadTablePropperties(instrument, account, buySide, sessionSettings, productType);

            // IsHeaderlessFull stays true while rows are cleared and added, and is reset to false
            // only after the layout is reloaded.
            grid.ClearRows();
            grid.IsHeaderlessFull = true;
            grid.ResetLayout();
           
            // Rows are added only when there is an account. This is why UpdateGroup, which returns
            // on an empty grid, can rely on account being set.
            if(account!=null)
            {                
                // Items whose key is hidden in localization get no row, but they stay in items, so
                // UpdateGroup still computes their values.
                for (int i = 0; i < items.Count; i++)
                    if (!Localization.IsHidden(items[i].ItemKey))
                        grid.AddRow(items[i]);
                grid.CaptionResizeStep = 3;
                grid.ResizeStep = 2;
                grid.LoadTableProperties(null);
                grid.IsHeaderlessFull = false;
            }
            // Switches to the no-data panel for synthetic instruments, then fills the values at
            // once instead of waiting for a tick.
            MarginInfoSynth();

            UpdateGroup();
        }

        private void MarginInfoSynth()
        {
            // Only a change in state touches the panels. Calling this again with the same
            // instrument kind does nothing.
            var visible = instrument is SyntheticInstrument;
            if(visible != noDataPanel.Visible)
            {
                if (InvokeRequired)
                    Invoke(new Action<bool>(MarginInfoSynthAction), visible);
                else
                    MarginInfoSynthAction(visible);
            }
        }

        List<InfoBlockItem> LoadTablePropperties(Instrument2 instrument, Account account, bool isBuySide, SessionSettings sessionSettings, ProductType productType = ProductType.Regular)
        {
            if (instrument == null)
                return new List<InfoBlockItem>();

            // One counter runs across both groups, so risk rows sort before fee rows. With five
            // risk keys, those get 0 to 4 and the first fee key gets 5.
            int priority = 0;

            List<InfoBlockItem> fillGroupCoefficients = new List<InfoBlockItem>();
            foreach (var key in GetRiskGroupFormatValues(instrument, account, isBuySide, productType))
            {
                fillGroupCoefficients.Add(new InfoBlockItem(key, FormatGroupRiskTitle, priority++, sessionSettings));
            }
            foreach (var key in GetFeeGroupFormatValues(instrument, account))
            {
                fillGroupCoefficients.Add(new InfoBlockItem(key, FormatGroupFeeTitle, priority++, sessionSettings));
            }

            return fillGroupCoefficients;
        } //method LoadTablePropperties

        List<string> GetFeeGroupFormatValues(Instrument2 instrument, Account account)
        {
            if (Localization.IsHidden(FormatGroupFeeTitle) || account == null)
                return new List<string>();

            // Commission keys come first, then swap info if the instrument has non-blank short
            // swap info, then swap buy and swap sell unless their keys are hidden.
            var commissionTypes = CommissionPlan.GetGroupRowComissionKeys(account, instrument);
                   
            if (!ICSharpCode.NRefactory.ExtensionString.IsNullOrWhiteSpace(instrument.ShortSwapInfo))
            {
                commissionTypes.Add(FormatGroupSwapInfo);
            }

            if (!Localization.IsHidden(FormatGroupSwapBuy))
            {
                commissionTypes.Add(FormatGroupSwapBuy);
            }

            if (!Localization.IsHidden(FormatGroupSwapSell))
            {
                commissionTypes.Add(FormatGroupSwapSell);
            }

            return commissionTypes;
        }

        List<string> GetRiskGroupFormatValues(Instrument2 instrument, Account account, bool isBuySide, ProductType productType)
        {
            // A hidden risk title drops the whole risk group.
            if (Localization.IsHidden(FormatGroupRiskTitle))
                return new List<string>();

            if (instrument is SyntheticInstrument) //Если инструмент синтетический - не выводим блок Baivable и маржу
                return new List<string>();

            // A trading balance of 254 switches the group to a different layout. Net and gross
            // rows appear, and the margin, delta and tick rows are left out.
            var isCombineTradingBalance = instrument.TradingBalance == 254;

            var marginType = RiskPlan.GetCalculateMarginType(account, instrument, productType);

            List<string> fillGroupCoefficients = new List<string>();
            fillGroupCoefficients.Add(FormatGroupBalance);
            fillGroupCoefficients.Add(FormatGroupAvvilible);
            // This reads the assetBalance field, not a parameter, so it uses whatever
            // SetOrderContext stored last. Buying-power items are listed right after Available
            // funds.
            if (assetBalance != null)
            {
                foreach (var item in assetBalance.BuyingPowerAvailableFundsItems)
                { 
                     fillGroupCoefficients.Add(item.Key);            
                }
            }
            fillGroupCoefficients.Add(FormatGroupIncoming);
            fillGroupCoefficients.Add(FormatGroupMarginAvailible);
            // The three margin levels and the impact row appear only when the balance is not 254
            // and the margin type is not Forex.
            if (!isCombineTradingBalance && marginType != MarginTypes.Forex)
            {
                fillGroupCoefficients.Add(FormatGroupInit);
                fillGroupCoefficients.Add(FormatGroupMaint);
                fillGroupCoefficients.Add(FormatGroupWarning);
                fillGroupCoefficients.Add(FormatGroupImpactOnPortfolio);
            }
            if (isCombineTradingBalance)
                	fillGroupCoefficients.AddRange(GetNetGross(instrument, account, isBuySide));
            // After-trade funds are shown for every margin type except Forex, whatever the trading
            // balance.
            if (marginType != MarginTypes.Forex)
                fillGroupCoefficients.Add(FormatGroupAfterTradeFunds);
            fillGroupCoefficients.Add(FormatGroupBlockedForStocksNew);
            // Spread in loss and tick cost appear only outside the 254 layout.
            if (!isCombineTradingBalance)
            {
                fillGroupCoefficients.Add(FormatGroupMarginDelta);
                fillGroupCoefficients.Add(FormatGroupTickValue);
            }
            // The short-positions row is added only when IsShortFutNotAllowed returns false.
            if (!InstrumentRules.IsShortFutNotAllowed(instrument))
            {
                fillGroupCoefficients.Add(FormatGroupAllowShortPositions);
            }
            // After-trade cash is always listed. UpdateGroup hides it when its value comes back
            // empty or "---".
            fillGroupCoefficients.Add(FormatGroupAfterTradeCash);

            return fillGroupCoefficients;
        }

        List<string> GetNetGross(Instrument2 instrument, Account account, bool isBuySide)
        {
            List<string> netGrossFormatValues = new List<string>();
            // Net rows appear only when the account's commission item for this instrument is not
            // empty. A gross row is always added.
            var isNetGrossVisible = account != null && !account.CommissionPlan.GetCommissionItem(instrument).IsEmpty;
            // Buy orders get Pay rows and sell orders get Receive rows, with net placed before
            // gross.
            if (isBuySide)
            {
                if (isNetGrossVisible)
                    netGrossFormatValues.Add(FormatGroupNetPay);
                netGrossFormatValues.Add(FormatGroupGrossPay);
            }
            else
            {
                if (isNetGrossVisible)
                    netGrossFormatValues.Add(FormatGroupNetReceive);
                netGrossFormatValues.Add(FormatGroupGrossReceive);
            }

            return netGrossFormatValues;
        }

        /// <summary>
        /// Handles the ChecksTick event of the Marshaller.
        /// </summary>
        void _marshallerChecksTick()
        {
            // Only every tenth tick does any work. The button's progress then goes from 1 at tick
            // 10 up to 30 at tick 300.
            tickCounter += 1;
            if (tickCounter % 10 == 0)
            {
                refreshButton.ProgressPosition = tickCounter / 10f;
                // Tick 300 forces a refresh, and UpdateGroup resets the counter to 0. That gives a
                // periodic refresh every 300 ticks even when nothing is pending.
                if (IsRecalcPending || tickCounter % 300 == 0) UpdateGroup();
            }
        }

        /// <summary>
        /// Updates the group.
        /// </summary>
        void UpdateGroup()
        {
            // The counter is reset before the early-return checks, so the progress restarts even
            // when no values are computed.
            tickCounter = 0;
            // Values are computed only for a visible panel that has rows and an instrument. Rows
            // exist only when an account was present at the last rebuild.
            if (grid == null || !Visible || grid.Rows.Count == 0 || instrument == null) return;
            grid.IsHeaderlessFull = true;
            decimal bid = -1;
            decimal ask = -1;

            // Bid and ask stay at -1 when there is no last quote. Otherwise they are the
            // spread-adjusted sides of the quote, converted with -1 as the fallback.
            if (instrument.LastQuote != null)
            {
                var bidSpread = instrument.LastQuote.BidSpread(account, instrument, true);
                var askSpread = instrument.LastQuote.AskSpread(account, instrument, true);

                bid = (decimal)Utils.IsDoubleValue(bidSpread, -1);
                ask = (decimal)Utils.IsDoubleValue(askSpread, -1);
            }       
            
            // The working price is chosen from the order type, side, quote and entered prices. A
            // result of -1 becomes NaN, so an unusable price is never sent to the cache as -1.
            double currentPrice = (double)Utils.GetPriceByMarketOrLimit(null, orderProcessor.GetOrderType(), buySide,  bid, ask, price ?? 0, stopPrice ?? 0);
            currentPrice = currentPrice == -1 ? double.NaN : currentPrice;

            // The query carries the full order context. The margin rates come from the account's
            // data cache, and the result can be null.
            DataCacheQuery tmp = new DataCacheQuery();
            tmp.SetAccount(account);
            tmp.SetInstrument(instrument);
            tmp.SetAmount((double)amount);
            tmp.SetTradingMode(orderProcessor.GetTradingMode());
            tmp.SetPrice(currentPrice);
            tmp.SetOrderType(orderProcessor.GetOrderType());
            tmp.SetStopPrice((double?)stopPrice);
            tmp.SetProductType(productType);
            tmp.SetLeverage(leverage);
            var marginRateCacheData = account.DataCache.GetMarginRate(tmp); //из кэша

            UpdateFeeCurrency(marginRateCacheData, ref feeCurrency, buySide);

            // After-trade funds are taken from the cache result for the current trading mode, with
            // -1 when there is no result. That -1 is what GetInfoValue checks for.
            serverMarginValue = marginRateCacheData?.GetAfterTradeFunds(orderProcessor.GetTradingMode()) ?? -1;
            foreach (var fillGroupCoefficient in items)
            {
                // Each row is filled on its own. An exception while computing one value shows
                // "---" for that row only, and the other rows still update.
                try
                {
                    fillGroupCoefficient.CurrentValue = GetInfoValue(fillGroupCoefficient.ItemId, currentPrice, instrument, account, assetBalance, feeAssetBalance, orderProcessor, amount, price, stopPrice, sessionSettings, ref lastMarginInitCache, productType, marginRateCacheData, serverMarginValue);
                    // Swap info and after-trade cash rows are hidden when they come back blank or
                    // "---". This code never turns them back on; only the new items from a rebuild
                    // replace them.
                    if (fillGroupCoefficient.ItemId == FormatGroupSwapInfo || fillGroupCoefficient.ItemId == FormatGroupAfterTradeCash)
                        if (fillGroupCoefficient.CurrentValue == "---" || String.IsNullOrWhiteSpace(fillGroupCoefficient.CurrentValue))
                            fillGroupCoefficient.IsVisible = false;
                }
                catch
                {
                    fillGroupCoefficient.CurrentValue = "---";
                }
            }

            grid.IsHeaderlessFull = false;
            grid.RefreshTable(true);
            // The renderer gets the server's buying-power base currency only when the asset
            // balance has buying-power items and cache data exists. Otherwise it gets an empty
            // string.
            valueRenderer.IndicatorCurrency = (assetBalance != null && assetBalance.BuyingPowerAvailableFundsItems.Any()) && marginRateCacheData != null ? marginRateCacheData.GetBaseCurrencyForAssetBalanceBuyingPower() : string.Empty;
            // Clearing the flag stops every tenth tick from recomputing until SetOrderContext sets
            // it again.
            IsRecalcPending = false;
        }

        void _refreshButtonClick(object sender, EventArgs e)
        {
            UpdateGroup();
        }

        void _firstCellsDrawAction(System.Drawing.Graphics gr, GridCellEventArgs ev)
        {
            try
            {
                // Custom colouring applies only with an asset balance and only for draw type 1.
                // Every other cell is drawn by the grid itself.
                if (assetBalance == null)
                    return;
                if (ev.TypeOfDrawingIsFirstColumn != 1)
                    return;

                // Only the listed fund and risk rows get signed colours. Fee, swap, net and gross
                // rows keep the default drawing.
                switch (((InfoBlockItem)ev.OwnerCoefficient).ItemKey)
                {
                    case FormatGroupBalance:
                    case FormatGroupAvvilible:
                    case FormatGroupIncoming:
                    case FormatGroupMarginDelta:
                    case FormatGroupAfterTradeCash:
                    case FormatGroupMarginAvailible:
                    case FormatGroupTickValue:
                    case FormatGroupInit:
                    case FormatGroupWarning:
                    case FormatGroupMaint:
                    case FormatGroupImpactOnPortfolio:
                    case FormatGroupBlockedForStocksNew:
                    case FormatGroupAfterTradeFunds:
                        DrawColors(gr, ev);
                        break;
                }
            }
            catch (Exception ex)
            {
                // Exceptions are reported here instead of being thrown out of the grid's draw
                // callback.
                Utils.ProcessException(ex);
            }
        }

        void DrawColors(Graphics gr, GridCellEventArgs ev)
        {
            // The first space-separated token is treated as the number, so a currency suffix is
            // ignored. For example, "-12.50 USD" yields "-12.50".
            string val = ev.StringFormatToDraw.Value;
            string[] values = val.Split(' ');
            string currVal = values.Length > 1 ? values[0] : val;

            // "---" and values that start with "0" and convert to zero are drawn with the cell's
            // back brush. Anything starting with "-" uses the down brush, and all else uses the up
            // brush. "0.5" converts to non-zero, so it gets the up brush.
            Brush color = (currVal.StartsWith("0") && Utils.ConvertDouble(currVal) == 0d) || currVal == "---" ? ev.CurrentBackBrush : (currVal.StartsWith("-") ? downBrush : upBrush);

            gr.DrawString(val, ev.CurrentFont, color, ev.CurrentRectangle, ev.CurrentStringFormat);

            // Marking the cell as painted tells the grid not to draw this text again.
            ev.CellIsPainted = true;
        }

        /// <summary>
        /// Formats an group value.
        /// </summary>
        /// <param name="groupValue">Value of the group.</param>
        /// <returns></returns>
        string FormatGroupName(string groupValue)
        {
            // The grid uses this overload as its cell-text callback. It supplies the currencies
            // last set by CalculateGroups and UpdateFeeCurrency.
            return FormatGroupName(groupValue, currencyForFormat, feeCurrency);
        }

        /// <summary>
        /// Формат группы значений
        /// </summary>
        /// <param name="groupValue"></param>
        /// <param name="currencyForFormatGroup"></param>
        /// <param name="feeCurrencyForFormatGroup"></param>
        /// <returns></returns>
        public string FormatGroupName(string groupValue, string currencyForFormatGroup, string feeCurrencyForFormatGroup)
        {
            // Every key is localized. Only the risk and fee titles get a currency appended; row
            // keys and the today title return the localized text alone.
            string result = Localization.Localize(groupValue);
            switch (groupValue)
            {
                case FormatGroupRiskTitle:
                    result += (" " + currencyForFormatGroup);
                    break;
                case FormatGroupFeeTitle:
                    // The fee title appends the fee currency unless the localization flag for
                    // hiding it is set.
                    result += (Localization.IsFlagSet("OrderEntry.InfoBlock.2.FeeGroup.HideFeeCurrency") ? "" : " " + feeCurrencyForFormatGroup);
                    break;
                case FormatGroupTodayTitle:
                    break;
            }

            return result;
        }

        private static void UpdateFeeCurrency(ServerMargin marginServer, ref string feeCurrencyForFormatGroup, bool isBuy)
        {
            // Picks the selling or buying commission currencies by order side and takes the name
            // of the first one.
            var nullCheck = !isBuy ? marginServer?.GetSellingCurrencyComission() : marginServer?.GetBuyingCurrencyComission();
            var ccpValue = nullCheck != null && nullCheck.Count > 0 ? nullCheck.FirstOrDefault().GetName() : null;
            // The stored fee currency is overwritten only by a non-empty name. Without server data
            // it keeps its earlier value.
            if (!String.IsNullOrEmpty(ccpValue))
                feeCurrencyForFormatGroup = ccpValue;
            return;
        }

        private static string GetValueWithCommissionAssetFormat(double val, AssetBalance assetBalance, Account account)
        {
            // Commission values with an asset balance are formatted without the asset currency.
            // Without one, the account's format is used.
            return assetBalance == null
                ? account.formatTruncatePrice(val)
                : assetBalance.formatTruncatePriceWithOutAssetCurrency(val);
        }

        private static string GetValueWithAssetFormat(double val, AssetBalance AssetBalance, Account account)
        {
            // Unlike the commission formatter above, this uses the asset's full price format when
            // an asset balance is present.
            return AssetBalance == null
                       ? account.formatTruncatePrice(val)
                       : AssetBalance.formatTruncatePrice(val);
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            // Handlers are detached before the base disposal. Only the owned container is
            // disposed, and only when disposing is true.
            if (refreshButton != null)
            {
                refreshButton.Click -= _refreshButtonClick;
            }
            if (disposing && (ownedDisposable != null))
            {
                ownedDisposable.Dispose();
            }
            MainWindow.Marshaller.ChecksTick -= _marshallerChecksTick;
            base.Dispose(disposing);
        }

        /// <summary>
        /// Инициализация компонентов
        /// </summary>
        private void InitializeComponent()
        {
            borderedPanel = new BorderedPanel();
            noDataPictureBox = new ImageTextPictureBox();
            noDataPanel = new BorderedPanel();
            SuspendLayout();
            // borderedPanel
            borderedPanel.Dock = DockStyle.Fill;
            borderedPanel.Location = new Point(0, 0);
            borderedPanel.Name = "borderedPanel";
            borderedPanel.Size = new Size(293, 377);
            borderedPanel.TabIndex = 0;
            // noDataPictureBox
            noDataPictureBox.Dock = DockStyle.Fill;
            noDataPictureBox.Name = "_noDataPictureBoxWithText";
            noDataPictureBox.SetTextImageRelation(TextImageRelation.ImageAboveText);
            noDataPictureBox.SetAlignment(StringAlignment.Near);
            // noDataPanel
            noDataPanel.Dock = DockStyle.Fill;
            noDataPanel.BackColor = Color.Transparent;
            noDataPanel.Visible = false;
            noDataPanel.Name = "_noDataPanel";
            noDataPanel.Controls.Add(noDataPictureBox);
            // MarginInfoControl
            borderedPanel.Controls.Add(noDataPanel);
            Controls.Add(borderedPanel);
            Name = "MarginInfoControl";
            Size = new Size(293, 377);
            ResumeLayout(false);
        }

        /// <summary>
        /// _margins the info synth action.
        /// </summary>
        /// <param name="isMultiInstrument">if set to <c>true</c> [is multi instrument].</param>
        private void MarginInfoSynthAction(bool isMultiInstrument)
        {
            // Synthetic instruments show the info panel in place of the grid and footer. The two
            // sets of controls are never visible together.
            noDataPanel.Visible = isMultiInstrument;
            footerPanel.Visible = grid.Visible = !isMultiInstrument;
        }

        #region fields
        /// <summary>
        /// BorderedPanel
        /// </summary>
        BorderedPanel borderedPanel;

        BorderedPanel noDataPanel;

        ImageTextPictureBox noDataPictureBox;

        /// <summary>
        /// Grid
        /// </summary>
        GridControl grid;

        /// <summary>
        /// Footer panel with the refresh button
        /// </summary>
        Panel footerPanel;

        /// <summary>
        /// Button to manually calculate groups
        /// </summary>
        RefreshButton refreshButton;

        /// <summary>
        /// Progress counter
        /// </summary>
        int tickCounter;

        /// <summary>
        /// Instrument
        /// </summary>
        Instrument2 instrument;

        /// <summary>
        /// Account
        /// </summary>
        Account account;

        /// <summary>
        /// AssetBalance
        /// </summary>
        AssetBalance assetBalance;

        AssetBalance feeAssetBalance;

        bool buySide;
        decimal? price;
        /// <summary>
        /// Стоп-цена
        /// </summary>
        decimal? stopPrice;
        decimal amount;
        /// <summary>
        /// Product Type
        /// </summary>
        ProductType productType;
        /// <summary>
        /// Leverage
        /// </summary>
        short? leverage;

        /// <summary>
        /// Order processor
        /// </summary>
        OrderProcessor orderProcessor;
        /// <summary>
        /// SessionSettings
        /// </summary>
        SessionSettings sessionSettings;

        /// <summary>
        /// FillGroupCoefficients
        /// </summary>
        List<InfoBlockItem> items;

        SolidBrush blueBrush;

        SolidBrush downBrush;
        SolidBrush upBrush;

        ValueColumnRenderer valueRenderer;

        IContainer ownedDisposable;

        /// <summary>
        /// Written by the Init margin case through a ref parameter on each refresh, and holds the
        /// last init margin value computed.
        /// </summary>
        double lastMarginInitCache;

        /// <summary>
        /// Currency suffix for the risk title, set in CalculateGroups.
        /// </summary>
        string currencyForFormat;

        /// <summary>
        /// Currency suffix for the fee title. It is set in CalculateGroups and can be replaced by
        /// UpdateFeeCurrency during UpdateGroup.
        /// </summary>
        string feeCurrency;

        /// <summary>
        /// After-trade funds from the server margin data, with -1 meaning unknown.
        /// </summary>
        double serverMarginValue;

        /// <summary>
        /// The visibility last requested through IsPanelVisible, kept apart from the Visible
        /// property.
        /// </summary>
        bool visibleFlag;

        /// <summary>
        /// Set by SetOrderContext and cleared by UpdateGroup; it tells the tick handler that values
        /// are stale.
        /// </summary>
        bool recalcPending;

        #endregion fields

        #region Group formats

        //RISK
        const string FormatGroupRiskTitle = "OrderEntry.InfoBlock.1.RiskGroup";

        /// <summary>
        /// Each constant below serves as both the localization key for a row label and the key
        /// GetInfoValue switches on.
        /// </summary>
        const string FormatGroupBalance = "OrderEntry.InfoBlock.Balance";
        const string FormatGroupAvvilible = "OrderEntry.InfoBlock.Availible funds";
        const string FormatGroupIncoming = "OrderEntry.InfoBlock.Incoming funds";
        const string FormatGroupMarginAvailible = "OrderEntry.InfoBlock.Margin availible";
        const string FormatGroupInit = "OrderEntry.InfoBlock.Init. margin";
        const string FormatGroupMaint = "OrderEntry.InfoBlock.Maint. margin";
        const string FormatGroupWarning = "OrderEntry.InfoBlock.WarningMargin";
        const string FormatGroupImpactOnPortfolio = "OrderEntry.InfoBlock.Impact on portfolio";
        const string FormatGroupAfterTradeFunds = "OrderEntry.InfoBlock.After trade funds";
        const string FormatGroupAfterTradeCash = "OrderEntry.InfoBlock.AfterTradeCash";
        const string FormatGroupMarginDelta = "OrderEntry.InfoBlock.Spread in loss";
        const string FormatGroupTickValue = "OrderEntry.InfoBlock.Tick cost * Qty.";
        const string FormatGroupNetPay = "OrderEntry.InfoBlock.Net pay";
        const string FormatGroupNetReceive = "OrderEntry.InfoBlock.Net receive";
        const string FormatGroupGrossPay = "OrderEntry.InfoBlock.Gross pay";
        const string FormatGroupGrossReceive = "OrderEntry.InfoBlock.Gross receive";
        const string FormatGroupBlockedForStocksNew = "OrderEntry.InfoBlock.BlockedForStocksNew";
        const string FormatGroupAllowShortPositions = "InstrumentDetailsPanel.AllowShortPositions";

        //FEE
        const string FormatGroupFeeTitle = "OrderEntry.InfoBlock.2.FeeGroup";

        const string FormatGroupFee = "OrderEntry.InfoBlock.Fee";

        //TODAY RESULTS
        const string FormatGroupTodayTitle = "OrderEntry.InfoBlock.3.TodayResultsGroup";

        const string FormatGroupGross = "OrderEntry.InfoBlock.Gross";

        const string FormatGroupNet = "OrderEntry.InfoBlock.Net";

        const string FormatGroupTrades = "OrderEntry.InfoBlock.Trades";

        const string FormatGroupSwapBuy = "OrderEntry.InfoBlock.SwapBuy";

        const string FormatGroupSwapSell = "OrderEntry.InfoBlock.SwapSell";

        const string FormatGroupSwapInfo = "OrderEntry.InfoBlock.SwapInfo";

        /// <summary>
        /// Total fee is not a named case in GetInfoValue. It is resolved through the default
        /// commission lookup, and After trade funds requests it from there.
        /// </summary>
        const string FormatGroupTotalFee = "OrderEntry.InfoBlock.Total fee";

        #endregion Group formats
    }
}
