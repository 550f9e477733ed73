/*
 * Holds a markup kind and amount; both are set by the constructor and stay mutable through plain
 * setters without checks.
 */
using hr;
using Trading.Orders;

namespace Funding
{
    public class MarkupData
    {
        private SwitchKind kind;

        private double amount;

        public SwitchKind Kind
        {
            get
            {
                return kind;
            }
            set
            {
                kind = value;
            }
        }

        public double Amount
        {
            get
            {
                return amount;
            }
            set
            {
                amount = value;
            }
        }

        /// <summary>
        /// There is no parameterless constructor, so every instance starts with an explicit kind
        /// and amount.
        /// </summary>
        public MarkupData(SwitchKind markupType, double markupValue)
        {
            Kind = markupType;
            Amount = markupValue;
        }
    }
}
