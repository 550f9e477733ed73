/*
 * Builds a column chart in which a ColumnsRenderer fills the main window and shares a single
 * ColumnsSeriesScaler with `aro`, so the scale and the columns map values the same way.
 */
using System.Windows.Forms;
using Charting;
using DrawingEnums;

namespace AdvancedCharts
{
    [ChartName("AdvancedColumnsChart")]
    public class AdvancedColumnsChart : ChartBase
    {
        public AdvancedColumnsChart(PriceSeries series) : base(series)
        {
            ColumnsRenderer columnsRenderer = new ColumnsRenderer();
            columnsRenderer.Docking = DockStyle.Fill;
            ChartScaler scaler = new ColumnsSeriesScaler(series);
            this.aro.gxu = scaler;
            columnsRenderer.gxu = scaler;
            this.fgh.fdv.Add(columnsRenderer);
            this.fgo(series);
        }
    }
}
