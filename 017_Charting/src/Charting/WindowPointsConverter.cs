/*
 * Maps the pixels of a viewport's plot bounds to fractional data indices and prices. X is linear
 * in StartIndex and BarWidth, and Y in the viewport's scale and minimum.
 */
using System;

namespace Charting
{
	// Converts logical coordinates to physical coordinates
	// Each integer X-coordinate corresponds to index of data
	public partial class WindowPointsConverter : ICoordinateMapper
	{
		public WindowPointsConverter(ViewportState window)
		{
			Window = window;
		}

		/// <summary>
		/// Example: StartIndex 10, a left edge of 50 and BarWidth 5 turn pixel 75 into index 15. A
		/// zero bar width gives 0 rather than dividing by zero.
		/// </summary>
		public decimal ScreenXToTimePoint(double x)
		{
			if (Window.BarWidth == 0)
			{
				return decimal.Zero;
			}

			return (decimal)(Window.StartIndex + (x - Window.PlotBounds.X) / Window.BarWidth);
		}

		/// <summary>
		/// Converts a screen y back to a price; a zero scale gives 0.
		/// </summary>
		public double PriceToPixel(double y)
		{
			if (Window.Scale2D == 0)
				return 0;

			if (Window.IsVerticalUp)
				return (y - Window.PlotBounds.Top) / Window.Scale2D + Window.Min2D;

			return (Window.PlotBounds.Bottom - y) / Window.Scale2D + Window.Min2D;
		}

		/// <summary>
		/// Exact inverse of ScreenXToTimePoint, so index 15 in the example above maps back to pixel
		/// 75.
		/// </summary>
		public double TimeToPixel(decimal timeX, RenderSettings settings = null)
		{
			return Window.PlotBounds.X + ((double)timeX - Window.StartIndex) * Window.BarWidth;
		}

		public double PriceToValue(double priceY)
		{
			if (Window.IsVerticalUp)
				return Window.PlotBounds.Top + (priceY - Window.Min2D) * Window.Scale2D;

			return Window.PlotBounds.Bottom - (priceY - Window.Min2D) * Window.Scale2D;
		}

		public double PriceToPercent(double priceY, int bottom, int top)
		{
			if (Window.IsVerticalUp)
				return top + (priceY - Window.Min2D) * Window.Scale2D;

			return bottom - (priceY - Window.Min2D) * Window.Scale2D;
		}

		public double TimeToBar(decimal i)
		{
			return -1;
		}

		public double BarIndexToPixel(int barIndex)
		{
			throw new Exception("Need to implement");
		}
	}
}
