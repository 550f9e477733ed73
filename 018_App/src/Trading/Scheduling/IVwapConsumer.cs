/*
 * Provides VWAP settings and receives VWAP results as an OperationResult.
 */
namespace Trading.Scheduling
{
	public interface IVwapConsumer
	{
		MarketData.VwapSettings GetVWAPSettings();

		void UpdateVWAP(MarketData.OperationResult info);
	}
}
