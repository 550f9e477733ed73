namespace OrderEntry
{
	/// <summary>
	/// Whether the user has accepted the instrument's pre-trade price-limit warning for the order being entered;
	/// the order entry clears it when the server refuses a limit order outside the limits.
	/// </summary>
	public static class PretradeRiskNotifier
	{
		public static bool IsAcknowledged { get; set; }
	}
}
