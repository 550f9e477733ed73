/*
 * Holds an order's price state as plain public fields with no behaviour.
 */
using com.TalnoNor.Trading.commons;
using com.TalnoNor.Trading.message;

namespace App.Trading.Ui
{
    public class OrderPriceState
    {
        public bool IsActive;
        /// <summary>
        /// The prices start as NaN until assigned, so comparisons on them are false.
        /// </summary>
        public double BasePrice = double.NaN;
        public double TargetPrice = double.NaN;
        public double CurrentPrice = double.NaN;
        public Quote1Message Quote;
        public double? MinPrice, MaxPrice, LastPrice;
        public TriggerPrice? StopTrigger, LimitTrigger;
    }
}
