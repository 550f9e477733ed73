using com.TalnoNor.Trading.cache;

namespace TradeHistory
{
	public partial class DataCache2 : TotalsCalculator
	{
		public PriceTypeInfo GetSessionInfo() => SessionTotals.Info();

		public TotalsSettings GetSettings() => SessionTotals.Settings();

		/// <summary>The server's currency the totals fall back to (BaseCurrency).</summary>
		public string DefaultSessionName => BaseCurrency;
	}
}
