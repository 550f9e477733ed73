using System;

namespace CashPricing
{
    /// <summary>
    /// The stop-loss and take-profit levels of an order (Order.ProtectionLevel); each clone of the
    /// order gets its own copy.
    /// </summary>
    internal class ProtectionLevels : ICloneable
    {
        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
