using System;
using System.Collections.Generic;
using com.TalnoNor.Trading.cache;

namespace TradeApi.Instruments
{
    /// <summary>
    /// Represents equities instrument pack.
    /// </summary>
    public sealed class EquitiesInstrument : Instrument
	{
		/// <summary>
		/// Gets the instrument type.
		/// </summary>
		public override InstrumentType Type => InstrumentType.Equity;

		/// <summary>
		/// Gets variable tick size.
		/// </summary>
		public List<Ticksize> TickSize => tickSizeList;

		/// <summary>
		/// Gets lot size.
		/// </summary>
		public int LotSize => _internalInstrument.LotSize;

		/// <summary>
		/// The tick list is built once at construction; the same negative-infinity-to-0 rule as
		/// other variable-tick instruments applies.
		/// </summary>
		internal EquitiesInstrument(com.TalnoNor.Trading.cache.Instrument instrument) : base(instrument)
		{
			tickSizeList = new List<Ticksize>();
			foreach (var varTick in _internalInstrument.VariableTickList)
			{
				// The interval from negative infinity to 0 is skipped, so TickSize lists only
				// ranges with a positive right border.
				if (varTick.LeftBorder == double.NegativeInfinity && varTick.RightBorder == 0)
					continue;
				tickSizeList.Add(new Ticksize(new TickInterval(varTick.LeftBorder, varTick.RightBorder), varTick.PointSize));
			}
		}
	}
}
