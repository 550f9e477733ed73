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
        private AdvancedControls.AdvancedPanel mainPanel;
        private AdvancedControls.AdvancedPanel propertiesPanel;
        private Screens.TimeFramePropertiesPanel timeFramePropertiesPanel;
        private AdvancedControls.AdvancedPanel editModeHeaderPanel;
        private AdvancedControls.AdvancedPanel propertiesButtonsPanel;
        private AdvancedControls.AdvancedPanel leftPanel;
        private AdvancedControls.AdvancedPanel tablePanel;
        private AdvancedControls.AdvancedPanel tableButtonPanel;
        private AdvancedControls.AdvancedPanel listOfFavoritesHeaderPanel;

        // The time frames the form opened with, and the caller's callbacks for the saved list and the chosen time frame.
        private List<TimeFrameInfo> initialItems;
        private Action<List<TimeFrameInfo>> onSavedListChanged;
        private Action<TimeFrameInfo> onSelectedTimeFrameChanged;
    }
}
