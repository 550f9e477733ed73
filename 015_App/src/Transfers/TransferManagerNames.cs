using TradeHistory;

namespace Transfers
{
    /// <summary>The transfer screen's way to the transfers of an account's connection.</summary>
    public static class TransferManagerNames
    {
        /// <summary>A transfer manager over this data cache's connection; null without a cache.</summary>
        public static ITransferManager GetTransferManager(this DataCache2 cache)
        {
            return cache == null ? null : new TransferManager(cache);
        }
    }
}
