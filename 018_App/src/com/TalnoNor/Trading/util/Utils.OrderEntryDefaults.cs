using System;
using com.TalnoNor.Trading.cache;

namespace com.TalnoNor.Trading.util
{
    /// <summary>
    /// The user defaults the advanced order entry starts from. The general settings of this
    /// terminal keep none of them, so each holds the plain starting state until something sets it:
    /// the first display mode, no overnight execution, the plain stop among the stop types, no
    /// conversion, no cut-off times for the good-till-date expiry (no user default: the expiry is
    /// left to the order type), no explicit expiry, product types not sorted by leverage, the
    /// letter-of-authority box unchecked, no "protect your order" notice.
    /// </summary>
    public partial class Utils
    {
        public static int DefaultDisplayMode = 0;

        public static bool DefaultExecutionMode = false;

        /// <summary>The order type the type box preselects among the stop types (10073, the stop).</summary>
        public static int DefaultStopOrderKey = OrderTypeStop;

        public static int DefaultConversionMode = 0;

        public static DateTime CutExpireTimeAtHourEnd = DateTime.MinValue;

        public static DateTime CutExpireTimeAtEvening = DateTime.MinValue;

        public static DateTime CutExpireTimeAtMorning = DateTime.MinValue;

        public static DateTime DefaultExpireTime = DateTime.MinValue;

        public static bool SortAccordingToLeverage = false;

        public static bool defLOAChecked = false;

        /// <summary>
        /// The order entry holds back the order a position id in its parameters would send at once
        /// (no such mode in this terminal: false).
        /// </summary>
        public static bool IsRoach() => false;

        /// <summary>The "protect your order" notice is on (no such setting here: false).</summary>
        public static bool DisplayOrderProtNotif() => false;

        /// <summary>
        /// The tables' limited view (fee, rebate, login, external id and net P/L columns hidden by default); no
        /// setting of this terminal turns it on, so it is off until something sets it.
        /// </summary>
        public static bool IsLimitedView;

        /// <summary>The user's time-in-force settings handed to the default-TIF lookup; none are kept here (null).</summary>
        public static object TifSettings = null;

        /// <summary>Closing or cancelling from the chart always asks (off: it asks only when the order carries SL/TP).</summary>
        public static bool AlwaysShowCloseDialog = false;

        /// <summary>The default trailing offset in ticks (none: 0).</summary>
        public static double DefaultTrailingOffset = 0;

        /// <summary>
        /// The trailing offset in ticks (MinDelta) from the market side of the order (the ask for a buy, 10000,
        /// the bid for a sell, with the spread) to the dragged price; 0 without a quote or a tick size. The
        /// order's accounts do not change the quote here.
        /// </summary>
        public static double CalculateTrailingDistance(IInstrument instrument, System.Collections.Generic.List<Account> accounts, int side, double price)
        {
            if (instrument == null || instrument.MinDelta <= 0)
                return 0;
            com.TalnoNor.Trading.message.Quote1Message quote = instrument.GetLastQuote(QuoteValid.ValidForMarket) ?? instrument.LastQuote;
            if (quote == null)
                return 0;
            double market = side == SideBuy ? quote.AskSpread(instrument) : quote.BidSpread(instrument);
            if (double.IsNaN(market))
                return 0;
            return Math.Round(Math.Abs(price - market) / instrument.MinDelta);
        }

        /// <summary>
        /// The position's breakeven price: its open price moved by its fees in price (the commission over the
        /// position's units, up for a buy, down for a sell); the open price while no commission is known.
        /// </summary>
        public static double GetBreakevenPrice(OrderTypes.Position2 position)
        {
            if (position == null)
                return double.NaN;
            double open = position.GetOpenPrice();
            double? fee = position.GetCommission(false);
            double units = position.Amount * (position.Instrument?.LotSize ?? 1);
            if (!fee.HasValue || units == 0)
                return open;
            double perUnit = Math.Abs(fee.Value) / Math.Abs(units);
            return position.Operation == SideBuy ? open + perUnit : open - perUnit;
        }
    }
}
