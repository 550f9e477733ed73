/*
 * A toolbar button that asks the advanced chart to clone the selected drawing, by building a CLONE
 * chart action for this item's Chart and passing it to the chart's event handling manager.
 */
using System.Windows.Forms;
using com.TalnoNor.Trading.cache.Tools;

namespace Charting
{
    class CloneItem : ToolbarButtonBase, IStateful
    {
        private readonly string ImageKeyM1 = "clone";
        private readonly string TooltipKeyM1 = "clone";
        protected override string ImageKey { get { return ImageKeyM1; } }
        protected override string TooltipKey { get { return TooltipKeyM1; } }
        /// <summary>
        /// Hidden only for info lines; every other tool type shows it, and the check reads
        /// Chart.Plot.ToolType rather than Chart.Tool.
        /// </summary>
        public override bool IsVisible
        {
            get
            {
                switch (Chart.Plot.ToolType)
                {
                    case DataCacheToolToolType.InfoLine:
                        return false;
                }
                return true;
            }
        }

        public bool State
        {
            // True only when the trend evolution chart has a plot tool and that tool reports
            // IsEraser; the null check keeps the getter from throwing when none is set.
            get { return Toolbar.m_advancedChart.m_trendEvolutionChart.m_plotTool != null && Toolbar.m_advancedChart.m_trendEvolutionChart.m_plotTool.IsEraser; }
        }
        public override void ProcessAction()
        {
            ChartAction action = ChartAction.Create(ChartProperty.CLONE, Chart, true);
            Toolbar.m_advancedChart.m_advancedChartEventHandlingManager.ProcessAdvancedChartAction(action, false);
        }
    }
}
