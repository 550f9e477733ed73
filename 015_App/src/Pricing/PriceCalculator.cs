using System;
using System.Globalization;
using com.TalnoNor.Trading.util;
using Execution;
using HistoryRequests2;
using OrderSide = App.Alerts.OffsetType;

namespace Pricing
{
    /// <summary>
    /// The SL/TP arithmetic of the order entries. A leg's value is held in one of three kinds
    /// (<see cref="OrderSide"/>): an absolute price (Price), a distance from the base price in the
    /// instrument's ticks (Offset/Ticks/Points/Trailing), or a percent of the base price (Percent).
    /// The inputs show a distance in the user's offset mode (<see cref="OffsetModeView"/>): ticks
    /// as they are held (Ticks, and the fractional forex ticks, which the instrument counts
    /// itself), points as the price distance (ticks times the point size, as the SL/TP panel
    /// divides it back), percent as it is; no mode (null) means the input holds a price.
    /// "Expand" turns a held value into the shown one, "collapse" the shown one back.
    /// An instance is the order entry's position-size calculator: from the risk the user accepts
    /// (cash, or percent of the balance), the stop-loss distance, the contract size and the cross
    /// rate to the account's currency it gives the quantity whose loss at the stop is that risk.
    /// </summary>
    public class PriceCalculator
    {
        private const decimal MaxValue = 9999999999m;

        /// <summary>How the entered risk is read: Fixed as cash in the account's asset, Percentage (and the
        /// default, Utils) as percent of the balance.</summary>
        public enum CalculationType
        {
            Utils,
            Fixed,
            Percentage
        }

        private CalculationType calculationType;
        private double riskInput;
        private int assetPrecision = 2;
        private double contractSize = 1d;
        private double balance;
        private double crossRate = 1d;
        private int operation;
        private double price;
        private double stopLossDistance;

        public void SetCalculationType(CalculationType type) { calculationType = type; }

        public CalculationType GetCalculationType() => calculationType;

        /// <summary>The risk entered: cash with Fixed, percent of the balance otherwise.</summary>
        public void SetOffset(double value) { riskInput = value; }

        public double GetRiskInput() => riskInput;

        /// <summary>The decimals of the account's asset (the cash risk is rounded to them).</summary>
        public void SetAssetPrecision(int precision) { assetPrecision = precision; }

        public void SetContractSize(double value) { contractSize = value; }

        public void SetBalance(double value) { balance = value; }

        /// <summary>The rate that turns an amount in the instrument's currency into the account's asset.</summary>
        public void SetCrossRate(double value) { crossRate = value; }

        public void SetOperation(int value) { operation = value; }

        public void SetPrice(double value) { price = value; }

        public double GetPrice() => price;

        /// <summary>The distance between the order's price and its stop-loss, in price.</summary>
        public void SetStopLossDistance(double value) { stopLossDistance = value; }

        /// <summary>The risk in cash.</summary>
        public double GetCashRisk()
        {
            double cash = calculationType == CalculationType.Fixed ? riskInput : balance * riskInput / 100d;
            return Math.Round(cash, Math.Max(0, Math.Min(15, assetPrecision)));
        }

        /// <summary>The risk in percent of the balance.</summary>
        public double GetPercentRisk()
        {
            if (calculationType != CalculationType.Fixed)
                return riskInput;
            return balance != 0 ? Math.Round(riskInput * 100d / balance, 2) : 0d;
        }

        /// <summary>The most cash that can be risked: the balance.</summary>
        public double GetMaxCashRisk() => balance;

        /// <summary>
        /// The quantity whose loss at the stop-loss is the cash risk: risk / (distance x contract size x
        /// cross rate). A zero distance gives an infinite size, which the order entry does not apply.
        /// </summary>
        public double CalculatePositionSize() => GetCashRisk() / (Math.Abs(stopLossDistance) * contractSize * crossRate);

        /// <summary>The tick mode of the instrument: fractional forex ticks where the user and the instrument use them, else ticks.</summary>
        public static OffsetModeView GetTicksMode(IInstrument instrument)
        {
            if (Utils.OffsetMode == OffsetModeView.TicksFractionalForForex && instrument != null && instrument.AllowUseFractinalTicksForForex)
                return OffsetModeView.TicksFractionalForForex;
            return OffsetModeView.Ticks;
        }

        /// <summary>The mode a new distance is shown in: the user's offset mode (ticks of the instrument's kind, points or percent).</summary>
        public static OffsetModeView GetDefaultMode(IInstrument instrument)
        {
            switch (Utils.OffsetMode)
            {
                case OffsetModeView.Points:
                    return OffsetModeView.Points;
                case OffsetModeView.Percent:
                    return OffsetModeView.Percent;
                default:
                    return GetTicksMode(instrument);
            }
        }

        /// <summary>The mode the stop-loss of <paramref name="holder"/> is shown in; null when it holds a price.</summary>
        public static OffsetModeView? GetSlMode(IInstrument instrument, OrderTriggerState holder)
        {
            if (holder == null || holder.IsStopPriceUnset)
                return null;
            return ModeOf(instrument, holder.StopTriggerType);
        }

        /// <summary>The mode the take-profit of <paramref name="holder"/> is shown in; null when it holds a price.</summary>
        public static OffsetModeView? GetTpMode(IInstrument instrument, OrderTriggerState holder)
        {
            if (holder == null || holder.IsTrailingPriceUnset)
                return null;
            return ModeOf(instrument, holder.LimitTriggerType);
        }

        /// <summary>
        /// A held kind as a shown mode: a price has none, a percent is a percent, a tick distance is
        /// shown in points when the user shows points and in the instrument's ticks otherwise.
        /// </summary>
        private static OffsetModeView? ModeOf(IInstrument instrument, OrderSide kind)
        {
            if (kind == OrderSide.Price)
                return null;
            if (kind == OrderSide.Percent)
                return OffsetModeView.Percent;
            return Utils.OffsetMode == OffsetModeView.Points ? OffsetModeView.Points : GetTicksMode(instrument);
        }

        /// <summary>The kind a value shown in <paramref name="mode"/> is held in (null: a price).</summary>
        public static OrderSide ToOffsetType(OffsetModeView? mode)
        {
            if (!mode.HasValue)
                return OrderSide.Price;
            return mode.Value == OffsetModeView.Percent ? OrderSide.Percent : OrderSide.Offset;
        }




        /// <summary>A held value as shown in <paramref name="mode"/>: ticks as points are the price distance; the rest as held.</summary>
        public static double ExpandValue(double value, IInstrument instrument, OffsetModeView? mode)
        {
            if (mode == OffsetModeView.Points && instrument != null && !double.IsNaN(value))
                return (double)((decimal)value * (decimal)instrument.PointSize);
            return value;
        }

        /// <summary>A value shown in <paramref name="mode"/> as held: points back to ticks; the rest as shown.</summary>
        public static double CollapseValue(double value, IInstrument instrument, OffsetModeView? mode)
        {
            if (mode == OffsetModeView.Points && instrument != null && instrument.PointSize > 0 && !double.IsNaN(value))
                return (double)((decimal)value / (decimal)instrument.PointSize);
            return value;
        }



        /// <summary>The text of a shown value: a price or points as the instrument writes prices, ticks as a number, a percent with two decimals.</summary>
        public static string FormatValue(double value, IInstrument instrument, OffsetModeView? mode)
        {
            if (double.IsNaN(value))
                return Charting.Localization2.Translate("general.N_A");
            if (!mode.HasValue || mode.Value == OffsetModeView.Points)
                return instrument != null ? instrument.formatPrice(value, true) : value.ToString(CultureInfo.CurrentCulture);
            if (mode.Value == OffsetModeView.Percent)
                return value.ToString("0.##", CultureInfo.CurrentCulture);
            if (mode.Value == OffsetModeView.TicksFractionalForForex)
                return value.ToString("0.#", CultureInfo.CurrentCulture);
            return value.ToString("0.###", CultureInfo.CurrentCulture);
        }


        /// <summary>
        /// A held value's text as shown in <paramref name="mode"/> (the basket grid's offset and price
        /// cells): expanded as ExpandValue, written as FormatValue; no mode writes it as a price.
        /// </summary>
        public static string PriceToString(double value, IInstrument instrument, OffsetModeView? mode) => FormatValue(ExpandValue(value, instrument, mode), instrument, mode);

        /// <summary>The unit written after a value shown in <paramref name="mode"/> (none for a price).</summary>
        public static string GetOffsetModeSuffix(OffsetModeView? mode)
        {
            if (!mode.HasValue)
                return string.Empty;
            switch (mode.Value)
            {
                case OffsetModeView.Percent:
                    return "%";
                case OffsetModeView.Points:
                    return Charting.Localization2.Translate("panel.positions.PL_ticks.points");
                default:
                    return Charting.Localization2.Translate("panel.positions.PL_ticks.ticks");
            }
        }

        /// <summary>
        /// The price of a stop-loss (<paramref name="isSl"/>) or take-profit of a buy or sell whose
        /// value is <paramref name="value"/> of kind <paramref name="kind"/> from
        /// <paramref name="basePrice"/>: a price is itself; a buy's stop-loss lies below the base,
        /// its take-profit above, a sell's the other way round.
        /// </summary>
        public static double CalculatePositionSlTp(IInstrument instrument, bool isBuy, bool isSl, double basePrice, double value, OrderSide kind)
        {
            if (kind == OrderSide.Price || double.IsNaN(value))
                return value;
            int sign = isBuy == isSl ? -1 : 1;
            return MovePrice(instrument, basePrice, value * sign, kind);
        }

        /// <summary>
        /// The price at which a new stop-loss activates: <paramref name="currentPrice"/> moved <paramref name="offset"/>
        /// (of kind <paramref name="offsetKind"/>) toward profit - up for a buy, down for a sell; the current price
        /// itself for no offset. The stop's own <paramref name="distance"/> is taken and not read.
        /// </summary>
        public static double GetActivationPrice(IInstrument instrument, bool isBuy, double currentPrice, double distance, double offset, OrderSide offsetKind)
        {
            if (double.IsNaN(offset) || offset == 0)
                return currentPrice;
            return CalculatePositionSlTp(instrument, isBuy, false, currentPrice, offset, offsetKind);
        }

        /// <summary>
        /// The number of price steps an order moves to reach the <paramref name="levelCount"/>-th quote level away
        /// from (<paramref name="away"/>) or closer to the market. No book is handed over, so one level is one step:
        /// the level count itself; the side, price and price type are taken and not read.
        /// </summary>
        public static double GetQuoteTrueNthTradeable(bool isBuy, bool away, double price, int levelCount, object priceType)
        {
            return levelCount;
        }

        /// <summary>
        /// The price of a leg given as a percent of <paramref name="basePrice"/>.
        /// </summary>
        public static double GetPercentOffsetPrice(IInstrument instrument, bool isBuy, bool isSl, double basePrice, double percent)
            => CalculatePositionSlTp(instrument, isBuy, isSl, basePrice, percent, OrderSide.Percent);

        /// <summary>
        /// The stop-loss price of a stop given as a distance in ticks (<paramref name="steps"/>; when that is NaN the
        /// stop's own <paramref name="value"/> is the tick distance).
        /// </summary>
        public static double GetOffsetPrice(IInstrument instrument, bool isBuy, double basePrice, double value, double steps)
        {
            double ticks = double.IsNaN(steps) ? value : steps;
            return CalculatePositionSlTp(instrument, isBuy, true, basePrice, ticks, OrderSide.Ticks);
        }

        /// <summary>
        /// The limit price of a stop-limit stop-loss: the stop at <paramref name="slValue"/> from
        /// the base, moved on (away from the base) by <paramref name="limitOffset"/> of the same kind
        /// (a price distance when the stop is a price).
        /// </summary>
        public static double CalculateLimitPrice(IInstrument instrument, bool isBuy, double basePrice, double slValue, double limitOffset, OrderSide kind)
        {
            double stop = CalculatePositionSlTp(instrument, isBuy, true, basePrice, slValue, kind);
            if (double.IsNaN(stop) || double.IsNaN(limitOffset))
                return double.NaN;
            int sign = isBuy ? -1 : 1;
            if (kind == OrderSide.Price)
                return Round(instrument, stop + limitOffset * sign);
            return MovePrice(instrument, stop, limitOffset * sign, kind);
        }

        /// <summary>
        /// A value of kind <paramref name="kind"/> as a distance from <paramref name="basePrice"/>:
        /// a price becomes the number of ticks between it and the base; a distance stays as it is.
        /// </summary>
        public static double CalculatePriceDistance(IInstrument instrument, double basePrice, double value, OrderSide kind)
        {
            if (kind != OrderSide.Price || double.IsNaN(value))
                return value;
            return TicksBetween(instrument, basePrice, value);
        }

        /// <summary>The price distance from <paramref name="basePrice"/> to a leg given as a distance of kind <paramref name="kind"/>.</summary>
        public static double GetOffsetDistance(IInstrument instrument, bool isBuy, bool isSl, double basePrice, double value, OrderSide kind)
            => Math.Abs(CalculatePositionSlTp(instrument, isBuy, isSl, basePrice, value, kind) - basePrice);

        /// <summary>The price distance from <paramref name="basePrice"/> to a stop-loss given as a price (<paramref name="slPrice"/>).</summary>
        public static double GetPriceDistance(IInstrument instrument, bool isBuy, double basePrice, double value, double slPrice, OrderSide kind)
            => Math.Abs(basePrice - (double.IsNaN(slPrice) ? value : slPrice));

        /// <summary>The whole number of ticks between two prices.</summary>
        public static int CalculateTicks(double basePrice, double price, IInstrument instrument)
        {
            if (double.IsNaN(basePrice) || double.IsNaN(price))
                return 0;
            return (int)Math.Round(TicksBetween(instrument, basePrice, price));
        }

        /// <summary>The distance between two prices in ticks of the instrument (the scalper's argument order).</summary>
        public static double TicksBetween(double basePrice, double price, IInstrument instrument) => TicksBetween(instrument, basePrice, price);

        /// <summary>The distance between two prices in points: the price distance itself.</summary>
        public static double PointsBetween(double basePrice, double price) => Math.Abs(price - basePrice);

        /// <summary>
        /// Whether SL/TP distances may be given in percent: this calculator turns a percent of the base price into a
        /// price and back for any instrument (MovePrice, CalculatePercent, the Percent range), and the order entries
        /// take the percent mode from the user's offset setting as it is, so it is always available.
        /// </summary>
        public static bool IsPercentOffsetSupported() => true;

        /// <summary>The distance from <paramref name="price"/> to a leg's price (<paramref name="legPrice"/>) in percent of <paramref name="price"/>.</summary>
        public static double CalculatePercent(double price, double legPrice)
        {
            if (price == 0 || double.IsNaN(price))
                return double.NaN;
            return Math.Abs(legPrice - price) * 100d / Math.Abs(price);
        }

        /// <summary>The bounds of a price input for the instrument: one price step up to the largest price, in its decimals.</summary>
        public static PriceRange GetPriceRange(IInstrument instrument)
        {
            decimal step = Step(instrument);
            return new PriceRange
            {
                DecimalPlaces = instrument != null ? instrument.getPrecision() : 5,
                RoundValue = step,
                Minimum = step,
                Maximum = MaxValue
            };
        }

        /// <summary>
        /// The bounds of a distance input shown in the request's mode: from one step (a tick, a
        /// point, a hundredth of a percent). Where the base, the side and the leg are known, a leg
        /// that lies below the base (a buy's stop-loss, a sell's take-profit) ends one step above
        /// zero price.
        /// </summary>
        public static PriceRange CalculateRange(PriceRangeRequest request)
        {
            IInstrument instrument = request.Instrument;
            var range = new PriceRange { Maximum = MaxValue };
            switch (request.Mode)
            {
                case OffsetModeView.Percent:
                    range.DecimalPlaces = 2;
                    range.RoundValue = 0.01m;
                    break;
                case OffsetModeView.Points:
                    range.DecimalPlaces = instrument != null ? instrument.getPrecision() : 5;
                    range.RoundValue = Step(instrument);
                    break;
                case OffsetModeView.TicksFractionalForForex:
                    range.DecimalPlaces = 1;
                    range.RoundValue = 0.1m;
                    break;
                default:
                    range.DecimalPlaces = 0;
                    range.RoundValue = 1m;
                    break;
            }
            range.Minimum = range.RoundValue;

            if (request.BasePrice.HasValue && request.IsBuy.HasValue && request.IsStopLoss.HasValue
                && request.IsBuy.Value == request.IsStopLoss.Value && request.BasePrice.Value > 0)
            {
                double basePrice = request.BasePrice.Value;
                double room = basePrice - (double)Step(instrument);
                decimal max;
                if (request.Mode == OffsetModeView.Percent)
                    max = (decimal)(room * 100d / basePrice);
                else
                    max = (decimal)ExpandValue(Math.Floor(TicksBetween(instrument, basePrice, basePrice - room)), instrument, request.Mode);
                range.Maximum = Math.Max(range.Minimum, Math.Round(max, range.DecimalPlaces));
            }
            return range;
        }

        private static decimal Step(IInstrument instrument)
        {
            if (instrument == null || instrument.MinDelta <= 0)
                return 0.00001m;
            return (decimal)instrument.MinDelta;
        }

        private static double TicksBetween(IInstrument instrument, double basePrice, double price)
        {
            if (instrument == null)
                return Math.Abs(price - basePrice);
            return (double)instrument.CaclulateTicks(basePrice, (decimal)Math.Abs(price - basePrice));
        }

        /// <summary>The base price moved by a signed distance of a tick or percent kind, rounded to the instrument's tick.</summary>
        private static double MovePrice(IInstrument instrument, double basePrice, double signedValue, OrderSide kind)
        {
            if (kind == OrderSide.Percent)
                return Round(instrument, basePrice * (1d + signedValue / 100d));
            if (instrument == null)
                return basePrice + signedValue;
            return (double)instrument.CalculatePrice(basePrice, (decimal)signedValue);
        }

        private static double Round(IInstrument instrument, double price) => instrument != null ? instrument.roundPrice(price) : price;
    }
}
