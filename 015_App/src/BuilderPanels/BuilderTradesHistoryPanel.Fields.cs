using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace BuilderPanels
{
    partial class BuilderTradesHistoryPanel
    {
        private Indicators.IScriptRuntime performItems;
        private ToolStripMenuItem clearMenuItem;
        private ToolStripMenuItem viewOnChartMenuItem;
        private object rowsLock;
        private bool isTslMode;

        /// <summary>The trades of the trading system list's strategy: a trade shown on a chart goes to ViewOnChartRequested.</summary>
        public override bool IsStrategyMode
        {
            get { return isTslMode; }
            set { isTslMode = value; }
        }
    }
}
