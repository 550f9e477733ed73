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
        private List<IItemListener> listeners;
    }
}
