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
            private Instruments2.OrderPositionBase item;
        }
    }
}
