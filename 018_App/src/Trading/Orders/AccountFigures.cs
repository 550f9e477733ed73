/*
 * Plain per-account money figures that AccountLoader copies field by field, with TradableId, into
 * an AccountRow.
 */
namespace Trading.Orders
{
	public class AccountFigures
	{
		public string AccountKey;

		public double CashBalance;

		public double AvailableFunds;

		public double MarginUsed;

		public double MarginAvailable;

		public double PortfolioValue;

		public double NetWorth;

		public double UnrealizedPnl;

		public double RealizedPnl;

		public double DayPnl;

		public string TradableId;
	}
}
