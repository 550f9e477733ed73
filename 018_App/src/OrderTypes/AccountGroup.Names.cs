using Charting;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;
using TradeHistory;
using System.Collections.Generic;

namespace OrderTypes
{
    /// <summary>
    /// The accessor forms the MAM order entry, the allocation rows and the group lookups use; a
    /// group is an entry of the MAM group lookup (shown by its ToString()).
    /// </summary>
    public partial class AccountGroup : Instruments2.IInstrumentItem
    {

        public int AccountsCount { get { return Accounts.Count; } }

    }
}
