using System;
using System.Collections.Generic;
using System.Globalization;
using com.TalnoNor.Trading.cache;
using OrderTypes;
using TradeHistory;

namespace com.TalnoNor.Trading.util
{
    /// <summary>
    /// What the order, position and balance tables ask of Utils. The terminal's mode switches are off
    /// here (not the MAM manager's panel, no "pro only" items, no simplified or static layout, no fixed
    /// quantities, no cross-id or asset-currency or theoretical P/L columns, no offset orders), the
    /// confirmations and result messages on; the rest is read from the session and the caches.
    /// </summary>
    public partial class Utils
    {
        public static bool IsMAMPanel() => false;

        public static bool IsPro() => false;

        /// <summary>The account kind the transfer form preselects the user's accounts of (none: all of them).</summary>
        public static com.TalnoNor.Trading.cache.AccountType? ContractAccountType = null;

        /// <summary>The user may switch an instrument's margin mode (no setting grants it here: false).</summary>
        public static bool AllowChangeMarginModes = false;

        /// <summary>The strategy tester runs (not in this terminal's panels: false).</summary>
        public static bool _modeTesterRunning = false;

        /// <summary>The account lists' "all accounts" entry (the login the performance panel keeps when no account is chosen).</summary>
        public static string AllAccountsString = "All";

        /// <summary>The portfolio manager of the session's connection has the user's portfolio group (a model system) loaded.</summary>
        public static bool IsModelConnected() => TradeApplication.Instance?.TradeManager?.DCache?.DepthCache?.CurrentGroup != null;

        public static bool IsSimplifiedMode = false;

        public static bool IsStaticVertion() => false;

        public static bool IsQuantityCheckDisabled = false;

        public static bool IsShowCommonMessage = true;

        /// <summary>The accounts that may trade (their trading is allowed), as the watchlist picks a default account.</summary>
        public static Func<Account, bool> TradingAccountFilter => account => account != null && TradeAllowance.IsAccountTradingAllowed(account);

        /// <summary>The logged-in user's login (the assets panel's user picker preselects by it); null before login.</summary>
        public static string CurrentUserName => Charting.UserSession.Current?.DCache?.GetCurrentUser()?.Login;

        /// <summary>No reduced ("lite") edition here: the time-frame panel offers all its kinds.</summary>
        public static bool IsLiteVersion => false;

        /// <summary>Tick history is loaded by this application (TickHistoryLoader); the time-frame panel asks it beside the
        /// connection's own capability (GetCapabilities().Supports(0)), which decides per server.</summary>
        public static bool IsTickHistoryEnabled() => true;

        public static bool IsShowCrossIdColumnInProtfolio = false;

        public static bool includeAssetCurrency = false;

        public static bool theoreticalPnlOn = false;

        public static bool LabelExtensionIsOff = false;

        public static bool UseOffsetOrders() => false;

        public static double OffsetPips = 0;

        /// <summary>Ask before an order is executed at market.</summary>
        public static bool InstantClosingConfirmOrders = true;

        /// <summary>Say so after a group of orders was cancelled.</summary>
        public static bool NotifySuccessfulCancellation = true;

        /// <summary>The settings key the quantity precision is kept under.</summary>
        public static string PrecisionKey = "quantityPrecision";

        public static readonly CultureInfo US_CULTURE = new CultureInfo("en-US");

        /// <summary>The balance table's number format: a formatter of its own (the row sets its digits).</summary>
        public static NumberFormatter SystemNumFormatter = new NumberFormatter();

        /// <summary>A number formatter of its own for a table that sets its decimals (the currency exposure row's).</summary>
        public static NumberFormatter FormatProvider => new NumberFormatter();

        /// <summary>The user administers users (the session's users-admin right).</summary>
        public static bool IsAdmin => TradeApplication.Instance?.TradeManager?.DCache?.Rules?.isAllowedForMyUser("FUNCTION_USERSADMIN") ?? false;

        /// <summary>The session is still loading its start-up data (the connection's block transfer has not finished).</summary>
        public static bool CheckSessionDownloading()
        {
            DataCache2 cache = TradeApplication.Instance?.TradeManager?.DCache;
            return cache != null && !cache.IsReady;
        }

        /// <summary>Positions of the instrument are netted (one position per instrument: its TradingPositionType).</summary>
        public static bool GetIsNetting(IInstrument instrument, Account account) => instrument != null && instrument.TradingPositionType == TradingPositionType.OnePosition;

        public static bool IsFixedQuantity(IInstrument instrument, Account account) => false;

        /// <summary>Every listed order type is allowed on the instrument.</summary>
        public static bool SupportsOrderTypes(IInstrument instrument, int[] orderTypes)
        {
            if (instrument == null || orderTypes == null)
                return false;
            foreach (int type in orderTypes)
            {
                if (!instrument.IsAllowOrderType(type))
                    return false;
            }
            return true;
        }

        /// <summary>Two or more working orders are selected and none is in an OCO group yet (they may be linked).</summary>
        public static bool isAllOco(List<ProtectiveOrder> orders)
        {
            if (orders == null || orders.Count < 2)
                return false;
            foreach (ProtectiveOrder order in orders)
            {
                if (order == null || !string.IsNullOrEmpty(order.OcoGroupId))
                    return false;
            }
            return true;
        }

        /// <summary>Every selected order is in an OCO group (they may be unlinked).</summary>
        public static bool isAllUnOco(List<ProtectiveOrder> orders)
        {
            if (orders == null || orders.Count == 0)
                return false;
            foreach (ProtectiveOrder order in orders)
            {
                if (order == null || string.IsNullOrEmpty(order.OcoGroupId))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// The amount from the currency into the account's currency at the cross rate of the side (a buy,
        /// 10000, at the bid table's rate); the amount itself without a rate source or when the currencies match.
        /// </summary>
        public static decimal convertCurrency(string currency, Account account, int side, decimal amount, bool useCrossRate)
        {
            string accountCurrency = account?.assetBalanceDefault?.Asset?.Name;
            CrossRatesCache rates = account?.DataCache?.CrossRates;
            if (rates == null || string.IsNullOrEmpty(currency) || string.IsNullOrEmpty(accountCurrency) || currency == accountCurrency)
                return amount;
            double rate = rates.GetCrossPrice(currency, accountCurrency, side);
            if (double.IsNaN(rate) || double.IsInfinity(rate))
                return amount;
            return amount * (decimal)rate;
        }

        /// <summary>The value in the format, in the given culture (the current one when none is given).</summary>
        public static string FormatNumber(double value, string format, IFormatProvider provider)
        {
            return value.ToString(format, provider ?? CultureInfo.CurrentCulture);
        }

        /// <summary>The stop price of a stop-kind order (stop, stop loss, stop limit, trailing stop); null for the other types.</summary>
        public static double? CalculateStopPrice(int orderType, double price, double stopPrice)
        {
            if (orderType == OrderTypeStop || orderType == OrderTypeStopLimit || orderType == OrderTypeStopMarket || orderType == OrderTypeTrailingStop)
                return stopPrice;
            return null;
        }

        /// <summary>A time as the tables show it: the time itself, DateTime.MinValue for none.</summary>
        public static DateTime? Normalize(DateTime? time) => time ?? DateTime.MinValue;

        /// <summary>Two quantities added (the time and sales panel folds a print into its top row).</summary>
        public static double AddToSize(double size, double quantity)
        {
            return size + quantity;
        }

        /// <summary>An amount with two decimals; empty for none.</summary>
        public static string getAmountValue(double? amount)
        {
            return amount.HasValue ? amount.Value.ToString("N2") : string.Empty;
        }

        /// <summary>
        /// Whether the order's stop loss / take profit may be set, by its action and state flags: only while no
        /// restriction is flagged (0; the orders of this server carry no such flags, so every order may).
        /// </summary>
        public static bool HasSetSlFlag(int actionFlags, int stateFlags) => actionFlags == 0;

        public static bool HasSetTpFlag(int actionFlags, int stateFlags) => actionFlags == 0;
    }
}
