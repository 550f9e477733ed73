/*
 * Lays out the advanced chart's bottom strip: a time scroll bar along the bottom edge, zoom
 * buttons at its right end and a time-scale label row above it, then passes the height that is
 * left to the base window layout. The constructor creates and registers these parts once, so
 * LayoutWindows only positions them on each call.
 */
namespace Charting
{
	public partial class AdvancedChartLayout : WindowContainer
	{
		internal AdvancedChart2 AdvancedChart { get; private set; }

		public AdvancedChartLayout(AdvancedChart2 advancedChart)
		{
            this.AdvancedChart = advancedChart;
			this.mainWindow = this.AdvancedChart.MainWindow;
			this.timeScrollBar = new TimeScrollBar(this.AdvancedChart);
			this.layoutElements.Add(this.timeScrollBar);
			this.timeScale = new TimeScaleRenderer(this.AdvancedChart.ChartStyle, this.AdvancedChart.ChartSettings);
			this.layoutElements.Add(this.timeScale);
			this.zoomButtons = new ZoomButtons(this.AdvancedChart.ChartStyle);
			this.mainWindow.ChartComponents.Add(this.zoomButtons);
		}

		public override void LayoutWindows()
		{
			// Width kept free at the right edge for the zoom buttons; with rect.Width 800 the
			// scroll bar spans 761 pixels and the buttons start at X 763.
			int num = 39;
			this.timeScrollBar.EffectiveRect.X = 0;
			this.timeScrollBar.EffectiveRect.Width = this.rect.Width - num;
			this.timeScrollBar.EffectiveRect.Y = this.rect.Height - TimeScrollBar.kXScaleAreaHeight;
			this.timeScrollBar.EffectiveRect.Height = TimeScrollBar.kXScaleAreaHeight;
			this.zoomButtons.ButtonOrder.X = this.rect.Width - num + 2;
			this.zoomButtons.ButtonOrder.Y = this.rect.Height - 48 - 2;
			this.zoomButtons.ButtonOrder.Width = num;
			this.zoomButtons.ButtonOrder.Height = TimeScrollBar.kXScaleAreaHeight * 2;
			// The same condition shows the zoom buttons, lifts the time scale above half the
			// scroll bar and reserves 12 pixels below the windows.
			this.zoomButtons.Visible = (this.timeScrollBar.Visible && this.timeScrollBar.DrawXScaleAreaR);
			this.timeScale.rect.X = 0;
			if (this.timeScrollBar.Visible && this.timeScrollBar.DrawXScaleAreaR)
			{
				this.timeScale.rect.Y = this.rect.Height - this.timeScrollBar.EffectiveRect.Height / 2 - this.timeScale.GetLabelHeight() - 2;
			}
			else
			{
				this.timeScale.rect.Y = this.rect.Height - this.timeScale.GetLabelHeight();
			}
            this.timeScale.rect.Height = this.timeScale.GetLabelHeight();
            // With height 500, label height 14 and the scroll bar area drawn, the windows get 500
            // - 12 - 14 = 474.
            int num2 = this.rect.Height - (this.timeScrollBar.Visible && this.timeScrollBar.DrawXScaleAreaR ? 12 : 0) - this.timeScale.rect.Height;			
			base.LayoutWindows(num2);
		}

		public override void Dispose()
		{
			this.timeScrollBar = null;
			if (this.zoomButtons != null)
			{
				this.zoomButtons.Dispose();
				this.zoomButtons = null;
			}
			base.Dispose();
		}
	}
}
