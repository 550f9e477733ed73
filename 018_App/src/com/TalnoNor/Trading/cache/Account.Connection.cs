using TradeHistory;

namespace com.TalnoNor.Trading.cache
{
    public partial class Account
    {
        /// <summary>The connection the account belongs to: its data cache (as PositionBase.GetConnection() gives a position's).</summary>
        public DataCache2 GetConnection() => DataCache;
    }
}
