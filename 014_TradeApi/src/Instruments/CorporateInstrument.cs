using System;
using System.Collections.Generic;
using com.TalnoNor.Trading.cache;

namespace TradeApi.Instruments
{
	/// <summary>
	/// Represents corporate instrument pack.
	/// </summary>
	public sealed class CorporateInstrument : Instrument
	{
		/// <summary>
		/// Gets the instrument type.
		/// </summary>
		public override InstrumentType Type => InstrumentType.Corporate;

		/// <summary>
		/// Gets variable tick size.
		/// </summary>
		public List<Ticksize> TickSize => tickSizeList;

		/// <summary>
		/// Gets lot size.
		/// </summary>
		public int LotSize => _internalInstrument.LotSize;

		/// <summary>
		/// Gets maturity date.
		/// </summary>
		public DateTime MaturityDate => _internalInstrument.MaturityDate;

		/// <summary>
		/// The tick list is built once here, so later changes to VariableTickList are not reflected
		/// in TickSize.
		/// </summary>
		internal CorporateInstrument(com.TalnoNor.Trading.cache.Instrument instrument) : base(instrument)
		{
			tickSizeList = new List<Ticksize>();
			foreach (var varTick in _internalInstrument.VariableTickList)
			{
				// An interval from negative infinity to 0 covers only non-positive prices, so it
				// is left out of the list.
				if (varTick.LeftBorder == double.NegativeInfinity && varTick.RightBorder == 0)
					continue;
				tickSizeList.Add(new Ticksize(new TickInterval(varTick.LeftBorder, varTick.RightBorder), varTick.PointSize));
			}
		}
	}
}
