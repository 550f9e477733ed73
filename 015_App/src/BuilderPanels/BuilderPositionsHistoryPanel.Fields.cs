using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace BuilderPanels
{
    partial class BuilderPositionsHistoryPanel
    {
        private Indicators.IScriptRuntime performItems;
        private bool showEmptyText;
        private ToolStripMenuItem clearMenuItem;
        private bool isTslMode;
    }
}
