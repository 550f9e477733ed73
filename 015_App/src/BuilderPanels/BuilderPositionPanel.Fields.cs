using System;
using System.Windows.Forms;

namespace BuilderPanels
{
    partial class BuilderPositionPanel
    {
        /// <summary>The run's performance items the panel shows (CurrentPerformItems stores only a strategy run's).</summary>
        private Performance.IAccountPerformItems performItems;
        private Optimization.ScriptRunner runner;
    }
}
