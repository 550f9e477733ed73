using com.TalnoNor.Trading.cache;

namespace Scalper
{
	/// <summary>
	/// The market depth (both sides of the level-2 book) of an instrument, as the quote cache of the instrument's
	/// connection keeps it (TradingDataManager.GetLevel2Cash); the account's data cache stands in when the
	/// instrument has none. The sides are then read for the account (its spread plan) with GetBidBook/GetAskBook.
	/// </summary>
	public static class DepthProvider
	{
		public static Charting3.SpreadBook GetMarketDepth(IInstrument instrument, Account account)
		{
			if (instrument == null)
			{
				return null;
			}
			TradeHistory.DataCache2 cache = instrument.DataCache ?? account?.FDataCache;
			TradeHistory.TradingDataManager connection = cache?.TradeConnection ?? TradeHistory.TradeApplication.Instance?.TradeManager;
			return connection?.GetLevel2Cash(instrument.InstrumentDescription);
		}
	}
}
