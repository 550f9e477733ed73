namespace VwapContracts
{
	/// <summary>
	/// A view that shows a live VWAP (the market depth panel's "VWAP+" cell): the service reads its
	/// settings when it subscribes and sends it every change of state or value.
	/// </summary>
	public interface IVwapConsumer
	{
		Positions.VwapData.VwapSettings GetVWAPSettings();

		void UpdateVWAP(Positions.VwapData.VwapResult info);
	}
}
