using System;
using System.Windows.Forms;

namespace TradingIdeas2
{
    partial class TradingIdeaAnalystChartPanel
    {
        // The bottom strip and its snapshot button, both made in the constructor.
        private Panel bottomPanel;
        private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton snapshotButton;

        /// <summary>
        /// Raised with the path of the saved snapshot file, just before the panel closes.
        /// </summary>
        public event Action<string> FileSaved;
    }
}
