/*
 * Presents an option instrument: dates, strike, lot size and put/call side are read straight from
 * the internal instrument on each access, while the tick size and cost bands are copied into a
 * list once at construction.
 */
using InternalInstrument = Trading.Orders.IInstrument;
using System;
using System.Collections.Generic;
using TradeApi.History;

namespace TradeApi.Instruments
{
	public sealed class OptionsInstrument : Instrument
	{
		private List<TicksizeTickcost> tickSizeTickCostList;

		public override TradeApi.Instruments.InstrumentType Type =>
			TradeApi.Instruments.InstrumentType.Option;

		public List<TicksizeTickcost> TickSizeTickCost => 
			tickSizeTickCostList;

		public int? LotSize =>
			_internalInstrument.LotSize;

		public DateTime MaturityDateUtc =>
			_internalInstrument.MaturityDate;

		public DateTime ExpirationDateUtc =>
			_internalInstrument.ExpDateReal;

		public DateTime LastTradeDateUtc =>
			_internalInstrument.LastTradeDate;

		public DateTime FirstTradeDateUtc =>
			_internalInstrument.FirstTradeDate;

		public Instrument Underlayer
		{ 		
			get
			{
				// Null when there is no forward base instrument; otherwise InstrumentFactory is
				// called on each read.
				if (_internalInstrument.ForwardBaseInstrument == null)
					return null;
				return Instrument.InstrumentFactory(_internalInstrument.ForwardBaseInstrument);
			}
		}

		public double StrikePrice =>
			_internalInstrument.StrikePrice;

		public OptionType OptionType
		{ 
			get
			{
				// Only a PutCall of 1 maps to Put; every other value, including 0, maps to Call.
				return _internalInstrument.PutCall != 1 ? 
					OptionType.Call : OptionType.Put;
			}  
		}

		internal OptionsInstrument(InternalInstrument instrument):
			base(instrument)
		{
			tickSizeTickCostList = new List<TicksizeTickcost>();
			foreach (com.TalnoNor.Trading.cache.VariableTick oTick in _internalInstrument.VariableTickList)
			{
				// An entry is skipped only when its left border is negative infinity and its right
				// border is 0 at once; either border differing keeps it.
				if (oTick.LeftBorder != Double.NegativeInfinity || oTick.RightBorder != 0)
				{
					tickSizeTickCostList.Add(new TicksizeTickcost(new TickInterval(oTick.LeftBorder, oTick.RightBorder), oTick.PointSize, oTick.TickCost));
				}
			}
		}
	}
}
