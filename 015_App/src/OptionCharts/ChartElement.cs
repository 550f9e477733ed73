using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using PenSettings = ChartStyles.LineStyle;

namespace OptionCharts
{
	/// <summary>
	/// A part drawn on a price chart (a line, the axes, the cursor, the analyzer's range), with its pen (colour,
	/// stroke style, width) and whether it is shown.
	/// </summary>
	public abstract class ChartElement
	{
		public bool Visible { get; set; } = true;

		public PenSettings ColorStyleWidth { get; set; } = new PenSettings(Color.Gray, 0, 1);

		/// <summary>Draws the element in the chart's plot area (only called while it is visible).</summary>
		protected internal abstract void Draw(Graphics gr, PriceChart chart, Rectangle plot);

		/// <summary>A pen of the element's settings: stroke style 0 solid, 1 dashed, 2 dotted, 3 dash-dot, 4 dash-dot-dot.</summary>
		protected Pen CreatePen()
		{
			PenSettings settings = ColorStyleWidth ?? new PenSettings(Color.Gray, 0, 1);
			var pen = new Pen(settings.lineColor, Math.Max(1, settings.width));
			pen.DashStyle = (DashStyle)Math.Max(0, Math.Min(settings.dashStyle, 4));
			return pen;
		}
	}
}
