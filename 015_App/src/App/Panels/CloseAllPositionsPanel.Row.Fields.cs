using System;
using System.Collections.Generic;
using System.Windows.Forms;
using AccountSelection;
using com.TalnoNor.Trading.util;
using ApplicationHost = Charting.UserSession;

namespace App.Panels
{
    partial class CloseAllPositionsPanel
    {
        partial class CloseAllPositionRow
        {
            /// <summary>The order or position the row shows (null once disposed).</summary>
            private OrderTypes.PositionBase item;
            /// <summary>The row's own listeners (the outer panel's field of that name is not reachable from the nested row).</summary>
            private List<IItemListener> listeners;
            private TradeHistory.SessionSettings rowSettings;
            private bool isChecked;
            private bool isOrder;
        }
    }
}
