/*
 * Supplies the content of an instrument details panel: localization keys for every row and
 * category, helpers that turn instrument, session, swap, coupon, delivery and short-selling data
 * into display strings, and custom painting for commission cells that hold two values. Instrument
 * change events only raise a flag, and the refresh waits until UpdateTotal runs, so several events
 * between two updates cause one refresh. InitializeDataProvider creates the anyj provider that the
 * change handlers read, then gives it its item list, the grouped item fields and its value, item
 * and configure delegates. Commission cells are split on a separator and drawn as two columns
 * whose widths are kept in static fields across paints.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using TradeControlsBase;
using TradeGraphics;
using TradeLogic;
using LorbeVik.Cache.Instruments;
using Controls2;
using Core2;
using Data2;
using Instruments2;
using MarketDepth;
using QuickTableControls;
using Resources;
using Account = com.TalnoNor.Trading.cache.Account;
using CommissionItem = com.TalnoNor.Trading.cache.Comissions.CommissionItem;
using CommissionPlan = com.TalnoNor.Trading.cache.Comissions.CommissionPlan;
using DayPeriods = com.TalnoNor.Trading.cache.DayPeriods;
using DayType = com.TalnoNor.Trading.cache.DayType;
using HolidayDescription = com.TalnoNor.Trading.cache.HolidayDescription;
using ProductType = com.TalnoNor.Trading.cache.ProductType;
using RiskPlan = com.TalnoNor.Trading.cache.RiskPlan;
using Route = com.TalnoNor.Trading.cache.Route;
using SessionOpeartions = com.TalnoNor.Trading.cache.SessionOpeartions;
using SwapType = com.TalnoNor.Trading.message.SwapType;
using TradingMode = com.TalnoNor.Trading.cache.TradingMode;
using Utils = com.TalnoNor.Trading.util.Utils;
using VerticalPanelDataProviderItem = com.TalnoNor.Trading.controls.cache.VerticalPanelDataProviderItem;
using CouponCycle = Trading.Orders.CouponCycleKind;
using InstrumentSortType = SymbolOptions.SymbolOptions2;
// The session's order types (OrderTypeChecks gives them by their localization key); IsAvailable tests one against a context.
using OrderParams = OrderTypes.OrderTypeBase;

using ILocalizableControl = Charting.ILocalizable;
using ISkinnableControl = Resources.IThemeable;
namespace App.Panels
{
    [ScreenName("InstrumentDetailsPanel")]
    public partial class InstrumentDetailsPanel2 : VerticalApplicationPanel, 
        ILocalizableControl, ISkinnableControl, IQuoteListener, IDetailsPanelProvider
    {
        #region Properties

        /// <summary>
        /// Overridden only so the setter can keep the yao control's visibility in step with the
        /// base flag; the getter simply defers to the base.
        /// </summary>
        public override bool ShowToolBar
        {
            get { return base.ShowToolBar; }
            // The chained assignment stores the value in the base property and then gives the same
            // assigned value to yao.Visible, so hiding the toolbar also hides that control.
            set { this.yao.Visible = base.ShowToolBar = value; }
        }

        /// <summary>
        /// Flag combination of the instrument kinds the panel accepts; it is virtual so a derived
        /// panel can widen or narrow the set without touching this class.
        /// </summary>
        protected virtual InstrumentSortType AvailableInstrumentTypes => 
            InstrumentSortType.ExchVenueVersusOnlyRFQ |
            InstrumentSortType.OnlyExchanceVenue;

        #endregion

        #region Vars

        /// <summary>
        /// Category header keys. They are localization keys, not display text, and are passed to
        /// Localization2.Translate where shown, as GetSessionDateText does with the session
        /// category.
        /// </summary>
        private static readonly string SYMBOL_CATEGORY_GENERAL_INFO = "InstrumentDetailsPanel.1.GeneralInfo";
        private static readonly string SYMBOL_CATEGORY_TRADING_INFO = "InstrumentDetailsPanel.2.TradingInfo";
        private static readonly string SYMBOL_CATEGORY_MARGIN_REG = "InstrumentDetailsPanel.3.MarginReg";
        private static readonly string SYMBOL_CATEGORY_FEES = "InstrumentDetailsPanel.4.Fees";
        private static readonly string SYMBOL_CATEGORY_REBATES = "InstrumentDetailsPanel.5.Rebates";
        private static readonly string SYMBOL_CATEGORY_SESSION_INFO = "InstrumentDetailsPanel.6.SessionInfo";
        private static readonly string SYMBOL_CATEGORY_PLANS = "InstrumentDetailsPanel.7.Plans";

        /// <summary>
        /// Row keys, one per displayed field; the trailing comments give the English caption each
        /// key stands for.
        /// </summary>
        private static readonly string _SYMBOL = "InstrumentDetailsPanel.Symbol"; //"Symbol";
        private static readonly string _DESCRIPTION = "InstrumentDetailsPanel.Description"; //"Description";
        private static readonly string _FUTURES_CLASS = "InstrumentDetailsPanel.FuturesClass"; //"Futures Class";
        private static readonly string _EXCHANGE_TRADING = "InstrumentDetailsPanel.ExchangeTrading"; //"Exchange (Trading)";
        private static readonly string _EXCHANGE_MARKET_DATA = "InstrumentDetailsPanel.ExchangeMarketData"; //"Exchange (MarketData)";
        private static readonly string _ASSET_CLASS = "InstrumentDetailsPanel.AssetClass"; //"Asset Class";
        private static readonly string _UNDERLIER = "InstrumentDetailsPanel.Underlier"; //"Underlier";
        private static readonly string _DELIVERY_METHOD = "InstrumentDetailsPanel.DeliveryMethod"; //"Delivery Method";
        private static readonly string _CONTACT_MONTH = "InstrumentDetailsPanel.ContactMonth"; //"Contact Month";
        private static readonly string _STRIKE_PRICE = "InstrumentDetailsPanel.StrikePrice"; //"Strike Price";
        private static readonly string _FIRST_TRADE_DATE = "InstrumentDetailsPanel.FirstTradeDate"; //"First Trade Date";
        private static readonly string _LAST_TRADE_DATE = "InstrumentDetailsPanel.LastTradeDate"; //"Last Trade Date";
        private static readonly string _NOTICE_DATE = "InstrumentDetailsPanel.NoticeDate"; //"Notice Date";
        private static readonly string _CLOSE_OUT_DEADLINE = "InstrumentDetailsPanel.CloseOutDeadline"; //"Close Out Deadline";
        private static readonly string _TRADING_BALANCE = "InstrumentDetailsPanel.TradingBalance"; //"Trading Balance";
        private static readonly string _MATURITY_DATE = "InstrumentDetailsPanel.MaturityDate"; //"Maturity Date";
        private static readonly string _FACE_VALUE = "InstrumentDetailsPanel.FaceValue"; //"Face Value";
        private static readonly string _COUPON_RATE = "InstrumentDetailsPanel.CouponRate"; //"Coupon Rate";
        private static readonly string _COUPON_CYCLE = "InstrumentDetailsPanel.CouponCycle"; //"Coupon Cycle";
        private static readonly string _YTM = "InstrumentDetailsPanel.YTM"; //"YTM";
        private static readonly string _ACCRUED_INTEREST = "InstrumentDetailsPanel.AccruedInterest"; //"Accrued Interest";
        private static readonly string _PREVIOUS_PAYMENT_DATE = "InstrumentDetailsPanel.PreviousPaymentDate"; //"Previous Payment Date";
        private static readonly string _NEXT_PAYMENT_DATE = "InstrumentDetailsPanel.NextPaymentDate"; //"Next Payment Date";
        private static readonly string _EXP1 = "InstrumentDetailsPanel.Exp1"; //"Exp";
        private static readonly string _YIELD = "InstrumentDetailsPanel.Yield"; //"Yield";
        private static readonly string _ISIN = "InstrumentDetailsPanel.ISIN"; //"ISIN";
        private static readonly string _INSTRUMENT_INDUSTRY = "InstrumentDetailsPanel.InstrumentIndustry"; //"Instrument Industry";
        private static readonly string _INSTRUMENT_SECTOR = "InstrumentDetailsPanel.InstrumentSector"; //"Instrument Sector";
        private static readonly string _OPTION_EXERCISE_STYLE = "InstrumentDetailsPanel.OptionExerciseStyle"; //"Option Exercise Style";
        private static readonly string _BOND_DAYS_PER_MONTH = "InstrumentDetailsPanel.BondDaysPerMonth"; //"Bond Days Per Month";
        private static readonly string _BOND_DAYS_PER_YEAR = "InstrumentDetailsPanel.BondDaysPerYear"; //"Bond Days Per Year";
        private static readonly string _TRADING_UNIT = "InstrumentDetailsPanel.ExtField.TradingUnit"; //"Trading Unit:";
        private static readonly string _PRICE_QUOTE_UNIT = "InstrumentDetailsPanel.ExtField.PriceQuoteUnit"; //"Price Quote Unit:";
        private static readonly string _DELIVERY_UNIT = "InstrumentDetailsPanel.ExtField.DeliveryUnit"; //"Delivery Unit:";
        private static readonly string _LOT_SIZE = "InstrumentDetailsPanel.ExtField.LotSize"; //"Lot Size:";
        private static readonly string _TENDER_PERIOD_START_DATE = "InstrumentDetailsPanel.ExtField.TenderPeriodStartDate"; //"Tender Period Start Date:";
        private static readonly string _TENDER_PERIOD_END_DATE = "InstrumentDetailsPanel.ExtField.TenderPeriodEndDate"; //"Tender Period End Date:";
        private static readonly string _ISSUER = "InstrumentDetailsPanel.Issuer"; //"Issuer:";
        private static readonly string _BOND_TYPE = "InstrumentDetailsPanel.BondType"; //"Bond Type:";
        private static readonly string _BOND_SUB_TYPE = "InstrumentDetailsPanel.BondSubType"; //"Bond Sub Type:";
        private static readonly string _FRACTIONAL_TYPES = "InstrumentDetailsPanel.FractionalTypes"; //"Fractional Types:";

        /// <summary>
        /// Trading-info row keys; the captions in the trailing comments are what the keys translate
        /// to in English.
        /// </summary>
        private static readonly string _TRADING_STATUS = "InstrumentDetailsPanel.TradingStatus"; //"Trading status:";
        private static readonly string _ALLOWED_OPERATIONS = "InstrumentDetailsPanel.AllowedOperations"; //"Allowed operations:";
        private static readonly string _ALLOWED_ORDER_TYPES = "InstrumentDetailsPanel.AllowedOrderTypes"; //"Allowed order types:";
        private static readonly string _PRODUCT_TYPE = "InstrumentDetailsPanel.ProductType"; //"Product type:";
        private static readonly string _DELIVERY_STATUS = "InstrumentDetailsPanel.DeliveryStatus"; //"Delivery status:";
        /// <summary>
        /// Product-specific keys are made by appending ProductKeyName.CFD or
        /// ProductKeyName.TotalReturn to a base key, so a single base caption gets separate CFD and
        /// total-return variants.
        /// </summary>
        private static readonly string _ALLOW_SHORT_POSITIONS_CFD = "InstrumentDetailsPanel.AllowShortPositions." + ProductKeyName.CFD;
        private static readonly string _ALLOW_SHORT_POSITIONS_TOTALRETURN = "InstrumentDetailsPanel.AllowShortPositions." + ProductKeyName.TotalReturn;
        private static readonly string _CURRENT_SESSION = "InstrumentDetailsPanel.CurrentSession"; //"Trading Session:";
        private static readonly string _ETB = "InstrumentDetailsPanel.ETB";
        private static readonly string _SESSION_STATUS = "InstrumentDetailsPanel.SessionStatus"; //"Trading status:";
        private static readonly string _NEXT_HOLIDAY = "InstrumentDetailsPanel.KEYNextHoliday";
        private static readonly string _QUOTIONG_CURRENCY = "InstrumentDetailsPanel.QuotiongCurrency"; // quotiong currency:
        /// <summary>
        /// Its caption covers both lot size and contract multiplier, while _CONTRACT_MULTIPLIER on
        /// the next line is a separate key for the multiplier alone.
        /// </summary>
        private static readonly string _LOT_SIZE_CONTRACT_MULTIPLIER = "InstrumentDetailsPanel.LotSize"; //"Lot size:"; "Contract multiplier";
        private static readonly string _CONTRACT_MULTIPLIER = "InstrumentDetailsPanel.ContractMultiplier"; //"Contract multiplier";
        private static readonly string _TICK_SIZE = "InstrumentDetailsPanel.TickSize"; //"Tick size:";
        private static readonly string _TICK_COST = "InstrumentDetailsPanel.TickCoast";
        private static readonly string _MIN_LOT = "InstrumentDetailsPanel.MinimalLot"; //"Minimal lot:";
        /// <summary>
        /// Same pattern as the margin keys: the plain key plus a CFD and a total-return variant
        /// built from ProductKeyName.
        /// </summary>
        private static readonly string _MIN_LOT_CFD = "InstrumentDetailsPanel.MinimalLot." + ProductKeyName.CFD; //"Minimal lot:";
        private static readonly string _MIN_LOT_TR = "InstrumentDetailsPanel.MinimalLot." + ProductKeyName.TotalReturn; //"Minimal lot:";
        private static readonly string _LOT_STEP = "InstrumentDetailsPanel.LotStep"; //"Lot step:";
        private static readonly string _HI_LIMIT = "InstrumentDetailsPanel.HiLimit"; //"Hi limit";
        private static readonly string _LOW_LIMIT = "InstrumentDetailsPanel.LowLimit"; //"Low limit";
        private static readonly string _HI_LIMIT_WARNING = "InstrumentDetailsPanel.HiLimitWarning"; //"Hi limit warning";
        private static readonly string _LOW_LIMIT_WARNING = "InstrumentDetailsPanel.LowLimitWaring"; //"Low limit warning";
        private static readonly string _MAX_LOT = "InstrumentDetailsPanel.MaximumLot"; //"Maximum lot:";
        private static readonly string _MAX_LOT_CFD = "InstrumentDetailsPanel.MaximumLot." + ProductKeyName.CFD; //"Maximum lot:";
        private static readonly string _MAX_LOT_TR = "InstrumentDetailsPanel.MaximumLot." + ProductKeyName.TotalReturn; //"Maximum lot:";
        private static readonly string _MAX_LOT_IN_CASH = "InstrumentDetailsPanel.MaximumLotInCash"; //"Maximum lot in cash:";
        private static readonly string _MAX_POSITION_QTY_PER_SYMBOL = "InstrumentDetailsPanel.MaxPositionQtyPerSymbol"; //"Max. Position Qty per Symbol:";
        private static readonly string _MAX_POSITION_QTY_PER_SYMBOL_CFD = "InstrumentDetailsPanel.MaxPositionQtyPerSymbol." + ProductKeyName.CFD; //"Max. Position Qty per Symbol:";
        private static readonly string _MAX_POSITION_QTY_PER_SYMBOL_TR = "InstrumentDetailsPanel.MaxPositionQtyPerSymbol." + ProductKeyName.TotalReturn; //"Max. Position Qty per Symbol:";
        private static readonly string _MAX_POSITION_VALUE_PER_SYMBOL = "InstrumentDetailsPanel.MaxPositionValuePerSymbol"; //"Max. position value per symbol:";
        private static readonly string _MAX_POSITION_VALUE_PER_SYMBOL_CFD = "InstrumentDetailsPanel.MaxPositionValuePerSymbol." + ProductKeyName.CFD; //"Max. position value per symbol:";
        private static readonly string _MAX_POSITION_VALUE_PER_SYMBOL_TR = "InstrumentDetailsPanel.MaxPositionValuePerSymbol." + ProductKeyName.TotalReturn; //"Max. position value per symbol:";
        private static readonly string _TRADINGD_BLOCKED_ON_SESSION = "InstrumentDetailsPanel.TradindBlockedOnSession"; //"Trading blocked on current session:";

        private static readonly string _EXCHANGE_TRADE_SESSION = "InstrumentDetailsPanel.ExchangeTradeSession"; //"Exchange trade session:";
        private static readonly string _NORMAL_MARKET_SIZE = "InstrumentDetailsPanel.NormalMarketSize"; //"Normal market size";
        private static readonly string _ALLOW_OVERNIGHT_TRADING = "InstrumentDetailsPanel.AllowOvernightTrading"; //"Allow overnight trading:";
        private static readonly string _MARGIN_BY_Account = "InstrumentDetailsPanel.Margin_ByAccount"; //"Margin";
        private static readonly string _MARGIN = "InstrumentDetailsPanel.Margin"; //"Margin";
        private static readonly string _MARGIN_BUY = "InstrumentDetailsPanel.MarginBuy"; //"Margin (Buy):";
        private static readonly string _MARGIN_SELL = "InstrumentDetailsPanel.MarginSell"; //"Margin (Sell):";
        private static readonly string _MARGIN_OVERNIGHT = "InstrumentDetailsPanel.MarginOvernight"; //"Overnight position margin";
        private static readonly string _MARGIN_DAY = "InstrumentDetailsPanel.MarginDay"; //"Day position margin";
        private static readonly string _MARGIN_DAY_BUY = "InstrumentDetailsPanel.MarginDayBuy"; //"Margin (Day Buy):";
        private static readonly string _MARGIN_DAY_SELL = "InstrumentDetailsPanel.MarginDaySell"; //"Margin (Day Sell):";
        private static readonly string _MARGIN_OVERNIGHT_BUY = "InstrumentDetailsPanel.MarginOvernightBuy"; //"Margin (Overnight Buy):";
        private static readonly string _MARGIN_OVERNIGHT_SELL = "InstrumentDetailsPanel.MarginOvernightSell"; //"Margin (Overnight Sell):";
        private static readonly string _MARGIN_IN_ACCOUNT_CURRENCY = "InstrumentDetailsPanel.MarginInAccountCurrency"; //"Margin In Account Currency";
        private static readonly string _MARGIN_CFD = "InstrumentDetailsPanel.Margin." + ProductKeyName.CFD; //"Margin";
        private static readonly string _MARGIN_BUY_CFD = "InstrumentDetailsPanel.MarginBuy." + ProductKeyName.CFD; //"Margin (Buy):";
        private static readonly string _MARGIN_SELL_CFD = "InstrumentDetailsPanel.MarginSell." + ProductKeyName.CFD; //"Margin (Sell):";
        private static readonly string _MARGIN_OVERNIGHT_CFD = "InstrumentDetailsPanel.MarginOvernight." + ProductKeyName.CFD; //"Overnight position margin";
        private static readonly string _MARGIN_DAY_CFD = "InstrumentDetailsPanel.MarginDay." + ProductKeyName.CFD; //"Day position margin";
        private static readonly string _MARGIN_DAY_BUY_CFD = "InstrumentDetailsPanel.MarginDayBuy." + ProductKeyName.CFD; //"Margin (Day Buy):";
        private static readonly string _MARGIN_DAY_SELL_CFD = "InstrumentDetailsPanel.MarginDaySell." + ProductKeyName.CFD; //"Margin (Day Sell):";
        private static readonly string _MARGIN_OVERNIGHT_BUY_CFD = "InstrumentDetailsPanel.MarginOvernightBuy." + ProductKeyName.CFD; //"Margin (Overnight Buy):";
        private static readonly string _MARGIN_OVERNIGHT_SELL_CFD = "InstrumentDetailsPanel.MarginOvernightSell." + ProductKeyName.CFD; //"Margin (Overnight Sell):";
        private static readonly string _MARGIN_TR = "InstrumentDetailsPanel.Margin." + ProductKeyName.TotalReturn; //"Margin";
        private static readonly string _MARGIN_BUY_TR = "InstrumentDetailsPanel.MarginBuy." + ProductKeyName.TotalReturn; //"Margin (Buy):";
        private static readonly string _MARGIN_SELL_TR = "InstrumentDetailsPanel.MarginSell." + ProductKeyName.TotalReturn; //"Margin (Sell):";
        private static readonly string _MARGIN_OVERNIGHT_TR = "InstrumentDetailsPanel.MarginOvernight." + ProductKeyName.TotalReturn; //"Overnight position margin";
        private static readonly string _MARGIN_DAY_TR = "InstrumentDetailsPanel.MarginDay." + ProductKeyName.TotalReturn; //"Day position margin";
        private static readonly string _MARGIN_DAY_BUY_TR = "InstrumentDetailsPanel.MarginDayBuy." + ProductKeyName.TotalReturn; //"Margin (Day Buy):";
        private static readonly string _MARGIN_DAY_SELL_TR = "InstrumentDetailsPanel.MarginDaySell." + ProductKeyName.TotalReturn; //"Margin (Day Sell):";
        private static readonly string _MARGIN_OVERNIGHT_BUY_TR = "InstrumentDetailsPanel.MarginOvernightBuy." + ProductKeyName.TotalReturn; //"Margin (Overnight Buy):";
        private static readonly string _MARGIN_OVERNIGHT_SELL_TR = "InstrumentDetailsPanel.MarginOvernightSell." + ProductKeyName.TotalReturn; //"Margin (Overnight Sell):";
        private static readonly string _LEVERAGE = "InstrumentDetailsPanel.Leverage"; //"Leverage:";
        private static readonly string _LEVERAGE_CFD = "InstrumentDetailsPanel.Leverage." + ProductKeyName.CFD; //"Leverage:";
        private static readonly string _LEVERAGE_TR = "InstrumentDetailsPanel.Leverage." + ProductKeyName.TotalReturn; //"Leverage:";
        private static readonly string _CUSTODIAL_FEE = "InstrumentDetailsPanel.CustodialFee"; //"Custodial fee:";
        private static readonly string _SHORT_POSITION_INTEREST = "InstrumentDetailsPanel.ShortPostionInterest"; //"Interest for the short position:";
        private static readonly string _SETTLEMENT_DATE = "InstrumentDetailsPanel.SettlementDate"; //"Settlement date:"
        /// <summary>
        /// Keys for the day periods of a trading session, returned by GetDayPeriodText for the
        /// matching DayPeriods value.
        /// </summary>
        private static readonly string _PREOPEN = "InstrumentDetailsPanel.PREOPEN"; //"Pre-opening session";
        private static readonly string _MAIN = "InstrumentDetailsPanel.MAIN"; //"Main session";
        private static readonly string _POSTCLOSE = "InstrumentDetailsPanel.POSTCLOSE"; //"Post-closing session";
        private static readonly string _BEFORE_MARKET = "InstrumentDetailsPanel.BEFORE_MARKET"; //"Extended Hours (Pre-Market)";
        private static readonly string _AFTER_MARKET = "InstrumentDetailsPanel.AFTER_MARKET"; //"Extended Hours (After-Market)";
        private static readonly string _COMMISIONS = "InstrumentDetailsPanel.Commisions";

        /// <summary>
        /// Static readonly fields are initialised in textual order, so this array must stay below
        /// every key it lists; moved above them it would capture null entries instead of the keys.
        /// </summary>
        private static readonly string[] _MARGIN_IN_ACCOUNT_CURRENCY_LIST = new[]
        {
            _MARGIN_BY_Account,
            _MARGIN,
            _MARGIN_CFD,
            _MARGIN_TR,
            _MARGIN_BUY,
            _MARGIN_BUY_CFD,
            _MARGIN_BUY_TR,
            _MARGIN_SELL,
            _MARGIN_SELL_CFD,
            _MARGIN_SELL_TR,
            _MARGIN_DAY,
            _MARGIN_DAY_CFD,
            _MARGIN_DAY_TR,
            _MARGIN_OVERNIGHT,
            _MARGIN_OVERNIGHT_CFD,
            _MARGIN_OVERNIGHT_TR,
            _MARGIN_DAY_BUY,
            _MARGIN_DAY_BUY_CFD,
            _MARGIN_DAY_BUY_TR,
            _MARGIN_DAY_SELL,
            _MARGIN_DAY_SELL_CFD,
            _MARGIN_DAY_SELL_TR,
            _MARGIN_OVERNIGHT_BUY,
            _MARGIN_OVERNIGHT_BUY_CFD,
            _MARGIN_OVERNIGHT_BUY_TR ,
            _MARGIN_OVERNIGHT_SELL, 
            _MARGIN_OVERNIGHT_SELL_CFD,
            _MARGIN_OVERNIGHT_SELL_TR,
            _MARGIN_IN_ACCOUNT_CURRENCY,
            _LEVERAGE,
            _LEVERAGE_CFD,
            _LEVERAGE_TR
        };

        private static readonly string[] _HI_LO_WARNINGS = new[]
        {
            _TICK_SIZE,
            _TICK_COST,
            _LOT_SIZE_CONTRACT_MULTIPLIER
        };

        private static readonly string[] _SYMBOL_CATEGORY_MIN_MAX = new[]
        {
            _HI_LIMIT_WARNING,
            _LOW_LIMIT_WARNING
        };

        /// <summary>
        /// A shorter margin set covering only the plain margin, buy, sell and leverage keys, with
        /// no per-product or day/overnight variants.
        /// </summary>
        private static readonly List<string> _MARGIN_LIST = new List<string>()
        {
            _MARGIN,
            _MARGIN_BUY,
            _MARGIN_SELL,
            _LEVERAGE
        };

        /// <summary>
        /// Set by the instrument change handler and cleared by RefreshIfInstrumentChanged, so many
        /// change events between two UpdateTotal calls lead to a single refresh.
        /// </summary>
        private bool _session_changed;

        #endregion

        #region Ctor

        /// <summary>
        /// Runs once per type, before first use of the class, so icon loading is shared by every
        /// panel instance.
        /// </summary>
        static InstrumentDetailsPanel2()
        {
            // Loads the icons for the theme active now.
            LoadIcons2();
            // Registers the same loader for theme changes so icons are reloaded whenever the theme
            // switches; the handler stays registered for the life of the process.
            ThemeManager.Instance.AddThemeChangedHandler(LoadIcons2);
        }

        /// <summary>
        /// Repopulates the table only when the changed plan has a commission item for the
        /// instrument currently shown; other plan changes are ignored.
        /// </summary>
        private void OnCommissionPlanChanged(CommissionPlan commissionPlan)
        {
            try
            {
                // Assumes the provider's Value is an instrument; the cast throws if it is not, and
                // that exception is caught by the empty catch below along with any from
                // PopulateTable.
                global::Trading.Orders.IInstrument instrument = (global::Trading.Orders.IInstrument)anyj.Value;
                // A null commission item means the plan has nothing for this instrument, so no
                // repopulation is needed.
                if (commissionPlan.GetCommissionItem(instrument) != null)
                    PopulateTable();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Reacts only to changes of the instrument the panel shows, and defers the work to
        /// UpdateTotal instead of refreshing inside the event.
        /// </summary>
        private void OnInstrumentChanged(TradeHistory.DataCache2 sender, global::Trading.Orders.IInstrument instr)
        {
            // The cast to object forces a reference comparison, so any overloaded equality on the
            // instrument type is bypassed and only the same instance passes.
            if ((object)instr != anyj.Value)
                return;

            // Only the flag is set here; RefreshIfInstrumentChanged does the refresh on the next
            // UpdateTotal.
            _session_changed = true;
        }

        /// <summary>
        /// The base update runs first, and any pending instrument refresh follows on the same call.
        /// </summary>
        public override void UpdateTotal()
        {
            base.UpdateTotal();

            RefreshIfInstrumentChanged();
        }

        /// <summary>
        /// Consumes the flag set by the instrument change handler.
        /// </summary>
        private void RefreshIfInstrumentChanged()
        {
            if (!_session_changed) return;

            // Cleared before the refresh, so a change event raised during the refresh sets the
            // flag again and is picked up on the next UpdateTotal.
            _session_changed = false;

            // Skips the refresh when no provider, no instrument or no panel items exist yet; the
            // flag is already cleared, so that pending change is dropped.
            if (anyj?.Value != null && anyj.AllItems.Count > 0)
            {
                // Calls the one-argument OnInstrumentChanged overload with null, which differs
                // from the two-argument event handler above.
                OnInstrumentChanged(null);
            }
        }

        private void OnAccountChanged(TradeHistory.DataCache2 sender, Account acc)
        {
        }

        /// <summary>
        /// Returns the localization key for a day period, not translated text; the caller must
        /// translate it. Any period without a case yields an empty string.
        /// </summary>
        private static string GetDayPeriodText(DayPeriods dayPeriod)
        {
            switch(dayPeriod)
            {
                case DayPeriods.PRE_OPEN:
                {
                    return _PREOPEN;
                }
                case DayPeriods.MAIN:
                {
                    return _MAIN;
                }
                case DayPeriods.POST_CLOSE:
                {
                    return _POSTCLOSE;
                }
                case DayPeriods.BEFORE_MARKET:
                {
                    return _BEFORE_MARKET;
                }
                case DayPeriods.AFTER_MARKET:
                {
                    return _AFTER_MARKET;
                }
            }

            return "";
        }

        /// <summary>
        /// Sort weight for day periods, so rows come out as before-market 100, pre-open 200, main
        /// 300, post-close 400 and after-market 500.
        /// </summary>
        private static int GetDayPeriodOrder(DayPeriods dayPeriod)
        {
            switch (dayPeriod)
            {
                case DayPeriods.PRE_OPEN:
                    return 200;
                case DayPeriods.MAIN:
                    return 300;
                case DayPeriods.POST_CLOSE:
                    return 400;
                case DayPeriods.BEFORE_MARKET:
                    return 100;
                case DayPeriods.AFTER_MARKET:
                    return 500;
                // Unknown periods get -1, which places them before every known period in an
                // ascending sort.
                default:
                    return -1;
            }
        }

        /// <summary>
        /// Maps a numeric delivery status to translated text: 0 waiting for price, 1 delivered, 2
        /// ready.
        /// </summary>
        private static string GetDeliveryStatusText(int status)
        {
            switch (status)
            {
                case 0:
                    return global::Charting.Localization2.Translate("InstrumentDetailsPanel.WaitForPrice");
                case 1:
                    return global::Charting.Localization2.Translate("InstrumentDetailsPanel.Delivered");
                case 2:
                    return global::Charting.Localization2.Translate("InstrumentDetailsPanel.Ready");
            }

            // Any other status value shows as an empty cell instead of raising an error.
            return "";
        }

        /// <summary>
        /// Builds the text for one session period row; the period index is taken from the row key.
        /// </summary>
        private static string GetSessionPeriodTime(string key, VerticalPanelDataProvider2 VerticalPanelDataProvider, SessionSettings sett, bool showSessionTime, bool showSessionName)
        {
            global::Trading.Orders.IInstrument instr = (global::Trading.Orders.IInstrument)VerticalPanelDataProvider.Value;
            int periodIndex = -1;
            int parsedIndex;
            // The index is the number before the first dot of the key; for example a key "3.MAIN"
            // gives period 3, while a key with no dot or a non-numeric prefix leaves -1.
            if (key.Contains('.') && int.TryParse(key.Split('.')[0], out parsedIndex))
                periodIndex = parsedIndex;

            // The provider value must be a CachedInstrument, because its DataCache is passed on;
            // the cast throws InvalidCastException otherwise.
            return instr.Session.GetSessionPeriodTimeForInstrumentDetails(periodIndex, sett, showSessionTime, showSessionName, ((CachedInstrument)instr).DataCache);
        }

        /// <summary>
        /// Builds a comma-separated list of the operations allowed now; a null instrument gives an
        /// empty string.
        /// </summary>
        public static string GetAllowedOperationsText(global::Trading.Orders.IInstrument currentInstrument, SessionSettings sett)
        {
            string str = string.Empty;

            if (currentInstrument == null)
                return str;

            // Online and online market-maker modes list the operations from the session flags;
            // RFQ-only mode lists only cancel; every other mode returns empty.
            if (currentInstrument.TradingMode == TradingMode.ONLINE
                || currentInstrument.TradingMode == TradingMode.ONLINE_MM)
            {
                SessionOpeartions so = CachedInstrument.GetOperations(currentInstrument);
                bool onlyCloseOrder = CachedInstrument.CanTradeOnlyCloseOrders(currentInstrument);

                // Sending is listed only when the session allows opening and at least one order
                // type is available, so a session that permits opening but has no usable order
                // type does not show sending.
                if (so.HasFlag(SessionOpeartions.Open) && !string.IsNullOrEmpty(GetAllowedOrderTypesText(currentInstrument, sett)))
                    str += global::Charting.Localization2.Translate("panel.watchlist.cell.sending") + ", ";

                if (so.HasFlag(SessionOpeartions.Modify))
                    str += global::Charting.Localization2.Translate("panel.watchlist.cell.modify") + ", ";

                if (so.HasFlag(SessionOpeartions.Cancel))
                    str += global::Charting.Localization2.Translate("panel.watchlist.cell.cancel") + ", ";
                
                // The close-orders-only note is added after the flag-based operations, so it
                // always comes last in the list.
                if (onlyCloseOrder)
                    str += global::Charting.Localization2.Translate("InstrumentDetailsPanel.onlyCloseOrders") + ", ";
            }
            else if (currentInstrument.TradingMode == TradingMode.RFQ_ONLY)
            {
                // In RFQ-only mode the string is replaced, not appended to, so it holds only the
                // cancel caption.
                str = global::Charting.Localization2.Translate("panel.watchlist.cell.cancel");
            }

            // TrimEnd removes any trailing run of comma and space characters, not the exact
            // separator; for example "Send, Modify, " becomes "Send, Modify".
            return str.TrimEnd(", ".ToCharArray());
        }

        /// <summary>
        /// return list of allowed order types
        /// </summary>
        public static string GetAllowedOrderTypesText(global::Trading.Orders.IInstrument currentInstrument, SessionSettings sett)
        {
            // Unlike GetAllowedOperationsText, this method does not test the instrument for null
            // before reading its trading mode.
            string res = "";

            // RFQ-only instruments are included here as well as the two online modes, so order
            // types are listed for them too.
            if (currentInstrument.TradingMode == TradingMode.ONLINE
                || currentInstrument.TradingMode == TradingMode.RFQ_ONLY
                || currentInstrument.TradingMode == TradingMode.ONLINE_MM)
            {
                // A single validation context, with the instrument as its request, is reused for
                // every order type tested below.
                OrderValidationContext par = new OrderValidationContext();
                par.Request = currentInstrument;
                // Order types are listed in the order GetItems returns them; each key is the
                // localization key used for the caption.
                foreach (KeyValuePair<string, OrderParams> item in global::Charting.UserSession.Current.OrderTypes.GetItems())
                {
                    if (item.Value.IsAvailable(par))
                    {
                        res += global::Charting.Localization2.Translate(item.Key) + ", ";
                    }
                }
            }

            // Strips the trailing separator in the same way as GetAllowedOperationsText; no
            // available type gives an empty string.
            return res.TrimEnd(", ".ToCharArray());
        }

        /// <summary>
        /// Formats a swap value with its unit: base currency, percent sign or translated pips.
        /// </summary>
        private static string FormatSwapPrice(double price, SwapType swapType)
        {
            // The price is cast to decimal to count significant digits; that cast throws
            // OverflowException for NaN, infinity or values outside the decimal range.
            string main = global::Charting.NumberFormatter.GetAdaptiveStringNumber(price, Utils.GetSignificantDigits((decimal)price));
            switch (swapType)
            {
                case SwapType.SWAP_IN_CURRENCY:
                    return main + " " + global::Charting.UserSession.Current.DCache.BaseCurrency;
                case SwapType.SWAP_IN_PERCENT:
                    return main + " %";
                case SwapType.SWAP_IN_PIPS:
                    return main + " " + global::Charting.Localization2.Translate("general.trading.pips");
            }

            // A swap type without a case gives an empty string, dropping the formatted number as
            // well.
            return "";
        }

        /// <summary>
        /// Builds the session category header: the translated category name, then the weekday and
        /// day of the session start, then a holiday note when today is a holiday.
        /// </summary>
        private static string GetSessionDateText(VerticalPanelDataProvider2 VerticalPanelDataProvider)
        {
            global::Trading.Orders.IInstrument instr = VerticalPanelDataProvider.Value as global::Trading.Orders.IInstrument;

            string worktime = "";

            // The session's server start time decides which day is shown, not the local clock.
            DateTime firstEx = instr.Session.ServerStartTimeInSession;

            // The weekday name is looked up as a key built from "general." and the DayOfWeek name;
            // for example a session starting on Monday the 5th gives " - " plus the translation of
            // "general.Monday" plus " 5".
            worktime = " - " + global::Charting.Localization2.Translate("general." + firstEx.DayOfWeek) + " " + firstEx.Day;
            // No holiday today means no suffix; a holiday adds non-trading, shortened, or working
            // for any other holiday type.
            HolidayDescription holidayDesc = instr.Session.GetTodayHoliday();
            if (holidayDesc != null)
            {
                if (holidayDesc.HolidayType == DayType.NOT_WORKING)
                {
                    worktime += " (" + global::Charting.Localization2.Translate("InstrumentDetailsPanel.non trading day") + ")";
                }
                else if (holidayDesc.HolidayType == DayType.SHORTED)
                {
                    worktime += " (" + global::Charting.Localization2.Translate("InstrumentDetailsPanel.shortened") + ")";
                }
                else
                {
                    worktime += " (" + global::Charting.Localization2.Translate("InstrumentDetailsPanel.working") + ")";
                }
            }

            // The category caption is translated here and the date part is appended to it.
            return global::Charting.Localization2.Translate(SYMBOL_CATEGORY_SESSION_INFO) + worktime;
        }

        /// <summary>
        /// Maps a coupon cycle to translated text; a cycle without a case gives an empty string.
        /// </summary>
        private static string GetCouponCycleText(CouponCycle cycle)
        {
            switch (cycle)
            {
                case CouponCycle.ZERO:
                    return global::Charting.Localization2.Translate("bonds.couponCycle.zero");
                case CouponCycle.M1:
                    return global::Charting.Localization2.Translate("bonds.couponCycle.1m");
                case CouponCycle.M3:
                    return global::Charting.Localization2.Translate("bonds.couponCycle.3m");
                case CouponCycle.M6:
                    return global::Charting.Localization2.Translate("bonds.couponCycle.6m");
                case CouponCycle.Y1:
                    return global::Charting.Localization2.Translate("bonds.couponCycle.1y");
            }

            return string.Empty;
        }

        /// <summary>
        /// Marker whose presence turns a commission cell into a two-column cell in
        /// DrawTwoColumnText.
        /// </summary>
        const string comissionSplitter = "^*^";
        /// <summary>
        /// Widest left and right commission texts measured so far; being static, they are shared by
        /// every panel instance, never shrink and keep the two columns aligned from cell to cell.
        /// </summary>
        private static float maxLeftComissionWidth = 0;
        private static float mexLetRightComission = 0;

        /// <summary>
        /// Custom cell painter: a cell whose text holds the commission marker is drawn as two texts
        /// separated by a dotted vertical line, and is marked handled so the default painting is
        /// skipped.
        /// </summary>
        public void DrawTwoColumnText(Graphics gr, CellPaintEventArgs ev)
        {
            // Cells without the marker are left to the default painter, since Handled stays false.
            if (ev.Cell.Text.Contains(comissionSplitter))
            {
                // Empty parts are removed, so the code expects the text to split into exactly two
                // non-empty parts.
                string[] firstAndSecondComissions = ev.Cell.Text.Split(CommissionItem.CommisionSplitterArr, StringSplitOptions.RemoveEmptyEntries);
                SizeF firstSize = gr.MeasureString(firstAndSecondComissions[0], ev.Font);
                SizeF secondSize = gr.MeasureString(firstAndSecondComissions[1], ev.Font);
                // Each part starts with half the cell width.
                float firstComisionWidth = ev.Cell.Bounds.Width / 2f;
                float secondComissionWidth = ev.Cell.Bounds.Width / 2f;

                // The running maxima are updated before the layout check, so the current cell's
                // texts count too.
                maxLeftComissionWidth = Math.Max(firstSize.Width, maxLeftComissionWidth);
                mexLetRightComission = Math.Max(secondSize.Width, mexLetRightComission);

                // The split moves only when the widest part no longer fits in half the cell but
                // both maxima plus 3 pixels of padding fit in the full width; for a 200-pixel cell
                // with maxima 120 and 40, 120 exceeds 100 and 163 is below 200, so the split
                // moves.
                if (Math.Max(maxLeftComissionWidth, mexLetRightComission) > ev.Cell.Bounds.Width / 2 && maxLeftComissionWidth + mexLetRightComission + 3 < ev.Cell.Bounds.Width)
                {
                    // The wider side keeps its full measured width and the other side takes the
                    // rest; in the 120 and 40 example the left column gets 120 and the right gets
                    // 80.
                    firstComisionWidth = maxLeftComissionWidth > mexLetRightComission ?
                        maxLeftComissionWidth : ev.Cell.Bounds.Width - mexLetRightComission;

                    secondComissionWidth = maxLeftComissionWidth > mexLetRightComission ?
                        ev.Cell.Bounds.Width - maxLeftComissionWidth : mexLetRightComission;
                }

                // The left text starts 3 pixels inside the cell.
                gr.DrawString(firstAndSecondComissions[0],
                    ev.Font,
                    ev.Brush,
                    new RectangleF(ev.Cell.Bounds.X + 3, ev.Cell.Bounds.Y, firstComisionWidth,
                    ev.Cell.Bounds.Height),
                    ev.Format);
                // The dotted divider is drawn at the split position, across the full height of the
                // cell.
                gr.DrawLine(CellStyleInfo.Current.thinDotPen,
                    ev.Cell.Bounds.X + firstComisionWidth, ev.Cell.Bounds.Y,
                    ev.Cell.Bounds.X + firstComisionWidth, ev.Cell.Bounds.Y + ev.Cell.Bounds.Height);
                // The right text starts 3 pixels to the right of the divider.
                gr.DrawString(firstAndSecondComissions[1],
                    ev.Font,
                    ev.Brush,
                    new RectangleF(ev.Cell.Bounds.X + firstComisionWidth + 3, ev.Cell.Bounds.Y, secondComissionWidth,
                    ev.Cell.Bounds.Height),
                    ev.Format);
                // Tells the table that this cell has been painted.
                ev.Handled = true;
            }
        }

        /// <summary>
        /// Passes the provider's value, cast to an instrument, to IsTradableInstrument.
        /// </summary>
        private static bool IsTradableInstrumentFromProvider(VerticalPanelDataProvider2 VerticalPanelDataProvider)
        {
            return IsTradableInstrument((global::Trading.Orders.IInstrument)VerticalPanelDataProvider.Value);
        }

        internal static bool IsTradableInstrument(global::Trading.Orders.IInstrument instrument)
        {
            // A null instrument gives a null route without consulting the trading cache.
            Route route = instrument == null ? null : global::Charting.UserSession.Current.GetTradingCache().GetRoute(instrument.RouteName);

            if (route == null || !route.IsTradable || instrument.InstrType == InstrumentTypeEnum.INDICES)
                return true;

            return false;
        }

        /// <summary>
        /// Returns the short-selling caption for an instrument under the given product type and
        /// account.
        /// </summary>
        internal static string GetShortPositionText(global::Trading.Orders.IInstrument instrument, ProductType productType, Account account)
        {
            // The risk plan check runs first; if it refuses short positions, the daily
            // availability is not examined.
            if (!RiskPlan.IsShortable(account, instrument, productType))
            {
                return global::Charting.Localization2.Translate("InstrumentDetailsPanel.Not allow short positions");
            }
            // With no instrument, no daily availability value, or NaN, shorting is shown as
            // allowed, since the risk plan already permitted it.
            if (instrument == null || !instrument.DailyAvailableForShort.HasValue ||
                double.IsNaN(instrument.DailyAvailableForShort.Value))
            {
                return global::Charting.Localization2.Translate("InstrumentDetailsPanel.Allow short positions");
            }
            // A positive daily availability shows shorting as allowed; for example 150 gives the
            // allowed caption.
            if (instrument.DailyAvailableForShort.Value > 0)
            {
                return global::Charting.Localization2.Translate("InstrumentDetailsPanel.Allow short positions");
            }
            // Zero or a negative availability shows shorting as not allowed even though the risk
            // plan allows it.
            return global::Charting.Localization2.Translate("InstrumentDetailsPanel.Not allow short positions");
        }

        /// <summary>
        /// Must run before the change handlers, since they read anyj.
        /// </summary>
        public override void InitializeDataProvider()
        {
            // Creates the provider for the default instrument; a null account leaves AssetBalance
            // null through the null-conditional access.
            anyj = new VerticalPanelDataProvider2(DefInstrument)
            {
                Account = GetAccount(),
                AssetBalance = GetAccount()?.assetBalanceDefault
            };

            List<VerticalPanelDataProviderItem> vpdpis = GetPanelItems();

            // The full item list is assigned first; the tuple deconstruction that follows then
            // fills the day-period, instrument, fee, exchange commission, rebate and extension
            // item fields from BuildPanelItemGroups.
            anyj.AllItems = vpdpis;

            (dayPeriodItems, instrumentItems, feeItems, ExchangeCommission, rebateItems, Extension) = BuildPanelItemGroups();

            // These delegates let the provider call back into the panel for value keys, instrument
            // items, panel items and configuration; GetItemsDelegate and GetPanelItemsDelegate
            // take different methods.
            anyj.GetValueDelegate = ResolveProductTypeKey;
            anyj.GetItemsDelegate = GetInstrumentItems;
            anyj.GetPanelItemsDelegate = GetPanelItems;
            anyj.ConfigureDelegate = ConfigureDataProvider;
        }

        #endregion
    }
}
