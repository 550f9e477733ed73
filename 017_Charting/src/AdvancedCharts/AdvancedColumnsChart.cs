/*
 * Builds a column chart that draws its series as bars filling the main window.
 */
using System.Windows.Forms;
using Charting;
using TooltipTypes;

namespace AdvancedCharts
{
    [Wrapper("AdvancedColumnsChart")]
    public class AdvancedColumnsChart : XYAxlesChart
    {
        #region Constructor 

        /// <summary>
        /// constructor intializes instance of AdvancedColumnsChart class
        /// </summary>
        /// <param name="series">initial series</param>
        public AdvancedColumnsChart(ChartSeries series)
           : base(series)
        {

            BarSeriesRenderer verticalAxisRenderer = new BarSeriesRenderer();
            verticalAxisRenderer.Docking = System.Windows.Forms.DockStyle.Fill;


            // The price scale and the bar renderer share one ColumnScaler, so the axis labels and
            // the bars are scaled from the same series.
            ValueScaler axisLabelsProvider = new ColumnScaler(series);

            this.PriceScale.Owner = axisLabelsProvider;

            verticalAxisRenderer.Owner = axisLabelsProvider;


            this.AdvanceSplitContainer.Renderers.Add(verticalAxisRenderer);

            this.AssignSeriesToAll(series);
        }
        #endregion


    }

}
