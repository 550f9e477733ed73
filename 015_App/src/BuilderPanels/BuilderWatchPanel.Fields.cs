using System;
using System.Collections.Generic;
using System.Xml;
using System.Windows.Forms;
using System.Drawing;

namespace BuilderPanels
{
    partial class BuilderWatchPanel
    {
        private bool updatingValue;
        private AccountSelection.GroupedDataGridView dataGrid;
        private AccountSelection.GroupableColumn nameColumn;
        private AccountSelection.GroupableColumn valueColumn;
        private List<string> autoAddedVariables;
        private ToolStripMenuItem addMenuItem;
        private ToolStripMenuItem deleteMenuItem;
        private ToolStripMenuItem clearMenuItem;
        private WatchRefreshQueue refreshQueue;
    }
}
