/*
 * Shows drawdown as a gradient area, with a maximal line and an average line that callers update
 * through UpdateDrawDownPoints and UpdateDrawDownValue.
 */
using Charting;

namespace AdvancedCharts
{
	[AdvancedControls.ComponentName("AdvancedDrawDownChart")]
	public partial class DrawDownChart : CumulativePlChart
	{
		public DrawDownChart(ChartSeries series) : base(series)
		{
			Title = Charting.Localization2.Translate("panel.PerformanceInfoCtrl.chartPnL.Drawdown");
			if (crosshair is PerformanceCrosshair performanceCrosshair)
				performanceCrosshair.ShowTime = false;
		}

		/// <summary>
		/// Replaces the parent's renderer setup without calling it, so this chart has no scale
		/// buttons and never raises HorizontalScaleTypeChanged from them. maximalLine and
		/// averageLine are set only here, so both update methods need this to have run.
		/// </summary>
		protected override void InitDrawingRenderers()
		{
			mainWindow.Renderers.Add(new VisibleBarLineRenderer(2));
			mainWindow.Renderers.Add(new GradientAreaSeries(1));
			maximalLine = new DrawDownMaximalLine();
			averageLine = new DrawDownAverageLine();
			mainWindow.Renderers.Add(maximalLine);
			mainWindow.Renderers.Add(averageLine);
		}

		public void UpdateDrawDownPoints(double[] vx, double vy, double vp)
		{
			maximalLine.SetMaximal(vx, vy, vp);
		}

		public void UpdateDrawDownValue(double vy, double vp)
		{
			averageLine.SetAverage(vy, vp);
		}

        #region Fields

        protected internal DrawDownAverageLine averageLine;
        protected internal DrawDownMaximalLine maximalLine;

        #endregion
    }
}
