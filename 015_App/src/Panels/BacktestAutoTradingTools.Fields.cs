using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using AccountsPanel;
using Backtesting;
using Calendar;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using Contracts;
using HotKeys;
using Localization;
using Orders2;
using Projects;
using Runtime.Shared;
using WidgetKit;
using AppContext = AppContext2.AppContext;

namespace Panels
{
    partial class PositionsPanel
    {
        private bool showPendingOrders;
        private bool showMenuItems;
        private bool showPendingPositions;
        private bool showFilter;
    }
}
