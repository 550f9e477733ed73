using System.Collections.Generic;

namespace PricingLibrary
{
	public partial class OptionTrader
	{
		/// <summary>
		/// The bars of an instrument between two times (ticks), of the given history type and
		/// period in minutes (1440: daily bars): the underlying's history the probability analyzer
		/// measures its moves on. Asked of the first connection, as the other history loaders do;
		/// null while there is none.
		/// </summary>
		public static List<Charting3.BaseInterval> GetHistory(IInstrument instrument, long fromTicks, long toTicks, int historyType, int periodMinutes)
		{
			Charting3.HistoryRequest request = new Charting3.HistoryRequest();
			request.SetInstrument(instrument);
			request.Options = new Charting3.TimeFrameInfo(periodMinutes, historyType);
			request.StartTicks = fromTicks;
			request.EndTicks = toTicks;
			return TradeHistory.TradeApplication.Instance.FirstConnection?.GetHistory2(request);
		}
	}
}
