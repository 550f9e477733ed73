/*
 * Builds a histogram of traded volume per price level for a date range and draws it as horizontal
 * bars docked beside a chart window. Setting DataSource subscribes this object to the source's
 * history provider. RequestLoad then runs LoadData on a pool thread, which loads history and
 * rebuilds the volumeData dictionary for the StartDate to EndDate range. Live quotes come in
 * through newQuote and are added to the same dictionary. Both paths lock volumeData and set
 * dataDirty, and Draw then rebuilds the parallel price and value arrays with CacheData before
 * DrawBars paints them. Properties exposes the settings to the editor, and callBack writes them
 * back, recomputes the price step and reloads.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using App.CumulativeCharts;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.cash;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using DataProcessor = Charting.ChartActionProcessor;
// The window's value/screen conversion the profile measures its bars with (window.Scale).
using ChartScale = Charting.ICoordinateMapper;
// The chart's cluster history services (HistoryProvider, CashCalculator).
using TimeIntervalUtils = global::Charting.ClusterHistoryServices;

namespace Charting
{
	public partial class VolumeProfileRenderer : DockableChartElement, IQuoteListener, IChartRangeProvider
	{
		/// <summary>
		/// Source of the bars and quotes the profile is built from. An invalid value clears the
		/// profile but leaves the current source and its subscription in place. A different valid
		/// reference moves the quote subscription to it and recomputes pipsSize. Assigning the same
		/// reference again does nothing.
		/// </summary>
		public Charting3.ChartHost DataSource
		{
			get
			{
				return dataSource;
			}
			set
			{
				if (!Charting3.VolumeStatistics.IsValidForAggregation(value, true))
				{
					ClearData();
					return;
				}
				if (!ReferenceEquals(dataSource, value))
				{
					// Unsubscribe finds its provider through the dataSource field, so it has to
					// run before the field is replaced; Subscribe then works on the new source.
					Unsubscribe();
					dataSource = value;
					Subscribe();
					UpdatePipsSize();
				}
			}
		}
		/// <summary>
		/// Starts a background rebuild of the profile. An invalid source, a hidden renderer, a call
		/// made while callBack is applying properties, or a renderer that is not allowed to show a
		/// profile clears the data instead of loading. Date borders before 1970 return with the
		/// current data kept. Otherwise any running load is aborted first, IsLoading raises the
		/// state change, and the thread handed back by the pool host is kept so that CancelLoad can
		/// abort it.
		/// </summary>
		public void RequestLoad()
		{
			if (!Charting3.VolumeStatistics.IsValidForAggregation(dataSource, true) || !Visible || inCallback || !IsProfileAllowed)
			{
				ClearData();
				return;
			}
			if (!IsDateTimeBordersValid())
			{
				return;
			}
			try
			{
				// Any exception thrown while aborting the previous load is discarded, so that a
				// new load still starts.
				CancelLoad();
			}
			catch
			{
			}
			IsLoading = true;
			loadThread = AppHost.ThreadPoolHost.Run(new WaitCallback(LoadData));
		}
		/// <summary>
		/// Clears IsLoading first, which raises the state change if a load was running, and then
		/// aborts the loader. LoadData catches the resulting ThreadAbortException without logging
		/// it.
		/// </summary>
		public void CancelLoad()
		{
			IsLoading = false;
			if (loadThread != null)
			{
				loadThread.Abort();
				loadThread = null;
			}
		}
		public ChartWindow Window
		{
			get
			{
				return window;
			}
		}
		/// <summary>
		/// The setter only stores the mode. pipsSize follows it only when UpdatePipsSize runs,
		/// which callBack and the DataSource setter do.
		/// </summary>
		public PriceStepMode PriceStep
		{
			get
			{
				return priceStep;
			}
			set
			{
				if (priceStep == value)
				{
					return;
				}
				priceStep = value;
			}
		}
		/// <summary>
		/// In CashDataRange style the start comes from the range picked on the chart. Otherwise it
		/// is derived from calculatingPeriod in local time and converted to server time. For
		/// example, on a Wednesday (DayOfWeek 3) CurrentWeek goes back 2 days to Monday 00:00, and
		/// LastWeek goes back 3 + 6 = 9 days to the Monday before. Sunday counts as day 7, so the
		/// week starts on Monday. CustomRange returns startDate with no conversion, and an unlisted
		/// period converts startDate.
		/// </summary>
		public DateTime StartDate
		{
			get
			{
				if (calculatingStyle == ChartStyles.VolumeProfileCalculatingStyle.CashDataRange)
				{
					return customStartDate;
				}
				DateTime now = Charting.AppContext.Instance.GetSettings().ToLocalTime(Utils.ServerUtcTime, UserSession.Current.DCache);
				DateTime start = startDate;
				switch (calculatingPeriod)
				{
				case ChartStyles.DateTimePeriodType.Today:
					start = new DateTime(now.Year, now.Month, now.Day, 0, 0, 0);
					break;
				case ChartStyles.DateTimePeriodType.Yesterday:
					start = new DateTime(now.Year, now.Month, now.Day, 0, 0, 0);
					start = start.AddDays(-1.0);
					break;
				case ChartStyles.DateTimePeriodType.CurrentWeek:
					start = new DateTime(now.Year, now.Month, now.Day, 0, 0, 0);
					{
						int dayOfWeek = (int)start.DayOfWeek;
						if (dayOfWeek == 0)
						{
							dayOfWeek = 7;
						}
						start = start.AddDays(-dayOfWeek + 1);
					}
					break;
				case ChartStyles.DateTimePeriodType.LastWeek:
					start = new DateTime(now.Year, now.Month, now.Day, 0, 0, 0);
					{
						int dayOfWeek = (int)start.DayOfWeek;
						if (dayOfWeek == 0)
						{
							dayOfWeek = 7;
						}
						start = start.AddDays(-dayOfWeek - 6);
					}
					break;
				case ChartStyles.DateTimePeriodType.CurrentMonth:
					start = new DateTime(now.Year, now.Month, 1, 0, 0, 0);
					break;
				case ChartStyles.DateTimePeriodType.LastMonth:
					start = new DateTime(now.Year, now.Month, 1, 0, 0, 0);
					start = start.AddMonths(-1);
					break;
				case ChartStyles.DateTimePeriodType.CustomRange:
					return startDate;
				}
				return Charting.AppContext.Instance.GetSettings().ToServerTime(start, UserSession.Current.DCache, false);
			}
			set
			{
				if (calculatingStyle == ChartStyles.VolumeProfileCalculatingStyle.CashDataRange)
				{
					customStartDate = value;
					return;
				}
				startDate = value;
			}
		}
		/// <summary>
		/// Mirrors StartDate. Each period ends at 23:59:59 local time before conversion to server
		/// time. Today, CurrentWeek and CurrentMonth end today. Yesterday ends one day earlier.
		/// LastWeek subtracts the weekday number, so a Wednesday (3) gives the previous Sunday, and
		/// a Sunday (7) gives the Sunday a week back. LastMonth takes the 1st of this month at
		/// 23:59:59 minus one day, which is the last day of the previous month.
		/// </summary>
		public DateTime EndDate
		{
			get
			{
				if (calculatingStyle == ChartStyles.VolumeProfileCalculatingStyle.CashDataRange)
				{
					return customEndDate;
				}
				DateTime now = Charting.AppContext.Instance.GetSettings().ToLocalTime(Utils.ServerUtcTime, UserSession.Current.DCache);
				DateTime endOfDay = new DateTime(now.Year, now.Month, now.Day, 23, 59, 59);
				DateTime dateTime = endDate;
				switch (calculatingPeriod)
				{
				case ChartStyles.DateTimePeriodType.Today:
					dateTime = endOfDay;
					break;
				case ChartStyles.DateTimePeriodType.Yesterday:
					dateTime = endOfDay;
					dateTime = dateTime.AddDays(-1.0);
					break;
				case ChartStyles.DateTimePeriodType.CurrentWeek:
					dateTime = endOfDay;
					break;
				case ChartStyles.DateTimePeriodType.LastWeek:
					{
						dateTime = endOfDay;
						int dayOfWeek = (int)dateTime.DayOfWeek;
						if (dayOfWeek == 0)
						{
							dayOfWeek = 7;
						}
						dateTime = dateTime.AddDays(-dayOfWeek);
						break;
					}
				case ChartStyles.DateTimePeriodType.CurrentMonth:
					dateTime = endOfDay;
					break;
				case ChartStyles.DateTimePeriodType.LastMonth:
					dateTime = new DateTime(now.Year, now.Month, 1, 23, 59, 59);
					dateTime = dateTime.AddDays(-1.0);
					break;
				case ChartStyles.DateTimePeriodType.CustomRange:
					return endDate;
				}
				return Charting.AppContext.Instance.GetSettings().ToServerTime(dateTime, UserSession.Current.DCache, false);
			}
			set
			{
				if (calculatingStyle == ChartStyles.VolumeProfileCalculatingStyle.CashDataRange)
				{
					customEndDate = value;
					return;
				}
				endDate = value;
			}
		}
		/// <summary>
		/// Colour of the level with the largest absolute value. Setting it replaces two brushes: a
		/// solid one, and a copy with alpha 128 of 255 and the same RGB, used for the mark on that
		/// level in buy/sell mode. The getter returns Color.Empty until a brush exists.
		/// </summary>
		private Color MaxValueColor
		{
			get
			{
				if (maxValueBrush != null)
				{
					return maxValueBrush.Color;
				}
				return Color.Empty;
			}
			set
			{
				if (maxValueBrush != null)
				{
					maxValueBrush.Dispose();
				}
				maxValueBrush = new SolidBrush(value);
				if (maxValueHalfBrush != null)
				{
					maxValueHalfBrush.Dispose();
				}
				Color halfColor = Color.FromArgb(128, (int)value.R, (int)value.G, (int)value.B);
				maxValueHalfBrush = new SolidBrush(halfColor);
			}
		}
		/// <summary>
		/// Same pattern as MaxValueColor. The brush fills bars with a value of zero or more, and
		/// buy segments in buy/sell mode.
		/// </summary>
		private Color PositiveColor
		{
			get
			{
				if (positiveBrush != null)
				{
					return positiveBrush.Color;
				}
				return Color.Empty;
			}
			set
			{
				if (positiveBrush != null)
				{
					positiveBrush.Dispose();
				}
				positiveBrush = new SolidBrush(value);
			}
		}
		/// <summary>
		/// Brush for bars with a negative value, and for sell segments in buy/sell mode.
		/// </summary>
		private Color NegativeColor
		{
			get
			{
				if (negativeBrush != null)
				{
					return negativeBrush.Color;
				}
				return Color.Empty;
			}
			set
			{
				if (negativeBrush != null)
				{
					negativeBrush.Dispose();
				}
				negativeBrush = new SolidBrush(value);
			}
		}
		/// <summary>
		/// Brush for the bar labels and the totals line.
		/// </summary>
		public Color FontColor
		{
			get
			{
				if (fontBrush != null)
				{
					return fontBrush.Color;
				}
				return Color.Empty;
			}
			set
			{
				if (fontBrush != null)
				{
					fontBrush.Dispose();
				}
				fontBrush = new SolidBrush(value);
			}
		}
		/// <summary>
		/// When true, the level with the largest absolute value is drawn from the left of the
		/// drawing rectangle to the window's right edge instead of at its scaled width.
		/// </summary>
		protected bool UseCustomBars
		{
			get
			{
				return useCustomBars;
			}
			set
			{
				useCustomBars = value;
			}
		}
		/// <summary>
		/// True once the dictionary holds at least one price level, even before Draw has rebuilt
		/// the arrays from it.
		/// </summary>
		public virtual bool HasData
		{
			get
			{
				return volumeData.Count != 0;
			}
		}
		/// <summary>
		/// Raises the processor's state change only on a real change. LoadData sets it from the
		/// loader thread, so the notification can come from that thread.
		/// </summary>
		public bool IsLoading
		{
			get
			{
				return isLoading;
			}
			set
			{
				if (isLoading == value)
				{
					return;
				}
				isLoading = value;
				dataProcessor.RaiseStateChanged();
			}
		}
		protected virtual bool IsCustomVolumeProfileRenderer
		{
			get
			{
				return false;
			}
		}
		/// <summary>
		/// visibilityChanged keeps whether this assignment flipped the flag; AdditionalCallback
		/// reads it later to reset the date range. Hiding aborts any running load. Showing after
		/// being hidden asks the range renderer for its default range if none is set.
		/// </summary>
		public override bool Visible
		{
			get
			{
				return base.Visible;
			}
			set
			{
				visibilityChanged = (base.Visible != value);
				base.Visible = value;
				if (!value)
				{
					CancelLoad();
					return;
				}
				if (visibilityChanged)
				{
					dateRangeRenderer?.ApplyDefaultRangeIfUnset();
				}
			}
		}
		/// <summary>
		/// The indicator subclass and custom renderers always qualify; otherwise the chart's
		/// profile switch decides.
		/// </summary>
		private bool IsProfileAllowed
		{
			get
			{
				return this is VolumeProfileIndicator || IsCustomVolumeProfileRenderer || (chart != null && chart.VolumeProfileActive);
			}
		}
		/// <summary>
		/// Reads through dateRangeRenderer and its RangeSeries without a null check, so both must
		/// be set.
		/// </summary>
		public bool KeepRangeEnabled
		{
			get
			{
				return dateRangeRenderer.RangeSeries.KeepRange;
			}
		}
		/// <summary>
		/// Converts the first and last bar times (ticks) to server time and reports whether the
		/// profile range lies wholly after the last bar or wholly before the first. For bars from
		/// 10:00 to 16:00, a StartDate of 17:00 gives true. The first bar is taken as the earliest.
		/// No bars gives false.
		/// </summary>
		public bool HasOutOfRangeData
		{
			get
			{
				BarInfoList bars = chart?.CurrentSeries?.Bars;
				if (bars == null || bars.Count == 0)
				{
					return false;
				}
				DateTime firstTime = Charting.AppContext.Instance.GetSettings().ToServerTime(new DateTime(bars.First().Time), UserSession.Current.DCache, false);
				DateTime lastTime = Charting.AppContext.Instance.GetSettings().ToServerTime(new DateTime(bars.Last().Time), UserSession.Current.DCache, false);
				return StartDate > lastTime || EndDate < firstTime;
			}
		}
		public void SetDeafaultRange(ChartWindow ww, bool forceSet = false)
		{
			if (dateRangeRenderer != null && Visible)
			{
				dateRangeRenderer.SetDeafaultRange(ww, forceSet);
			}
		}
		/// <summary>
		/// volumeData must exist before ClearData, because ClearData locks on it and a lock on null
		/// throws. min/max start at the opposite extremes so that the first comparison replaces
		/// them. Visible = false runs before the range renderer is assigned, so only CancelLoad
		/// runs. ThemeChanged comes after the range renderer is stored, because it colours the
		/// renderer's range series.
		/// </summary>
		public VolumeProfileRenderer(AdvancedChartControl chart, CumulativeDateRange dateRangeRenderer, CashItemSettings cashItemSettings, ChartWindow ww, DataProcessor processor)
		{
			minValue = double.MaxValue;
			maxValue = double.MinValue;
			calculatingStyle = ChartStyles.VolumeProfileCalculatingStyle.CashDataRange;
			width = 20;
			labelVisibility = LabelVisibilityMode.Right;
			this.chart = chart;
			window = ww;
			dataProcessor = processor;
			Visible = false;
			startDate = (endDate = Utils.ServerUtcTime);
			volumeData = new Dictionary<double, Charting3.VolumeStatistics>();
			volumeMode = VolumeMode.volume;
			customAmount = 0.0;
			calculatingPeriod = ChartStyles.DateTimePeriodType.CustomRange;
			if (dateRangeRenderer != null)
			{
				this.dateRangeRenderer = dateRangeRenderer;
				this.dateRangeRenderer.RangeChanged += OnRangeChanged;
			}
			this.cashItemSettings = cashItemSettings;
			ClearData();
			minCoordY = float.MaxValue;
			maxCoordY = float.MinValue;
			filterActive = false;
			filterOperator = ComparingSymbols.Less;
			filterValue = 0.0;
			showTotals = false;
			ThemeChanged();
			Localize();
		}
		/// <summary>
		/// Unsubscribe still needs dataSource, so it runs before the field is cleared. The
		/// RangeChanged handler is detached so that the range renderer no longer calls into this
		/// object.
		/// </summary>
		public override void Dispose()
		{
			if (loadThread != null)
			{
				loadThread.Abort();
				loadThread = null;
			}
			Unsubscribe();
			ClearData();
			dataSource = null;
			if (dateRangeRenderer != null)
			{
				dateRangeRenderer.RangeChanged -= OnRangeChanged;
				dateRangeRenderer = null;
			}
			cashItemSettings = null;
			fontBrush?.Dispose();
			positiveBrush?.Dispose();
			negativeBrush?.Dispose();
			maxValueBrush?.Dispose();
			maxValueHalfBrush?.Dispose();
			base.Dispose();
		}
		/// <summary>
		/// Mouse input goes to the range renderer only while the profile is allowed and visible;
		/// false lets the event pass on to others. Move and up follow the same rule, and leave is
		/// always forwarded.
		/// </summary>
		public override bool ProcessMouseDown(ChartHitMouseEventArgs e)
		{
			return IsProfileAllowed && Visible && dateRangeRenderer != null && dateRangeRenderer.ProcessMouseDown(e);
		}
		public override bool ProcessMouseMove(ChartHitMouseEventArgs e)
		{
			return IsProfileAllowed && Visible && dateRangeRenderer != null && dateRangeRenderer.ProcessMouseMove(e);
		}
		public override bool ProcessMouseUp(ChartHitMouseEventArgs e)
		{
			return IsProfileAllowed && Visible && dateRangeRenderer != null && dateRangeRenderer.ProcessMouseUp(e);
		}
		public override void ProcessMouseLeave(EventArgs e)
		{
			if (dateRangeRenderer != null)
			{
				dateRangeRenderer.ProcessMouseLeave(e);
			}
		}
		/// <summary>
		/// advParams must be a DrawParams. In indicator colouring mode only the date-range overlay
		/// is drawn, not the bars. When new data has arrived, the arrays are rebuilt under the same
		/// lock the loader and the quote path use. The minValue and maxValue fields are passed as
		/// the price bounds that DrawBars clips against, and maxValueCache is passed as the width
		/// scale.
		/// </summary>
		public override void Draw(Graphics gr, ChartWindow window, ChartWindowManager windowsContainer, object advParams = null)
		{
			if (!chart.VolumeProfileActive || !Visible)
			{
				return;
			}
			DrawParams drawParams = (DrawParams)advParams;
			DrawMode drawMode = DrawMode.None;
			if (drawParams.Properties.ContainsKey(RenderKey.Coloring))
			{
				drawMode = drawParams.Properties[RenderKey.Coloring];
			}
			if (drawMode == DrawMode.Volume_Profile_Indicator && dateRangeRenderer != null)
			{
				dateRangeRenderer.Draw(gr, window, windowsContainer, advParams);
				return;
			}
			int count = volumeData.Count;
			if (volumeData.Count == 0)
			{
				return;
			}
			if (dataDirty)
			{
				lock (volumeData)
				{
					CacheData(drawParams.Instrument);
					dataDirty = false;
				}
			}
			Rectangle clientRectangle = window.ClientRectangle;
			gr.SetClip(clientRectangle);
			DrawBars(gr, window, clientRectangle, prices, values, count, maxValueCache, drawParams.Instrument, minValue, maxValue);
			gr.ResetClip();
		}
		/// <summary>
		/// Draws one bar per cached level. The largest bar width is width percent of the rectangle:
		/// 20 percent of 400 px is 80 px. A level's width is |value| times 80 divided by the
		/// largest absolute value, so -30 against a maximum of 60 gives 40 px. If count exceeds the
		/// array lengths, nothing is drawn for this frame. Bars are right-aligned when docked
		/// Right. total adds every level's formatted volume, including levels later skipped as
		/// off-screen or filtered out.
		/// </summary>
		protected void DrawBars(Graphics gr, ChartWindow window, Rectangle rect, double[] prices, double[] values, int count, double maxValue, Trading.Orders.IInstrument instrument, double min, double max)
		{
			if (count > prices.Length || count > values.Length || (volumeMode == VolumeMode.trades_B_S && (count > buyValues.Length || count > sellValues.Length)))
			{
				return;
			}
			float maxBarWidth = (float)((double)rect.Width * (double)width / 100.0);
			double rectTop = (double)rect.Top;
			double rectBottom = (double)rect.Bottom;
			double minScreenY = window.Scale.PriceToValue(TransformValue(min));
			double maxScreenY = window.Scale.PriceToValue(TransformValue(max));
			// Clipping to the loaded price bounds only applies when a custom step differs from the
			// instrument's minimum tick.
			bool clipToRange = priceStep == PriceStepMode.Custom && instrument != null && pipsSize != (double)instrument.MinimumPipsSize(false);
			double barTop;
			double barBottom;
			RectangleF barRect = RectangleF.Empty;
			RectangleF sellRect = RectangleF.Empty;
			RectangleF buyRect = RectangleF.Empty;
			float barHeight = (float)GetBarScreenHeight(window.Scale);
			float halfBarHeight = barHeight / 2f;
			double scale = (double)maxBarWidth / maxValue;
			int closestToBottomPanelCoordY = 0;
			double total = 0.0;
			for (int i = 0; i < count; i++)
			{
				double price = prices[i];
				double value = values[i];
				bool isMaxValue = maxValue == Math.Abs(value);
				int barWidth = (UseCustomBars && isMaxValue) ? (window.ClientRectangle.Width - rect.Left) : ((int)(Math.Abs(value) * scale));
				float barX = (float)rect.X;
				if (Docking == DockStyle.Right && !(UseCustomBars && isMaxValue))
				{
					barX = (float)(rect.Right - barWidth);
				}
				double volume;
				ChartSeries2.FormatVolumeWithValue(value, out volume, volumeMode, instrument);
				total += volume;
				Brush brush;
				// On the percent and the logarithmic scale a row's edges are taken at its own price
				// (a step's height changes along the logarithmic scale).
				if (cashItemSettings.ScaleType == DataMode.Spread || cashItemSettings.ScaleType == DataMode.Yield)
				{
					// Each row gets its own edges here from GetBarScreenBounds. With the plot flag
					// set, the lower edge value becomes the rectangle's Y.
					GetBarScreenBounds(window, price, out barTop, out barBottom);
					// Here a bar is drawn only if both of its edges fall inside the window.
					if (!(rectTop <= barTop) || !(barBottom <= rectBottom))
					{
						continue;
					}
					float height = (float)Math.Abs(barBottom - barTop);
					float halfHeight = height / 2f;
					float centerY = (float)window.Scale.PriceToValue(TransformValue(price));
					// Custom renderers also skip a row whose centred height would cross the window
					// edge.
					if (IsCustomVolumeProfileRenderer && (centerY - halfHeight < rectTop || centerY + halfHeight > rectBottom))
					{
						continue;
					}
					if (clipToRange)
					{
						// ClipBar takes the cap for the bar's bottom first and the floor for its
						// top second, so minScreenY and maxScreenY go in that order.
						ClipBar(ref barTop, ref height, minScreenY, maxScreenY);
					}
					if (window.IsPlotEnabled)
					{
						barRect = new RectangleF(barX, (float)barBottom, (float)barWidth, height);
					}
					else
					{
						barRect = new RectangleF(barX, (float)barTop, (float)barWidth, height);
					}
				}
				else
				{
					// On a linear scale every row has the same height, centred on its price.
					float centerY = (float)window.Scale.PriceToValue(TransformValue(price));
					barTop = centerY - halfBarHeight;
					// As above, a bar is drawn only if both of its edges fall inside the window.
					if ((IsCustomVolumeProfileRenderer && (centerY - halfBarHeight < rectTop || centerY + halfBarHeight > rectBottom)) || !(rectTop <= barTop && barTop + (double)barHeight <= rectBottom))
					{
						continue;
					}
					float height = barHeight;
					if (clipToRange)
					{
						ClipBar(ref barTop, ref height, minScreenY, maxScreenY);
					}
					barRect = new RectangleF(barX, (float)barTop, (float)barWidth, height);
				}
				// The tracked extent is updated before the filter check, so filtered-out rows
				// still count toward it.
				if (barRect.Y < minCoordY)
				{
					minCoordY = barRect.Y;
				}
				if (barRect.Bottom > maxCoordY)
				{
					maxCoordY = barRect.Bottom;
				}
				// In ticks mode the filter compares the absolute value. The lot size is -1 when
				// the chart has no instrument. A row that fails the filter is neither filled nor
				// labelled.
				if (filterActive)
				{
					double filteredValue = (volumeMode == VolumeMode.ticks) ? Math.Abs(value) : value;
					int lotSize = (chart != null && chart.CurrentInstrument != null) ? chart.CurrentInstrument.LotSize : (-1);
					if (!Utils.IsValueIsDesiredByComparingSymbols(filteredValue, filterValue, filterOperator, lotSize))
					{
						continue;
					}
				}
				if (isMaxValue)
				{
					brush = maxValueBrush;
				}
				else
				{
					// Zero counts as positive.
					brush = ((!(value >= 0.0)) ? negativeBrush : positiveBrush);
				}
				if (volumeMode != VolumeMode.trades_B_S)
				{
					gr.FillRectangle(brush, barRect);
				}
				else
				{
					// In buy/sell mode the sell part starts at the bar's X and the buy part
					// follows it, with the same scale. With buy 30, sell 20, a largest value of 50
					// and 80 px, the scale is 1.6, so sell takes 32 px and buy 48 px.
					int buyWidth = (int)(Math.Abs(buyValues[i]) * scale);
					int sellWidth = (int)(Math.Abs(sellValues[i]) * scale);
					buyRect = new RectangleF(barRect.X + (float)sellWidth, barRect.Y, (float)buyWidth, barRect.Height);
					sellRect = new RectangleF(barRect.X, barRect.Y, (float)sellWidth, barRect.Height);
					gr.FillRectangle(positiveBrush, buyRect);
					gr.FillRectangle(negativeBrush, sellRect);
					if (isMaxValue)
					{
						// The mark on the largest level is 2 px tall when the rounded bar height
						// is even and 3 px when it is odd, so it centres evenly. For a bar 9 px
						// tall it is 3 px, placed 3 px down. It is capped at the bar's height.
						float markHeight = (Math.Round(barRect.Height) % 2.0 == 0.0) ? 2f : 3f;
						if (markHeight > barRect.Height)
						{
							markHeight = barRect.Height;
						}
						float markY = barRect.Y + (barRect.Height - markHeight) / 2f;
						RectangleF markRect = new RectangleF(barRect.X, markY, barRect.Width, markHeight);
						gr.FillRectangle(maxValueHalfBrush, markRect);
					}
				}
				if (volumeMode != VolumeMode.trades_B_S)
				{
					DrawBarLabel(gr, barRect, value, instrument, ref closestToBottomPanelCoordY);
					continue;
				}
				// Each segment gets its own label, and both push the bottom reference used by the
				// totals line.
				DrawBarLabel(gr, buyRect, buyValues[i], instrument, ref closestToBottomPanelCoordY);
				DrawBarLabel(gr, sellRect, sellValues[i], instrument, ref closestToBottomPanelCoordY);
			}
			if (showTotals)
			{
				// For average modes the sum is divided by the number of cached levels, giving a
				// mean of the per-level averages.
				if (volumeMode == VolumeMode.averageSizeBuy || volumeMode == VolumeMode.averageSizeSell || volumeMode == VolumeMode.averageSize)
				{
					total /= (double)prices.Count();
				}
				string text = "Total: " + AccountMetrics.FormatMoney(instrument, total, Charting.AppContext.Instance.GetSettings().GetCurrencyCode(), global::com.TalnoNor.Trading.cache.ProductType.General);
				// The text goes at the left of the last bar rectangle computed, or right-aligned
				// to the drawing rectangle when docked right, one pixel below the lowest bar
				// bottom seen by the labels.
				int textX = (int)barRect.Left;
				if (Docking == DockStyle.Right)
				{
					textX = rect.Right - (int)gr.MeasureString(text, font).Width;
				}
				gr.DrawString(text, font, fontBrush, (float)textX, (float)(closestToBottomPanelCoordY + 1));
			}
		}
		/// <summary>
		/// Also widens the tracked vertical extent, because in buy/sell mode the segment rectangles
		/// come through here. A label is drawn only if it fits with 12 px of width and 2 px of
		/// height to spare. A 60 x 14 bar with 40 x 12 text fails on height, since 14 - 2 is not
		/// greater than 12. The text is inset 5 px on each side. The bottom reference is updated
		/// even when no label is drawn.
		/// </summary>
		private void DrawBarLabel(Graphics gr, RectangleF barRect, double value, Trading.Orders.IInstrument instrument, ref int closestToBottomPanelCoordY)
		{
			if (barRect.Y < minCoordY)
			{
				minCoordY = barRect.Y;
			}
			if (barRect.Bottom > maxCoordY)
			{
				maxCoordY = barRect.Bottom;
			}
			double volume;
			string text = ChartSeries2.FormatVolumeWithValue(value, out volume, volumeMode, instrument);
			SizeF textSize = gr.MeasureString(text, font);
			if (labelVisibility != LabelVisibilityMode.None && barRect.Width - 12f > textSize.Width && barRect.Height - 2f > textSize.Height)
			{
				barRect.X += (float)5;
				barRect.Width -= (float)10;
				StringFormat format = (labelVisibility == LabelVisibilityMode.Left) ? global::Localization.TextFormats.LeftCenter : global::Localization.TextFormats.RightCenter;
				gr.DrawString(text, font, fontBrush, barRect, format);
			}
			closestToBottomPanelCoordY = ((barRect.Bottom > (float)closestToBottomPanelCoordY) ? ((int)barRect.Bottom) : closestToBottomPanelCoordY);
		}
		/// <summary>
		/// Truncates the results to whole pixels. With y 100, height 20 and max 110, the height
		/// becomes 10. With y 90, height 20 and min 95, the height becomes 20 - 5 = 15 and y
		/// becomes 95.
		/// </summary>
		private void ClipBar(ref double y, ref float height, double max, double min)
		{
			if (y + (double)height > max)
			{
				height = (float)(int)(max - y);
			}
			if (y < min)
			{
				height = (float)(int)((double)height - (min - y));
				y = (int)min;
			}
		}
		/// <summary>
		/// Screen edges of the row centred at a price: one half step above and one half step below,
		/// each mapped through the active scale. Rows taller than 2 px are pulled in by 1 px on
		/// each side to leave a gap between neighbours, in the direction the plot flag sets. With
		/// the flag off, 200 and 210 become 201 and 209. A row under 1 px is widened to exactly 1
		/// px.
		/// </summary>
		public void GetBarScreenBounds(ChartWindow window, double baseDataPoint, out double scrY1, out double scrY2)
		{
			ChartScale scale = window.Scale;
			bool plotEnabled = window.IsPlotEnabled;
			scrY1 = scale.PriceToValue(TransformValue(baseDataPoint + pipsSize / 2.0));
			scrY2 = scale.PriceToValue(TransformValue(baseDataPoint - pipsSize / 2.0));
			if (Math.Abs(scrY2 - scrY1) > 2.0)
			{
				if (plotEnabled)
				{
					scrY1 -= 1.0;
					scrY2 += 1.0;
				}
				else
				{
					scrY1 += 1.0;
					scrY2 -= 1.0;
				}
			}
			if (!(Math.Abs(scrY2 - scrY1) < 1.0))
			{
				return;
			}
			if (plotEnabled)
			{
				scrY2 = scrY1 - 1.0;
			}
			else
			{
				scrY2 = scrY1 + 1.0;
			}
		}
		/// <summary>
		/// Uniform row height: the screen distance between one and two steps from zero, minus a 2
		/// px gap, and at least 1. If one step maps to 500 and two steps to 490, the result is |490
		/// - 500| - 2 = 8. DrawBars uses it only for the linear scale.
		/// </summary>
		public double GetBarScreenHeight(ChartScale pc)
		{
			double stepY = pc.PriceToValue(TransformValue(pipsSize));
			double height = Math.Abs(Math.Abs(pc.PriceToValue(TransformValue(pipsSize + pipsSize))) - Math.Abs(stepY)) - 2.0;
			if (height < 1.0)
			{
				height = 1.0;
			}
			return height;
		}
		/// <summary>
		/// Puts a price into the active axis space before PriceToValue: the log scale for Yield,
		/// the relative scale for Spread, and otherwise unchanged.
		/// </summary>
		public double TransformValue(double absDataY)
		{
			switch (cashItemSettings.ScaleType)
			{
			case DataMode.Yield:
				return cashItemSettings.LogScale.ToScale(absDataY);
			case DataMode.Spread:
				return cashItemSettings.RelativeScale.ToScale(absDataY);
			default:
				return absDataY;
			}
		}
		/// <summary>
		/// The range renderer supplies the cursor only when the profile is drawn from a range
		/// picked on the chart.
		/// </summary>
		internal override Cursor GetCursor(ChartHitMouseEventArgs e)
		{
			if (IsProfileAllowed && Visible && dateRangeRenderer != null && calculatingStyle == ChartStyles.VolumeProfileCalculatingStyle.CashDataRange)
			{
				return dateRangeRenderer.GetCursor(e);
			}
			return base.GetCursor(e);
		}
		/// <summary>
		/// Tooltips come from the range renderer only for a hit while the renderer is visible.
		/// </summary>
		internal override ChartTooltip GetTooltip(ChartHitMouseEventArgs e)
		{
			if (e == null || !e.IsHit || !Visible)
			{
				return base.GetTooltip(e);
			}
			if (Visible && dateRangeRenderer != null)
			{
				return dateRangeRenderer.GetTooltip(e);
			}
			return base.GetTooltip(e);
		}
		/// <summary>
		/// The arrays are replaced outside the lock, but Draw returns before touching them while
		/// the dictionary is empty.
		/// </summary>
		protected virtual void ClearData()
		{
			prices = new double[0];
			values = new double[0];
			buyValues = new double[0];
			sellValues = new double[0];
			lock (volumeData)
			{
				volumeData.Clear();
			}
		}
		/// <summary>
		/// Must run under the volumeData lock, as Draw does. Copies the dictionary into
		/// index-aligned arrays in enumeration order, not sorted by price. Arrays are resized only
		/// when the level count changes. maxValueCache becomes the largest absolute value, which
		/// scales the bar widths. The tracked extent is reset so that the next DrawBars measures it
		/// afresh.
		/// </summary>
		protected virtual void CacheData(Trading.Orders.IInstrument instr)
		{
			double maxAbsValue = double.MinValue;
			int count = volumeData.Count;
			// Arrays are resized only when their length differs from the level count. Buy and sell arrays are sized
			// only in buy/sell mode, which is the only mode that reads them.
			if (prices.Length != count)
			{
				Array.Resize(ref prices, count);
				Array.Resize(ref values, count);
			}
			if (volumeMode == VolumeMode.trades_B_S && (buyValues.Length != count || sellValues.Length != count))
			{
				Array.Resize(ref buyValues, count);
				Array.Resize(ref sellValues, count);
			}
			int index = 0;
			foreach (KeyValuePair<double, Charting3.VolumeStatistics> item in volumeData)
			{
				prices[index] = item.Key;
				double value = 0.0;
				if (volumeMode != VolumeMode.trades_B_S)
				{
					value = GetVolumeValue(item.Value, instr, volumeMode, customAmount);
				}
				else
				{
					// The combined value is the buy part plus the sell part, so the segments
					// together fill the bar's scaled width.
					double buyValue = GetVolumeValue(item.Value, instr, VolumeMode.buyVolume, customAmount);
					double sellValue = GetVolumeValue(item.Value, instr, VolumeMode.sellVolume, customAmount);
					buyValues[index] = buyValue;
					sellValues[index] = sellValue;
					value = buyValue + sellValue;
				}
				values[index] = value;
				maxAbsValue = Math.Max(Math.Abs(value), maxAbsValue);
				index++;
			}
			maxValueCache = maxAbsValue;
			minCoordY = float.MaxValue;
			maxCoordY = float.MinValue;
		}
		/// <summary>
		/// Selects the statistic a mode shows. ticks and trades both read the trade count, and
		/// customVolumeAverage reads the average size. The custom modes convert customAmount
		/// through ConvertLotsValue before querying. Any mode not listed, trades_B_S included,
		/// yields 0, which is why CacheData asks for buy and sell separately in that mode.
		/// </summary>
		public static double GetVolumeValue(Charting3.VolumeStatistics info, Trading.Orders.IInstrument instr, VolumeMode volumeMode, double customAmount)
		{
			switch (volumeMode)
			{
			case VolumeMode.volume:
				return info.TotalVolume;
			case VolumeMode.buyVolume:
				return info.BuyVolume;
			case VolumeMode.sellVolume:
				return info.SellVolume;
			case VolumeMode.ticks:
				return info.TradeCount;
			case VolumeMode.averageSize:
				return info.AverageSize;
			case VolumeMode.averageSizeBuy:
				return info.AverageBuySize;
			case VolumeMode.averageSizeSell:
				return info.AverageSellSize;
			case VolumeMode.customVolume:
				return info.GetCustomVolume(ChartDrawingUtils.ConvertLotsValue(instr, customAmount, false));
			case VolumeMode.customVolumeBuy:
				return info.GetCustomBuyVolume(ChartDrawingUtils.ConvertLotsValue(instr, customAmount, false));
			case VolumeMode.customVolumeSell:
				return info.GetCustomSellVolume(ChartDrawingUtils.ConvertLotsValue(instr, customAmount, false));
			case VolumeMode.trades:
				return info.TradeCount;
			case VolumeMode.customVolumeAverage:
				return info.AverageSize;
			default:
				return 0.0;
			}
		}
		/// <summary>
		/// Returns null when there is no source, no quotes, no vendor catalog, or no history
		/// collection for that catalog.
		/// </summary>
		protected TimeIntervalUtils.HistoryProvider GetDataProvider()
		{
			if (dataSource == null || dataSource.Quotes == null)
			{
				return null;
			}
			TradeHistory.DataCache2 dataCache = dataSource.Quotes.GetVendorCatalog();
			if (dataCache == null || HistoryCollection.Of(dataCache) == null)
			{
				return null;
			}
			return HistoryCollection.Of(dataCache).GetProvider();
		}
		/// <summary>
		/// Runs on the pool thread started by RequestLoad. It first asks the provider to load
		/// history for the range, then, under the lock, swaps in a dictionary built from the
		/// source's bars between StartDate and EndDate at pipsSize granularity. That build also
		/// writes the minValue and maxValue price bounds. An abort is swallowed, leaving IsLoading
		/// as CancelLoad set it. Other errors are logged and end the loading state.
		/// </summary>
		protected virtual void LoadData(object obj)
		{
			try
			{
				ClearData();
				if (dataSource == null)
				{
					return;
				}
				TimeIntervalUtils.HistoryProvider provider = GetDataProvider();
				if (provider != null)
				{
					provider.Load(DataSource, chart.CurrentAccount, StartDate.Ticks, EndDate.Ticks, null, false);
				}
				lock (volumeData)
				{
					ClearData();
					volumeData = Charting3.VolumeStatistics.BuildProfileWithRange((Charting3.IBarCollection)DataSource, StartDate, EndDate, pipsSize, out minValue, out maxValue);
					dataDirty = true;
				}
				loadThread = null;
				IsLoading = false;
			}
			catch (ThreadAbortException)
			{
			}
			catch (Exception error)
			{
				Utils.LogException(error);
				IsLoading = false;
			}
		}
		/// <summary>
		/// Registers this object as the quote listener for the current source, which makes the
		/// provider call newQuote.
		/// </summary>
		private void Subscribe()
		{
			TimeIntervalUtils.HistoryProvider provider = GetDataProvider();
			if (provider != null)
			{
				provider.Subscribe(this, dataSource);
			}
		}
		private void Unsubscribe()
		{
			TimeIntervalUtils.HistoryProvider provider = GetDataProvider();
			if (provider != null)
			{
				provider.Unsubscribe(this, dataSource);
			}
		}
		/// <summary>
		/// Quote callback from the provider. Errors are logged and not passed back to the caller.
		/// </summary>
		public void newQuote(QuoteMessage message)
		{
			try
			{
				UpdateProfile(message);
			}
			catch (Exception error)
			{
				Utils.LogException(error);
			}
		}
		/// <summary>
		/// Only Quote3Message quotes with a time inside the inclusive range count. The price is
		/// rounded with pipsSize in Nearest mode, the same granularity LoadData builds with. A new
		/// level gets fresh statistics, and marking the data dirty makes the next Draw rebuild the
		/// arrays.
		/// </summary>
		protected virtual void UpdateProfile(QuoteMessage message)
		{
			Quote3Message quote3Message = message as Quote3Message;
			if (quote3Message == null)
			{
				return;
			}
			if (!(StartDate <= message.cTime) || !(message.cTime <= EndDate))
			{
				return;
			}
			double key = Charting3.VolumeStatistics.RoundPrice(quote3Message.Price, pipsSize, Charting3.VolumeStatistics.RoundingMode.Nearest, null);
			lock (volumeData)
			{
				if (!volumeData.TryGetValue(key, out var statistics))
				{
					volumeData[key] = (statistics = new Charting3.VolumeStatistics());
				}
				statistics.AddQuote(quote3Message);
				dataDirty = true;
			}
		}
		/// <summary>
		/// The instrument is looked up by its description only when the source has quotes with a
		/// vendor catalog; otherwise the result is null.
		/// </summary>
		protected Trading.Orders.IInstrument GetInstrument()
		{
			Trading.Orders.IInstrument result = null;
			if (DataSource != null)
			{
				TradeHistory.QuoteCache subscription = DataSource.Quotes;
				if (((subscription != null) ? subscription.GetVendorCatalog() : null) != null)
				{
					result = UserSession.Current.GetInstrumentCache().FindInstrument(DataSource.InstrumentDescription);
				}
			}
			return result;
		}
		/// <summary>
		/// The range renderer passes DateTime binary values as doubles. Switching the period to
		/// CustomRange stops StartDate and EndDate from deriving the range from today. The setters
		/// route the dates by style, so in CashDataRange style they land in the custom fields.
		/// </summary>
		private void OnRangeChanged(double from, double to)
		{
			calculatingPeriod = ChartStyles.DateTimePeriodType.CustomRange;
			StartDate = DateTime.FromBinary((long)from);
			EndDate = DateTime.FromBinary((long)to);
			RequestLoad();
		}
		/// <summary>
		/// Builds the editor items. The key prefix is the docking name, so left, right and fill
		/// profiles keep separate keys, and items are shown only for the docking the chart's
		/// profile uses. When ShowProperties is false, the Visible item goes into the hidden group.
		/// SortIndex orders the items, and DependentNames with CompareValue tie other items' state
		/// to a controlling item's value. Combo values are stored as ints and cast back to their
		/// enums in callBack.
		/// </summary>
		public override System.Collections.ArrayList Properties
		{
			get
			{
				System.Collections.ArrayList arrayList = base.Properties;
				string group = null;
				string separatorGroup = null;
				string prefix = null;
				bool visible = true;
				GetPropertiesSettings(ref group, ref separatorGroup, ref prefix, ref visible);
				ChartStyles.PropertyItem item = new ChartStyles.PropertyItem(prefix + "VolumeProfile.Visible", Visible, 4, ShowProperties ? group : "property.hidden");
				item.IsVisible = visible;
				item.SortIndex = 0;
				item.ParentGroup = separatorGroup;
				item.CompareValue = (int)Docking;
				item.DependentNames.AddRange(AssignedPropertyForVisible(prefix));
				arrayList.Add(item);
				item = new ChartStyles.PropertyItem(prefix + "VolumeProfile.Filter.Active", filterActive, 4, group);
				item.IsVisible = visible;
				item.Enabled = Visible;
				item.SortIndex = 1;
				item.ParentGroup = separatorGroup;
				item.DependentNames = new System.Collections.Generic.List<string>
				{
					prefix + "VolumeProfile.Filter.Operator",
					prefix + "VolumeProfile.Filter.Value"
				};
				item.DependencyKind = ChartStyles.PropertyEditorKind.Visible;
				arrayList.Add(item);
				item = new ChartStyles.PropertyItem(prefix + "VolumeProfile.Filter.Operator", (int)filterOperator, 185, group);
				item.IsVisible = (visible && filterActive);
				item.SortIndex = 2;
				item.ParentGroup = separatorGroup;
				item.ComboMode = 0;
				item.Items = new object[]
				{
					new Utils.ComboItem("=", 4),
					new Utils.ComboItem(">", 2),
					new Utils.ComboItem(">=", 3),
					new Utils.ComboItem("<", 0),
					new Utils.ComboItem("<=", 1)
				};
				arrayList.Add(item);
				item = new ChartStyles.PropertyItem(prefix + "VolumeProfile.Filter.Value", filterValue, 1, group);
				item.IsVisible = (visible && filterActive);
				item.SortIndex = 3;
				item.ParentGroup = separatorGroup;
				item.MinValue = 0.0;
				item.Increment = 1.0;
				item.DecimalPlaces = 0;
				item.MaxValue = 1E+18;
				arrayList.Add(item);
				item = new ChartStyles.PropertyItem(prefix + "VolumeProfile.ResultType", (int)volumeMode, 185, group);
				item.IsVisible = visible;
				item.Enabled = Visible;
				item.SortIndex = 5;
				item.ParentGroup = separatorGroup;
				item.ComboMode = 0;
				item.DependencyKind = ChartStyles.PropertyEditorKind.Hidden;
				item.DependentNames = new System.Collections.Generic.List<string>
				{
					prefix + "VolumeProfile.CustomAmount",
					prefix + "VolumeProfile.ShowTotals"
				};
				item.Items = new object[]
				{
					new Utils.ComboItem(Localization2.Translate("property.VolumeMode.Delta"), 0),
					new Utils.ComboItem(Localization2.Translate("property.VolumeMode.TotalVolume"), 2),
					new Utils.ComboItem(Localization2.Translate("property.VolumeMode.BuyVolume"), 3),
					new Utils.ComboItem(Localization2.Translate("property.VolumeMode.SellVolume"), 4),
					new Utils.ComboItem(Localization2.Translate("property.VolumeMode.AvgTotalSize"), 5),
					new Utils.ComboItem(Localization2.Translate("property.VolumeMode.AvgBuySize"), 6),
					new Utils.ComboItem(Localization2.Translate("property.VolumeMode.AvgSellSize"), 7),
					new Utils.ComboItem(Localization2.Translate("property.VolumeMode.CustomVolumeTrades"), 8),
					new Utils.ComboItem(Localization2.Translate("property.VolumeMode.CustomBuyVolumeTrades"), 9),
					new Utils.ComboItem(Localization2.Translate("property.VolumeMode.CustomSellVolumeTrades"), 10),
					new Utils.ComboItem(Localization2.Translate("property.VolumeMode.Trades"), 11),
					new Utils.ComboItem(Localization2.Translate("property.VolumeMode.BuySell"), 19)
				};
				arrayList.Add(item);
				// Modes in which ShowTotals is enabled. callBack turns totals off when the item
				// comes back disabled.
				int[] totalsModes = new int[]
				{
					0,
					2,
					3,
					5,
					6,
					7,
					11,
					4,
					19
				};
				item = new ChartStyles.PropertyItem(prefix + "VolumeProfile.ShowTotals", showTotals, 4, group);
				item.IsVisible = visible;
				item.Enabled = (Visible && totalsModes.Contains((int)volumeMode));
				item.SortIndex = 7;
				item.CompareValue = totalsModes;
				item.ParentGroup = separatorGroup;
				arrayList.Add(item);
				// Defaults used when there is no chart; otherwise the current instrument sets the
				// precision and the increment.
				int decimalsCount = 2;
				double minimalNonZeroAmountFraction = 0.01;
				if (chart != null)
				{
					ChartDrawingUtils.GetPrecisionAndIncrement(chart.CurrentInstrument, out decimalsCount, out minimalNonZeroAmountFraction, global::com.TalnoNor.Trading.cache.ProductType.General);
				}
				item = new ChartStyles.PropertyItem(prefix + "VolumeProfile.CustomAmount", customAmount, 1, group);
				item.IsVisible = visible;
				item.SortIndex = 6;
				item.ParentGroup = separatorGroup;
				item.CompareValue = new int[]
				{
					8,
					9,
					10
				};
				item.Enabled = (volumeMode == VolumeMode.customVolume || volumeMode == VolumeMode.customVolumeBuy || volumeMode == VolumeMode.customVolumeSell);
				item.MinValue = 0.0;
				item.DecimalPlaces = decimalsCount;
				item.Increment = minimalNonZeroAmountFraction;
				arrayList.Add(item);
				item = new ChartStyles.PropertyItem(prefix + "VolumeProfile.PriceStep", (int)priceStep, 185, group);
				item.IsVisible = visible;
				item.Enabled = Visible;
				item.SortIndex = 12;
				item.ParentGroup = separatorGroup;
				item.ComboMode = 0;
				item.DependencyKind = ChartStyles.PropertyEditorKind.Hidden;
				item.DependentNames = new System.Collections.Generic.List<string>
				{
					prefix + "VolumeProfile.CustomStep"
				};
				item.Items = new object[]
				{
					new Utils.ComboItem(Localization2.Translate("property.VolumeProfile.PriceStep.MinTick"), 0),
					new Utils.ComboItem(Localization2.Translate("property.VolumeProfile.PriceStep.Custom"), 1)
				};
				arrayList.Add(item);
				Trading.Orders.IInstrument instrument = GetInstrument();
				// A custom step of 0 is shown as the instrument's minimum tick, which is also the
				// smallest step the editor accepts when an instrument exists.
				double step = customStep;
				if (customStep == 0.0 && instrument != null)
				{
					step = (double)instrument.MinimumPipsSize(false);
				}
				item = new ChartStyles.PropertyItem(prefix + "VolumeProfile.CustomStep", step, 1, group);
				item.IsVisible = visible;
				item.Enabled = Visible;
				item.SortIndex = 13;
				item.ParentGroup = separatorGroup;
				GetInstrument();
				item.MinValue = 1E-05;
				item.DecimalPlaces = 5;
				item.MaxValue = 999999999.0;
				item.Enabled = (priceStep == PriceStepMode.Custom);
				item.CompareValue = 1;
				if (instrument != null)
				{
					double minStep;
					item.MinValue = minStep = (double)instrument.MinimumPipsSize(false);
					item.Increment = minStep;
				}
				arrayList.Add(item);
				item = new ChartStyles.PropertyItem(prefix + "VolumeProfile.HistogramColor.Positive", PositiveColor.ToArgb(), 2, group);
				item.IsVisible = visible;
				item.Enabled = Visible;
				item.SortIndex = 14;
				item.ParentGroup = separatorGroup;
				arrayList.Add(item);
				item = new ChartStyles.PropertyItem(prefix + "VolumeProfile.HistogramColor.Negative", NegativeColor.ToArgb(), 2, group);
				item.IsVisible = visible;
				item.Enabled = Visible;
				item.SortIndex = 15;
				item.ParentGroup = separatorGroup;
				arrayList.Add(item);
				item = new ChartStyles.PropertyItem(prefix + "VolumeProfile.HistogramColor.MaxValue", MaxValueColor.ToArgb(), 2, group);
				item.IsVisible = visible;
				item.Enabled = Visible;
				item.SortIndex = 16;
				item.ParentGroup = separatorGroup;
				arrayList.Add(item);
				item = new ChartStyles.PropertyItem(prefix + "VolumeProfile.LabelVisibility", (int)labelVisibility, 185, group);
				item.IsVisible = visible;
				item.Enabled = Visible;
				item.SortIndex = 20;
				item.ParentGroup = separatorGroup;
				item.ComboMode = 0;
				item.Items = new object[]
				{
					new Utils.ComboItem(Localization2.Translate("property.LabelVisibility.None"), 0),
					new Utils.ComboItem(Localization2.Translate("property.LabelVisibility.Left"), 1),
					new Utils.ComboItem(Localization2.Translate("property.LabelVisibility.Right"), 2)
				};
				arrayList.Add(item);
				arrayList.AddRange(AdditionalProperties(prefix, separatorGroup, group, visible));
				return arrayList;
			}
		}
		/// <summary>
		/// Items a subclass can replace. Width is a percentage from 0 to 100. The range series' own
		/// items are appended, with its KeepRange item enabled only in CashDataRange style. The
		/// period combo is enabled only in FromPeriod style. The date pair shows the raw startDate
		/// and endDate and is enabled only for the Custom period (value 6, matching CompareValue)
		/// in that style.
		/// </summary>
		protected virtual System.Collections.ArrayList AdditionalProperties(string prefix, string separatorGroup, string group, bool visible)
		{
			System.Collections.ArrayList result = new System.Collections.ArrayList();
			ChartStyles.PropertyItem item = new ChartStyles.PropertyItem(prefix + "VolumeProfile.Width", width, 0, group);
			item.IsVisible = visible;
			item.Enabled = Visible;
			item.SortIndex = 4;
			item.ParentGroup = separatorGroup;
			item.MinValue = 0.0;
			item.Increment = 1.0;
			item.MaxValue = 100.0;
			result.Add(item);
			item = new ChartStyles.PropertyItem(prefix + "VolumeProfile.CalculatingStyle", (int)calculatingStyle, 185, group);
			item.IsVisible = visible;
			item.Enabled = Visible;
			item.SortIndex = 7;
			item.ParentGroup = separatorGroup;
			item.ComboMode = 0;
			item.DependencyKind = ChartStyles.PropertyEditorKind.Hidden;
			item.DependentNames = new System.Collections.Generic.List<string>
			{
				prefix + "VolumeProfile.CalculatingPeriod",
				dateRangeRenderer?.RangeSeries?.PropertyPrefix + ".KeepRange"
			};
			item.Items = new object[]
			{
				new Utils.ComboItem(Localization2.Translate("property.VolumeProfile.FromPeriod"), 0),
				new Utils.ComboItem(Localization2.Translate("property.VolumeProfile.PriceRange"), 1)
			};
			result.Add(item);
			if (dateRangeRenderer != null && dateRangeRenderer.RangeSeries != null)
			{
				System.Collections.ArrayList properties = dateRangeRenderer.RangeSeries.Properties;
				item = ChartStyles.PropertyItem.Find(properties, dateRangeRenderer.RangeSeries.PropertyPrefix + ".KeepRange");
				if (item != null)
				{
					item.IsVisible = visible;
					item.Enabled = (Visible && calculatingStyle == ChartStyles.VolumeProfileCalculatingStyle.CashDataRange);
					item.CompareValue = 1;
					item.SortIndex = 8;
					item.ParentGroup = separatorGroup;
				}
				result.AddRange(properties);
			}
			item = new ChartStyles.PropertyItem(prefix + "VolumeProfile.CalculatingPeriod", (int)calculatingPeriod, 185, group);
			item.IsVisible = visible;
			item.Enabled = (Visible && calculatingStyle == ChartStyles.VolumeProfileCalculatingStyle.FromPeriod);
			item.CompareValue = 0;
			item.SortIndex = 9;
			item.ParentGroup = separatorGroup;
			item.ComboMode = 0;
			item.DependencyKind = ChartStyles.PropertyEditorKind.Hidden;
			item.DependentNames = new System.Collections.Generic.List<string>
			{
				prefix + "VolumeProfile.RangeDate"
			};
			item.Items = new object[]
			{
				new Utils.ComboItem(Localization2.Translate("enum.DateTimePeriodType.Today"), 0),
				new Utils.ComboItem(Localization2.Translate("enum.DateTimePeriodType.Yesterday"), 1),
				new Utils.ComboItem(Localization2.Translate("enum.DateTimePeriodType.CurrentWeek"), 2),
				new Utils.ComboItem(Localization2.Translate("enum.DateTimePeriodType.LastWeek"), 3),
				new Utils.ComboItem(Localization2.Translate("enum.DateTimePeriodType.CurrentMonth"), 4),
				new Utils.ComboItem(Localization2.Translate("enum.DateTimePeriodType.LastMonth"), 5),
				new Utils.ComboItem(Localization2.Translate("enum.DateTimePeriodType.Custom"), 6)
			};
			result.Add(item);
			item = new ChartStyles.PropertyItem(prefix + "VolumeProfile.RangeDate", new Tuple<DateTime, DateTime>(startDate, endDate), 5, group);
			item.IsVisible = visible;
			item.SortIndex = 10;
			item.ParentGroup = separatorGroup;
			item.Enabled = (Visible && calculatingPeriod == ChartStyles.DateTimePeriodType.CustomRange && calculatingStyle == ChartStyles.VolumeProfileCalculatingStyle.FromPeriod);
			item.CompareValue = 6;
			item.Items = new object[]
			{
				DateTimePickerType.Range
			};
			result.Add(item);
			return result;
		}

		/// <summary>
		/// While inCallback is set, any RequestLoad reached from the setters or from
		/// AdditionalCallback clears the data instead of loading. Keys that are missing leave their
		/// fields unchanged. UpdatePipsSize runs after every item is read, so that a new step mode
		/// or custom step takes effect. The flag is cleared in finally even on error, and the
		/// closing RequestLoad does the actual reload.
		/// </summary>
		public override void callBack(System.Collections.ArrayList properties)
		{
			inCallback = true;
			try
			{
				base.callBack(properties);
				string group = null;
				string separatorGroup = null;
				string prefix = null;
				bool visible = true;
				GetPropertiesSettings(ref group, ref separatorGroup, ref prefix, ref visible);

				ChartStyles.PropertyItem item = ChartStyles.PropertyItem.Find(properties, prefix + "VolumeProfile.Visible");
				if (item != null)
				{
					Visible = (bool)item.Value;
				}
				item = ChartStyles.PropertyItem.Find(properties, prefix + "VolumeProfile.Filter.Active");
				if (item != null)
				{
					filterActive = (bool)item.Value;
				}
				item = ChartStyles.PropertyItem.Find(properties, prefix + "VolumeProfile.Filter.Operator");
				if (item != null)
				{
					filterOperator = (ComparingSymbols)(int)item.Value;
				}
				item = ChartStyles.PropertyItem.Find(properties, prefix + "VolumeProfile.Filter.Value");
				if (item != null)
				{
					filterValue = (double)item.Value;
				}
				item = ChartStyles.PropertyItem.Find(properties, prefix + "VolumeProfile.ResultType");
				if (item != null)
				{
					volumeMode = (VolumeMode)(int)item.Value;
				}
				item = ChartStyles.PropertyItem.Find(properties, prefix + "VolumeProfile.CustomAmount");
				if (item != null)
				{
					customAmount = (double)item.Value;
				}
				item = ChartStyles.PropertyItem.Find(properties, prefix + "VolumeProfile.ShowTotals");
				if (item != null)
				{
					// A disabled totals item means the selected mode has no totals, so the flag is
					// forced off.
					if (item.Enabled)
					{
						showTotals = (bool)item.Value;
					}
					else
					{
						showTotals = false;
					}
				}
				item = ChartStyles.PropertyItem.Find(properties, prefix + "VolumeProfile.PriceStep");
				if (item != null && item.Value is int)
				{
					PriceStep = (PriceStepMode)item.Value;
				}
				item = ChartStyles.PropertyItem.Find(properties, prefix + "VolumeProfile.CustomStep");
				if (item != null)
				{
					customStep = (double)item.Value;
				}
				item = ChartStyles.PropertyItem.Find(properties, prefix + "VolumeProfile.LabelVisibility");
				if (item != null)
				{
					labelVisibility = (LabelVisibilityMode)item.Value;
				}
				item = ChartStyles.PropertyItem.Find(properties, prefix + "VolumeProfile.HistogramColor.Positive");
				if (item != null)
				{
					PositiveColor = Color.FromArgb((int)item.Value);
				}
				item = ChartStyles.PropertyItem.Find(properties, prefix + "VolumeProfile.HistogramColor.Negative");
				if (item != null)
				{
					NegativeColor = Color.FromArgb((int)item.Value);
				}
				item = ChartStyles.PropertyItem.Find(properties, prefix + "VolumeProfile.HistogramColor.MaxValue");
				if (item != null)
				{
					MaxValueColor = Color.FromArgb((int)item.Value);
				}
				AdditionalCallback(properties, prefix);
				UpdatePipsSize();
			}
			finally
			{
				inCallback = false;
			}
			RequestLoad();
		}
		/// <summary>
		/// The date pair goes into the raw fields, not through StartDate and EndDate, so the style
		/// cannot redirect it. The range renderer is shown only in CashDataRange style. If Visible
		/// flipped earlier in this callback, the default range is applied again. While the range
		/// renderer is shown, its range becomes the custom start and end. The RequestLoad at the
		/// end runs with inCallback still set, so it clears the data.
		/// </summary>
		protected virtual void AdditionalCallback(System.Collections.ArrayList properties, string prefix)
		{
			ChartStyles.PropertyItem item = ChartStyles.PropertyItem.Find(properties, prefix + "VolumeProfile.Width");
			if (item != null)
			{
				width = (int)item.Value;
			}
			item = ChartStyles.PropertyItem.Find(properties, prefix + "VolumeProfile.CalculatingStyle");
			if (item != null && item.Value is int)
			{
				calculatingStyle = (ChartStyles.VolumeProfileCalculatingStyle)item.Value;
			}
			item = ChartStyles.PropertyItem.Find(properties, prefix + "VolumeProfile.CalculatingPeriod");
			if (item != null && item.Value is int)
			{
				calculatingPeriod = (ChartStyles.DateTimePeriodType)(int)item.Value;
			}
			item = ChartStyles.PropertyItem.Find(properties, prefix + "VolumeProfile.RangeDate");
			if (item != null && item.Value is Tuple<DateTime, DateTime> tuple)
			{
				startDate = tuple.Item1;
				endDate = tuple.Item2;
			}
			if (dateRangeRenderer != null)
			{
				dateRangeRenderer.Visible = (calculatingStyle == ChartStyles.VolumeProfileCalculatingStyle.CashDataRange);
				if (dateRangeRenderer.RangeSeries != null)
				{
					dateRangeRenderer.RangeSeries.callBack(properties);
				}
				if (visibilityChanged)
				{
					SetDeafaultRange(window);
				}
				if (dateRangeRenderer.Visible)
				{
					StartDate = dateRangeRenderer.RangeStart;
					EndDate = dateRangeRenderer.RangeEnd;
				}
			}
			RequestLoad();
		}
		/// <summary>
		/// Keys listed as dependents of the Visible item in Properties.
		/// </summary>
		protected virtual string[] AssignedPropertyForVisible(string prefix)
		{
			return new string[]
			{
				prefix + "VolumeProfile.Filter.Active",
				prefix + "VolumeProfile.Width",
				prefix + "VolumeProfile.CalculatingStyle",
				prefix + "VolumeProfile.PriceStep",
				prefix + "VolumeProfile.HistogramColor.Positive",
				prefix + "VolumeProfile.HistogramColor.Negative",
				prefix + "VolumeProfile.HistogramColor.MaxValue",
				prefix + "VolumeProfile.LabelVisibility",
				prefix + "VolumeProfile.FontColor",
				prefix + "VolumeProfile.ResultType",
				prefix + "VolumeProfile.ShowTotals"
			};
		}
		/// <summary>
		/// Rebuilds every brush and the font from the active theme. The range series colour depends
		/// on docking. The constructor calls this, so RangeSeries must already exist on any range
		/// renderer passed in.
		/// </summary>
		public override void ThemeChanged()
		{
			base.ThemeChanged();
			FontColor = ThemeManager.Instance.ActiveTheme.Colors.Chart_VolumeBarFontColor;
			MaxValueColor = ThemeManager.Instance.ActiveTheme.Colors.Chart_VolumeProfileMaxValueColor;
			NegativeColor = ThemeManager.Instance.ActiveTheme.Colors.Chart_VolumeProfileNegativeValueColor;
			PositiveColor = ThemeManager.Instance.ActiveTheme.Colors.Chart_VolumeProfilePositiveValueColor;
			font = AppHost.AppContext2.GetInstance().FontList.GetChartFont();
			if (dateRangeRenderer != null)
			{
				dateRangeRenderer.RangeSeries.Color = ((Docking == DockStyle.Right) ? ThemeManager.Instance.ActiveTheme.Colors.Chart_RightVolumeProfileDateRangeColor : ThemeManager.Instance.ActiveTheme.Colors.Chart_LeftVolumeProfileDateRangeColor);
			}
		}
		public override void Localize()
		{
			base.Localize();
			if (dateRangeRenderer != null)
			{
				dateRangeRenderer.Title = Localization2.Translate("chart.volumeProfile.Name");
			}
		}
		/// <summary>
		/// The prefix is the docking name, so a right-docked profile uses keys such as
		/// RightVolumeProfile.Visible.
		/// </summary>
		protected virtual void GetPropertiesSettings(ref string group, ref string separatorGroup, ref string prefix, ref bool visible)
		{
			group = "property.VolumeProfile";
			separatorGroup = GetSeparatorGroup(Docking);
			prefix = Docking.ToString();
			visible = (Docking == chart.VolumeProfileDocking);
		}
		/// <summary>
		/// Other docking values get an empty group.
		/// </summary>
		public static string GetSeparatorGroup(DockStyle docking)
		{
			switch (docking)
			{
			case DockStyle.Left:
				return "#1#property.LeftVolumeProfile.Separator";
			case DockStyle.Right:
				return "#0#property.RightVolumeProfile.Separator";
			case DockStyle.Fill:
				return "#2#property.FillVolumeProfile.Separator";
			default:
				return string.Empty;
			}
		}
		/// <summary>
		/// In MinTick mode the step is the instrument's minimum tick, or 1E-05 with no instrument.
		/// Custom mode uses customStep as stored.
		/// </summary>
		private void UpdatePipsSize()
		{
			if (priceStep != PriceStepMode.Custom)
			{
				Trading.Orders.IInstrument instrument = GetInstrument();
				pipsSize = ((instrument != null) ? (double)instrument.MinimumPipsSize(false) : 1E-05);
				return;
			}
			pipsSize = customStep;
		}
		/// <summary>
		/// Any border before 1970 makes RequestLoad skip loading; a default DateTime, whose year is
		/// 1, is one such case.
		/// </summary>
		protected virtual bool IsDateTimeBordersValid()
		{
			if (StartDate.Year < 1970 || EndDate.Year < 1970)
			{
				return false;
			}
			return true;
		}

        #region Fields

        /// <summary>The chart's action processor (its states follow the profile's loading).</summary>
        protected internal DataProcessor dataProcessor;

        #endregion

        #region Fields

        protected internal ChartStyles.DateTimePeriodType calculatingPeriod;
        protected internal ChartStyles.VolumeProfileCalculatingStyle calculatingStyle;
        protected internal CashItemSettings cashItemSettings;
        protected internal AdvancedChartControl chart;
        protected AdvancedChartControl Chart => chart;
        protected internal double customAmount;
        /// <summary>
        /// Range used in CashDataRange style, set from the range renderer through the StartDate and
        /// EndDate setters.
        /// </summary>
        protected internal DateTime customEndDate;
        protected internal DateTime customStartDate;
        /// <summary>
        /// User price step for Custom mode. UpdatePipsSize copies it into pipsSize.
        /// </summary>
        protected internal double customStep;
        /// <summary>
        /// Set under the lock by LoadData and UpdateProfile, and cleared by Draw after CacheData.
        /// </summary>
        protected internal bool dataDirty;
        protected internal CumulativeDateRange dateRangeRenderer;
        /// <summary>
        /// Range used in FromPeriod style, and only for the custom period or an unlisted one.
        /// </summary>
        protected internal DateTime endDate;
        protected internal bool filterActive;
        protected internal ComparingSymbols filterOperator;
        protected internal double filterValue;
        protected internal Font font;
        protected internal SolidBrush fontBrush;
        /// <summary>
        /// True while callBack applies properties, so that RequestLoad does not start a load
        /// midway.
        /// </summary>
        protected internal bool inCallback;
        protected internal bool isLoading;
        /// <summary>
        /// Thread handed back by the pool host. CancelLoad and Dispose abort it.
        /// </summary>
        protected internal System.Threading.Thread loadThread;
        /// <summary>
        /// Vertical screen extent of the bars drawn since the last CacheData, which resets it to
        /// the opposite extremes.
        /// </summary>
        protected internal float maxCoordY;
        /// <summary>
        /// Price bounds written by the profile build in LoadData. DrawBars uses them when it clips
        /// bars for a custom step.
        /// </summary>
        protected internal double maxValue;
        /// <summary>
        /// Largest absolute level value from CacheData; the bar widths are scaled against it.
        /// </summary>
        protected internal double maxValueCache;
        protected internal SolidBrush maxValueHalfBrush;
        protected internal float minCoordY;
        protected internal double minValue;
        protected internal SolidBrush negativeBrush;
        /// <summary>
        /// Price distance between levels. It is the key granularity for both loaded history and
        /// live quotes, and the height of a row on the scale.
        /// </summary>
        protected internal double pipsSize;
        protected internal SolidBrush positiveBrush;
        /// <summary>
        /// When false, the Visible item is placed in the hidden property group.
        /// </summary>
        public bool ShowProperties { get; set; }
        protected internal bool showTotals;
        protected internal DateTime startDate;
        protected internal bool useCustomBars;
        /// <summary>
        /// Whether the last Visible assignment changed the flag.
        /// </summary>
        protected internal bool visibilityChanged;
        protected internal VolumeMode volumeMode;
        /// <summary>
        /// Largest bar width as a percentage of the drawing rectangle's width.
        /// </summary>
        protected internal int width;
        protected internal ChartWindow window;

        #endregion

        #region Fields the code above uses

        /// <summary>The volume at each price of the range (locked while it is filled), the prices and
        /// values of the bars drawn (CacheData), and which side the bar labels are on.</summary>
        protected internal Dictionary<double, Charting3.VolumeStatistics> volumeData;
        /// <summary>
        /// Index-aligned with values, and with buyValues and sellValues in buy/sell mode; CacheData
        /// fills them all from volumeData.
        /// </summary>
        protected internal double[] prices;
        protected internal double[] values;
        protected internal double[] buyValues;
        protected internal double[] sellValues;
        protected internal LabelVisibilityMode labelVisibility;
        protected internal Charting3.ChartHost dataSource;
        protected internal SolidBrush maxValueBrush;

        #endregion

        #region Fields the code above uses

        public bool IsLeftOutOfRange { get; set; }
        public bool IsRightOutOfRange { get; set; }
        protected internal PriceStepMode priceStep;

        #endregion
    }
}
