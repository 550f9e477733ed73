namespace Core2
{
    /// <summary>An asset of the session's accounts changed (the asset panels update its rows).</summary>
    public delegate void AssetEventHandler(TradeHistory.DataCache2 sender, com.TalnoNor.Trading.cache.Asset asset);
}
