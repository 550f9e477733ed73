using System;
using System.Collections.Generic;
using com.TalnoNor.Trading.cache;

namespace TradeApi.Instruments
{
	/// <summary>
	/// Represents futures instrument pack.
	/// </summary>
	public sealed class FuturesInstrument : Instrument
	{

		/// <summary>
		/// Gets the instrument type.
		/// </summary>
		public override InstrumentType Type => InstrumentType.Future;

		/// <summary>
		/// Gets variable tick size.
		/// </summary>
		public List<TicksizeTickcost> TickSizeTickCost => tickSizeTickCostList;

        /// <summary>
        /// Gets underlayment instrument.
        /// </summary>
        public Instrument Underlayer
        {
            get
            {
                // A future with no base instrument reports a null Underlayer rather than throwing.
                if (_internalInstrument.ForwardBaseInstrument == null)
                    return null;
                // The factory builds a new wrapper on each read, so two reads of Underlayer give
                // different objects.
                return Instrument.InstrumentFactory(_internalInstrument.ForwardBaseInstrument);
            }
        }

        /// <summary>
        /// Gets lot size.
        /// </summary>
        public int? LotSize => _internalInstrument.LotSize;

        /// <summary>
        /// Gets data of of instrument maturity.
        /// </summary>
        public DateTime MaturityDate => _internalInstrument.MaturityDate;

        /// <summary>
        /// Gets expiration date.
        /// </summary>
        public DateTime ExpirationDate => _internalInstrument.ExpDateReal;

        /// <summary>
        /// Gets the last trading date.
        /// </summary>
        public DateTime LastTradeDate => _internalInstrument.LastTradeDate;

        /// <summary>
        /// Gets the first trading date.
        /// </summary>
        public DateTime FirstTradeDate => _internalInstrument.FirstTradeDate;

		/// <summary>
		/// Unlike equities and corporates, each entry also carries TickCost taken from the same
		/// variable tick.
		/// </summary>
		internal FuturesInstrument(com.TalnoNor.Trading.cache.Instrument instrument) : base(instrument)
		{
			tickSizeTickCostList = new List<TicksizeTickcost>();
			foreach (var varTick in _internalInstrument.VariableTickList)
			{
				// The negative-infinity-to-0 interval is dropped, as for the other variable-tick
				// instruments.
				if (varTick.LeftBorder == double.NegativeInfinity && varTick.RightBorder == 0)
					continue;
				tickSizeTickCostList.Add(new TicksizeTickcost(new TickInterval(varTick.LeftBorder, varTick.RightBorder), varTick.PointSize, varTick.TickCost));
			}
		}
	}
}
