using com.TalnoNor.Trading.cache;

namespace TradeHistory
{
	public partial class DataCache2 : TotalsCalculator
	{
		public PriceTypeInfo GetSessionInfo() => SessionTotals.Info();

		public TotalsSettings GetSettings() => SessionTotals.Settings();
	}
}
