/*
 * One component of a synthetic instrument with its weight; both are set at construction and
 * read-only outside.
 */
namespace TradeApi.Instruments
{
	public sealed class SyntheticInstrumentContent
	{
		public Instrument Instrument
		{
			get;
			private set;
		}

		public double Coefficient
		{
			get;
			private set;
		}

		internal SyntheticInstrumentContent(Instrument instrument, double coefficient)
		{
			this.Instrument = instrument;
			this.Coefficient = coefficient;
		}
	}
}
