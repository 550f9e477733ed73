using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.message;

namespace Screens
{
    /// <summary>
    /// What the withdrawal window asks of a connection's client: its accounts by id, whether it works without a
    /// connection (no data cache, or the trade stream not connected), and the account operation its withdrawals are
    /// sent as (the server's Withdraw kind).
    /// </summary>
    public class ClientInformation
    {
        private readonly TradeHistory.DataCache2 cache;

        public ClientInformation(TradeHistory.DataCache2 cache)
        {
            this.cache = cache;
        }

        public AccountOperationType? OperationType
        {
            get { return AccountOperationType.Withdraw; }
        }

        public Account GetAccountById(string accountId)
        {
            return cache?.AccountCache?.GetAccountById(accountId);
        }

        public bool IsClientInDisconnectedMode()
        {
            return cache == null || cache.VendorStream == null || !cache.VendorStream.Connected;
        }
    }
}
