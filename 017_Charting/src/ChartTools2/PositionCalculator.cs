using System;

namespace ChartTools2
{
    /// <summary>
    /// The figures of the long/short position drawing: the entry, stop-loss and take-profit prices it is drawn at,
    /// the quantity (set by the user, or the one whose loss at the stop is RiskValue percent of the account
    /// balance), and what the position would gain or lose at each level and where the price went. The drawing feeds
    /// it with the instrument's and the account's figures before each paint: the lot size, the cross rate from the
    /// instrument's currency to the balance's currency and back, and the minimal changes of both currencies.
    /// Amounts are in the instrument's currency (PnLCurrencyCode), quantities in lots.
    /// </summary>
    public class PositionCalculator
    {
        /// <summary>How the quantity is chosen (the combo of the drawing's settings: 0 and 1).</summary>
        public enum CalculateBy
        {
            AvailableFunds = 0,
            SetQty = 1,
        }

        /// <summary>Which level the price reached after the entry (none: the position is valued at the last price).</summary>
        public enum PositionPriceType
        {
            None = 0,
            StopLoss = 1,
            TakeProfit = 2,
        }

        private CalculateBy calculateBy = CalculateBy.AvailableFunds;
        private double qty = 1;
        private double riskValue;
        private double openPrice;
        private double stopLossPrice;
        private double takeProfitPrice;
        private double stopLossTicks;
        private double takeProfitTicks;
        private double lastPrice;
        private PositionPriceType closeType;
        private double accountBalance;
        private double entryToCoreCrossRate = 1;
        private double coreAssetMinimalChange;
        private string pnlCurrencyCode;
        private double outCrossRate = 1;
        private double outCurrencyMinimalChange;
        private double lotSize = 1;
        private double defaultQuantity = 1;
        private decimal quantityStep;
        private decimal minimalQuantity;

        public CalculateBy GetCalculateBy() { return calculateBy; }
        public void SetCalculateBy(CalculateBy value) { calculateBy = value; }

        /// <summary>The quantity the user set (used with CalculateBy.SetQty).</summary>
        public double GetQty() { return qty; }
        public void SetQty(double value) { qty = value; }

        /// <summary>The percent of the account balance the position may lose at the stop (used with CalculateBy.AvailableFunds).</summary>
        public double GetRiskValue() { return riskValue; }
        public void SetRiskValue(double value) { riskValue = value; }

        public double GetOpenPrice() { return openPrice; }
        public void SetOpenPrice(double value) { openPrice = value; }

        public double GetStopLossPrice() { return stopLossPrice; }
        public void SetStopLossPrice(double value) { stopLossPrice = value; }

        public double GetTakeProfitPrice() { return takeProfitPrice; }
        public void SetTakeProfitPrice(double value) { takeProfitPrice = value; }

        /// <summary>The signed distance of the stop from the entry, in ticks.</summary>
        public double GetStopLossTicks() { return stopLossTicks; }
        public void SetStopLossTicks(double value) { stopLossTicks = value; }

        public double GetTakeProfitTicks() { return takeProfitTicks; }
        public void SetTakeProfitTicks(double value) { takeProfitTicks = value; }

        public void SetLastPrice(double value) { lastPrice = value; }

        public void SetCloseType(PositionPriceType value) { closeType = value; }

        /// <summary>The account balance, in the balance's (core) currency.</summary>
        public void SetAccountBalance(double value) { accountBalance = value; }

        /// <summary>The rate from the instrument's currency to the balance's currency.</summary>
        public void SetEntryAssetToCoreAssetCrossRate(double value) { entryToCoreCrossRate = value; }

        public void SetCoreAssetMinimalChange(double value) { coreAssetMinimalChange = value; }

        public void SetPnLCurrencyCode(string value) { pnlCurrencyCode = value; }

        /// <summary>The rate from the balance's currency to the instrument's currency.</summary>
        public void SetOutCrossRate(double value) { outCrossRate = value; }

        public void SetOutCurrencyMinimalChange(double value) { outCurrencyMinimalChange = value; }

        public void SetLotSize(double value) { lotSize = value; }

        public void SetDefaultQuantity(double value) { defaultQuantity = value; }

        public void SetQuantityStep(decimal value) { quantityStep = value; }

        public void SetMinimalQuantity(decimal value) { minimalQuantity = value; }

        /// <summary>
        /// The quantity in lots: the one set, or (available funds) the largest multiple of the quantity step whose loss
        /// at the stop, converted to the balance's currency, stays within RiskValue percent of the balance; never below
        /// the minimal quantity. Without a stop distance or a balance the default quantity is used.
        /// </summary>
        public double CalculateQuantity()
        {
            if (calculateBy == CalculateBy.SetQty)
                return qty;
            double lossPerLot = Math.Abs(openPrice - stopLossPrice) * lotSize * entryToCoreCrossRate;
            double risk = RoundTo(accountBalance * riskValue / 100.0, coreAssetMinimalChange);
            if (lossPerLot <= 0 || risk <= 0)
                return defaultQuantity;
            double lots = risk / lossPerLot;
            double step = (double)quantityStep;
            if (step > 0)
                lots = Math.Floor(lots / step + 1e-9) * step;
            return Math.Max(lots, (double)minimalQuantity);
        }

        /// <summary>The amount the position gains or loses from the entry to the price, in the instrument's currency.</summary>
        private double AmountAt(double price)
        {
            return RoundTo(Math.Abs(price - openPrice) * CalculateQuantity() * lotSize, outCurrencyMinimalChange);
        }

        public double GetStopLossAmount() { return AmountAt(stopLossPrice); }

        public double GetTakeProfitAmount() { return AmountAt(takeProfitPrice); }

        /// <summary>The amount as a percent of the account balance (converted to the instrument's currency).</summary>
        private double PercentOfBalance(double amount)
        {
            double balance = accountBalance * outCrossRate;
            return balance > 0 ? Math.Round(amount / balance * 100.0, 2) : 0;
        }

        public double GetStopLossPercent() { return PercentOfBalance(GetStopLossAmount()); }

        public double GetTakeProfitPercent() { return PercentOfBalance(GetTakeProfitAmount()); }

        /// <summary>The reward per unit of risk: the take-profit distance over the stop-loss distance.</summary>
        public double CalculateRiskRewardRatio()
        {
            double risk = Math.Abs(openPrice - stopLossPrice);
            return risk > 0 ? Math.Round(Math.Abs(takeProfitPrice - openPrice) / risk, 2) : 0;
        }

        /// <summary>
        /// The profit (or loss, negative) of the position at the level the price reached, or at the last price when it
        /// reached none, in the instrument's currency. The calculator already holds the instrument's and account's
        /// figures (UpdateCalculator), so those arguments only say which position is valued.
        /// </summary>
        public double CalculatePnL(object instrument, object account, bool isLong)
        {
            double closePrice = closeType == PositionPriceType.StopLoss ? stopLossPrice
                : closeType == PositionPriceType.TakeProfit ? takeProfitPrice
                : lastPrice;
            double pnl = (closePrice - openPrice) * (isLong ? 1 : -1) * CalculateQuantity() * lotSize;
            return RoundTo(pnl, outCurrencyMinimalChange);
        }

        private static double RoundTo(double value, double step)
        {
            return step > 0 ? Math.Round(value / step) * step : value;
        }
    }
}
