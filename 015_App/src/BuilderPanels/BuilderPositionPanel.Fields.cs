using BackTestingResult = Performance;
using System;
using System.Windows.Forms;

namespace BuilderPanels
{
    partial class BuilderPositionPanel
    {
        private BackTestingResult.IPerformItems performItems;
        private ScriptRunner runner;
    }
}
