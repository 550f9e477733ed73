using System;
using System.Windows.Forms;

namespace BuilderPanels
{
    partial class BuilderPositionPanel
    {
        private IPerformItems performItems;
        private Optimization.ScriptRunner runner;
    }
}
