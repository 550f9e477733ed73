using System.Collections.Generic;
using System.Windows.Forms;
using com.TalnoNor.Trading.commons.cache.FixedIncome;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using FixedIncome;
using LorbeVik.Cache.Instruments;
using OrderEntry2;
using BondData;
using QuickTableControls;

namespace App.Panels
{
    /// <summary>
    /// The fixed income panel's state and the controls its setup makes (InitializeHeader,
    /// InitializePopupMenu): the types are the ones the setup creates them with.
    /// </summary>
    internal partial class FixedIncomePanel
    {
        /// <summary>The filters of the search (saved as JSON under "FixedIncomeSearcherParameters").</summary>
        private FixedIncomeSearcherParameters searchParameters;

        /// <summary>The bonds the table shows: all cached ones, or the last search's result.</summary>
        private List<BondInstrument> instruments;

        /// <summary>Set at the end of jbInit: ThemeChanged / Localize skip the header controls before.</summary>
        private bool initialized;

        /// <summary>The row a double-click opened order entry for; getInstrument hands it out once.</summary>
        private FixedIncomeRow pendingOrderRow;

        /// <summary>The instrument last sent to the linked panels (sent again only when it changes).</summary>
        private InstrumentDescription lastLinkedInstrument;

        /// <summary>The bonds table (filled by FillTable; its row menu is the panel's popup menu).</summary>
        private QuickTable Table;

        // The header: a 32 px toolbar with the search box and the filter buttons on the left and
        // the search / reset buttons on the right.
        private Panel toolBarPanel;
        private ButtonPanel headerAutohidePanel;
        private Panel headerButtonsPanel;
        private AdvancedTextBox searchTextBox;
        private AdvancedFilterButton maturityDateButton;
        private AdvancedFilterButton couponRateButton;
        private AdvancedFilterButton typeButton;
        private AdvancedFilterButton subtypeButton;
        private AdvancedFilterButton fractionalButton;
        private AdvancedFilterButton countryButton;
        private AdvancedButton searchButton;
        private AdvancedButton resetButton;

        // The popup menu's items.
        private ToolStripMenuItem viewMenuItem;
        private ToolStripMenuItem showToolbarMenuItem;
        private ToolStripMenuItem newOrderMenuItem;
        private ToolStripMenuItem chartMenuItem;
        private ToolStripMenuItem addToWatchlistMenuItem;
    }
}
