/*
 * A toolbar toggle that locks or unlocks the selected drawing by switching its DrawingState
 * between LOCKED and DEFAULT.
 */
using System.Windows.Forms;
using com.TalnoNor.Trading.cache.Tools;
using Runtime.Script.Charts.Drawings;
using DrawingState = ChartTools.DrawingState;

namespace Charting
{
    class LockItem : ToolbarButtonBase, IStateful
    {
        private readonly string ImageKeyM1 = "lock";
        private readonly string TooltipKeyM1 = "lock";
        public bool State
        {
            get { return Chart.Tool.DrawingState == DrawingState.LOCKED; }
            // Clearing the lock always sets DEFAULT, so any other state reads as unlocked,
            // toggling it sets LOCKED, and the next toggle sets DEFAULT.
            private set { Chart.Tool.DrawingState = value ? DrawingState.LOCKED : DrawingState.DEFAULT; }
        }
        protected override string ImageKey { get { return ImageKeyM1; } }
        protected override string TooltipKey { get { return TooltipKeyM1; } }
        public override void ProcessAction()
        {
            State = !State;
        }
    }
}
