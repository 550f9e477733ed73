using System;
using System.Drawing;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.message;
using Trading.Orders;

namespace com.TalnoNor.Trading.util
{
    /// <summary>
    /// What the price ladder asks of Utils when it places, drags and checks orders. The expiry
    /// choices start empty (DateTime.MinValue: GetExpireTime then gives the order type's default);
    /// the ladder's switches (trader hints, auto activation, reduce-only, an expiry label) are off
    /// and no order tag is set, as no setting of this terminal holds them.
    /// </summary>
    public partial class Utils
    {
        public static DateTime DefaultTifMode = DateTime.MinValue;
        public static DateTime DefaultExpireDate = DateTime.MinValue;
        public static DateTime ExpirationMode = DateTime.MinValue;
        public static DateTime ExpirationDate = DateTime.MinValue;
        public static DateTime ExpirationTime = DateTime.MinValue;
        public static DateTime ExpireOrderTime = DateTime.MinValue;
        public static DateTime SetOrderExpiryTime = DateTime.MinValue;
        public static DateTime ChangeOrderExpiryTime = DateTime.MinValue;

        public static bool HasExpiryLabel = false;

        public static int DefaultActivationOffset = 0;

        public static bool IsTraderModeEnabled() => false;

        public static bool IsAutoActivationEnabled() => false;

        public static bool GetDefaultReduceOnly(Account account, IInstrument instrument) => false;

        public static string GetOrderTag(Account account, IInstrument instrument) => null;

        /// <summary>The client code an order carries for the account; no account here keeps one (null).</summary>
        public static string GetClientCode(Account account, IInstrument instrument) => null;

        /// <summary>
        /// The account may trade the instrument: its trading is allowed and the instrument is open to trading
        /// (checked as the positions panels check it, with no account: false without an instrument or an account). Modifying orders and closing positions ask the same.
        /// </summary>
        public static bool CanPlaceOrders(IInstrument instrument, Account account)
        {
            if (instrument == null || account == null)
                return false;
            return TradeHistory.TradeAllowance.IsAccountTradingAllowed(account) && TradeHistory.TradeAllowance.CheckInstrumentAccess(instrument, null).IsAllowed;
        }

        /// <summary>A line in the log: the user's action and its details.</summary>
        public static void LogUserAction(string action, object[] details)
        {
            Log("{0}: {1}", action, details == null ? string.Empty : string.Join(", ", details));
        }

        /// <summary>A dragged stop loss below (at) the market may be sent.</summary>
        public static bool IsPriceLessOrEqualToLeft(double trigger, double current) => trigger <= current;

        /// <summary>A dragged take profit above (at) the market may be sent.</summary>
        public static bool IsPriceLessOrEqualToRight(double trigger, double current) => current <= trigger;

        /// <summary>
        /// The new stop loss or take profit has already crossed the market: for a buy (side 10000) a stop loss
        /// at or above the market price, a take profit at or below it; mirrored for a sell.
        /// </summary>
        public static bool IsPriceCrossed(double marketPrice, int side, double newPrice, bool isSl)
        {
            bool buy = side == SideBuy;
            if (isSl)
                return buy ? newPrice >= marketPrice : newPrice <= marketPrice;
            return buy ? newPrice <= marketPrice : newPrice >= marketPrice;
        }

        /// <summary>
        /// The price a market order of the side gets: the ask for a buy (10000), the bid for a sell, moved
        /// offsetTicks ticks (MinDelta) away from the market; 0 without a quote.
        /// </summary>
        public static decimal GetMarketPrice(IInstrument instrument, int orderType, int side, decimal offsetTicks, bool useSpread, bool roundToTick)
        {
            Quote1Message quote = instrument?.GetLastQuote(QuoteValid.ValidForMarket) ?? instrument?.LastQuote;
            if (quote == null)
                return 0m;
            bool buy = side == SideBuy;
            double price = buy ? quote.AskSpread(instrument) : quote.BidSpread(instrument);
            if (double.IsNaN(price) || double.IsInfinity(price))
                return 0m;
            decimal offset = offsetTicks * (decimal)instrument.MinDelta;
            return buy ? (decimal)price + offset : (decimal)price - offset;
        }

        /// <summary>
        /// The value of one price tick of the quantity in the balance's currency: the tick (MinDelta at the
        /// price) x the quantity x the point cost (Position2.GetContractFactor) x the cross rate from the
        /// instrument's quote currency to the balance's asset; 0 without an instrument.
        /// </summary>
        public static decimal GetTickCost(IInstrument instrument, Account account, decimal quantity, AssetBalance assetBalance, double price)
        {
            if (instrument == null)
                return 0m;
            double cross = 1.0;
            string asset = assetBalance?.Asset?.Name;
            var rates = account?.DataCache?.CrossRates;
            if (rates != null && !string.IsNullOrEmpty(asset) && !string.IsNullOrEmpty(instrument.Exp2) && instrument.Exp2 != asset)
                cross = rates.GetCrossPrice(instrument.Exp2, asset);
            double tick = instrument.MinDeltaOption(price) * OrderTypes.Position2.GetContractFactor(instrument) * cross;
            if (double.IsNaN(tick) || double.IsInfinity(tick))
                return 0m;
            return (decimal)tick * quantity;
        }

        /// <summary>
        /// The limit price of a stop-limit placed at the stop price: the stop moved StopLimitOffset ticks (MinDelta)
        /// beyond it - up for a buy (10000), down for a sell.
        /// </summary>
        public static decimal CalculateOffsetPrice(IInstrument instrument, Account account, int side, decimal stopPrice, bool roundToTick)
        {
            if (instrument == null)
                return stopPrice;
            decimal offset = StopLimitOffset * (decimal)instrument.MinDelta;
            return side == SideBuy ? stopPrice + offset : stopPrice - offset;
        }

        /// <summary>
        /// The price a trailing stop of a position of that side stands at now: the market side it trails (the bid
        /// for a buy position, 10000, the ask for a sell) moved trailingDistance ticks (MinDelta) against the
        /// position, rounded to the instrument's precision (given out too); 0 without a quote. The SL / TP values
        /// do not enter the trailing price; for a non-trailing order the market side itself is given.
        /// </summary>
        public static void CalculateSLTP(IInstrument symbol, out int precision, out decimal price, bool isTrailing, double trailingDistance, double stopLoss, double takeProfit, double stopLossOffset, double takeProfitOffset, int side, object context = null)
        {
            precision = symbol?.getPrecision() ?? 0;
            price = 0m;
            Quote1Message quote = symbol?.LastQuote;
            if (quote == null)
                return;
            bool buy = side == SideBuy;
            double market = buy ? quote.BidSpread(symbol) : quote.AskSpread(symbol);
            if (double.IsNaN(market) || double.IsInfinity(market))
                return;
            double distance = isTrailing ? trailingDistance * symbol.MinDelta : 0;
            double result = buy ? market - distance : market + distance;
            price = Math.Round((decimal)result, Math.Max(0, Math.Min(precision, 28)));
        }

        /// <summary>
        /// The amount lost if the position's stop loss fills: the price distance to the stop x the position's units x
        /// the value of one price unit (Position2.GetContractFactor), in the base balance's currency (the cross rate
        /// from the instrument's quote currency). The side, product and price kind do not change it; 0 without an
        /// instrument.
        /// </summary>
        public static decimal CalculateStopLossEquivalent(IInstrument instrument, Account account, AssetBalance baseBalance, int side, decimal units, double openPrice, decimal slDifference, ProductType productType, int priceType, bool inBaseCurrency)
        {
            if (instrument == null)
                return 0m;
            double cross = 1.0;
            string asset = baseBalance?.Asset?.Name;
            var rates = account?.DataCache?.CrossRates;
            if (inBaseCurrency && rates != null && !string.IsNullOrEmpty(asset) && !string.IsNullOrEmpty(instrument.Exp2) && instrument.Exp2 != asset)
                cross = rates.GetCrossPrice(instrument.Exp2, asset);
            double factor = OrderTypes.Position2.GetContractFactor(instrument) * cross;
            if (double.IsNaN(factor) || double.IsInfinity(factor))
                return 0m;
            return Math.Abs(slDifference) * units * (decimal)factor;
        }

        /// <summary>The side may be traded on the instrument: true unless trading is locked (read-only mode).</summary>
        public static bool IsInstrumentSellAllowed(IInstrument instrument, Account account) => !IsReadOnlyMode;

        public static bool IsInstrumentBuyAllowed(IInstrument instrument, Account account) => !IsReadOnlyMode;

        /// <summary>The quantity the ladder starts an order of the instrument with: its smallest lot for the account.</summary>
        public static double GetProperAmount(Account account, IInstrument instrument)
        {
            return LotLimits.GetMinOrderLots(instrument, account, ProductType.General);
        }

        /// <summary>The colour at amount / (amount + total) of its own alpha (the ladder's fading volume bars).</summary>
        public static Color Blend(Color color, int amount, int total)
        {
            int sum = amount + total;
            if (sum <= 0)
                return color;
            int alpha = (int)Math.Round(color.A * (double)amount / sum);
            return Color.FromArgb(Math.Max(0, Math.Min(255, alpha)), color);
        }
    }
}
