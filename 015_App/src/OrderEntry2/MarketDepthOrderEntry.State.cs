namespace OrderEntry2
{
	public partial class MarketDepthOrderEntry
	{
		// Whether the buy and sell buttons swap places, as the settings give it; null until read.
		private bool? buttonsOrderReversed;
	}
}
