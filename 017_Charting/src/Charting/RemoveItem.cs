/*
 * A toolbar button that removes the selected drawing by building a REMOVE chart action for it and
 * handing it to the advanced chart's action processor.
 */
using System.Windows.Forms;
using com.TalnoNor.Trading.cache.Tools;

namespace Charting
{
    class RemoveItem : ToolbarButtonBase
    {
        private readonly string ImageKeyM1 = "remove";
        private readonly string TooltipKeyM1 = "remove";
        protected override string ImageKey { get { return ImageKeyM1; } }
        protected override string TooltipKey { get { return TooltipKeyM1; } }
        public override void ProcessAction()
        {
            // The action targets this item's Chart, with the same flags SettingsItem passes to
            // Create and to the processor.
            ChartAction action = ChartAction.Create(Charting.ChartActionType.REMOVE, Chart, true);
            renderer.m_advancedChart.ActionProcessor.ProcessAdvancedChartAction(action, false);
        }
    }
}
