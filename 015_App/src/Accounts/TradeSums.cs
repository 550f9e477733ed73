using com.TalnoNor.Trading.cache;

namespace Accounts
{
	/// <summary>
	/// The Bought and Sold columns of the trade and order-history rows: what a fill moves on each side.
	/// The base side is the instrument's first asset (the quantity, in units: lots times the lot size),
	/// the other side its second asset (that quantity times the price); a buy buys the base and sells
	/// the other, a sell the reverse, so each column asks for the side it shows. Amounts are formatted
	/// in the asset they are in (the number as it is when the asset is unknown).
	/// </summary>
	public static class TradeSums
	{
		public static double GetSideAmount(bool baseSide, double amount, double price, IInstrument instrument)
		{
			double units = amount * (instrument != null && instrument.LotSize > 0 ? instrument.LotSize : 1d);
			return baseSide ? units : units * price;
		}

		public static string FormatSideAmount(double value, bool baseSide, IInstrument instrument, Asset baseAsset, Asset termAsset)
		{
			Asset asset = baseSide ? baseAsset : termAsset;
			return asset != null ? asset.formatPrice(value) : value.ToString();
		}
	}
}
