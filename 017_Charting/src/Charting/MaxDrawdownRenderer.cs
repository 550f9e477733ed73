/*
 * Draws the maximum drawdown as a horizontal line across the chart, with a rounded label at its
 * left end showing the localized caption, then the value with two decimals and a percent sign.
 * NaN, the starting value, draws nothing. ThemeChanged creates the pen, brush and bold chart font
 * that Draw uses, and Dispose releases them.
 */
using System.Drawing;
using System.Windows.Forms;
using ChartStyles;
using AppHost;

namespace Charting
{
    using AppContext2 = AppHost.AppContext2;
	public class MaxDrawdownRenderer : ChartIndicatorBase
	{
		private string labelText;

		private double maxDrawdown;

		private Pen linePen;

		private Brush labelBrush;

		private Font labelFont;

		private StringFormat labelFormat;

		public double MaxDrawdown
		{
			get
			{
				return maxDrawdown;
			}
			set
			{
				maxDrawdown = value;
			}
		}

		public MaxDrawdownRenderer()
		{
			maxDrawdown = double.NaN;
			Localize();
			ThemeChanged();
			labelFormat = new StringFormat
			{
				Alignment = StringAlignment.Center,
				LineAlignment = StringAlignment.Center
			};
		}

		public override void Draw(Graphics gr, ChartWindow window, ChartWindowManager windowsContainer, object advParams = null)
		{
			if (Visible)
			{
				double value = MaxDrawdown;
				if (!double.IsNaN(value))
				{
					Rectangle clientRectangle = window.ClientRectangle;
					int y = (int)window.Scaler.PriceToValue(value);
					gr.DrawLine(linePen, clientRectangle.X + 1, y, clientRectangle.Right, y);
					Font font = labelFont;
					// The value is printed with no scaling, so -12.5 appears as "-12.50%" after
					// the caption.
					string text = labelText + " " + value.ToString("N2") + "%";
					Size size = TextRenderer.MeasureText(text, font);
					int width = size.Width;
					int height = size.Height;
					// The label box is sized to the measured text, centred vertically on the line
					// and starts one pixel inside the left edge.
					Rectangle rectangle = new Rectangle(clientRectangle.X + 1, y - height / 2, width, height);
					ThemeManager.DrawRoundedPanelCorners(gr, rectangle, 5, text, labelBrush, Color.White, null, false, labelFormat, font, false, false);
				}
			}
		}

		public override void Localize()
		{
			labelText = Localization2.Translate("panel.PortfolioManagement.DrawDownsPanel.Chart.Max");
		}

		public override void ThemeChanged()
		{
			linePen = new Pen(ThemeManager.Instance.ActiveTheme.Colors.DrawdownsMaxValueColor);
			labelBrush = new SolidBrush(ThemeManager.Instance.ActiveTheme.Colors.DrawdownsMaxValueColor);
			labelFont = new Font(AppContext2.GetInstance().FontList.ChartFont(), FontStyle.Bold);
		}

		public override void Dispose()
		{
			base.Dispose();
			labelFont.Dispose();
			linePen.Dispose();
			labelBrush.Dispose();
		}
	}
}
