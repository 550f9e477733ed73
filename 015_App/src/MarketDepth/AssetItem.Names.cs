using com.TalnoNor.Trading.cache;

namespace MarketDepth
{
	/// <summary>The account and the asset the row shows (what the assets panel reads of a row).</summary>
	public partial class AssetItem
	{
		public Account Account
		{
			get { return anvu; }
		}

		public Asset Asset
		{
			get { return anvv; }
		}
	}
}
