using TradeHistory;

namespace Accounts2
{
    public partial class AccountCache
    {
        /// <summary>The connection's data cache this account store belongs to.</summary>
        internal DataCache2 OwnerCache => dataCache;
    }
}
