/*
 * Plots several volatility smile curves in a zoomable, pannable XY window. The horizontal axis
 * depends on UnderlierPriceType: strike prices get a plain horizontal scale plus a price line, and
 * other types get a step axis fed with preformatted X labels. UpdateSmileSeries takes new data: it
 * sets the X range from the series, points the y-scale at all of them, and rebuilds one line
 * renderer and one triangle marker per series. Dragging pans the view, the wheel zooms around the
 * cursor, and a double click resets the scales.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Analysis;
using Charting;
using Charts;
using com.TalnoNor.Trading.util;
using SeriesBase = Charting.ChartSeries;
using ChartScale = Charting.ICoordinateMapper;
using PointSeriesGroup = Charting.SeriesCollection;

namespace AdvancedCharts
{
	[AdvancedControls.ComponentName("AdvancedVolatilitySmileChart")]
	public partial class VolatilitySmileChart : XYAxlesChart
	{
		public ZoomableChartWindow ChartWindow => (ZoomableChartWindow)mainWindow;

		/// <summary>
		/// The base setter stores the precision, writes a plain format and returns early when the
		/// value is unchanged. This override then always writes a format built with "P" from the
		/// same precision, so repeating a value still reapplies it.
		/// </summary>
		public override int YPrecision
		{
			get
			{
				return base.YPrecision;
			}
			set
			{
				base.YPrecision = value;
				string format = ChartStyles.NumberFormats.GetFormat(value, "P");
				if (crosshair != null)
				{
					crosshair.YFormat = format;
				}
				if (advSettings != null)
				{
					advSettings.YLabelFormat = format;
				}
			}
		}

		/// <summary>
		/// The base constructor already called TimeRendererFactory while the property still held
		/// its default type. Calling ApplyUnderlierPriceType again here swaps in the axis for the
		/// requested type.
		/// </summary>
		public VolatilitySmileChart(List<ChartSeries> series, VolatilitySmileUnderlierPriceType underlierPriceType) : base(null)
		{
			UnderlierPriceType = underlierPriceType;
			ApplyUnderlierPriceType(underlierPriceType);
			yScaleRenderer.Owner = new MultiSeriesSource(series);
			yScaleRenderer.OwnerWindow = ChartWindow;
			yScaleRenderer.Docking = DockStyle.Right;
			crosshair.LabelDocking = DockStyle.Right;
			ZoomButtonsRenderer zoomButtons = windowsManager.scaleButton;
			zoomButtons.Visible = true;
			windowsManager.SharedRenderers.Add(zoomButtons);
			ChartScrollBar scrollBar = windowsManager.scrollBar;
			scrollBar.Visible = true;
			windowsManager.SharedRenderers.Add(scrollBar);
			priceLine = new PriceLine();
			// Only the strike-price smile shows the price line (as ApplyUnderlierPriceType keeps it).
			if (underlierPriceType == VolatilitySmileUnderlierPriceType.StrikePrices)
			{
				windowsManager.SharedRenderers.Add(priceLine);
			}
			// Takes out what XYAxlesChart added: the count spacing panel, both axis title labels
			// and the legend. The labels and the legend are also disposed, while verticalPanel is
			// only removed.
			windowsManager.SharedRenderers.Remove(verticalPanel);
			windowsManager.SharedRenderers.Remove(yInfoLayer);
			windowsManager.SharedRenderers.Remove(advInfoLayer);
			windowsManager.SharedRenderers.Remove(legendRenderer);
			yInfoLayer.Dispose();
			advInfoLayer.Dispose();
			legendRenderer.Dispose();
			lineRenderers = new List<App.CumulativeCharts.LineSeriesRenderer>();
			markers = new List<SeriesMarkers>();
			YPrecision = 2;
		}

		protected override ChartWindow AdvancedChartWindowFactory(PriceScaleRenderer2 priceScaleRenderer, ChartToolManager toolsRenderer)
		{
			return new ZoomableChartWindow(priceScaleRenderer, toolsRenderer);
		}

		public void UpdateSmileSeries(List<ChartSeries> series, List<ChartStyles.LineStyle> cswLinesList, double basePrice, PointSeriesGroup xFormatted)
		{
			try
			{
				// Cleared first, so a null list or a caught exception leaves HasCorrectData false.
				// It turns true once any series has at least one point.
				hasCorrectData = false;
				if (series == null)
				{
					return;
				}
				SetWindowYScalesValues(ChartWindow, series);
				yScaleRenderer.Owner = new MultiSeriesSource(series);
				// Delta takes its axis and crosshair labels from xFormatted. StrikePrices clears the
				// crosshair series. Other types leave both untouched.
				if (stepAxis != null && crosshair != null && UnderlierPriceType == VolatilitySmileUnderlierPriceType.Delta)
				{
					stepAxis.Series = xFormatted;
					crosshair.Series = xFormatted;
				}
				else if (crosshair != null && UnderlierPriceType == VolatilitySmileUnderlierPriceType.StrikePrices)
				{
					crosshair.Series = null;
				}
				// Each update discards the previous curves. Every old line renderer and marker is
				// removed from the window and disposed, so afterwards the window holds one pair
				// per series in the new list.
				foreach (App.CumulativeCharts.LineSeriesRenderer item in lineRenderers)
				{
					mainWindow.Renderers.Remove(item);
					item.Dispose();
				}
				lineRenderers.Clear();
				foreach (SeriesMarkers item2 in markers)
				{
					mainWindow.Renderers.Remove(item2);
					item2.Dispose();
				}
				markers.Clear();
				for (int i = 0; i < series.Count; i++)
				{
					App.CumulativeCharts.LineSeriesRenderer lineSeriesRenderer = new App.CumulativeCharts.LineSeriesRenderer(series[i]);
					lineSeriesRenderer.ShowLabel = false;
					// The style list may be shorter than the series list. Series past its end keep
					// the default line and marker border; for 3 series and 2 styles, the third
					// curve is unstyled.
					if (i < cswLinesList.Count)
					{
						lineSeriesRenderer.ColorStyleWidth = cswLinesList[i];
					}
					mainWindow.Renderers.Add(lineSeriesRenderer);
					lineRenderers.Add(lineSeriesRenderer);
					SeriesMarkers seriesMarkers = new SeriesMarkers();
					seriesMarkers.BorderByLineColor = true;
					seriesMarkers.Series = series[i];
					seriesMarkers.Shape = MarkerShape.Triangle;
					if (i < cswLinesList.Count)
					{
						seriesMarkers.MarkerBorder = cswLinesList[i];
					}
					// New markers start at the last mouse position recorded in ProcessMouseMove
					// and take the current Y label format.
					seriesMarkers.MouseLocation = lastMouseLocation;
					seriesMarkers.ValueFormat = advSettings.YLabelFormat;
					mainWindow.Renderers.Add(seriesMarkers);
					markers.Add(seriesMarkers);
					hasCorrectData |= series[i].Count > 0;
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Swaps the horizontal axis in place. The new axis is inserted at the index of the current
		/// advTimeRenderer, so its layout order is kept, the old one is removed, and the new one
		/// becomes advTimeRenderer. When the current axis is not in the shared list (num below 0),
		/// nothing is inserted here. The caller must then add the axis itself, as the XYAxlesChart
		/// constructor does with the factory result.
		/// </summary>
		public void ApplyUnderlierPriceType(VolatilitySmileUnderlierPriceType underlierPriceType)
		{
			UnderlierPriceType = underlierPriceType;
			int num = windowsManager.SharedRenderers.IndexOf(advTimeRenderer);
			HorizontalScaleRenderer timeRenderer = null;
			// StrikePrices uses a plain horizontal scale and shows the price line. Every other type
			// uses a step axis and hides the price line.
			if (underlierPriceType == VolatilitySmileUnderlierPriceType.StrikePrices)
			{
				timeRenderer = new HorizontalScaleRenderer(advSettings)
				{
					TargetWindow = mainWindow
				};
				// stepAxis stays null for strike prices; UpdateSmileSeries tests it before
				// assigning formatted X labels.
				stepAxis = null;
				if (priceLine != null && !windowsManager.SharedRenderers.Contains(priceLine))
				{
					windowsManager.SharedRenderers.Add(priceLine);
				}
				if (num >= 0)
				{
					windowsManager.SharedRenderers.Insert(num, timeRenderer);
				}
			}
			else
			{
				StepPointAxis stepPointAxis = new StepPointAxis(advSettings)
				{
					TargetWindow = mainWindow
				};
				stepAxis = stepPointAxis;
				timeRenderer = stepPointAxis;
				if (windowsManager.SharedRenderers.Contains(priceLine))
				{
					windowsManager.SharedRenderers.Remove(priceLine);
				}
				if (num >= 0)
				{
					windowsManager.SharedRenderers.Insert(num, stepAxis);
				}
			}
			if (windowsManager.SharedRenderers.Contains(advTimeRenderer))
			{
				windowsManager.SharedRenderers.Remove(advTimeRenderer);
			}
			timeRenderer.Docking = DockStyle.Bottom;
			timeRenderer.Size = new Size(0, 25);
			windowsManager.LayoutWindows();
			advTimeRenderer = timeRenderer;
		}

		/// <summary>
		/// Takes the first and last point of each non-empty series, in column 0, as that series'
		/// lowest and highest X, and keeps the overall extremes. For series spanning 10..50 and
		/// 20..70, the raw range is 10..70 before padding; with no points at all, both ends are 0.
		/// </summary>
		private void SetWindowYScalesValues(ZoomableChartWindow window, List<ChartSeries> series)
		{
			double? nullable = null;
			double? nullable2 = null;
			bool flag = true;
			foreach (ChartSeries item in series)
			{
				if (item.Count == 0)
				{
					continue;
				}
				flag = false;
				double value = item.GetValue(0, 0);
				if (!nullable.HasValue || nullable.Value > value)
				{
					nullable = value;
				}
				double value2 = item.GetValue(item.Count - 1, 0);
				if (!nullable2.HasValue || nullable2.Value < value2)
				{
					nullable2 = value2;
				}
			}
			window.cMinFloatX = nullable.GetValueOrDefault();
			window.cMaxFloatX = nullable2.GetValueOrDefault();
			window.ExpandRangeByPadding(ref window.cMinFloatX, ref window.cMaxFloatX);
			// A pending fit request is carried out only once some series has data, then cleared so
			// it runs once.
			if (fitVerticalScalerInNewRange && !flag)
			{
				ResetAxisScales(AxisKind.All);
				fitVerticalScalerInNewRange = false;
			}
			// Equal ends, such as the initial zeros, mean no visible range exists yet, so it
			// starts as the whole padded range. After that, the visible range is clamped inside
			// the padded one; for example, visible 5..60 within 8..72 becomes 8..60.
			if (window.gcMinFloatX == window.gcMaxFloatX)
			{
				window.gcMinFloatX = window.cMinFloatX;
				window.gcMaxFloatX = window.cMaxFloatX;
			}
			window.gcMinFloatX = Math.Max(window.gcMinFloatX, window.cMinFloatX);
			window.gcMaxFloatX = Math.Min(window.gcMaxFloatX, window.cMaxFloatX);
		}

		/// <summary>
		/// Called from the XYAxlesChart constructor. It builds the axis for the current type and
		/// returns the one ApplyUnderlierPriceType stored in advTimeRenderer.
		/// </summary>
		protected override HorizontalScaleRenderer TimeRendererFactory(ChartScaleSettings settings)
		{
			ApplyUnderlierPriceType(UnderlierPriceType);
			return advTimeRenderer;
		}

		public override bool HasCorrectData => hasCorrectData;

		protected override ChartScale PointsCoverterFactory(SeriesBase series)
		{
			return new WindowScale(ChartWindow);
		}

		protected override ChartScrollBar AdvancedChartScrollerRendererFactory(ChartControl chart)
		{
			return new ChartScrollCalculator(chart);
		}

		/// <summary>
		/// Only newI1 is read. The gap between newI1 and gcMaxFloatX is turned into pixels by
		/// CellSizeWidth and scrolled by; with gcMaxFloatX 10, newI1 12 and a cell width of 4, this
		/// calls MoveX(8).
		/// </summary>
		public override bool CheckAndSeti1(double newI1, bool allowChangeBarsToRight, ChartWindow window = null, ChartSeries series = null, bool allowAddNewBars = false, bool isScrolling = false)
		{
			return mainWindow.MoveX((newI1 - ChartWindow.gcMaxFloatX) * mainWindow.CellSizeWidth);
		}

		protected override void InitWindows()
		{
			base.InitWindows();
			mainWindow.Renderers.Add(new ZoomSelectionTool(this));
		}

		/// <summary>
		/// Resets the window's scales using the current y-scale owner, or null when there is no
		/// y-scale renderer.
		/// </summary>
		public void ResetAxisScales(AxisKind axis)
		{
			Scaler scaler = yScaleRenderer?.Owner;
			ChartWindow.ResetScales(scaler);
		}

		public override void ZoomToRectangle(Rectangle rect, Point startPoint)
		{
			mainWindow.ZoomToRectangle(rect);
		}

		/// <summary>
		/// The location is stored first for markers built later. While dragging, the view pans by
		/// the pointer's movement since the last event, with X as the down point minus the current
		/// point and Y as the current point minus the down point. The current point then becomes
		/// the new reference, so each move is incremental.
		/// </summary>
		public override bool ProcessMouseMove(ChartHitMouseEventArgs e)
		{
			lastMouseLocation = e.Location;
			if (mouseMode != MouseMode.seMoving)
			{
				return base.ProcessMouseMove(e);
			}
			double num = mouseDownPoint.X - (double)e.X;
			mainWindow.MoveX(num);
			double num2 = (double)e.Location.Y - mouseDownPoint.Y;
			mainWindow.MoveY(num2);
			mouseDownPoint = e.Location;
			UpdateCursor(e);
			e.Handled = true;
			return base.ProcessMouseMove(e);
		}

		public override bool ProcessMouseDoubleClick(ChartHitMouseEventArgs e)
		{
			// Only a double click on the plot, the horizontal axis or the y-scale resets the view.
			// Anywhere else, false is returned and the event is left unhandled.
			if (!mainWindow.ClientRectangle.Contains(e.Location) && !advTimeRenderer.Rectangle.Contains(e.Location) && !yScaleRenderer.Rectangle.Contains(e.Location))
			{
				return false;
			}
			ResetAxisScales(AxisKind.All);
			e.Handled = true;
			return true;
		}

		public override bool ProcessMouseWheel(MouseEventArgs e)
		{
			Rectangle rectangle = mainWindow.ClientRectangle;
			if (!rectangle.Contains(e.Location))
			{
				return base.ProcessMouseWheel(e);
			}
			// One wheel notch of 120 over a 600-pixel-wide plot gives (0 - 60) / 600 = -0.1; the
			// opposite direction gives +0.1.
			double scaleFactor = (0.0 - (double)e.Delta / 2.0) / (double)rectangle.Width;
			mainWindow.ZoomToCursor(scaleFactor, e.Location);
			return true;
		}

        #region Fields

        protected internal bool fitVerticalScalerInNewRange;
        protected internal bool hasCorrectData;
        protected internal Point lastMouseLocation;
        protected internal List<App.CumulativeCharts.LineSeriesRenderer> lineRenderers;
        protected internal List<SeriesMarkers> markers;
        protected internal PriceLine priceLine;
        protected internal StepPointAxis stepAxis;
        public VolatilitySmileUnderlierPriceType UnderlierPriceType { get; set; }

        #endregion

    }
}
