/*
 * Wraps a synthetic instrument and lists its components with their weights, rebuilt from the
 * underlying PortfolioInstrument on every access.
 */
using InternalInstrument = Trading.Orders.IInstrument;
using System;
using System.Collections.Generic;
using TradeApi.History;

namespace TradeApi.Instruments
{
	public sealed partial class SyntheticInstrument : Instrument
	{
		private readonly global::Trading.Orders.PortfolioInstrument synthetic;

		public override TradeApi.Instruments.InstrumentType Type => 
			TradeApi.Instruments.InstrumentType.Synthetic;

		public List<SyntheticInstrumentContent> SyntheticInstrumentContents 
		{
			get 
			{ 
				List<SyntheticInstrumentContent> returnedValue = 
					new List<SyntheticInstrumentContent>();

				// The field is null when the wrapped instrument is not a PortfolioInstrument, so
				// an empty list is returned.
				if (this.synthetic == null) 
					return returnedValue;

				foreach (InternalInstrument instr in synthetic.instruments)
				{
					// Each component's weight is looked up by its InstrumentDescription.
					double ratio = synthetic.GetWeight(instr.InstrumentDescription);
					returnedValue.Add(new SyntheticInstrumentContent(InstrumentFactory(instr), ratio));
				}
				return returnedValue;
			}
		}

		internal SyntheticInstrument(InternalInstrument instrument):
			base(instrument)
		{
			this.synthetic = instrument as global::Trading.Orders.PortfolioInstrument;
		}
	}
}
