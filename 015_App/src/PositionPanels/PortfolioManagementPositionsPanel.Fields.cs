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

        // Set when the target allocations change; the next RecalculateTotal then refreshes the rows.
        private bool needsRecalculate;

        // The account whose positions the embedded panel shows (it wins over the selected group).
        private Account selectedAccount;

        // The panel's own table, and its toolbar and status bar switches (the embedded panel has neither).
        private QuickTableControls.QuickTable positionsTable => PositionStore;
    }
    partial class PositionItem
    {
        // This type's own copies of the row columns (the static constructor clones them).
        private static AccountSelection.ColumnParams[] ColumnTemplates;
    }
}
