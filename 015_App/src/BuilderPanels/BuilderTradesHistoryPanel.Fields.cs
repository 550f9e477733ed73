using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace BuilderPanels
{
    partial class BuilderTradesHistoryPanel
    {
        private IPerformItems performItems;
        private ToolStripMenuItem clearMenuItem;
        private ToolStripMenuItem viewOnChartMenuItem;
        private object rowsLock;
        private bool isTslMode;
    }
}
