using System;
using com.TalnoNor.Trading.cache;
using Core2;

namespace OrderEntry
{
    /// <summary>
    /// The order entry's margin calculator as its handlers drive it: they hand it the symbol, the
    /// account and the order's side, quantity and validity (Parameters) and ask it to Recalculate.
    /// The entry builds the margin request from its own order state when it recalculates, so
    /// Recalculate hands the request on to the entry's recalculation given at construction.
    /// </summary>
    public class MarginRecalculation
    {
        private readonly Action recalculate;
        private Trading.Orders.IInstrument symbol;
        private Account account;

        public MarginRecalculation(Action recalculate)
        {
            this.recalculate = recalculate;
        }

        public MarginParameters Parameters { get; } = new MarginParameters();

        public Trading.Orders.IInstrument Symbol
        {
            get { return symbol; }
            set
            {
                symbol = value;
                Parameters.SetInstrument(value);
            }
        }

        public Account Account
        {
            get { return account; }
            set
            {
                account = value;
                Parameters.SetAccount(value);
            }
        }

        public void Recalculate()
        {
            recalculate?.Invoke();
        }
    }
}
