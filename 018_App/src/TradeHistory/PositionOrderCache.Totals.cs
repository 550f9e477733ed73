using com.TalnoNor.Trading.cache;

namespace TradeHistory
{
	public partial class PositionOrderCache : TotalsCalculator
	{
		public PriceTypeInfo GetSessionInfo() => SessionTotals.Info();

		public TotalsSettings GetSettings() => SessionTotals.Settings();
	}
}
