/*
 * Wraps an internal instrument as a futures instrument, building a table of tick size and tick
 * cost per price interval once at construction, while lot size and the maturity, expiration, last
 * and first trade dates are read from the internal instrument on every access.
 */
using System.Collections.Generic;
using InternalInstrument = Trading.Orders.IInstrument;
namespace TradeApi.Instruments
{
    public sealed class FuturesInstrument : Instrument
    {
        public override InstrumentType Type => InstrumentType.Future;

        private List<TicksizeTickcost> tickSizeTickCostList;


        public List<TicksizeTickcost> TickSizeTickCost => tickSizeTickCostList;

        /// <summary>
        /// Calls InstrumentFactory on every read to wrap the base instrument, and returns null when
        /// there is none.
        /// </summary>
        public Instrument Underlayer => (_internalInstrument.ForwardBaseInstrument == null) ? null : InstrumentFactory(_internalInstrument.ForwardBaseInstrument);

        public int? LotSize => _internalInstrument.LotSize;

        public System.DateTime MaturityDate => _internalInstrument.MaturityDate;

        public System.DateTime ExpirationDate => _internalInstrument.ExpDateReal;

        public System.DateTime LastTradeDate => _internalInstrument.LastTradeDate;

        public System.DateTime FirstTradeDate => _internalInstrument.FirstTradeDate;

        internal FuturesInstrument(InternalInstrument instrument) : base(instrument)
        {
            tickSizeTickCostList = new List<TicksizeTickcost>();

            foreach (var item in _internalInstrument.VariableTickList)
            {
                // Skipped only when LeftBorder is negative infinity and RightBorder is 0 together;
                // kept entries also carry the interval's TickCost.
                if (item.LeftBorder != double.NegativeInfinity || item.RightBorder != 0)
                    tickSizeTickCostList.Add(new TicksizeTickcost(new TickInterval(item.LeftBorder, item.RightBorder), item.PointSize, item.TickCost));
            }
        }
    }

}
