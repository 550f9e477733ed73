using System.Collections;
using System.Collections.Generic;
using AccountSelection;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;

namespace Accounts
{
    /// <summary>
    /// The state of an orders-table row: the order it shows, the caches it reads, and the column
    /// set shared by all rows.
    /// </summary>
    public partial class OrderTableModel
    {
        private static QuickTableComparingType[] columnDataTypes;

        private static ColumnParams[] columnParams;

        private static List<string> menuOrder;

        private OrderTypes.ProtectiveOrder currentOrder;

        private ArrayList itemListeners;

        private string[] headerKeys;

        private Charting.UserSession accountData;

        private TradeHistory.DataCache2 dataCache;

        private string userGroupName;

        private Asset balanceAsset;

        private bool isHighlighted;
    }
}
