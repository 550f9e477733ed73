using System;

namespace CashPricing
{
    /// <summary>
    /// The stop-loss and take-profit levels of an order (Order.ProtectionLevel); each clone of the
    /// order gets its own copy.
    /// </summary>
    internal class ProtectionLevels : ICloneable
    {
        /// <summary>
        /// The stop-loss: a price, or a distance from the fill price (NaN for none).
        /// </summary>
        public double StopLoss = double.NaN;

        public App.Alerts.OffsetType StopLossType;

        /// <summary>
        /// The take-profit: a price, or a distance from the fill price (NaN for none).
        /// </summary>
        public double TakeProfit = double.NaN;

        public App.Alerts.OffsetType TakeProfitType;

        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
