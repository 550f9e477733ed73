using com.TalnoNor.Trading.cache;

namespace MarketDepth
{
	/// <summary>
	/// The assets panel builds one row per account and asset (and one with neither to bind its columns).
	/// The row keeps the account's exposure data for the asset up to date from the account's asset-info
	/// event and redraws on quotes of the asset's instrument; Dispose undoes both.
	/// </summary>
	public partial class AssetItem
	{
		public AssetItem(Account account, Asset asset)
			: base(null)
		{
			anvu = account;
			anvv = asset;
			anvs = (account?.AccountLogin ?? string.Empty) + "_" + (asset?.Name ?? string.Empty);
			if (account == null || asset == null)
			{
				return;
			}
			RefreshAssetData();
			Instrument = asset.Instrument;
			account.OnUpdateInfoData += OnAssetInfoUpdated;
			SubscribeInstrument(Instrument);
		}
	}
}
