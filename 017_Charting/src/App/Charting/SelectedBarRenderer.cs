/*
 * Highlights chart bars under the mouse. Mouse moves update a hover index, and clicks inside the
 * content area update the selected index; both are found by mapping the pointer's x to a bar and
 * checking its y against that bar's vertical pixel bounds. Draw paints the selection first and
 * then the hover, unless both are the same bar, each with its own pen and brushes from the
 * settings. Changing the selected index reads the bar's open and close bounds and raises
 * SelectedBarChanged with them as DateTimes.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using Charting;

namespace App.Charting
{
	public class SelectedBarRenderer : ChartElement
	{
		/// <summary>
		/// Pixels of slack allowed above the high and below the low when hit-testing a bar.
		/// </summary>
		private static double selectionMargin;

		private RendererSettings settings;
		private int selectedBarIndex;
		private int hoverBarIndex;
		/// <summary>
		/// Bars spanning longer than this, one day as set by the constructor, can't be hovered or
		/// selected.
		/// </summary>
		private TimeSpan maxBarTimeToSelect;

		static SelectedBarRenderer()
		{
			selectionMargin = 2.5;
		}

		/// <summary>
		/// The element's data series as a CashSeries, or null when it is some other type.
		/// </summary>
		private CashSeries CashItemSeries
		{
			get
			{
				return cyh as CashSeries;
			}
		}
       
        public int BarIndex
        {
            get
            {
                return selectedBarIndex;
            }
            set
            {
                // -1 and an unchanged index are ignored, so clicking away from any bar keeps the
                // current selection, and reselecting the same bar raises no event.
                if (value == -1 || value == selectedBarIndex)
                    return;

                selectedBarIndex = value;

                RecalculateSelection();
            }
        }

        public void RecalculateSelection()
        {
            CashSeries series = CashItemSeries;
            if (series != null)
            {
                decimal openTime;
                openTime = default(decimal);
                decimal closeTime;
                closeTime = default(decimal);
                // The bar bounds come back as decimals holding DateTime binary values, which are
                // converted with FromBinary.
                series.GetBarBounds(selectedBarIndex, ref openTime, ref closeTime);
                OnSelectedBarChanged(DateTime.FromBinary((long)openTime), DateTime.FromBinary((long)closeTime));
            }
        }

        public event Action<DateTime, DateTime> SelectedBarChanged;

        private void OnSelectedBarChanged(DateTime leftUTC, DateTime rightUTC)
        {
            if (SelectedBarChanged != null)
                SelectedBarChanged(leftUTC, rightUTC);
        }

        public SelectedBarRenderer(RendererSettings settings)
		{
			this.settings = settings;
			maxBarTimeToSelect = TimeSpan.FromDays(1.0);
		}

		/// <summary>
		/// Returns the index of the bar under the point, or -1. Example: with a bar's high at y 100
		/// and its low at y 140, y 98 hits because it is not above 97.5, while y 96 misses.
		/// </summary>
		private static int FindBarAt(ChartCoordinates pc, CashSeries cashItemSeries, int scrX, int scrY, TimeSpan maxBarTimeToSelect)
		{
			if (cashItemSeries == null)
			{
				return -1;
			}
			int result = (int)pc.__n6c9b1bffbb129502adc14b33(pc.__n05521162b4e3489bd7d749a5(scrX));
			if (result >= 0)
			{
				decimal openTime;
				openTime = default(decimal);
				decimal closeTime;
				closeTime = default(decimal);
				cashItemSeries.GetBarBounds(result, ref openTime, ref closeTime);
				DateTime t = DateTime.FromBinary((long)openTime);
				// Bars longer than the limit are rejected before their vertical bounds are
				// computed.
				if (DateTime.FromBinary((long)closeTime) - t > maxBarTimeToSelect)
				{
					return -1;
				}
				double yhigh = -1.0;
				double ylow = -1.0;
				GetBarVerticalBounds(pc, result, cashItemSeries, out yhigh, out ylow);
				if ((double)scrY < yhigh - selectionMargin || (double)scrY > ylow + selectionMargin)
				{
					result = -1;
				}
			}
			return result;
		}

		/// <summary>
		/// Gives the bar's top and bottom in pixels: 0 for both on invalid input, and -1 for both
		/// when no matching bar or cluster data exists, which DrawSelection treats as nothing to
		/// draw.
		/// </summary>
		private static void GetBarVerticalBounds(ChartCoordinates pc, int barIdx, CashSeries cashItemSeries, out double highY, out double lowY)
		{
			if (barIdx < 0 || cashItemSeries == null || cashItemSeries.Source == null)
			{
				highY = 0.0;
				lowY = 0.0;
				return;
			}
			BarData bar = null;
			int barNumber = cashItemSeries.dzp(barIdx, SearchMode.Exact);
			// The loop runs backwards without stopping early, so the entry kept is the
			// lowest-indexed one whose number matches.
			for (int i = cashItemSeries.dys.Count - 1; i >= 0; i--)
			{
				if (cashItemSeries.dys[i].ecd == barNumber)
				{
					bar = cashItemSeries.dys[i];
				}
			}
			if (bar == null)
			{
				highY = -1.0;
				lowY = -1.0;
				return;
			}
			double lowPrice = bar.ebn;
			double highPrice = bar.ebm;
			// For BOX bars the range grows by half a step above and a full step below before
			// conversion to pixels.
			if (cashItemSeries.Source.__n0d73a8a0efdddce4b1d4465c.__nf48ae6c9365a6d67f784fa08() == TimeUtils.SelectionKind.BOX)
			{
				double step = cashItemSeries.dyt.edp;
				highPrice += step / 2.0;
				lowPrice -= step;
			}
			highY = (int)pc.__nb1b9867f6b74830f1d1a6602(highPrice);
			lowY = (int)pc.__nb1b9867f6b74830f1d1a6602(lowPrice);
			// For CLUSTER bars, the first cluster's price keys are checked; when their extreme
			// row, padded by half a row height, reaches past the bar's edge, that edge moves to
			// the y of the extreme price.
			if (cashItemSeries.Source.__n0d73a8a0efdddce4b1d4465c.__nf48ae6c9365a6d67f784fa08() == TimeUtils.SelectionKind.CLUSTER)
			{
				if (bar.ece == null || bar.ece.Count == 0)
				{
					highY = -1.0;
					lowY = -1.0;
					return;
				}
				System.Collections.Generic.List<double> prices = new System.Collections.Generic.List<double>(bar.ece[0].gjv.Keys);
				// Half the pixel height of one price increment, measured at the bar's ebo price.
				double halfRowHeight = (double)(pc.__nb1b9867f6b74830f1d1a6602(bar.ebo) - pc.__nb1b9867f6b74830f1d1a6602(bar.ebo + cashItemSeries.dyt.edf)) / 2.0;
				halfRowHeight = Math.Round(halfRowHeight);
				if (prices.Count > 0)
				{
					double maxPrice = prices.Max();
					double minPrice = prices.Min();
					double maxY = (double)pc.__nb1b9867f6b74830f1d1a6602(maxPrice) - halfRowHeight;
					double minY = (double)pc.__nb1b9867f6b74830f1d1a6602(minPrice) + halfRowHeight + 1.0;
					if (maxY < highY)
					{
						highY = (int)pc.__nb1b9867f6b74830f1d1a6602(maxPrice);
					}
					if (minY > lowY)
					{
						lowY = (int)pc.__nb1b9867f6b74830f1d1a6602(minPrice);
					}
				}
			}
		}

		public override bool ProcessMouseMove(ChartMouseEventArgs e)
		{
			if (!Visible)
			{
				return base.ProcessMouseMove(e);
			}
			// Without a window or its coordinates there is no hover.
			if (e.eww == null || e.eww.fee == null)
			{
				hoverBarIndex = -1;
			}
			else
			{
				hoverBarIndex = FindBarAt(e.eww.fee, CashItemSeries, e.X, e.Y, maxBarTimeToSelect);
				e.ewx = true;
			}
			return base.ProcessMouseMove(e);
		}

		public override bool ProcessMouseDown(ChartMouseEventArgs e)
		{
			if (!Visible)
			{
				return base.ProcessMouseDown(e);
			}
			if (e.eww == null || e.eww.fee == null)
			{
				return base.ProcessMouseDown(e);
			}
			// Clicks outside the content area leave the selection unchanged.
			if (!e.eww.ContentRectangle.Contains(e.X, e.Y))
			{
				return base.ProcessMouseDown(e);
			}
			BarIndex = FindBarAt(e.eww.fee, CashItemSeries, e.X, e.Y, maxBarTimeToSelect);
			return base.ProcessMouseDown(e);
		}

		public override void Draw(Graphics gr, ChartWindow2 window, WindowsContainer windowsContainer, object advParams = null)
		{
			if (!Visible)
			{
				return;
			}
			gr.SetClip(window.ContentRectangle);
			CashSeries series = CashItemSeries;
			DrawSelection(gr, window, selectedBarIndex, series, settings.fbn, settings.fbp, settings.fbr);
			if (hoverBarIndex != selectedBarIndex)
			{
				DrawSelection(gr, window, hoverBarIndex, series, settings.fbm, settings.fbo, settings.fbq);
			}
			gr.ResetClip();
		}

		private void DrawSelection(Graphics gr, ChartWindow2 window, int barIdx, CashSeries cashItemSeries, Pen pen, Brush brush, Brush brushSmall)
		{
			if (barIdx < 0 || cashItemSeries == null)
			{
				return;
			}
			double highY = 0.0;
			double lowY = 0.0;
			GetBarVerticalBounds(window.fee, barIdx, cashItemSeries, out highY, out lowY);
			if (highY < 0.0 || lowY < 0.0)
			{
				return;
			}
			int top = (int)highY;
			int bottom = (int)lowY;
			int barWidth = 0;
			int barSpacing = 0;
			AdvancedChartRenderer.CalculateBarWidths(window, out barWidth, out barSpacing);
			// The rectangle spans the bar plus its spacing on both sides, from 2 pixels above the
			// high to 3 pixels below the low.
			Rectangle rectangle = new Rectangle((int)window.fee.__nf150b91e8901d368895080ec(barIdx), top - 2, barWidth + 2 * barSpacing, bottom - top + 5);
			System.Drawing.Point[] corner;
			// When window.fdk is above 15, the bar is filled and framed with 5-pixel corner
			// brackets; otherwise two 11-pixel triangles point at it from above and below.
			if (window.fdk > 15.0)
			{
				gr.FillRectangle(brush, rectangle);
				corner = new System.Drawing.Point[3];
				corner[0] = new System.Drawing.Point(rectangle.Left, rectangle.Top + 5);
				corner[1] = new System.Drawing.Point(rectangle.Left, rectangle.Top);
				corner[2] = new System.Drawing.Point(rectangle.Left + 5, rectangle.Top);
				gr.DrawLines(pen, corner);
				corner[0] = new System.Drawing.Point(rectangle.Right - 5, rectangle.Top);
				corner[1] = new System.Drawing.Point(rectangle.Right, rectangle.Top);
				corner[2] = new System.Drawing.Point(rectangle.Right, rectangle.Top + 5);
				gr.DrawLines(pen, corner);
				corner[0] = new System.Drawing.Point(rectangle.Right, rectangle.Bottom - 5);
				corner[1] = new System.Drawing.Point(rectangle.Right, rectangle.Bottom);
				corner[2] = new System.Drawing.Point(rectangle.Right - 5, rectangle.Bottom);
				gr.DrawLines(pen, corner);
				corner[0] = new System.Drawing.Point(rectangle.Left + 5, rectangle.Bottom);
				corner[1] = new System.Drawing.Point(rectangle.Left, rectangle.Bottom);
				corner[2] = new System.Drawing.Point(rectangle.Left, rectangle.Bottom - 5);
				gr.DrawLines(pen, corner);
			}
			else
			{
				// Smoothing is raised for the triangles and restored afterwards.
				SmoothingMode smoothingMode = gr.SmoothingMode;
				gr.SmoothingMode = SmoothingMode.HighQuality;
				GraphicsPath graphicsPath = new GraphicsPath();
				int arrowSize = 11;
				int centerX = rectangle.X + rectangle.Width / 2;
				// Example: a high at y 100 and a low at y 140 give a rectangle from 98 with height
				// 45; the top triangle's apex lands at 95 with its base at 84, and the bottom apex
				// lands at 150 with its base at 161.
				top -= 5;
				graphicsPath.AddLine(centerX - arrowSize / 2, top - arrowSize, centerX + arrowSize / 2, top - arrowSize);
				graphicsPath.AddLine(centerX + arrowSize / 2, top - arrowSize, centerX, top);
				graphicsPath.AddLine(centerX, top, centerX - arrowSize / 2, top - arrowSize);
				graphicsPath.CloseFigure();
				gr.FillPath(brushSmall, graphicsPath);
				graphicsPath.Dispose();
				graphicsPath = new GraphicsPath();
				top += 10 + rectangle.Height;
				graphicsPath.AddLine(centerX - arrowSize / 2, top + arrowSize, centerX + arrowSize / 2, top + arrowSize);
				graphicsPath.AddLine(centerX + arrowSize / 2, top + arrowSize, centerX, top);
				graphicsPath.AddLine(centerX, top, centerX - arrowSize / 2, top + arrowSize);
				graphicsPath.CloseFigure();
				gr.FillPath(brushSmall, graphicsPath);
				graphicsPath.Dispose();
				gr.SmoothingMode = smoothingMode;
			}
		}
	}
}
