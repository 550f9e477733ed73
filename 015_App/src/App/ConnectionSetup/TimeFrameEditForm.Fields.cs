using System;
using System.Collections.Generic;
using Forms2;

namespace App.ConnectionSetup
{
    using QuickTable = QuickTableControls.QuickTable;
    using TimeFrameInfo = Charting3.TimeFrameInfo;

    partial class TimeFrameEditForm
    {
        // The controls InitializeComponent makes.
        private QuickTable favoritesTable;
        private PanelControl mainPanel;
        private PanelControl propertiesPanel;
        private Screens.TimeFramePropertiesPanel timeFramePropertiesPanel;
        private PanelControl editModeHeaderPanel;
        private PanelControl propertiesButtonsPanel;
        private PanelControl leftPanel;
        private PanelControl tablePanel;
        private PanelControl tableButtonPanel;
        private PanelControl listOfFavoritesHeaderPanel;

        // The time frames the form opened with, and the caller's callbacks for the saved list and the chosen time frame.
        private List<TimeFrameInfo> initialItems;
        private Action<List<TimeFrameInfo>> onSavedListChanged;
        private Action<TimeFrameInfo> onSelectedTimeFrameChanged;
    }
}
