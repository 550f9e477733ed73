/*
 * A toolbar toggle that shows and flips whether the selected drawing's background is opaque,
 * keeping no state of its own: State reads and writes Chart.Tool.OpaqueBG directly.
 */
using System.Windows.Forms;
using com.TalnoNor.Trading.cache.Tools;

namespace Charting
{
    class BackgroundToggleItem : ToolbarButtonBase, IStateful
    {
        private readonly string ImageKeyM1 = "background";
        private readonly string TooltipKeyM1 = "background";
        protected override string ImageKey { get { return ImageKeyM1; } }
        protected override string TooltipKey { get { return TooltipKeyM1; } }
        public bool State
        {
            get { return Chart.Tool.OpaqueBG; }
            // The setter is private, so through this item the flag changes only by ProcessAction
            // inverting its current value.
            private set { Chart.Tool.OpaqueBG = value; }
        }
        public override void ProcessAction()
        {
            State = !State;
        }
    }
}
