using System;
using System.Windows.Forms;

namespace BuilderPanels
{
    partial class BuilderPositionPanel
    {
        private BackTestingResult.IPerformItems performItems;
    }
}
