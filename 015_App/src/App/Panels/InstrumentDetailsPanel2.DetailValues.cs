/*
 * Turns one display key into the formatted, localized text shown for the current instrument in the
 * vertical details panel. GetDetailValue reads the instrument and account from the data provider
 * and walks one ordered chain of key tests. It covers plain instrument fields, dates formatted
 * through GetShortTradeDate, risk-plan limits for the given product type, margin and leverage rows
 * addressed by prefix plus index, commission and swap lookups, additional info, and finally
 * session-period times. The first matching test wins, and any exception is logged and turns into
 * an empty string.
 */
using Resources;
using Fees;
using Controls2;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.cache.Comissions;
using com.TalnoNor.Trading.cache.history;
using com.TalnoNor.Trading.cache.Instruments;
using com.TalnoNor.Trading.controls.panels;
using com.TalnoNor.Trading.controls.panels.PanelValues;
using com.TalnoNor.Trading.DockPanels;
using com.TalnoNor.Trading.util;
using LorbeVik.Cache.Instruments;
using EnumHelper;
using System.Runtime.CompilerServices;
using LorbeVik.Cache;
using com.TalnoNor.Trading.handler;
using Core2;
using TradeGraphics;
using Instruments2;
using InstrumentLists;
using MarketDepth;
using InstrumentList = Trading.CustomLists.CustomList;

using SessionDirection = OrderTypes.ChartKind;

namespace App.Panels
{
    [ScreenName("InstrumentDetailsPanel")]
    public partial class InstrumentDetailsPanel2 : VerticalApplicationPanel, ILocalizable, IThemeable, IQuoteListener, IDetailsPanelProvider
    {
        #region VerticalPanelDataProvider
        /// <summary>
        /// The key selects the row; the provider's Value must be an instrument and its Account
        /// feeds every risk-plan, lot-limit and commission lookup. The settings convert UTC dates
        /// to local time, and productType picks which risk-plan figures apply.
        /// </summary>
        static string GetDetailValue(string key, VerticalPanelDataProvider2 VerticalPanelDataProvider, SessionSettings sett, ProductType productType)
        {
            // Everything below runs inside one try, so a bad cast, null property, failed parse or
            // out-of-range index yields an empty cell through the catch rather than an exception
            // in the panel.
            try
            {
                // The as cast gives null when the provider holds something other than an
                // instrument, and the next check then returns an empty string.
                var instrument = VerticalPanelDataProvider.Value as global::Trading.Orders.IInstrument;
                var account = VerticalPanelDataProvider.Account;
                if (instrument == null)
                    return string.Empty;

                // Keys are tested in a fixed order and the first match returns. Plain fields come
                // first, then computed rows, then the prefix-based margin rows, and last the
                // fallback lookups.
                if (key == _SYMBOL)
                    return instrument.DisplayName;
                // Only Description is null-guarded here; the neighbouring string fields are
                // returned as stored, null included.
                if (key == Description)
                    return instrument.Description ?? string.Empty;
                else if (key == _ISSUER)
                    return instrument.Issuer;
                else if (key == KeySourceSymbol)//SourceSymbolName
                    return instrument.SourceName;
                else if (key == Exchange)
                    return instrument.TradingExchange;
                else if (key == _EXCHANGE_MARKET_DATA)//MarketDataExchangeName
                    return instrument.MarketDataExchange;
                else if (key == InstrumentType)
                    return Utils.GetInstrumentTypeName(instrument);
                else if (key == _BOND_TYPE)
                    return CachedInstrument.GetBondTypeText(instrument.BondType);
                else if (key == _BOND_SUB_TYPE)//BondSubType
                    return CachedInstrument.GetBondTypeText(instrument.BondSubType);
                else if (key == _FRACTIONAL_TYPES)//FractionalTypes
                    return global::Charting.Localization2.Translate(global::Core.Enums.EnumDescriptionExtensions.GetDescription(instrument.FractionalTypes.GetValueOrDefault()));
                else if (key == _UNDERLIER)//BaseInstrument
                    return instrument.ForwardBaseInstrument != null ? instrument.ForwardBaseInstrument.ShortName : "";
                else if (key == _DELIVERY_METHOD)//DeliveryMethod
                    return instrument.DeliveryMethod == DeliveryMethodType.Physically ? global::Charting.Localization2.Translate("InstrumentDetailsPanel.Physically") : global::Charting.Localization2.Translate("InstrumentDetailsPanel.Cash");
                else if (key == _CONTACT_MONTH)//ContractMonthDate
                    return GetShortTradeDate(instrument.ContractMonthDate, instrument, SessionDirection.UTC, sett);
                else if (key == _FIRST_TRADE_DATE)//FirstTradeDate
                    return instrument.FirstTradeDate == DateTime.MinValue
                        ? string.Empty : GetShortTradeDate(instrument.FirstTradeDate, instrument, SessionDirection.None, sett);
                else if (key == _LAST_TRADE_DATE)//LastTradeDate
                    return instrument.LastTradeDate != default 
                        ? GetShortTradeDate(instrument.LastTradeDate, instrument, SessionDirection.UTC, sett) : "---";
                else if (key == _NOTICE_DATE)//NoticeDate
                    return instrument.NoticeDate == DateTime.MinValue
                        ? string.Empty : GetShortTradeDate(instrument.NoticeDate, instrument, SessionDirection.UTC, sett);
                else if (key == _SETTLEMENT_DATE)//SettlementDate
                    return GetShortTradeDate(instrument.SettlementDate, instrument, SessionDirection.UTC, sett);
                else if (key == _CLOSE_OUT_DEADLINE)//AutoCloseDate
                    return GetShortTradeDate(instrument.AutoCloseDate, instrument, SessionDirection.UTC, sett);
                else if (key == _STRIKE_PRICE)//StrikePrice
                    return instrument.StrikePrice.ToString();
                else if (key == _TRADING_BALANCE)//TradingBalance
                    return instrument.TradingBalance == 254 ? global::Charting.Localization2.Translate("InstrumentDetailsPanel.immediate") :
                        instrument.TradingBalance == 255 ? global::Charting.Localization2.Translate("InstrumentDetailsPanel.T+0") :
                        "T + " + instrument.TradingBalance;
                else if (key == _MATURITY_DATE)//MaturityDate
                    return instrument.MaturityDate != default 
                        ? GetShortTradeDate(instrument.MaturityDate, instrument, SessionDirection.UTC, sett) : "---";
                else if (key == _FACE_VALUE)
                    return instrument.FaceValue.ToString();
                else if (key == _COUPON_RATE)//CouponRate
                    return instrument.CouponRate.ToString() + " %";
                else if (key == _COUPON_CYCLE)
                {
                    // The coupon cycle value is turned into text by GetCouponCycleText; the raw
                    // value is never shown.
                    return GetCouponCycleText(instrument.CouponCycle);
                }
                else if (key == _YTM)//YieldRate
                    return instrument.YieldRate.ToString() + " %";
                else if (key == _ACCRUED_INTEREST)
                    return instrument.formatPrice(instrument.AccruedInterest, includeSign: true) +
                        " " + instrument.Exp2;
                else if (key == _BOND_DAYS_PER_MONTH)
                    return global::Charting.Localization2.Translate(global::Core.Enums.EnumDescriptionExtensions.GetDescription(instrument.DaysPerMonth));
                else if (key == _BOND_DAYS_PER_YEAR)
                    return global::Charting.Localization2.Translate(global::Core.Enums.EnumDescriptionExtensions.GetDescription(instrument.DaysPerYear));
                else if (key == _PREVIOUS_PAYMENT_DATE)
                    return instrument.CouponDatePrevUTC != default ? sett.ToLocalTime(instrument.CouponDatePrevUTC, ((CachedInstrument)instrument).DataCache).ToShortDateString() : "---";
                else if (key == _NEXT_PAYMENT_DATE)
                    return instrument.CouponDateNextUTC != default ? sett.ToLocalTime(instrument.CouponDateNextUTC, ((CachedInstrument)instrument).DataCache).ToShortDateString() : "---";
                else if (key == _EXP1)
                    return instrument.Exp1;
                else if (key == _YIELD)//Yield
                    return instrument.YieldRate.ToString() + " %";
                else if (key == Isin)
                    return instrument.ISIN;
                else if (key == _INSTRUMENT_SECTOR)
                    return InstrumentList.GetCategoryText(instrument);
                else if (key == _INSTRUMENT_INDUSTRY)
                    return InstrumentList.GetSubCategoryText(instrument);
                else if (key == _OPTION_EXERCISE_STYLE)
                    return global::Charting.Localization2.Translate(global::Core.Enums.EnumDescriptionExtensions.GetDescription(instrument.ExerciseStyle.Value));
                else if (key == _TRADING_STATUS)
                    return CachedInstrument.GetSessionInfoText(instrument, sett);
                else if (key == _ALLOWED_OPERATIONS)
                {
                    // An empty or null list of allowed operations shows the "Not allow" label
                    // instead of a blank cell; order types are handled the same way.
                    string centers = GetAllowedOperationsText(instrument, sett);
                    return !string.IsNullOrEmpty(centers) ? centers : global::Charting.Localization2.Translate("panel.watchlist.cell.Not allow");
                }
                else if (key == _ALLOWED_ORDER_TYPES)
                {
                    string centers = GetAllowedOrderTypesText(instrument, sett);
                    return !string.IsNullOrEmpty(centers) ? centers : global::Charting.Localization2.Translate("panel.watchlist.cell.Not allow");
                }
                else if (key == _PRODUCT_TYPE) // TradingType
                {
                    // Exactly two available product types are shown as "first/second". One type,
                    // or more than two, shows only the first name, and none gives an empty string.
                    var productTypes = RiskPlan.GetAvailableProductTypes(account, instrument);
                    if (productTypes.Count == 2)
                        return string.Format("{0}/{1}", CachedInstrument.GetProductTypeName(instrument, productTypes[0]), CachedInstrument.GetProductTypeName(instrument, productTypes[1]));
                    else
                        return productTypes.Count > 0 ? CachedInstrument.GetProductTypeName(instrument, productTypes[0]) : string.Empty;
                }
                else if (key == _DELIVERY_STATUS) // Delivery status
                {
                    // Delivery status is only meaningful once the last trade date is before server
                    // time; before that the cell shows "---".
                    return instrument.LastTradeDate < Utils.ServerTime ? GetDeliveryStatusText(instrument.DeliveryStatus) : "---";
                }
                else if (key == _CURRENT_SESSION)
                    return instrument.ExchangeSessionName;
                else if (key == _SESSION_STATUS)
                {
                    // A status id of -1 means no server status is set. The text then falls back to
                    // Close when trading is blocked or no session period is current, and to Open
                    // otherwise. A known id whose lookup returns nothing yields null through the
                    // ?. operator.
                    if (instrument.TradeSessionStatusId != -1)
                        return global::Charting.UserSession.Current.DCache.GetTradeSessionStatus(instrument.TradeSessionStatusId)?.Name;
                    else
                        return instrument.Session.BlockTrading || instrument.Session.CurrentSessionPeriod == null
                            ? global::Charting.Localization2.Translate("InstrumentDetailsPanel.Close") : global::Charting.Localization2.Translate("InstrumentDetailsPanel.Open");
                }
                else if (key == _TRADINGD_BLOCKED_ON_SESSION)
                {
                    // Uses the same blocked-or-no-period test as the session status fallback, so
                    // the two rows always agree when no status id is set.
                    return (instrument.Session.BlockTrading || instrument.Session.CurrentSessionPeriod == null)
                            ? global::Charting.Localization2.Translate("InstrumentDetailsPanel.Yes")
                            : global::Charting.Localization2.Translate("InstrumentDetailsPanel.No");
                }
                else if (key == _NEXT_HOLIDAY)
                {
                    // The loop takes the first holiday on or after the session's server date and
                    // relies on the list already being sorted. With today the 10th and holidays on
                    // the 5th, 12th and 20th, it shows the 12th with its name in parentheses.
                    var sortedHolidays = instrument.Session.GetSortedHolidays();
                    if (sortedHolidays.Count > 0)
                    {
                        HolidayDescription hol = null;
                        var servTime = instrument.Session.ServerTodayDate;

                        foreach (var holiday in sortedHolidays)
                        {
                            if (holiday.Date.Date >= servTime)
                            {
                                hol = holiday;
                                break;
                            }
                        }
                        // No holiday from today onward, or an empty list, leaves the cell empty.
                        if (hol != null)
                            return hol.Date.ToShortDateString() + " (" + hol.Name + ")";
                    }
                    return "";
                }
                else if (key == _QUOTIONG_CURRENCY)
                    return instrument.Exp2;
                else if (key == _LOT_SIZE_CONTRACT_MULTIPLIER || key.Contains(_TICK_COST))
                {
                    // Contains rather than equality lets composite tick-cost keys that carry fee
                    // parameters reach this branch too. CFD types always take this inner path;
                    // index futures take it only for tick-cost keys.
                    if (instrument.InstrType == InstrumentTypeEnum.VT_EquityCFD ||
                        instrument.InstrType == InstrumentTypeEnum.VT_FuturesCFD ||
                        instrument.InstrType == InstrumentTypeEnum.VT_CommodityCFD ||
                        (instrument.InstrType == InstrumentTypeEnum.VT_IndexFuture && key.Contains(_TICK_COST)))
                    {
                        // A negative stored tick cost is replaced by lot size times point size, so
                        // a lot of 100 and a point size of 0.01 give 1.
                        double tickCost = instrument.FuturesTickCoast;
                        if (tickCost < 0)
                            tickCost = instrument.LotSize * instrument.PointSize;

                        if (key.Contains(_TICK_COST))
                        {
                            // A composite key that splits into exactly six parts is a fee row.
                            // Parts one to three pass through as text, parts four and five must
                            // parse as booleans, and part zero is ignored. Any other part count
                            // prints the plain tick cost.
                            string[] items = key.Split(CommissionItem.CommisionSplitterArr, StringSplitOptions.RemoveEmptyEntries);
                            if (items.Length == 6)
                            {
                                var pn = Localizer.GetFeePlanCurrency();
                                return CommissionItem.GetFeeString(items[1], items[2], items[3], Convert.ToBoolean(items[4]),
                                    Convert.ToBoolean(items[5]), pn, FeeSource.Cache);
                            }
                            else
                                return tickCost.ToString();
                        }
                        else if (key == _LOT_SIZE_CONTRACT_MULTIPLIER)
                        {
                            // Lot size is shown only for quantity-quoted CFDs, with Exp2 appended
                            // for equity CFDs; every other case in this CFD block falls through to
                            // the empty string below.
                            if (instrument.QuotingType == QuotingType.Qty)
                                return instrument.LotSize.ToString() + (instrument.InstrType == InstrumentTypeEnum.VT_EquityCFD ? " " + instrument.Exp2 : string.Empty);
                        }
                        return "";
                    }

                    // Outside the CFD cases, lot size is the plain number, with Exp1 appended for
                    // forex symbols.
                    string lotSizeString = instrument.LotSize.ToString();
                    if (instrument.isForexSymbol())
                        lotSizeString += " " + instrument.Exp1;
                    if (key == _LOT_SIZE_CONTRACT_MULTIPLIER)
                        return lotSizeString;

                    // contract multiplier == tickCost
                    var contractMutiplier = instrument.FuturesTickCoast;
                    // Here the tick cost is FuturesTickCoast as stored, without the negative-value
                    // fallback used for CFDs.
                    if (key.Contains(_TICK_COST))
                        return contractMutiplier.ToString();
                }
                else if (key == _CONTRACT_MULTIPLIER)
                {
                    // The contract multiplier is always followed by a space and Exp1.
                    var contractMultiplier = instrument.ContractMultiplier;
                    return contractMultiplier.ToString() + " " + instrument.Exp1;
                }
                else if (key.Contains(_TICK_SIZE))
                {
                    // Tick-size keys use the same six-part fee layout as tick-cost keys; otherwise
                    // the instrument's point size is printed.
                    string[] items = key.Split(CommissionItem.CommisionSplitterArr, StringSplitOptions.RemoveEmptyEntries);
                    double ps = instrument.PointSize;
                    if (items.Length == 6)
                    {
                        var pn = Localizer.GetFeePlanCurrency();
                        return CommissionItem.GetFeeString(items[1], items[2], items[3], Convert.ToBoolean(items[4]),
                            Convert.ToBoolean(items[5]), pn, FeeSource.Cache);
                    }
                    else
                        return ps < 0.0001 ? ps.ToString("0.###########") : ps.ToString();
                }
                else if (key == _MAX_LOT)
                {
                    // The maximum order lots come from LotLimits for this instrument, account and
                    // product type and are printed as they are.
                    var maxQty = global::Trading.Orders.LotLimits.GetMaxOrderLots(instrument, account, productType);
                    return maxQty.ToString();
                }
                else if (key == KeyMaxPositionQty)
                {
                    // int.MaxValue from the lot limits means no position cap and is shown as the
                    // None label.
                    var maxQty = global::Trading.Orders.LotLimits.GetMaxPositionQty(instrument, account, productType);
                    if (maxQty != int.MaxValue)
                        return maxQty.ToString();
                    else
                        return global::Charting.Localization2.Translate("InstrumentDetailsPanel.None");
                }
                else if (key == _MAX_LOT_IN_CASH)
                {
                    // A missing value or -1 means no cash limit. Otherwise the value is followed
                    // directly by Exp2 with no space between.
                    var flv = instrument.MaxLotInCash;
                    var strValue = (flv.HasValue && flv.Value != -1) ? $"{flv}{instrument.Exp2}" : global::Charting.Localization2.Translate("InstrumentDetailsPanel.None");

                    return strValue;
                }
                else if (key == _MAX_POSITION_QTY_PER_SYMBOL)
                {
                    int? maxLot = RiskPlan.GetMaxPositionQtyPerSymbol(account, instrument, productType);

                    // A missing value or -1 from the risk plan means no per-symbol quantity cap.
                    if (maxLot.HasValue && maxLot.Value != -1)
                        return maxLot.Value.ToString();
                    else
                        return global::Charting.Localization2.Translate("InstrumentDetailsPanel.None");
                }
                else if (key == _MAX_POSITION_VALUE_PER_SYMBOL)
                {
                    // A missing value or -1 means no per-symbol value cap and shows the None
                    // label.
                    double? maxValue = RiskPlan.GetMaxPositionValuePerSymbol(account, instrument, productType);
                    if (maxValue.HasValue && maxValue.Value != -1)
                    {
                        // The value is formatted in the risk plan's currency when it names one and
                        // the asset is found. Failing that, the account's default balance asset is
                        // used, and if that is null too the raw number is printed.
                        var currencyId = RiskPlan.GetPositionValueCurrencyId(account, instrument, productType);
                        var currency = currencyId != null ? global::Charting.UserSession.Current.DCache.FindAsset(currencyId.Value) : null;

                        // if currency is null calculate it
                        if (currency is null)
                            currency = account.assetBalanceDefault.Asset;

                        return currency is null ? maxValue.Value.ToString() : currency.formatPrice(maxValue.Value);
                    }
                    else
                        return global::Charting.Localization2.Translate("InstrumentDetailsPanel.None");
                }
                else if (key == KeyQtyPerOrder)
                {
                    // Uses the same lot limit as the max-lot row but prints it through a decimal
                    // conversion.
                    decimal qtyPerOrder = (decimal)global::Trading.Orders.LotLimits.GetMaxOrderLots(instrument, account, productType);
                    return qtyPerOrder.ToString();
                }
                else if (key == _LOW_LIMIT)
                    return instrument.Limits.FormatLowerLimit();
                else if (key == _HI_LIMIT)
                    return instrument.Limits.FormatUpperLimit();
                else if (key == CommissionItem.KEY_ShortSwapInfo)
                    return instrument.ShortSwapInfo;
                else if (key == CommissionItem.KEY_SwapBuy || key == CommissionItem.KEY_SwapSell)
                {
                    // When both swap sides are zero, both the buy and sell rows show None;
                    // otherwise each row formats its own side with the instrument's swap type.
                    if (instrument.SwapBuy == 0 && instrument.SwapSell == 0)
                        return global::Charting.Localization2.Translate("InstrumentDetailsPanel.None");

                    return (key == CommissionItem.KEY_SwapBuy)
                        ? FormatSwapPrice(instrument.SwapBuy, instrument.SwapType)
                        : FormatSwapPrice(instrument.SwapSell, instrument.SwapType);
                }
                else if (key == "InstrumentDetailsPanel.AllowShortPositions")
                {
                    // This row is matched by a literal key string rather than a constant and is
                    // delegated to GetShortPositionText.
                    return GetShortPositionText(instrument, productType, account);
                }
                else if (key == _EXCHANGE_TRADE_SESSION)
                    return instrument.ExchangeSessionName;
                else if (key == _NORMAL_MARKET_SIZE)
                    return instrument.Level1.getNormalMarketSize;
                else if (key == _ALLOW_OVERNIGHT_TRADING)
                {
                    // A null overnight setting counts as disabled, the same as an explicit false.
                    var overnight = RiskPlan.AllowOvernightTradingNullable(account, instrument, productType);
                    return (overnight != null && overnight.Value) ? global::Charting.Localization2.Translate("panel.accounts.accountDetails.RiskManagement.Trading.State.Enabled") : global::Charting.Localization2.Translate("panel.accounts.accountDetails.RiskManagement.Trading.State.Disabled");
                }
                else if (key == _ETB)
                    return instrument.Level1.GetETB();
                else if (key == _DELIVERY_UNIT)
                    return instrument.Level1.GetDeliveryUnit();
                else if (key == _LOT_SIZE)
                    return instrument.Level1.GetLotSize();
                else if (key == _PRICE_QUOTE_UNIT)
                    return instrument.Level1.GetPriceQuoteUnit();
                else if (key == _TENDER_PERIOD_END_DATE)
                    return instrument.Level1.GetTenderPeriodEndDate();
                else if (key == _TENDER_PERIOD_START_DATE)
                    return instrument.Level1.GetTenderPeriodStartDate();
                else if (key == _TRADING_UNIT)
                    return instrument.Level1.GetTradingUnit();
                else if (instrument.SMFlags.Flags.ContainsKey(key))
                    return global::Charting.Localization2.Translate(instrument.SMFlags.Flags[key]);
                // Calculate special key
                var marginMultipliers = RiskPlan.GetMargin(account, instrument, productType);
                var overnightMarginMultipliers = RiskPlan.GetOvernightMargin(account, instrument, productType);
                var shortMarginMultipliers = RiskPlan.GetShortMargin(account, instrument, productType);
                var overnightShortMarginMultipliers = RiskPlan.GetOvernightShortMargin(account, instrument, productType);
                // graphInstr is the same cast of the provider value as instrument and is what the
                // margin descriptions receive.
                var graphInstr = VerticalPanelDataProvider.Value as global::Trading.Orders.IInstrument;

                // Is variation margin calculate
                var IsCalculateVarMargin = RiskPlan.GetCalculateMarginTypeNullable(account, instrument, productType);
                var varCoeffs = RiskPlan.GetVarCoeffNullable(account, instrument, productType);
                var useVarOnlyIntraday = RiskPlan.GetUseVarOnlyIntraday(account, instrument, productType);
                var varCoeffsApply = RiskPlan.GetVarCoeffApplyingNullable(account, instrument, productType);

                // The account-dependent margin row shows a fixed translated text and needs none of
                // the fetched margin data.
                if (key == _MARGIN_BY_Account)
                    return global::Charting.Localization2.Translate("InstrumentDetailsPanel.Depend from account");

                // Margin multipliers overnight
                if (key.StartsWith(_MARGIN_OVERNIGHT))
                {
                    int id = ParseCommissionIndex(key, _MARGIN_OVERNIGHT);
                    var mValue = overnightMarginMultipliers[id];
                    // olVariant is true for the overnight lists and left at its default for the
                    // intraday and short lists.
                    return
                        mValue.getMarginDescription(account, graphInstr, IsCalculateVarMargin, MarginDisplayMode.NotZero(), useVarOnlyIntraday[id], varCoeffsApply[id], varCoeffs[id], productType, olVariant: true);
                }
                // Margin multipliers overnight short
                if (key.StartsWith(_MARGIN_OVERNIGHT_SELL))
                {
                    int id = ParseCommissionIndex(key, _MARGIN_OVERNIGHT_SELL);
                    var mValue = overnightShortMarginMultipliers[id];
                    return
                        mValue.getMarginDescription(account, graphInstr, IsCalculateVarMargin, MarginDisplayMode.NotZero(), useVarOnlyIntraday[id], varCoeffsApply[id], varCoeffs[id], productType, olVariant: true);
                }
                // Margin multipliers
                if (key.StartsWith(_MARGIN))
                {
                    int id = ParseCommissionIndex(key, _MARGIN);
                    var mValue = marginMultipliers[id];
                    return mValue.getMarginDescription(account, graphInstr, IsCalculateVarMargin, MarginDisplayMode.NotZero(), useVarOnlyIntraday[id], varCoeffsApply[id], varCoeffs[id], productType);
                }
                // Margin multipliers short
                if (key.StartsWith(_MARGIN_SELL))
                {
                    int id = ParseCommissionIndex(key, _MARGIN_SELL);
                    var mValue = shortMarginMultipliers[id];
                    return
                        mValue.getMarginDescription(account, graphInstr, IsCalculateVarMargin, MarginDisplayMode.NotZero(), useVarOnlyIntraday[id], varCoeffsApply[id], varCoeffs[id], productType);
                }
                // Margin multipliers
                if (key.StartsWith(_MARGIN_DAY))
                {
                    int id = ParseCommissionIndex(key, _MARGIN_DAY);
                    var mValue = marginMultipliers[id];
                    return mValue.getMarginDescription(account, graphInstr, IsCalculateVarMargin, MarginDisplayMode.NotZero(), useVarOnlyIntraday[id], varCoeffsApply[id], varCoeffs[id], productType);
                }
                // Margin multipliers overnight
                if (key.StartsWith(KeyOvernightMarginPrefix2))
                {
                    int id = ParseCommissionIndex(key, KeyOvernightMarginPrefix2);
                    var mValue = overnightMarginMultipliers[id];
                    return
                        mValue.getMarginDescription(account, graphInstr, IsCalculateVarMargin, MarginDisplayMode.NotZero(), useVarOnlyIntraday[id], varCoeffsApply[id], varCoeffs[id], productType, olVariant: true);
                }
                if (key.StartsWith(KeyMarginPrefix2))
                {
                    int id = ParseCommissionIndex(key, KeyMarginPrefix2);
                    var mValue = marginMultipliers[id];
                    return
                        mValue.getMarginDescription(account, graphInstr, IsCalculateVarMargin, MarginDisplayMode.NotZero(), useVarOnlyIntraday[id], varCoeffsApply[id], varCoeffs[id], productType);
                }
                if (key.StartsWith(KeyShortMarginPrefix2))
                {
                    int id = ParseCommissionIndex(key, KeyShortMarginPrefix2);
                    var mValue = shortMarginMultipliers[id];
                    return mValue.getMarginDescription(account, graphInstr, IsCalculateVarMargin, MarginDisplayMode.NotZero(), useVarOnlyIntraday[id], varCoeffsApply[id], varCoeffs[id], productType);
                }
                // Only this prefix checks the index against the list length and returns empty past
                // the end. In the other branches an out-of-range index throws and is caught, which
                // also yields an empty string.
                if (key.StartsWith(KeyMarginPrefix3))
                {
                    int id = ParseCommissionIndex(key, KeyMarginPrefix3);
                    if (id >= marginMultipliers.Count)
                        return string.Empty;

                    var mValue = marginMultipliers[id];
                    return mValue.getMarginDescription(account, graphInstr, IsCalculateVarMargin, MarginDisplayMode.NotZero(), useVarOnlyIntraday[id], varCoeffsApply[id], varCoeffs[id], productType);
                }
                // The initial margin is printed as returned by the risk plan, followed by the
                // account currency.
                if (key == _MARGIN)
                {
                    var currency = account.Currency;
                    return RiskPlan.GetInitMargin(account, instrument, productType) + " " + currency;
                }
                if (key.StartsWith(_LEVERAGE))
                {
                    int id = ParseCommissionIndex(key, _LEVERAGE);
                    // The localized leverage format is filled with the leverage at the parsed
                    // index; an out-of-range index throws and ends in the catch.
                    var format = global::Charting.Localization2.Translate("controls.LeverageListControl.LeverageFormat");
                    var value = RiskPlan.GetLeverages(account, instrument, productType)[id];
                    return string.Format(format, value.ToString());
                }

                // Comission
                var res = CommissionPlan.TryGetComissionDataValue(key, account, instrument);
                if (res.Item1)
                    return res.Item2;
                if (key == _CUSTODIAL_FEE)
                {
                    // The custodial plan is looked up in the instrument's dialog cache by the
                    // account's plan id; a missing plan gives null rather than text.
                    var ap = ((CachedInstrument)instrument).DataCache.DialogCache.GetPlan(account.CustodialPlanId, instrument);
                    return ap?.DisplayText;
                }
                // N2 always prints two decimals, so 1.5 becomes "1.50%", with the separator taken
                // from the current culture.
                if (key == _SHORT_POSITION_INTEREST)
                    return instrument.ShortPositionInterest.Value.ToString("N2") + "%";

                // Swap commission keys come after general commissions, so a key known to the
                // commission plan never reaches this lookup.
                if (CommissionItem.TryGetSwapCommission(key, instrument, out var commValue))
                    return commValue;

                // Additional info entries take precedence over the price-change and session-period
                // handling below for any key they contain.
                if (instrument.InstrumentAdditionalInfo != null && instrument.InstrumentAdditionalInfo.TryGetValue(key, out var additionalInfo))
                    return additionalInfo.Value.ToString();
                else if (key.Contains(KeyPriceChangeUp) || key.Contains(KeyPriceChangeDown))
                {
                    // Price-change keys carry their data in the key itself and are deserialized
                    // into a risk-info item. The sign is "+" for up keys and "-" for down keys,
                    // and the percent uses as many decimals as the value has.
                    var item = SymbolInfoDataContainer<PretradeRiskInfo>.Deserialize(key);
                    var priceChange = item.Value;
                    var sign = key.Contains(KeyPriceChangeUp) ? "+" : "-";
                    var decPer = Utils.GetDecimalPlaces((decimal)priceChange.LastChangePercent);
                    // A positive-infinity right price is passed to the fee formatter as "-1"
                    // instead of a formatted price.
                    return CommissionItem.GetFeeString(
                        instrument.formatPrice(priceChange.LeftPrice, includeSign: true),
                        double.IsPositiveInfinity(priceChange.RightPrice) ? "-1" : instrument.formatPrice(priceChange.RightPrice, includeSign: true),
                        sign + CachedInstrument.FormatNumber(priceChange.LastChangePercent, decPer) + " %",
                        true,
                        false,
                        Localizer.GetFeePlanCurrency(),
                        FeeSource.Symbol);
                }
                else return GetSessionPeriodTime(key, VerticalPanelDataProvider, sett, true, false);
            }
            catch (Exception e)
            {
                // The exception is logged and the cell shows an empty string; the panel keeps
                // rendering the other rows.
                Utils.LogException(e);
                return "";
            }
        }

        #endregion VerticalPanelDataProvider
    }
}
