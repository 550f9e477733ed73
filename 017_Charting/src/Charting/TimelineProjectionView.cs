/*
 * Shows two chart overlays. TimelinePreview draws a small rounded popup above the pointer, with a
 * notch pointing down at the cursor. It fills the popup with a scaled-down copy of the main
 * chart's bars, drawn through a private ProfileChartRenderer window that holds a
 * ProfileClusterRenderer, and puts the last bar's time below them. VolumeProfileIndicator splits
 * the series time range into calendar periods of a chosen unit and step, working backward from the
 * series end. It loads price levels for each period under a lock on the period list and updates
 * the matching period from live quotes. Before drawing each period's histogram, it recomputes that
 * period's on-screen rectangle.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Linq;
using AppCore;
using ChartModel;
using com.TalnoNor.Trading.AdvancedChartNamespace;
using com.TalnoNor.Trading.cash;
using static com.TalnoNor.Trading.util.Utils;
using Localization;
using TimeUtils;

namespace Charting
{
	public partial class TimelinePreview : ChartElement, IChartItem
	{
		/// <summary>
		/// Write-only vertical coordinate of the notch tip; Draw places the popup so that its
		/// bottom edge sits at this y.
		/// </summary>
		public int PointerY
		{
			set
			{
				pointerY = value;
			}
		}

		public override bool Visible
		{
			// Reports visible only when both the base flag and the user's preview toggle are on,
			// so turning the property off hides the popup even while hovering.
			get
			{
				return base.Visible && previewEnabled;
			}
			set
			{
				base.Visible = value;
			}
		}

		/// <summary>
		/// The 4-point font this preview owns and hands to the cluster renderer; it is kept so it
		/// can be disposed when replaced or on Dispose.
		/// </summary>
		private Font previewClusterFont;

		/// <summary>
		/// Starts hidden with an empty background brush. The body is 4 pixels shorter than the full
		/// bounds, which leaves room for the notch. The cluster renderer is the only element of the
		/// embedded window.
		/// </summary>
		public TimelinePreview(AdvancedChart2 chart, int width = 150, int height = 104)
		{
			backgroundBrush = new SolidBrush(Color.Empty);
			previewBounds = new Rectangle(Point.Empty, new Size(width, height));
			bodyBounds = new Rectangle(previewBounds.Location, new Size(previewBounds.Width, previewBounds.Height - 4));
			textBounds = new Rectangle(bodyBounds.Location, new Size(bodyBounds.Width, 10));
			ownerChart = chart;
			clusterRenderer = new ProfileClusterRenderer(chart);
			previewWindow = new ProfileChartRenderer(null, null, null);
			previewWindow.Context = chart.Context;
			previewWindow.Bounds = previewBounds;
			previewWindow.Elements.Add((ChartElement)clusterRenderer);
			textFormat = new StringFormat();
			textFormat.Alignment = StringAlignment.Center;
			previewEnabled = true;
			Visible = false;

		}

		/// <summary>
		/// Theme fonts, brush and pen are set only here, so Draw needs this to have run before
		/// textFont and borderPen are used. The small cluster font is reapplied last, after the
		/// renderer's own theme handling.
		/// </summary>
		public override void ThemeChanged()
		{
			clusterRenderer.ThemeChanged();
			textFont = ThemeProvider.ThemeManager().CurrentTheme.Font_11_25px_regular;
			textBrush = ThemeProvider.ThemeManager().CurrentTheme.Chart_PreviewRendererTextBrush;
			borderPen = ThemeProvider.ThemeManager().CurrentTheme.Chart_PreviewRendererBorderPen;
			textBounds.Height = textFont.Height;
			ApplyPreviewClusterFont();
		}

		/// <summary>
		/// Builds the new font from the renderer's current family before disposing the old one, so
		/// the renderer is never left holding a disposed font.
		/// </summary>
		private void ApplyPreviewClusterFont()
		{
			Font previous = previewClusterFont;
			previewClusterFont = new Font(clusterRenderer.ClusterFont.FontFamily, 4f);
			clusterRenderer.ClusterFont = previewClusterFont;
			previous?.Dispose();
		}

		public override void Draw(Graphics gr, ChartWindow2 window, WindowsContainer windowsContainer, object advParams = null)
		{
			if (Visible)
			{
				DrawParams drawParams = advParams as DrawParams;
				window = ownerChart.MainWindow;
				CashSeries series = clusterRenderer.Series as CashSeries;
				// Nothing is drawn without a main window, draw parameters or a cash series, or
				// while the main chart itself uses Profile drawing.
				if (window == null || drawParams == null || series == null || ownerChart.MainRenderer.DrawingType == AdvancedChartDrawingType.Profile)
				{
					return;
				}
				clusterRenderer.DrawingType = ownerChart.MainRenderer.DrawingType;
				// Centres the popup on the pointer but keeps it inside the window. For example,
				// with width 150 and the pointer at x=50, 50-75<0 gives left=0. In an 800-pixel
				// window with the pointer at 760, 835≥799 gives left=800-150-1=649.
				int left;
				if (drawParams.MousePosition.X - previewBounds.Width / 2 < 0)
				{
					left = 0;
				}
				else if (drawParams.MousePosition.X + previewBounds.Width / 2 >= window.Bounds.Width - 1)
				{
					left = window.Bounds.Width - previewBounds.Width - 1;
				}
				else
				{
					left = drawParams.MousePosition.X - previewBounds.Width / 2;
				}
				previewBounds.Location = new Point(left, pointerY - previewBounds.Height);
				bodyBounds.Location = previewBounds.Location;
				// Moves the date text up from the body's bottom by the font size, plus half the
				// gap between line height and point size, plus 5 pixels.
				textBounds.Location = new Point(bodyBounds.X, bodyBounds.Y + bodyBounds.Height - ((int)textFont.SizeInPoints + (textFont.Height - (int)textFont.SizeInPoints) / 2) - 5);
				// The bar area is the body minus the text strip at the bottom.
				previewWindow.Bounds = new Rectangle(bodyBounds.Location, new Size(bodyBounds.Width, bodyBounds.Height - textBounds.Height));
				previewWindow.UpdateAutoScale();
				// Shrinks the main bar spacing by the width ratio, which is an integer division,
				// with a minimum of 1. For example, spacing 8, main width 800 and preview width
				// 148 give 800/148=5, then 8/5=1.6, which rounds to 2.
				previewWindow.BarSpacing = Math.Max(Math.Round(window.BarSpacing / (window.ContentRectangle.Width / previewWindow.ContentRectangle.Width)), 1.0);
				// Scrolls the preview window to the main chart's scroll offset.
				AdvancedChart2.ClampScrollPosition(previewWindow, series, ownerChart.ScrollOffset, -1);
				// Fills the series for the bars ending at the preview's last index before they are
				// drawn.
				int firstBar = (int)(previewWindow.LastBarIndex - previewWindow.BarWidth) + 1;
				series.BuildBars(firstBar, previewWindow.LastBarIndex, ownerChart.CurrentInstrument);
				if (ownerChart.BackgroundColor != backgroundBrush.Color)
				{
					backgroundBrush.Color = ownerChart.BackgroundColor;
				}
				// Draws the body first, then the notch over its bottom edge.
				ThemeProvider.RoundedRectangle(gr, bodyBounds, 8, "", backgroundBrush, Color.Empty, borderPen, false, null, null, false, false);
				// The notch is an 8-pixel-wide triangle with its tip at the pointer and its base
				// on the body's bottom edge. Only its two slanted sides are stroked, so its base
				// blends into the body.
				Point point = new Point(drawParams.MousePosition.X, pointerY);
				Point point2 = new Point(drawParams.MousePosition.X + 4, pointerY - 4);
				Point point3 = new Point(drawParams.MousePosition.X - 4, pointerY - 4);
				gr.FillPolygon(backgroundBrush, new Point[3]
				{
				point,
				point2,
				point3
				});
				gr.DrawLines(borderPen, new Point[3]
				{
				point3,
				point,
				point2
				});
				previewWindow.DrawChildren(gr, windowsContainer, drawParams);
				DateTime dateTime = new DateTime(drawParams.Chart.DataSeries.GetTimeExact(previewWindow.LastBarIndex, 0), DateTimeKind.Utc);
				// A bar time of zero ticks gives year 1, which is shown as "-" rather than
				// formatted.
				string text = (dateTime.Year > 1) ? DateFormatter.FormatBarTime(dateTime, drawParams.Chart.CurrentTimeFrame.GetPeriod(), ServiceLocator.GetInstance().GetTimeConverter(), ((ChartDataContext)drawParams.DataContext).DataCache) : "-";
				gr.DrawString(text, textFont, textBrush, textBounds, textFormat);
			}
		}

		public override void ProcessMouseLeave(EventArgs e)
		{
			Visible = false;
			base.ProcessMouseLeave(e);
		}

		public override void Dispose()
		{
			// Drops references to the chart and the renderers, and disposes the drawing objects
			// this class created.
			ownerChart = null;
			previewWindow = null;
			clusterRenderer = null;
			backgroundBrush?.Dispose();
			textFormat?.Dispose();
			previewClusterFont?.Dispose();
			base.Dispose();
		}

		public override System.Collections.ArrayList Properties
		{
			get
			{
				// Appends the on/off toggle for the preview to the base properties, under the
				// localized Additional separator group.
				System.Collections.ArrayList properties = base.Properties;
				string separatorGroup = "#3#" + Localizer.GetString("property.SeparatorGroup.Additional");
				com.TalnoNor.Trading.util.DynProperty dynProperty = new com.TalnoNor.Trading.util.DynProperty("property.TimelinePreview", previewEnabled, 4, "property.appearance");
				dynProperty.SeparatorGroup = separatorGroup;
				dynProperty.Enabled = true;
				dynProperty.SortIndex = 4;
				properties.Add(dynProperty);
				return properties;
			}
		}

		/// <summary>
		/// Reads the toggle back, then passes the properties on to the cluster renderer. The
		/// 4-point font is applied again afterwards, in case that call changed the renderer's font.
		/// </summary>
		public override void callBack(System.Collections.ArrayList properties)
		{
			com.TalnoNor.Trading.util.DynProperty propertyByName = com.TalnoNor.Trading.util.DynProperty.FindProperty(properties, "property.TimelinePreview");
			if (propertyByName != null && propertyByName.Value != null)
			{
				previewEnabled = (bool)propertyByName.Value;
			}
			clusterRenderer.callBack(properties);
			ApplyPreviewClusterFont();
			base.callBack(properties);
		}

		public void SetPreviewEnabled(bool enabled)
		{
			previewEnabled = enabled;
		}
	}
	/// <summary>
	/// Chart window used only as the preview's drawing surface: pointers are suppressed and margins
	/// are fixed.
	/// </summary>
	public class ProfileChartRenderer : ChartWindow2
	{
		public ProfileChartRenderer(PriceScaleRenderer2 priceScaleRenderer, ToolManager toolsRenderer, PriceScaleRenderer2 leftPriceScaleRenderer)
			: base(priceScaleRenderer, toolsRenderer, leftPriceScaleRenderer)
		{
		}

		protected override void DrawAllPointers(Graphics gr, DrawParams par)
		{
		}

		public override void OnLayout(PriceScaleLayoutInfo info = null)
		{
			// Margins are set after the base layout so that they override whatever it computed.
			base.OnLayout(info);
			TopMargin = 2;
			RightMargin = (LeftMargin = (BottomMargin = 1));
		}
	}
	/// <summary>
	/// Cluster renderer whose cluster text drawing is left empty, so only the bars appear.
	/// </summary>
	public class ProfileClusterRenderer : AdvancedChartRenderer
	{
		public ProfileClusterRenderer(AdvancedChart2 chart)
			: base(chart)
		{
		}

		protected override void DrawClusterText(Graphics gr, BarData.Cluster cluster, bool drawElipsis, double price, ref float startTextX, float textYTop, float valueWidth, float clusterWidth, int clustersCount, int index, int mulSignWidth)
		{
		}
	}
	public partial class VolumeProfileIndicator : VolumeProfileChart
	{
		public override bool HasData
		{
			get
			{
				// True when at least one period has loaded price levels.
				return periods.Where((ProfilePeriod si) => si.Levels.Count > 0).Count() > 0;
			}
		}

		public VolumeProfileIndicator(AdvancedChart2 chart, IChartSettings cashItemSettings, ChartWindow2 ww, ContextMenuBuilder processor)
			: base(chart, null, cashItemSettings, ww, processor)
		{
			// Defaults to one-day periods with a step of 1.
			periods = new System.Collections.Generic.List<ProfilePeriod>();
			HistogramTransparency = 95;
			calculatingPeriod = TimePeriods.Day;
			stepValue = 1;
			timeScaleOptions = new FormatOptions(usingEpsilonDouble: true);
		}

		public override void Draw(Graphics gr, ChartWindow2 window, WindowsContainer windowsContainer, object advParams = null)
		{
			if (!Chart.VolumeProfileVisible || !Visible)
			{
				return;
			}
			Rectangle contentRect = window.ContentRectangle;
			// Bounds are refreshed on every draw because they depend on the window's current
			// scroll and spacing.
			UpdatePeriodBounds(window, contentRect);
			gr.SetClip(contentRect);
			foreach (ProfilePeriod item in periods)
			{
				// Skips periods with empty bounds, periods outside the content area, and periods
				// whose low and high are both NaN.
				if (item.Bounds.Width != 0 && item.Bounds.Right > contentRect.X && item.Bounds.X < contentRect.Right && (!double.IsNaN(item.Low) || !double.IsNaN(item.High)))
				{
					// These shared properties are overwritten for each period just before it is
					// drawn, so afterwards they hold the last drawn period's values.
					ValueAreaHigh = item.ValueAreaHigh;
					ValueAreaLow = item.ValueAreaLow;
					DrawVolumeBars(gr, window, item.Bounds, item.Prices, item.Volumes, item.Levels.Count, item.MaxVolume, Chart.CurrentInstrument, item.Low, item.High);
				}
			}
			gr.ResetClip();
		}

		private void BuildPeriods()
		{
			CashSeries series = Series as CashSeries;
			if (series == null)
			{
				return;
			}
			// Aligns the series end time down to the start of its period, using the step for the
			// minute, hour and day units. For example, with 2-day steps, day 6 gives (6-1)%2=1, so
			// the period starts on day 5.
			DateTime dateTime = series.EndTime;
			long periodTicks = 0L;
			int offset = 0;
			switch (calculatingPeriod)
			{
				case TimePeriods.Day:
					offset = (dateTime.Day - 1) % stepValue;
					dateTime = ServiceLocator.GetInstance().GetTimeConverter().ToSessionTime(new DateTime(dateTime.Year, dateTime.Month, dateTime.Day - offset), ServiceLocator.GetInstance().Session.DCache, false);
					// Period lengths are in DateTime ticks of 100 ns: a day, an hour, a minute and
					// seven days.
					periodTicks = 864000000000L;
					break;
				case TimePeriods.Hour:
					offset = dateTime.Hour % stepValue;
					dateTime = new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, dateTime.Hour - offset, 0, 0);
					periodTicks = 36000000000L;
					break;
				case TimePeriods.Min:
					offset = dateTime.Minute % stepValue;
					dateTime = new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, dateTime.Hour, dateTime.Minute - offset, 0);
					periodTicks = 600000000L;
					break;
				case TimePeriods.Week:
					// Moves back to Monday, counting Sunday as the seventh day, then converts to
					// session time like the day case.
					dateTime = ServiceLocator.GetInstance().GetTimeConverter().ToSessionTime(new DateTime(dateTime.Year, dateTime.Month, dateTime.Day).AddDays(-(((int)dateTime.DayOfWeek + 6) % 7)), ServiceLocator.GetInstance().Session.DCache, false);
					periodTicks = 6048000000000L;
					break;
			}
			// Walks backward one step at a time, so periods are appended newest first. The end of
			// the first period is not clipped to the series end.
			long stepTicks = periodTicks * stepValue;
			do
			{
				DateTime periodStart = dateTime;
				DateTime periodEnd = periodStart.AddTicks(stepTicks);
				// A period that ends before the series start is not added, and its start is
				// clamped to the series start when it begins earlier.
				if (periodEnd < series.StartTime)
				{
					break;
				}
				if (periodStart < series.StartTime)
				{
					periodStart = series.StartTime;
				}
				ProfilePeriod newPeriod = new ProfilePeriod();
				newPeriod.Start = periodStart;
				newPeriod.End = periodEnd;
				periods.Add(newPeriod);
				dateTime = dateTime.AddTicks(-stepTicks);
			}
			while (dateTime.AddTicks(stepTicks) > series.StartTime);
		}

		protected override void LoadData(object obj)
		{
			if (!(Series is CashSeries))
			{
				return;
			}
			try
			{
				// The period list is rebuilt under its own lock. An early return here still resets
				// IsLoading in finally, but leaves PendingRequest as it is.
				lock (periods)
				{
					if (Settings == null)
					{
						return;
					}
					PeriodNotSupported = IsPeriodTooSmall();
					if (!PeriodNotSupported)
					{
						ClearData();
						BuildPeriods();
						HistoryProvider provider = GetDataProvider();
						if (provider != null)
						{
							for (int i = 0; i < periods.Count; i++)
							{
								ProfilePeriod item = periods[i];
								// Each period's history is requested before its levels are loaded
								// from DataSource. A cancelled request stops the loop after the
								// current period is filled, so later, older periods keep no
								// levels.
								HistoryRequest request = provider.RequestData(DataSource, item.Start.Ticks, item.End.Ticks, null, false);
								item.Levels = PriceLevel.Load(DataSource, item.Start, item.End, VolumeFilter, ref item.Low, ref item.High);
								item.Recalculate(Chart.CurrentInstrument, ResultType, CustomAmount);
								if (request != null && request.IsCanceled())
								{
									break;
								}
							}
						}
					}
					else
					{
						ClearData();
					}
				}
				PendingRequest = null;
			}
			finally
			{
				IsLoading = false;
			}
		}

		protected override void UpdateProfile(com.TalnoNor.Trading.message.QuoteMessage message)
		{
			com.TalnoNor.Trading.message.Quote3Message quote3Message = message as com.TalnoNor.Trading.message.Quote3Message;
			if (quote3Message == null)
			{
				return;
			}
			// Both ends are inclusive, and the last matching period in the list wins. Because the
			// list runs newest first, a quote exactly on a boundary goes to the older period.
			ProfilePeriod currentPeriod = null;
			foreach (ProfilePeriod item in periods)
			{
				if (item.Start <= quote3Message.cTime && item.End >= quote3Message.cTime)
				{
					currentPeriod = item;
				}
			}
			if (currentPeriod != null)
			{
				// Levels are bucketed by the custom default step when that is chosen or no
				// instrument exists, otherwise by the instrument's pip size, and rounded to the
				// nearest bucket.
				double priceStep = ((PriceStep == PriceStepType.Custom || Chart == null || Chart.CurrentInstrument == null) ? DefaultPriceStep : ((double)Chart.CurrentInstrument.PipsSize));
				double levelPrice = PriceLevel.RoundPrice(quote3Message.Price, priceStep, PriceLevel.RoundingMode.Nearest, null);
				double price = quote3Message.Price;
				// A period with no prices yet takes this quote as both its low and its high.
				if (double.IsNaN(currentPeriod.Low))
				{
					currentPeriod.Low = price;
				}
				if (double.IsNaN(currentPeriod.High))
				{
					currentPeriod.High = price;
				}
				// Only one side can change per quote. The overall MaxPrice or MinPrice is widened
				// along with it.
				if (price > currentPeriod.High)
				{
					currentPeriod.High = price;
					MaxPrice = Math.Max(MaxPrice, currentPeriod.High);
				}
				else if (price < currentPeriod.Low)
				{
					currentPeriod.Low = price;
					MinPrice = Math.Min(MinPrice, currentPeriod.Low);
				}
				// Creates the level on first use, then adds the quote and recalculates the
				// period's totals.
				if (!currentPeriod.Levels.TryGetValue(levelPrice, out var value))
				{
					currentPeriod.Levels[levelPrice] = value = new PriceLevel();
				}
				value.AddQuote(quote3Message);
				currentPeriod.Recalculate(Chart.CurrentInstrument, ResultType, CustomAmount);
			}
		}

		/// <summary>
		/// Recalculates every period with the given aggregation options.
		/// </summary>
		protected override void CacheData(AggregationOptions instr)
		{
			foreach (ProfilePeriod item in periods)
			{
				item.Recalculate(instr, ResultType, CustomAmount);
			}
		}

		private void UpdatePeriodBounds(ChartWindow2 window, Rectangle clientRect)
		{
			if (window == null)
			{
				return;
			}
			CashSeries series = Series as CashSeries;
			if (series != null)
			{
				// The visible time span runs from the low bound of the bar BarWidth positions
				// before the last visible bar to the high bound of the last bar.
				int halfSpacing = (int)window.BarSpacing / 2;
				decimal minValue = 0m;
				decimal maxValue = 0m;
				series.GetBarBounds(window.LastBarIndex - (int)window.BarWidth, ref minValue, ref maxValue);
				DateTime visibleStart = new DateTime((long)minValue);
				series.GetBarBounds(window.LastBarIndex, ref minValue, ref maxValue);
				DateTime visibleEnd = new DateTime((long)maxValue);
				foreach (ProfilePeriod item in periods)
				{
					// Periods without levels or outside the visible span get empty bounds, which
					// Draw skips.
					if (item.Levels.Count == 0 || item.End <= visibleStart || item.Start >= visibleEnd)
					{
						item.Bounds = Rectangle.Empty;
						continue;
					}
					// Both edges are shifted right by half the bar spacing. For example, a start
					// at x=100, an end at x=300 and spacing 10 give left 105 and width 200,
					// covering 105 to 305.
					int left = (int)window.TimeScale.ValueToCoordinate((decimal)item.Start.Ticks, timeScaleOptions) + halfSpacing;
					int top = clientRect.Top;
					int right = (int)window.TimeScale.ValueToCoordinate((decimal)item.End.Ticks, timeScaleOptions);
					int bottom = clientRect.Bottom;
					item.Bounds = new Rectangle(left, top, right - left + halfSpacing, bottom - top);
				}
			}
		}

		private bool IsPeriodTooSmall()
		{
			ChartSelection timeFrame = Chart.CurrentTimeFrame;
			int profilePeriod = ChartSelection.ToPeriodValue(calculatingPeriod, stepValue);
			// The profile period must be longer than the chart's own period. This holds for
			// standard time frames (a period value of 2011 is exempted), for non-tick Range or
			// Renko charts and for non-tick tick-data charts. A missing time frame always counts
			// as too small.
			if (timeFrame == null || (timeFrame.GetDataType() == ChartDataType.Standard && timeFrame.GetKind() == SelectionKind.Time && timeFrame.GetPeriod() > 0 && timeFrame.GetPeriod() != 2011 && profilePeriod <= timeFrame.GetPeriod()))
			{
				return true;
			}
			TimePeriods timePeriods = timeFrame.GetTimePeriod();
			if (timeFrame.GetKind() == SelectionKind.Range || timeFrame.GetKind() == SelectionKind.Renko)
			{
				if (timePeriods != TimePeriods.Tick && profilePeriod <= timeFrame.GetPeriod())
				{
					return true;
				}
			}
			if (timeFrame.GetDataType() == ChartDataType.Tick && timePeriods != TimePeriods.Tick && profilePeriod <= timeFrame.GetPeriod())
			{
				return true;
			}
			return false;
		}

		protected override bool IsDateTimeBordersValid()
		{
			return true;
		}

		protected override void ClearData()
		{
			// Null-safe, because it can run when the period list has not been created.
			periods?.Clear();
		}

		protected override System.Collections.ArrayList AdditionalProperties(string prefix, string separatorGroup, string group, bool visible)
		{
			System.Collections.ArrayList arrayList = new System.Collections.ArrayList();
			// Adds a combo box for the period unit (minute, hour, day or week) and a step field
			// with a minimum of 1. Both are enabled only while the indicator is visible.
			com.TalnoNor.Trading.util.DynProperty dynProperty = new com.TalnoNor.Trading.util.DynProperty(prefix + "VolumeProfile.CalculatingPeriod", (int)calculatingPeriod, 185, group);
			dynProperty.Visible = visible;
			dynProperty.Enabled = Visible;
			dynProperty.SortIndex = 7;
			dynProperty.SeparatorGroup = separatorGroup;
			dynProperty.COMBOBOX_TYPE = 0;
			dynProperty.DynPropertyRelationType = DynPropertyRelation.TimePeriodType;
			// The stored item values are cast straight to TimePeriods in AdditionalCallback.
			dynProperty.ObjectVariants = new object[4]
			{
			new ComboItem(Localizer.GetString("enum.DateTimeStepPeriodType.Minute"), 2),
			new ComboItem(Localizer.GetString("enum.DateTimeStepPeriodType.Hour"), 3),
			new ComboItem(Localizer.GetString("enum.DateTimeStepPeriodType.Day"), 4),
			new ComboItem(Localizer.GetString("enum.DateTimeStepPeriodType.Week"), 5)
			};
			arrayList.Add(dynProperty);
			dynProperty = new com.TalnoNor.Trading.util.DynProperty(prefix + "VolumeProfile.StepValue", stepValue, 0, group);
			dynProperty.Visible = visible;
			dynProperty.Enabled = Visible;
			dynProperty.SortIndex = 8;
			dynProperty.SeparatorGroup = separatorGroup;
			dynProperty.Minimal = 1.0;
			arrayList.Add(dynProperty);
			return arrayList;
		}

		protected override void AdditionalCallback(System.Collections.ArrayList properties, string prefix)
		{
			com.TalnoNor.Trading.util.DynProperty propertyByName = com.TalnoNor.Trading.util.DynProperty.FindProperty(properties, prefix + "VolumeProfile.CalculatingPeriod");
			// Values that are not ints are ignored, keeping the current setting.
			if (propertyByName != null && propertyByName.Value is int)
			{
				calculatingPeriod = (TimePeriods)(int)propertyByName.Value;
			}
			propertyByName = com.TalnoNor.Trading.util.DynProperty.FindProperty(properties, prefix + "VolumeProfile.StepValue");
			if (propertyByName != null && propertyByName.Value is int)
			{
				stepValue = (int)propertyByName.Value;
			}
			// A valid period combination queues a reload. An unsupported one clears the data
			// immediately.
			PeriodNotSupported = IsPeriodTooSmall();
			if (!PeriodNotSupported)
			{
				QueueDataLoad();
			}
			else
			{
				ClearData();
			}
		}

		protected override string[] AssignedPropertyForVisible(string prefix)
		{
			// Returns the ten property names tied to the visibility setting, including both
			// settings added by AdditionalProperties.
			return new string[10]
			{
			prefix + "VolumeProfile.Filter.Active",
			prefix + "VolumeProfile.PriceStep",
			prefix + "VolumeProfile.HistogramColor.Positive",
			prefix + "VolumeProfile.HistogramColor.Negative",
			prefix + "VolumeProfile.HistogramColor.MaxValue",
			prefix + "VolumeProfile.LabelVisibility",
			prefix + "property.VolumeProfile.FontColor",
			prefix + "VolumeProfile.ResultType",
			prefix + "VolumeProfile.CalculatingPeriod",
			prefix + "VolumeProfile.StepValue"
			};
		}
	}
}
