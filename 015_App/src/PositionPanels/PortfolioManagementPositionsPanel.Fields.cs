using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace PositionPanels
{
    partial class PositionsPanel
    {
        private bool hideHeaderButtons;
        private bool showCaption;
        private bool showAccountsHeader;
        private bool showGroupingRow;
        private bool showGroupsPanel;
        private bool isEmbedded;
    }
    partial class PositionItem
    {
        private bool needsRecalculate;
        private bool showStatusBar;
        private bool showToolbar;
    }
}
