using System;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.message;
using TradeHistory;

namespace Transfers
{
    /// <summary>
    /// The transfers of one connection: each one a TransferRequest sent through the connection's data cache
    /// (SendToVendor), which the stream answers before it returns.
    /// </summary>
    public class TransferManager : ITransferManager
    {
        private readonly DataCache2 cache;

        public TransferManager(DataCache2 cache)
        {
            this.cache = cache;
        }

        /// <summary>
        /// The server's error text when it refused the transfer, else its reply as text; empty when no answer came
        /// (the transfer screen then shows nothing).
        /// </summary>
        public string PerformTransfer(Account from, Account to, double amount, Asset asset)
        {
            if (cache == null || from == null || to == null)
                return "";
            TransferRequest request = new TransferRequest
            {
                RequestId = Guid.NewGuid().ToString(),
                AccountId = from.AccountId,
                CounterAccountId = to.AccountId,
                OperationType = (int)AccountOperationType.Transfer,
                Amount = amount,
                AssetId = asset != null ? asset.Id : -1,
                Currency = asset?.Name
            };
            cache.SendToVendor(request);
            if (!string.IsNullOrEmpty(request.azpe))
                return request.azpe;
            return request.azpf?.ToString() ?? "";
        }
    }
}
