/*
 * Wraps an internal instrument as an equity instrument, reading lot size from it on each access
 * and building a tick size table once at construction.
 */
using System.Collections.Generic;
using InternalInstrument = Trading.Orders.IInstrument;
namespace TradeApi.Instruments
{
    public sealed class EquitiesInstrument : Instrument
    {
        public override InstrumentType Type => InstrumentType.Equity;

        private List<Ticksize> tickSizeList;

        public List<Ticksize> TickSize => tickSizeList;

        public int LotSize => _internalInstrument.LotSize;

        internal EquitiesInstrument(InternalInstrument instrument) : base(instrument)
        {
            tickSizeList = new List<Ticksize>();

            foreach (var item in _internalInstrument.VariableTickList)
            {
                // An entry is skipped only when LeftBorder is negative infinity and RightBorder is
                // 0 together; matching just one keeps it.
                if (item.LeftBorder != double.NegativeInfinity || item.RightBorder != 0)
                    tickSizeList.Add(new Ticksize(new TickInterval(item.LeftBorder, item.RightBorder), item.PointSize));
            }
        }
    }
}
