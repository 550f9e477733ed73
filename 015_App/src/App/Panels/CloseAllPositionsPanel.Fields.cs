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
            private List<IItemListener> listeners;
            private Core2.SessionSettings rowSettings;
            private bool isChecked;
            private bool isOrder;
        }
    }
}
