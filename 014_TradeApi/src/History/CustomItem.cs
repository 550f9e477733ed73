/*
 * Holds one bar's open, high, low and close prices, readable anywhere but settable only inside
 * this assembly.
 */
namespace TradeApi.History
{
    internal class CustomItem
    {
        public double Open
        {
            get;
            internal set;
        }

        public double High
        {
            get;
            internal set;
        }

        public double Low
        {
            get;
            internal set;
        }

        public double Close
        {
            get;
            internal set;
        }
    }
}
