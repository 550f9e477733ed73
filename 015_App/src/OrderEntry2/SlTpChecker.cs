using System;
using com.TalnoNor.Trading.cache;
using Execution;
using Pricing;
using HistoryRequests2;
using OrderSide = App.Alerts.OffsetType;

namespace OrderEntry2
{
    /// <summary>
    /// Checks the stop loss and take profit the SL/TP box is about to send with an order or put on a
    /// position (SlTpControl.CheckSLTPOrderParams). Each leg, turned into a price where it is held as
    /// an offset (ticks, points, percent), must lie on its own side of the price it is measured from:
    /// a buy's stop loss below it and its take profit above, a sell's the other way round, as the
    /// positions panel checks an edited stop (the panel.positions.checkSLTP texts). With the price
    /// limits checked, a leg must also be a valid price for the instrument (not below one price step).
    /// A trailing stop moves with the market and is not checked. Check gives null when both legs pass,
    /// else the texts of the failed checks, each preceded by a newline (as the positions panel's).
    /// </summary>
    public class SlTpChecker
    {
        private const int OperationBuy = 10000;
        private const int PriceTypeStop = 10073;

        private Trading.Orders.IInstrument instrument;
        private Account account;
        private int operation;
        private int priceType;
        private double price = double.NaN;
        private double stopPrice = double.NaN;
        private bool checkPriceLimits;
        private OrderTriggerState holder;
        private bool isPosition;
        private bool isActivatedLimit;

        public void SetInstrument(Trading.Orders.IInstrument value) { instrument = value; }
        public void SetAccount(Account value) { account = value; }
        public void SetOperation(int value) { operation = value; }
        public void SetPriceType(int value) { priceType = value; }
        public void SetPrice(double value) { price = value; }
        public void SetStopPrice(double value) { stopPrice = value; }
        public void SetCheckPriceLimits(bool value) { checkPriceLimits = value; }
        public void SetSlTpHolder(OrderTriggerState value) { holder = value; }
        public void SetIsPosition(bool value) { isPosition = value; }
        public void SetIsActivatedLimit(bool value) { isActivatedLimit = value; }

        /// <summary>
        /// The SL/TP inputs are checked only when there is something to check them for: a side, an
        /// instrument, and an account that may place stop losses and take profits (FUNCTION_SLTP, the
        /// right the box's holder is built under).
        /// </summary>
        public static bool IsValidationRequired(int operation, Trading.Orders.IInstrument instrument, Account account)
        {
            if (instrument == null || account == null || operation < OperationBuy || operation > OperationBuy + 1)
                return false;
            return global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_SLTP", account);
        }

        public string Check()
        {
            if (holder == null || instrument == null)
                return null;
            // A stop order's legs are measured from its stop price, every other order's from its
            // price (the market price for a market order or a position).
            double basePrice = priceType == PriceTypeStop ? stopPrice : price;
            if (double.IsNaN(basePrice) || basePrice <= 0)
                return null;
            bool isBuy = operation == OperationBuy;
            // A position and a limit order already working are checked against the market's texts,
            // a pending order against its own price's.
            bool isOrder = !isPosition && !isActivatedLimit;
            string text = null;
            if (!double.IsNaN(holder.StopPrice) && holder.StopTriggerType != OrderSide.Trailing)
            {
                double slPrice = PriceCalculator.CalculatePositionSlTp(instrument, isBuy, true, basePrice, holder.StopPrice, holder.StopTriggerType);
                if (isBuy && slPrice >= basePrice)
                    text = Append(text, isOrder ? "panel.positions.checkSLTP.slLessOrder" : "panel.positions.checkSLTP.slLessBid");
                else if (!isBuy && slPrice <= basePrice)
                    text = Append(text, isOrder ? "panel.positions.checkSLTP.slMoreOrder" : "panel.positions.checkSLTP.slMoreAsk");
                text = CheckLimits(text, slPrice);
            }
            if (!double.IsNaN(holder.TrailingPrice))
            {
                double tpPrice = PriceCalculator.CalculatePositionSlTp(instrument, isBuy, false, basePrice, holder.TrailingPrice, holder.LimitTriggerType);
                if (isBuy && tpPrice <= basePrice)
                    text = Append(text, isOrder ? "panel.positions.checkSLTP.tpMoreOrder" : "panel.positions.checkSLTP.tpMoreMarket");
                else if (!isBuy && tpPrice >= basePrice)
                    text = Append(text, isOrder ? "panel.positions.checkSLTP.tpLessOrder" : "panel.positions.checkSLTP.tpLessMarket");
                text = CheckLimits(text, tpPrice);
            }
            return text;
        }

        /// <summary>A leg's price below the instrument's smallest price (one price step) is refused.</summary>
        private string CheckLimits(string text, double legPrice)
        {
            if (!checkPriceLimits || double.IsNaN(legPrice))
                return text;
            PriceRange range = PriceCalculator.GetPriceRange(instrument);
            if ((decimal)legPrice < range.Minimum)
                return text + "\n" + Charting.Localization2.Translate("UserControl.AdvancedNumeric.ValueLessMin") + range.Minimum.ToString("0.###############");
            return text;
        }

        private static string Append(string text, string key)
        {
            return text + "\n" + Charting.Localization2.Translate(key);
        }
    }
}
