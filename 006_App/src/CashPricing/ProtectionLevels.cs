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
        public double __nb2c0209b9c0481c8557f950c = double.NaN;

        public App.Alerts.OffsetType __nef318569591b6548d1d2851f;

        /// <summary>
        /// The take-profit: a price, or a distance from the fill price (NaN for none).
        /// </summary>
        public double __n364f41e5eb8081af66f2fa22 = double.NaN;

        public App.Alerts.OffsetType __n6da385b3fd1b91471265add7;

        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
