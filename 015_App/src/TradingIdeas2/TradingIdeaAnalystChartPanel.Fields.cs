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

        /// <summary>
        /// The same event as the analyst order entry subscribes to it: the snapshot it attaches.
        /// </summary>
        public event Action<string> FileSelected
        {
            add { FileSaved += value; }
            remove { FileSaved -= value; }
        }
    }
}
