using System.Collections.Generic;

namespace App.ConnectionSetup
{
    partial class SetupScreen
    {
        // The connection shown in the property grid, the connections the list shows and all of them.
        private global::Connections.VendorConnection _cmp;
        private List<global::Connections.VendorConnection> _connsToShow;
        private List<global::Connections.VendorConnection> _conns;

        // The panels InitializeComponent makes.
        private AdvancedControls.AdvancedPanel _bottomPanel;
        private AdvancedControls.AdvancedPanel _leftPanel;
        private AdvancedControls.AdvancedPanel _fillPanel;

        // The tree of connections and the scrolling grid of the selected connection's fields.
        private ActionTreeView _conntable;
        private Forms2.ScrollablePanel _validateValuePropertyGrid;
    }
}
