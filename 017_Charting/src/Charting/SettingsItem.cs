/*
 * A toolbar button that requests the SETTINGS chart action for the selected drawing. It builds the
 * action and hands it to the advanced chart's action processor, the same path RemoveItem uses.
 */
using System.Windows.Forms;
using com.TalnoNor.Trading.cache.Tools;

namespace Charting
{
    class SettingsItem : ToolbarButtonBase
    {
        private readonly string ImageKeyM1 = "settings";
        private readonly string TooltipKeyM1 = "settings";
        protected override string ImageKey { get { return ImageKeyM1; } }
        protected override string TooltipKey { get { return TooltipKeyM1; } }
        public override void ProcessAction()
        {
            ChartAction action = ChartAction.Create(Charting.ChartActionType.SETTINGS, Chart, true);
            renderer.m_advancedChart.ActionProcessor.ProcessAdvancedChartAction(action, false);
        }
    }
}
