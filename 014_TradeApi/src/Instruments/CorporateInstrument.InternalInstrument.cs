/*
 * Wraps an internal instrument as a corporate instrument, reading lot size and maturity date from
 * it on each access and building a tick size table once at construction.
 */
using System;
using System.Collections.Generic;
using InternalInstrument = Trading.Orders.IInstrument;
namespace TradeApi.Instruments
{
    public sealed class CorporateInstrument : Instrument
    {
        public override InstrumentType Type => InstrumentType.Corporate;

        private List<Ticksize> tickSizeList;

        public List<Ticksize> TickSize => tickSizeList;

        public int LotSize => _internalInstrument.LotSize;

        public System.DateTime MaturityDate => _internalInstrument.MaturityDate;

        internal CorporateInstrument(InternalInstrument instrument) : base(instrument)
        {
            tickSizeList = new List<Ticksize>();

            foreach (var item in _internalInstrument.VariableTickList)
            {
                // An entry is skipped only when LeftBorder is negative infinity and RightBorder is
                // 0 together; matching just one of those keeps it.
                if (item.LeftBorder != double.NegativeInfinity || item.RightBorder != 0)
                    tickSizeList.Add(new Ticksize(new TickInterval(item.LeftBorder, item.RightBorder), item.PointSize));
            }
        }

    }
}
