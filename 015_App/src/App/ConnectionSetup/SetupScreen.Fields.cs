using System.Collections.Generic;

namespace App.ConnectionSetup
{
    partial class SetupScreen
    {
        // The connection shown in the property grid, the connections the list shows and all of them.
        private ClientConnection _cmp;
        private List<ClientConnection> _connsToShow;
        private List<ClientConnection> _conns;

        // The panels InitializeComponent makes.
        private AdvancedControls.AdvancedPanel _bottomPanel;
        private AdvancedControls.AdvancedPanel _leftPanel;
        private AdvancedControls.AdvancedPanel _fillPanel;

        // The tree of connections and the scrolling grid of the selected connection's fields.
        private ActionTreeView _conntable;
        private Forms2.ScrollablePanel _validateValuePropertyGrid;
    }
}
