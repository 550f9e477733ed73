/*
 * Lays out an advanced chart. The constructor attaches an OrderBar and a TimeScaleRenderer to gal
 * and a ScalerPanel to the chart's gan window. LayoutWindows then places them along the bottom of
 * gak and passes the height left above them to gbc.
 */
namespace App.Charting
{
	public partial class AdvancedChartLayout : LayoutBase
	{
		internal AdvancedChartControl AdvancedChart
		{
			get
			{
				return this.advancedChart;
			}
			private set
			{
				this.advancedChart = value;
			}
		}

		public AdvancedChartLayout(AdvancedChartControl advancedChart)
		{
			this.AdvancedChart = advancedChart;
			this.gan = this.AdvancedChart.eis;
			this.gab = new OrderBar(this.AdvancedChart);
			this.gal.Add(this.gab);
			this.gac = new TimeScaleRenderer(this.AdvancedChart.ekc, this.AdvancedChart.ekk);
			this.gal.Add(this.gac);
			this.gad = new ScalerPanel(this.AdvancedChart.ekc);
			this.gan.fhu.Add(this.gad);
		}

		public override void LayoutWindows()
		{
			// The order bar's width and the scaler panel's X both come from this width, so the bar
			// ends where the panel begins at the right edge.
			int scalerWidth = 39;
			this.gab.dqa.X = 0;
			this.gab.dqa.Width = this.gak.Width - scalerWidth;
			this.gab.dqa.Y = this.gak.Height - OrderBar.dqf;
			this.gab.dqa.Height = OrderBar.dqf;
			this.gad.dzr.X = this.gak.Width - scalerWidth + 2;
			this.gad.dzr.Y = this.gak.Height - 48 - 2;
			this.gad.dzr.Width = scalerWidth;
			this.gad.dzr.Height = OrderBar.dqf * 2;
			// The panel's visibility, the time scale's Y and the height passed to gbc all follow
			// this same test: the bar is visible and dqk is set.
			this.gad.Visible = (this.gab.Visible && this.gab.dqk);
			this.gac.drt.X = 0;
			if (this.gab.Visible && this.gab.dqk)
			{
				this.gac.drt.Y = this.gak.Height - this.gab.dqa.Height / 2 - this.gac.GetRowHeight() - 2;
			}
			else
			{
				this.gac.drt.Y = this.gak.Height - this.gac.GetRowHeight();
			}
			this.gac.drt.Height = this.gac.GetRowHeight();
			// Example: with gak height 600 and a row height of 20, a hidden bar puts the time
			// scale at Y 580 and gives gbc 580, while a shown bar gives gbc 600 - 12 - 20 = 568.
			int height = this.gak.Height - ((this.gab.Visible && this.gab.dqk) ? 12 : 0) - this.gac.drt.Height;
			base.gbc(height);
		}

		public override void Dispose()
		{
			this.gab = null;
			if (this.gad != null)
			{
				this.gad.Dispose();
				this.gad = null;
			}
			base.Dispose();
		}
	}
}
