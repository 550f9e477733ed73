using LorbeVik.Cache.Instruments;

namespace com.TalnoNor.Trading.util
{
	/// <summary>
	/// Instrument kind checks called on an instrument; a missing instrument (null) is no share.
	/// </summary>
	public static class InstrumentShareExtensions
	{
		/// <summary>The instrument is a share (equity).</summary>
		public static bool IsShares(this global::Trading.Orders.IInstrument instrument)
		{
			return instrument != null && instrument.InstrType == InstrumentTypeEnum.EQUITIES;
		}
	}
}
