/*
 * Builds a price-by-volume histogram for one docked profile and draws it beside the chart. Setting
 * DataSource validates the series and subscribes this object to its depth provider. QueueDataLoad
 * then runs LoadData on a worker, which fills the m_items dictionary with rows keyed by price for
 * RangeStart to RangeEnd. Live quotes reach the same dictionary through newQuote and
 * UpdateProfile, both under a lock on m_items. Either path flags m_needUpdateCacheBar, so the next
 * Draw flattens the rows into arrays with CacheData before DrawVolumeBars renders them. Properties
 * and callBack carry the settings to and from a property editor, and callBack ends with a single
 * reload.
 */
using App.Charting;
using AppCore;
using ChartModel;
using com.TalnoNor.Trading.cash;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using Localization;
using Side;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using TimeUtils;
using DockStyle = System.Windows.Forms.DockStyle;
using Utils = com.TalnoNor.Trading.util.Utils;


namespace Charting
{
	/// <summary>
	/// Draws a Volume Profile 
	/// </summary>
	public partial class VolumeProfileChart : DockableElement, ILevel2Listener, IRangeSeries
	{
		#region Public properties

		/// <summary>
		/// Gets or sets the data source of the profile
		/// </summary>
		public DepthSeries DataSource
		{
			get
			{
				return m_dataSource;
			}
			set
			{
				// An invalid value never replaces m_dataSource: the profile rows are cleared and
				// the previous source, with its subscription, stays in place.
				if (!VPPointInfo.IsValid(value, true))
				{
					ClearData();
					return;
				}

				// Only a different instance resubscribes. Assigning the same source, as
				// m_renderer_OnDateRangeChanged and AdditionalCallback do, only reruns the
				// validity check and clears on failure.
				if (!ReferenceEquals(m_dataSource, value))
				{
					// Unsubscribing must come before m_dataSource changes, because
					// unsubscribeOnChartBarsCache resolves the provider from the current source
					// and passes that source along.
					unsubscribeOnChartBarsCache();

					m_dataSource = value;

					subscribeOnChartBarsCache();

					// The min-tick step comes from the instrument of the source, so it is
					// recomputed for the new one.
					updProfilePriceStep();
				}
			}
		}
		/// <summary>
		/// Starts to load profile data
		/// Stops previous thread if it is run
		/// </summary>
		public void QueueDataLoad()
		{
			// Each failed precondition empties the profile instead of loading: an invalid source,
			// a hidden element, a callBack in progress (m_profileUpdateLocked), or a chart that is
			// not showing profiles for a non-indicator instance.
			if (!VPPointInfo.IsValid(m_dataSource, true) || !Visible || m_profileUpdateLocked || !isShowCurrentChartItemOnly)
			{
				ClearData();
				return;
			}

			// A range with a year before 1970 returns without clearing, so the rows already shown
			// stay.
			if (!IsDateTimeBordersValid())
				return;

			// Exceptions from stopping the previous worker are swallowed, so a new load always
			// starts.
			try
			{
				CancelDataLoad();
			}
			catch { }

			// The flag is raised before the worker starts. LoadData lowers it when it finishes or
			// fails with anything other than an abort.
			IsLoading = true;
			m_workingThread = ThreadRunner.Start(new WaitCallback(LoadData));
		}

		/// <summary>
		/// Stops the loading thread if it is run
		/// </summary>
		public void CancelDataLoad()
		{
			// Lowering the flag refreshes the menu builder only if a load was marked as running.
			IsLoading = false;
			if (m_workingThread != null)
			{
				// Aborting leaves m_items as far as LoadData got; LoadData catches the
				// ThreadAbortException and does nothing more.
				m_workingThread.Abort();
				m_workingThread = null;
			}
		}
		/// <summary>
		/// Gets the window of the profile
		/// </summary>
		public ChartWindow2 Window
		{
			get
			{
				return m_windowData;
			}
		}
		/// <summary>
		/// Gets or sets the way the profile period is defined
		/// </summary>
		public CalculatingStyleValues CalculatingStyle
		{
			get
			{
				return m_calculatingStyle;
			}
			set
			{
				m_calculatingStyle = value;
			}
		}
		/// <summary>
		/// Gets or sets the price step type, property of <see cref="PriceStepType"/> enumeration
		/// </summary>
		public PriceStepType PriceStep
		{
			get
			{
				return m_priceStepType;
			}
			set
			{
				if (m_priceStepType == value)
					return;

				m_priceStepType = value;
			}
		}
		/// <summary>
		/// Gets or sets the start of the profile period
		/// </summary>
		public DateTime RangeStart
		{
			get
			{
				// In Range style the stored start is returned as is. In Periodic style the start
				// is worked out from the predefined period on every read, so it moves as server
				// time passes.
				if (CalculatingStyle == CalculatingStyleValues.Range)
					return m_rangeFromDate;

				// Server time is converted to user time, so day, week and month boundaries follow
				// the user's calendar. The result is converted back to server time on return.
				DateTime serverTime = ServiceLocator.Instance().GetSettings().ToUserTime(Utils.GetServerTime(), ServiceLocator.Instance().Context.DCache);
				// A period type with no case keeps m_drrFromDate but still goes through the
				// server-time conversion, unlike Custom, which returns it directly.
				DateTime from = m_drrFromDate;
				int dayOfWeek;
				switch (m_drrPredefinedPeriodType)
				{
					case DateTimePeriodType.Today:
						from = new DateTime(serverTime.Year, serverTime.Month, serverTime.Day, 0, 0, 0);
						break;
					case DateTimePeriodType.Yesterday:
						from = new DateTime(serverTime.Year, serverTime.Month, serverTime.Day, 0, 0, 0);
						from = from.AddDays(-1);
						break;
					case DateTimePeriodType.CurrentWeek:
						from = new DateTime(serverTime.Year, serverTime.Month, serverTime.Day, 0, 0, 0);
						// DayOfWeek numbers Sunday as 0, and mapping that to 7 makes Monday the
						// first day. On a Wednesday dayOfWeek is 3 and AddDays(-2) gives Monday;
						// on a Sunday it is 7 and AddDays(-6) gives the Monday before.
						dayOfWeek = (int)from.DayOfWeek;
						if (dayOfWeek == 0)
							dayOfWeek = 7;
						from = from.AddDays(-dayOfWeek + 1);
						break;
					case DateTimePeriodType.LastWeek:
						from = new DateTime(serverTime.Year, serverTime.Month, serverTime.Day, 0, 0, 0);
						dayOfWeek = (int)from.DayOfWeek;
						if (dayOfWeek == 0)
							dayOfWeek = 7;
						// Going back dayOfWeek + 6 days lands on the Monday a week before this
						// week's Monday. From a Wednesday that is 3 + 6 = 9 days back.
						from = from.AddDays(-dayOfWeek - 6);
						break;
					case DateTimePeriodType.CurrentMonth:
						from = new DateTime(serverTime.Year, serverTime.Month, 1, 0, 0, 0);
						break;
					case DateTimePeriodType.LastMonth:
						from = new DateTime(serverTime.Year, serverTime.Month, 1, 0, 0, 0);
						from = from.AddMonths(-1);
						break;
					case DateTimePeriodType.Custom:
						// Custom returns the user-entered start with no time-zone conversion.
						return m_drrFromDate;
				}
				return ServiceLocator.Instance().GetSettings().ToServerTime(from, ServiceLocator.Instance().Context.DCache, false);
			}
			set
			{
				if (CalculatingStyle == CalculatingStyleValues.Range)
				{
					m_rangeFromDate = value;
					return;
				}
				m_drrFromDate = value;
			}
		}
		/// <summary>
		/// Gets or sets the end of the profile period
		/// </summary>
		public DateTime RangeEnd
		{
			get
			{
				if (CalculatingStyle == CalculatingStyleValues.Range)
					return m_rangeToDate;

				DateTime serverTime = ServiceLocator.Instance().GetSettings().ToUserTime(Utils.GetServerTime(), ServiceLocator.Instance().Context.DCache);
				// endOfDay is 23:59:59 today in user time, the inclusive end used by every period
				// that ends today.
				DateTime endOfDay = new DateTime(serverTime.Year, serverTime.Month, serverTime.Day, 23, 59, 59);
				DateTime to = m_drrToDate;
				switch (m_drrPredefinedPeriodType)
				{
					case DateTimePeriodType.Today:
						to = endOfDay;
						break;
					case DateTimePeriodType.Yesterday:
						to = endOfDay;
						to = to.AddDays(-1);
						break;
					case DateTimePeriodType.CurrentWeek:
						to = endOfDay;
						break;
					case DateTimePeriodType.LastWeek:
						to = endOfDay;
						// LastWeek ends on the Sunday before this week's Monday. From a Wednesday
						// that is 3 days back; from a Sunday, mapped to 7, it is the Sunday one
						// week earlier.
						int dayOfWeek = (int)to.DayOfWeek;
						if (dayOfWeek == 0)
							dayOfWeek = 7;
						to = to.AddDays(-dayOfWeek);
						break;
					case DateTimePeriodType.CurrentMonth:
						to = endOfDay;
						break;
					case DateTimePeriodType.LastMonth:
						// Starting from the first of this month and going back one day gives
						// 23:59:59 on the last day of the previous month, whatever its length.
						to = new DateTime(serverTime.Year, serverTime.Month, 1, 23, 59, 59);
						to = to.AddDays(-1);
						break;
					case DateTimePeriodType.Custom:
						// As with RangeStart, Custom returns the stored end without conversion.
						return m_drrToDate;
				}
				return ServiceLocator.Instance().GetSettings().ToServerTime(to, ServiceLocator.Instance().Context.DCache, false);
			}
			set
			{
				// The setter writes the Range or the Periodic field according to the current
				// CalculatingStyle. If the style changes later, the other pair is exposed. In
				// Periodic style the stored value is ignored on read unless the period is Custom.
				if (CalculatingStyle == CalculatingStyleValues.Range)
				{
					m_rangeToDate = value;
					return;
				}
				m_drrToDate = value;
			}
		}
		/// <summary>
		/// Gets or sets maximum value bar color
		/// </summary>
		public Color MaxValueColor
		{
			get
			{
				if (m_backBrush != null)
					return m_backBrush.Color;
				return Color.Empty;
			}
			set
			{
				// Each color lives as a SolidBrush. Assigning one disposes the old brush and makes
				// a new one, and the three color properties below follow the same pattern. Reading
				// before any assignment gives Color.Empty.
				if (m_backBrush != null)
					m_backBrush.Dispose();
				m_backBrush = new SolidBrush(value);
			}
		}
		/// <summary>
		/// Gets or sets positive value bar color
		/// </summary>
		public Color PositiveColor
		{
			get
			{
				if (m_positiveVolumeColor != null)
					return m_positiveVolumeColor.Color;
				return Color.Empty;
			}
			set
			{
				if (m_positiveVolumeColor != null)
					m_positiveVolumeColor.Dispose();
				m_positiveVolumeColor = new SolidBrush(value);
			}
		}
		/// <summary>
		/// Gets or sets negative value bar color
		/// </summary>
		public Color NegativeColor
		{
			get
			{
				if (m_negativeVolumeColor != null)
					return m_negativeVolumeColor.Color;
				return Color.Empty;
			}
			set
			{
				if (m_negativeVolumeColor != null)
					m_negativeVolumeColor.Dispose();
				m_negativeVolumeColor = new SolidBrush(value);
			}
		}
		/// <summary>
		/// Gets or sets label font color
		/// </summary>
		public Color FontColor
		{
			get
			{
				if (m_sumStringBrush != null)
					return m_sumStringBrush.Color;
				return Color.Empty;
			}
			set
			{
				if (m_sumStringBrush != null)
					m_sumStringBrush.Dispose();
				m_sumStringBrush = new SolidBrush(value);
			}
		}

		/// <summary>
		/// Gets or sets whether the maximum bar is stretched over the window
		/// </summary>
		protected bool ExtendMaxBar
		{
			get { return m_extendMaxBar; }
			set { m_extendMaxBar = value; }
		}
		/// <summary>
		/// Gets or sets the position of bar labels
		/// </summary>
		public LabelPosition LabelVisibility
		{
			get { return m_volumeLabelVisibility; }
			set { m_volumeLabelVisibility = value; }
		}
		/// <summary>
		/// Gets bars data has been temporary cached (no empty rows)
		/// </summary>
		public virtual bool HasData
		{
			// This counts rows in the dictionary, not the flattened arrays, so it turns true as
			// soon as a load or a quote adds a row, before the next Draw caches it.
			get { return m_items.Count != 0; }
		}
		/// <summary>
		/// Gets and Sets flag that shows currently profile is loading
		/// </summary>
		public bool IsLoading
		{
			get { return m_profileLoading; }
			set 
			{
				// The menu builder is refreshed only when the flag actually changes.
				if (m_profileLoading == value)
					return;

				m_profileLoading = value;
				m_menuBuilder.Refresh();
			}
		}
		/// <summary>
		/// Gets or sets profile value calculation mode <seealso cref="VolumeMode"/>
		/// </summary>
		public VolumeMode ResultType
		{
			get { return m_volumeMode; }
			set { m_volumeMode = value; }
		}
		/// <summary>
		/// Gets or sets the amount used by custom volume modes <seealso cref="VolumeMode"/>
		/// </summary>
		public double CustomAmount
		{
			get { return m_customVolumeAmount; }
			set {
				m_customVolumeAmount = value; 
			}
		}

		public override bool Visible
		{
			get { return base.Visible; }
			set
			{
				// AdditionalCallback reads _visibilityChanged to reset the date range after the
				// editor toggled visibility.
				_visibilityChanged = base.Visible != value;
				base.Visible = value;
				// Hiding aborts any load in progress. Showing an element that was hidden lets the
				// range controller set its default range.
				if (!value)
					CancelDataLoad();
				else
					if(_visibilityChanged)
						m_renderer?.EnsureDefaultRange();
			}
		}

		/// <summary>
		/// True for the two indicator subclasses whatever the chart's setting, otherwise only while
		/// the chart shows volume profiles. It gates loading, mouse handling and the cursor.
		/// </summary>
		bool isShowCurrentChartItemOnly => this is VolumeProfileIndicator || this is VolumeProfileIndicator2 || m_chartGraphRender?.VolumeProfileVisible == true;

		#endregion
		/// <summary>
		/// Sets the default range for profile. It is used in case of CalculatingStyle == CalculatingStyleValues.Range
		/// </summary>
		/// <param name="ww"> Range owner</param>
		public void SetDeafaultRange(ChartWindow2 ww, bool forceSet = false)
		{
			// The default range is forwarded only while the profile is visible and has a
			// controller.
			if (m_renderer != null && Visible)
				m_renderer.SetDeafaultRange(ww, forceSet);
		}

		#region BaseDesktopRenderer
		/// <summary>
		/// VolumeProfileChart  constructor
		/// </summary>
		/// <param name="chart">Parrent chart</param>
		/// <param name="dateRangeRenderer">Date range controller for profile date range</param>
		/// <param name="cashItemSettings">Settings of the chart</param>
		/// <param name="ww">Window for the renderer</param>
		/// <param name="processor">Menu builder refreshed on loading state change</param>
		public VolumeProfileChart(AdvancedChart2 chart, DateRangeController dateRangeRenderer, 
			IChartSettings cashItemSettings, ChartWindow2 ww, ContextMenuBuilder processor)
		{
			// m_max and m_min start at opposite extremes. LoadData passes them by reference to
			// VPPointInfo.GetVPItems, and DrawVolumeBars uses them as bounds when trimming rows
			// for a custom step.
			m_max = double.MaxValue;
			m_min = double.MinValue;
			m_calculatingStyle = CalculatingStyleValues.Range;
			m_volumeProfileWidth = 20;
			m_volumeLabelVisibility = LabelPosition.Right;

			m_chartGraphRender = chart;
			m_windowData = ww;
			m_menuBuilder = processor;
			// The element starts hidden. The overriding setter runs here before m_renderer is
			// assigned, which its null-conditional call allows, and m_menuBuilder is already set
			// for a possible refresh.
			Visible = false;
			m_drrFromDate = m_drrToDate = Utils.GetServerTime();
			// m_items must exist before ClearData, which locks on it.
			m_items = new Dictionary<double, VPPointInfo>();
			ResultType = VolumeMode.TotalVolume;
			CustomAmount = 0.0;
			m_drrPredefinedPeriodType = DateTimePeriodType.Custom;
			if (dateRangeRenderer != null)
			{
				m_renderer = dateRangeRenderer;
				// Range changes from the controller drive reloads through
				// m_renderer_OnDateRangeChanged; Dispose detaches this handler.
				m_renderer.OnDateRangeChanged += m_renderer_OnDateRangeChanged;
			}

			m_cashItemSettings = cashItemSettings;

			ClearData();

			// The tracked vertical extent starts at opposite extremes so the first drawn row sets
			// both ends. CacheData resets it the same way.
			m_horizontalShift = Single.MaxValue;
			m_horizontalMax = Single.MinValue;
			m_filterWas = false;
			m_volFilterType = ComparingSymbols.Less;
			m_volFilterValue = 0.0;

			m_showTotalValue = false;

			// ThemeChanged creates the brushes and the font, so both exist before the first Draw.
			ThemeChanged();
			Localize();
		}

		public override void Dispose()
		{
			// Aborting before clearing keeps a running LoadData from writing rows after ClearData.
			if (m_workingThread != null)
			{
				m_workingThread.Abort();
				m_workingThread = null;
			}

			// Unsubscribing needs m_dataSource, so it runs before the field is set to null.
			unsubscribeOnChartBarsCache();

			ClearData();

			m_dataSource = null;

			if (m_renderer != null)
			{
				m_renderer.OnDateRangeChanged -= m_renderer_OnDateRangeChanged;
				m_renderer = null;
			}

			m_cashItemSettings = null;

			base.Dispose();
		}

		public override bool ProcessMouseDown(ChartMouseEventArgs e)
		{
			// Mouse input reaches the date range controller only when the profile can show, is
			// visible and has a controller. The result tells whether the controller used the
			// event.
			return isShowCurrentChartItemOnly && Visible && m_renderer != null && m_renderer.ProcessMouseDown(e);
		}

		public override bool ProcessMouseMove(ChartMouseEventArgs e)
		{
			return isShowCurrentChartItemOnly && Visible && m_renderer != null && m_renderer.ProcessMouseMove(e);
		}

		public override bool ProcessMouseUp(ChartMouseEventArgs e)
		{
			return isShowCurrentChartItemOnly && Visible && m_renderer != null && m_renderer.ProcessMouseUp(e);
		}

		public override void ProcessMouseLeave(EventArgs e)
		{
			// Unlike the other mouse handlers, leave is forwarded whenever a controller exists,
			// with no visibility checks.
			if (m_renderer != null)
				m_renderer.ProcessMouseLeave(e);
		}

		public override void Draw(Graphics gr, ChartWindow2 window, WindowsContainer windowsContainer, object advParams = null)
		{
			// Nothing is drawn unless the chart shows volume profiles and this element is visible.
			// advParams is expected to be a DrawParams carrying the settings and FinanceData.
			if (!m_chartGraphRender.VolumeProfileVisible || !Visible)
				return;
			DrawParams data = (DrawParams)advParams;
			VPRenderMode mode = VPRenderMode.VolumeProfile;
			// With no RendererMode setting the histogram is drawn. DateRange mode draws only the
			// range controller and returns.
			if (data.Settings.ContainsKey(BarsSettings.RendererMode))
				mode = (VPRenderMode)data.Settings[BarsSettings.RendererMode];

			if (mode == VPRenderMode.DateRange && m_renderer != null)
			{
				m_renderer.Draw(gr, window, windowsContainer, advParams);
				return;
			}
			int count = m_items.Count;
			if (m_items.Count == 0)
				return;
			// The arrays are rebuilt only when LoadData or UpdateProfile flagged a change. This
			// happens under the lock on m_items so the dictionary is not changed while CacheData
			// enumerates it.
			if (m_needUpdateCacheBar)
			{
				lock (m_items)
				{
					CacheData(data.FinanceData);
					m_needUpdateCacheBar = false;
				}
			}

			Rectangle rect = window.ContentRectangle;
			// Clipping to the content rectangle keeps an extended maximum bar and the labels
			// inside the window.
			gr.SetClip(rect);
			DrawVolumeBars(gr, window, rect, m_prices, 
				m_amounts, count, m_volumeItemsArrayMaximum,
				data.FinanceData, m_min, m_max);
			gr.ResetClip();
		}

		protected void DrawVolumeBars(Graphics gr, ChartWindow2 window, Rectangle rect, 
			double[] prices, double[] values, int count, double maxValue, 
			AggregationOptions instrument, double min, double max)
		{
			// Nothing is drawn when count exceeds either array, as happens after ClearData has
			// replaced them with empty arrays.
			if (count > prices.Length || count > values.Length)
				return;

			// m_volumeProfileWidth is a percentage of the window width. With a 500-pixel window
			// and the default of 20, the widest bar is 100 pixels.
			float vpMaxWidth = (float)(rect.Width * m_volumeProfileWidth / 100.0);

			double yTop = rect.Top;
			double yBottom = rect.Bottom;

			double yMin = window.Coordinates.ToScrY(doChartTypeRelValue(min));
			double yMax = window.Coordinates.ToScrY(doChartTypeRelValue(max));
			// Rows are trimmed to the min/max bounds only for a custom step that differs from the
			// instrument's tick size.
			bool fitToChart = m_priceStepType == PriceStepType.Custom && instrument != null && !(m_profilePriceStep == (double)instrument.PipsSize);

			double yTemp, scrY2;
			RectangleF rectangleShadow;
			RectangleF rectangleAlign;
			RectangleF rectangleShadowAlign;
			rectangleAlign = rectangleShadowAlign = rectangleShadow = default(RectangleF);

			// min1 is the pixel height of one row in non-logarithmic modes, and min2 centres that
			// row on its price.
			float min1 = (float)getRowSize(window.Coordinates);
			float min2 = min1 / 2;

			// barWidth is pixels per unit of value. With vpMaxWidth 100 and maxValue 400, a row of
			// 200 gets 50 pixels, and the largest magnitude fills vpMaxWidth.
			double barWidth = vpMaxWidth / maxValue;
			int maxTotalLabelGlobalOffset = 0;
			double amnt = 0.0;
			for (int ind = 0; ind < count; ind++)
			{
				double dataPoint = prices[ind];
				double amount = values[ind];

				// The comparison with the maximum from CacheData is exact, so every row tied for
				// the largest magnitude counts as a maximum.
				bool isMaximum = maxValue == Math.Abs(amount);
				// An extended maximum bar takes the content width less the rectangle's left
				// offset; other bars scale by barWidth.
				int width = ExtendMaxBar && isMaximum ? window.ContentRectangle.Width - rect.Left : (int)(Math.Abs(amount) * barWidth);

				float barX = rect.X;
				// On a right-docked profile the bars grow leftward from the right edge, except an
				// extended maximum bar, which starts at the left.
				if (Docking == DockStyle.Right && !(ExtendMaxBar && isMaximum))
					barX = rect.Right - width;

				double barSum;
				// Only the numeric out value is used here. It is added to amnt for the Total label
				// before any filtering, so filtered rows still count toward the total.
				CashSeries.FormatVolume(amount, out barSum, ResultType, instrument);
				amnt += barSum;

				float barHeigth;
				// In logarithmic mode a row spans the screen positions half a step above and half
				// a step below its price. Rows not wholly inside the window are skipped.
				if (m_cashItemSettings.DisplayMode == PriceDisplayMode.Logarithmic)
				{
					getY(window.Coordinates, dataPoint, out yTemp, out scrY2);

					//	not out of visible area
					if (!(yTop <= yTemp && scrY2 <= yBottom))
						continue;

					barHeigth = (float)(scrY2 - yTemp);
					if (fitToChart)
						MakeAdjust(ref yTemp, ref barHeigth, yMin, yMax);

					rectangleShadow = new RectangleF(barX, (float)yTemp, width, barHeigth);
				}
				else
				{
					// Other modes use a fixed row height centred on the price, and rows that are
					// partly hidden are skipped.
					yTemp = (float)window.Coordinates.ToScrY(doChartTypeRelValue(dataPoint)) - min2;
					if (!(yTop <= yTemp && yTemp + min1 <= yBottom))
						continue;

					barHeigth = min1;
					if (fitToChart)
						MakeAdjust(ref yTemp, ref barHeigth, yMin, yMax);
					rectangleShadow = new RectangleF(barX, (float)yTemp, width, barHeigth);
				}

				// The vertical extent of drawn rows is kept in fields across draws until CacheData
				// resets it.
				if (rectangleShadow.Y < m_horizontalShift)
					m_horizontalShift = rectangleShadow.Y;

				if (rectangleShadow.Bottom > m_horizontalMax)
					m_horizontalMax = rectangleShadow.Bottom;

				// With the filter on, a row that fails the comparison is skipped after its extent
				// and sum have been recorded. In Delta mode the magnitude is compared, and the
				// current instrument's lot size is passed, or -1 when there is none.
				if (m_filterWas)
					if (!Utils.EvaluateDoubleComparison(
						ResultType == VolumeMode.Delta ? Math.Abs(amount) : amount,
						m_volFilterValue, m_volFilterType,
						m_chartGraphRender != null && m_chartGraphRender.CurrentInstrument != null ? m_chartGraphRender.CurrentInstrument.LotSize : -1))
						continue;

				Brush barBrush;
				// Maximum rows use the max brush even when negative. Other rows are colored by
				// sign, and zero counts as positive.
				if (isMaximum)
					barBrush = m_backBrush;
				else if (amount >= 0)
					barBrush = m_positiveVolumeColor;
				else
					barBrush = m_negativeVolumeColor;

				if (ResultType != VolumeMode.BuySell)
				{
					gr.FillRectangle(barBrush, rectangleShadow);
				}
				else	// two-side bar case
				{
					// A BuySell row draws the sell part from the bar's left edge and the buy part
					// right after it. Both use the same barWidth scale, so the pair spans the
					// width of buy plus sell.
					int posWidth = (int)(Math.Abs(m_askVolumesArray[ind]) * barWidth);
					int negWidth = (int)(Math.Abs(m_bidVolumesArray[ind]) * barWidth);
					rectangleAlign = new RectangleF(rectangleShadow.X + negWidth, rectangleShadow.Y, posWidth, rectangleShadow.Height);
					rectangleShadowAlign = new RectangleF(rectangleShadow.X, rectangleShadow.Y, negWidth, rectangleShadow.Height);
					gr.FillRectangle(m_positiveVolumeColor, rectangleAlign);
					gr.FillRectangle(m_negativeVolumeColor, rectangleShadowAlign);
				}

				// In BuySell mode each half gets its own label, showing its own volume.
				if (ResultType != VolumeMode.BuySell)
					drawBarSumText(gr, rectangleShadow, amount, instrument, ref maxTotalLabelGlobalOffset);
				else
				{
					drawBarSumText(gr, rectangleAlign, m_askVolumesArray[ind], instrument, ref maxTotalLabelGlobalOffset);
					drawBarSumText(gr, rectangleShadowAlign, m_bidVolumesArray[ind], instrument, ref maxTotalLabelGlobalOffset);
				}
			}

			if (m_showTotalValue)
			{
				// Average modes divide the summed row values by the number of price rows, giving a
				// mean per row.
				if (ResultType == VolumeMode.AvgBuySize ||
					ResultType == VolumeMode.AvgSellSize ||
					ResultType == VolumeMode.AvgTotalSize)
					amnt = amnt / prices.Count();

				// instrument must be an Instrument here, so that its DataCache can format the
				// total.
				string totalSumStr = "Total: " + ((Instrument)instrument).DataCache.GetAmountStringValue(
					instrument,
					amnt, ServiceLocator.Instance().GetSettings().GetUserDefinedSymbolCount(), Utils.VOLHANDLER);

				int textLeft = (int)rectangleShadow.Left;
				if (Docking == DockStyle.Right)
				{
					// On the right side the total is aligned so that its measured width ends at
					// the right edge.
					textLeft = rect.Right - (int)gr.MeasureString(totalSumStr, m_font).Width;
				}

				// The total sits one pixel below the lowest labelled row bottom recorded by
				// drawBarSumText.
				gr.DrawString(totalSumStr, m_font, m_sumStringBrush, textLeft, maxTotalLabelGlobalOffset + 1);
			}
		}

		private void drawBarSumText(Graphics gr, RectangleF barRect, double value, AggregationOptions instrument, ref int closestToBottomPanelCoordY)
		{
			if (barRect.Y < m_horizontalShift)		//	для определения положения и границ "Total: %BarsSum%"
				m_horizontalShift = barRect.Y;

			if (barRect.Bottom > m_horizontalMax)	//	для определения положения и границ "Total: %BarsSum%"
				m_horizontalMax = barRect.Bottom;

			double valueSimple;
			string formatedStr = CashSeries.FormatVolume(value, out valueSimple, ResultType, instrument);
			SizeF measuedSize = gr.MeasureString(formatedStr, m_font);

			// A label is drawn only if the text fits with a 12-pixel horizontal and 2-pixel
			// vertical margin. The rectangle is then inset 5 pixels on each side: a 60-pixel bar
			// fits a 40-pixel label and draws it within 50 pixels.
			if (LabelVisibility != LabelPosition.None 
				&& barRect.Width - 12 > measuedSize.Width && barRect.Height - 2 > measuedSize.Height)
			{
				barRect.X += 5;
				barRect.Width -= 10;

				StringFormat formatOnRight = LabelVisibility == LabelPosition.Left ? Utils.CenterTextOnLeft : Utils.CenterTextOnRight;
				gr.DrawString(formatedStr, m_font, m_sumStringBrush, barRect, formatOnRight);
			}
			// The lowest row bottom is tracked even when no label is drawn; moving X and Width
			// does not change Bottom.
			closestToBottomPanelCoordY = barRect.Bottom > closestToBottomPanelCoordY ? (int)barRect.Bottom : closestToBottomPanelCoordY;
		}

		/// <summary>
		/// Trims a row to lie between the screen values min and max. A bottom past max is cut back.
		/// A top above min moves down to min, and the height shrinks by the same amount: y 90,
		/// height 20, min 100 gives y 100, height 10. Results are cut to whole pixels.
		/// </summary>
		private void MakeAdjust(ref double y, ref float height, double max, double min)
		{
			if (y + height > max)
				height = (int)(max - y);

			if (y < min)
			{
				height = (int)(height - (min - y));
				y = (int)min;
			}
		}

		/// <summary>
		/// scrY1 is the screen value half a step above the price and scrY2 half a step below. Rows
		/// over 2 pixels lose a pixel at each end, leaving a gap between neighbours, and any row
		/// under 1 pixel is widened to 1.
		/// </summary>
		private void getY(ChartCoordinates pc, double baseDataPoint, out double scrY1, out double scrY2)
		{
			scrY1 = pc.ToScrY(doChartTypeRelValue(baseDataPoint + m_profilePriceStep / 2));
			scrY2 = pc.ToScrY(doChartTypeRelValue(baseDataPoint - m_profilePriceStep / 2));

			if (scrY2 - scrY1 > 2)
			{
				scrY1 += 1;
				scrY2 -= 1;
			}
			if (scrY2 - scrY1 < 1)
			{
				//граф строка с нулевой высотой;
				scrY2 = scrY1 + 1;
			}
		}

		/// <summary>
		/// The row height is the screen distance between one and two price steps, less 2 pixels,
		/// but at least 1. If one step spans 10 pixels, rows are 8 pixels high.
		/// </summary>
		private double getRowSize(ChartCoordinates pc)
		{
			{
				double scrY2 = pc.ToScrY(doChartTypeRelValue(m_profilePriceStep));
				double height = Math.Abs(  Math.Abs(pc.ToScrY(doChartTypeRelValue(m_profilePriceStep+ m_profilePriceStep))) - Math.Abs(scrY2) )-2;
				return height < 1 ? 1 : height;
			}
		}

		/// <summary>
		/// Maps a price into the value space of the chart's display mode. Every call to ToScrY in
		/// this class goes through it.
		/// </summary>
		private double doChartTypeRelValue(double absDataY)
		{
			switch (m_cashItemSettings.DisplayMode)
			{
				case PriceDisplayMode.Percent:
					return m_cashItemSettings.PercentConverter.Convert(absDataY);
				case PriceDisplayMode.Logarithmic:
					return m_cashItemSettings.LogConverter.Convert(absDataY);
				default:
					return absDataY;
			}
		}

		internal override Cursor GetCursor(ChartMouseEventArgs e)
		{
			// The controller's cursor is used only in Range style, where the date range controller
			// applies.
			if (isShowCurrentChartItemOnly && Visible && m_renderer != null && CalculatingStyle == CalculatingStyleValues.Range)
				return m_renderer.GetCursor(e);

			return base.GetCursor(e);
		}

		internal override TooltipInfo GetTooltip(ChartMouseEventArgs e)
		{
			// Tooltips come from the controller only over the value area while visible.
			if (e.MouseSpatialData == null || !e.MouseSpatialData.IsValueArea || !Visible)
				return base.GetTooltip(e);
			if (Visible && m_renderer != null)
				return m_renderer.GetTooltip(e);
			return base.GetTooltip(e);
		}

		protected virtual void ClearData()
		{
			// The arrays are replaced and the dictionary is cleared under the same lock.
			lock (this.m_items)
			{
				// Empty arrays rather than null let the length guard in DrawVolumeBars and the
				// resizing in CacheData work without null checks.
				m_prices = new double[0];
				m_amounts = new double[0];
				m_askVolumesArray = new double[0];
				m_bidVolumesArray = new double[0];
				m_items.Clear();
			}
		}

		protected virtual void CacheData(AggregationOptions instr)
		{
			// itemsMaximum starts at double.MinValue and is replaced by the first row's magnitude;
			// Draw returns before caching when there are no rows.
			double itemsMaximum = double.MinValue;
			int count = m_items.Count;

			// The arrays are resized only when the row count changed. The ask and bid arrays are
			// sized only in BuySell mode, the only mode that reads them.
			if (m_prices.Length != count)
			{
				Array.Resize(ref m_prices, count);
				Array.Resize(ref m_amounts, count);

				if (ResultType == VolumeMode.BuySell)
				{
					Array.Resize(ref m_askVolumesArray, count);
					Array.Resize(ref m_bidVolumesArray, count);
				}
			}

			int i = 0;
			// The order of the arrays follows dictionary enumeration. They need not be sorted,
			// because each row is placed by its own price.
			foreach (var item in m_items)
			{
				m_prices[i] = item.Key;
				double amount = 0.0;
				if (ResultType != VolumeMode.BuySell)
				{
					amount = GetVolumeValue(item.Value, instr, ResultType, CustomAmount);
				}
				else
				{
					double segBuyVol = GetVolumeValue(item.Value, instr, VolumeMode.BuyVolume, CustomAmount);
					double segSelVol = GetVolumeValue(item.Value, instr, VolumeMode.SellVolume, CustomAmount);
					m_askVolumesArray[i] = segBuyVol;
					m_bidVolumesArray[i] = segSelVol;
					// In BuySell mode the row amount is buy plus sell, and that sum drives the
					// scale and the maximum.
					amount = segBuyVol + segSelVol;
				}

				m_amounts[i] = amount;
				// The maximum is taken by magnitude, so negative deltas also scale the bars.
				itemsMaximum = Math.Max(Math.Abs(amount), itemsMaximum);
				i++;
			}

			m_volumeItemsArrayMaximum = itemsMaximum;

			// Resetting the tracked extent here makes the next draw measure it afresh.
			m_horizontalShift = Single.MaxValue;
			m_horizontalMax = Single.MinValue;
		}

		public static double GetVolumeValue(VPPointInfo info, AggregationOptions instr, VolumeMode volumeMode, double customAmount)
		{
			// The custom modes turn the user's amount into an instrument amount with
			// RectangleHelper.Convert2Amount before filtering trades. Any mode without a case,
			// including BuySell, returns 0.
			switch (volumeMode)
			{
				case VolumeMode.TotalVolume:
					return info.TotalVolume;
				case VolumeMode.BuyVolume:
					return info.BuyVolume;
				case VolumeMode.SellVolume:
					return info.SellVolume;
				case VolumeMode.Delta:
					return info.Delta();
				case VolumeMode.AvgTotalSize:
					return info.AvgSize();
				case VolumeMode.AvgBuySize:
					return info.AvgBuySize();
				case VolumeMode.AvgSellSize:
					return info.AvgSellSize();
				case VolumeMode.CustomVolumeTrades:
					return info.VolumesFiltered(RectangleHelper.Convert2Amount(instr, customAmount, false));
				case VolumeMode.CustomBuyVolumeTrades:
					return info.BuyCustomVolumeTrades(RectangleHelper.Convert2Amount(instr, customAmount, false));
				case VolumeMode.CustomSellVolumeTrades:
					return info.SellCustomVolumeTrades(RectangleHelper.Convert2Amount(instr, customAmount, false));
				case VolumeMode.Trades:
					return info.TradesVolume;
				case VolumeMode.Equity:
					return info.EquityVolume;
			}
			return 0;
		}

		protected DepthDataProvider GetDataProvider()
		{
			// The provider is reached through source, subscription hub, cache and owner; any
			// missing link yields null, and callers then skip the provider.
			if (m_dataSource == null || m_dataSource.SubscriptionHub == null)
				return null;
			DataCacheBase cache = m_dataSource.SubscriptionHub.GetCache();
			if (cache == null || cache.GetOwner() == null)
				return null;
			return cache.GetOwner().GetDepthProvider();
		}

		/// <summary>
		/// Loads data for the particular portion
		/// </summary>
		/// <param name="obj">null</param>
		protected virtual void LoadData(object obj)
		{
			try
			{
				// This first clear empties the profile while the provider updates. The second,
				// under the lock, drops rows that UpdateProfile added meanwhile before the loaded
				// rows go in.
				ClearData();
				if (m_dataSource == null)
					return;

				DepthDataProvider provider = GetDataProvider();
				// RangeStart and RangeEnd are read here and again below. In Periodic style each
				// read recomputes them from the clock.
				provider?.UpdateRange(DataSource, RangeStart.Ticks, RangeEnd.Ticks, null, false);

				lock (this.m_items)
				{
					ClearData();

					// DataSource is cast to VolumeSeries, and GetVPItems receives m_min and m_max
					// by reference.
					var items = VPPointInfo.GetVPItems(
						(VolumeSeries)DataSource,
						RangeStart, RangeEnd,
						m_profilePriceStep, ref m_min, ref m_max);
					foreach (var item in items)
						m_items[item.Key] = item.Value;
					m_needUpdateCacheBar = true;
				}


				// Only a load that completes clears m_workingThread. An abort is swallowed without
				// touching IsLoading, which CancelDataLoad has already lowered. Any other failure
				// only lowers the flag and keeps whatever rows were stored.
				m_workingThread = null;
				IsLoading = false;
			}
			catch (ThreadAbortException)
			{

			}
			catch (Exception) 
			{
				IsLoading = false;
			}
		}

		private void subscribeOnChartBarsCache()
		{
			DepthDataProvider provider = GetDataProvider();
			// The subscription registers this object as a Level2 listener for m_dataSource, which
			// is what brings quotes to newQuote.
			if (provider != null)
				provider.Subscribe(this, m_dataSource);
		}

		private void unsubscribeOnChartBarsCache()
		{
			DepthDataProvider provider = GetDataProvider();
			if (provider != null)
				provider.Unsubscribe(this, m_dataSource);
		}

		/// <summary>
		/// Handles OnDateRangeChanged to fit the profile to DateRange
		/// </summary>
		/// <param name="from">Profile date range start</param>
		/// <param name="to">Profile date range end</param>
		private void m_renderer_OnDateRangeChanged(double from, double to)
		{
			// Any change from the controller switches the period to Custom, so later reads return
			// the stored dates. The controller passes binary DateTime values as doubles, which
			// FromBinary turns back into dates.
			m_drrPredefinedPeriodType = DateTimePeriodType.Custom;
			RangeStart = DateTime.FromBinary((long)from);
			RangeEnd = DateTime.FromBinary((long)to);

			DataSource = DataSource;			//	for method IsValid
			QueueDataLoad();
		}
		#endregion

		#region IDataConsumer Members

		public void newQuote(QuoteMessage message)
		{
			try
			{
				// Exceptions go to Utils.ProcessException instead of reaching the caller.
				UpdateProfile(message);
			}
			catch (Exception e)
			{
				Utils.ProcessException(e);
			}
		}

		/// <summary>
		/// Holds updating profile data every quote message recived
		/// </summary>
		/// <param name="message"></param>
		protected virtual void UpdateProfile(QuoteMessage message)
		{
			Quote3Message quote = message as Quote3Message;
			if (quote == null) return;

			// Quotes outside the range are ignored. In Periodic style both bounds are recomputed
			// for each quote.
			if (!(RangeStart <= message.cTime && message.cTime <= RangeEnd))
				return;

			// Prices snap to the nearest profile step so live quotes share keys with the rows from
			// LoadData.
			double price = VPPointInfo.RoundPriceByStep(quote.Price, m_profilePriceStep, VPPointInfo.VPPointInfoSide.Nearest, null);

			lock (this.m_items)
			{
				if (!m_items.TryGetValue(price, out VPPointInfo _item))
					m_items[price] = _item = new VPPointInfo();

				_item.Add(quote);
				// The flag makes the next Draw rebuild the arrays under the same lock.
				m_needUpdateCacheBar = true;
			}
		}

		protected AggregationOptions GetInstrument()
		{
			AggregationOptions _Instrument = null;
			if (DataSource != null)
			{
				QuoteSubscriptionHub hub = DataSource.SubscriptionHub;
				if (hub?.GetCache() != null)
					_Instrument = ((Level2Instrument)ServiceLocator.Instance().Context.GetLevel2()).FindInstrument(DataSource.GetSymbol());
			}

			return _Instrument;
		}

		#endregion


		public override System.Collections.ArrayList Properties
		{
			get
			{
				// Every name carries the docking prefix, so the left, right and fill profiles keep
				// separate settings. visible hides entries for a docking other than the chart's
				// profile dock.
				ArrayList wwData = base.Properties;
				string group = null;
				string separatorGroupSaved = null;
				string prefix = null;
				bool visible = true;
				GetPropertiesSettings(ref group, ref separatorGroupSaved, ref prefix, ref visible);

				// When groups are hidden, the entry goes to the hidden group. The entries that
				// follow the Visible checkbox come from AssignedPropertyForVisible.
				DynProperty prop = new DynProperty(prefix + "VolumeProfile.Visible", Visible, 4, IsGroupVisible ? group : "property.hidden");
				prop.Visible = visible;
				prop.SortIndex = 0;
				prop.SeparatorGroup = separatorGroupSaved;
				prop.EnabilityValue = (int)Docking;				
				prop.AssignedProperty.AddRange(AssignedPropertyForVisible(prefix));
				wwData.Add(prop);

				prop = new DynProperty(prefix + "VolumeProfile.Filter.Active", m_filterWas, 4, group);
				prop.Visible = visible;
				prop.Enabled = Visible;
				prop.SortIndex = 1;
				prop.SeparatorGroup = separatorGroupSaved;
				// The filter checkbox controls the operator and value entries.
				prop.AssignedProperty = new List<string>() 
				{
					prefix + "VolumeProfile.Filter.Operator",
					prefix + "VolumeProfile.Filter.Value"
				};
				prop.DynPropertyRelationType = DynPropertyRelation.Active;
				wwData.Add(prop);

				prop = new DynProperty(prefix + "VolumeProfile.Filter.Operator", (int)m_volFilterType, 185, group);
				// Operator and value are visible only while the filter is on.
				prop.Visible = visible && m_filterWas;
				prop.SortIndex = 2;
				prop.SeparatorGroup = separatorGroupSaved;
				prop.COMBOBOX_TYPE = 0;
				prop.ObjectVariants = new object[] 
				{
						new Utils.ComboItem("=", (int)ComparingSymbols.Equal),
						new Utils.ComboItem(">", (int)ComparingSymbols.More),
						new Utils.ComboItem(">=", (int)ComparingSymbols.MoreOrEqual),
						new Utils.ComboItem("<", (int)ComparingSymbols.Less),
						new Utils.ComboItem("<=", (int)ComparingSymbols.LessOrEqual)
				};
				wwData.Add(prop);

				prop = new DynProperty(prefix + "VolumeProfile.Filter.Value", m_volFilterValue, 1, group);
				prop.Visible = visible && m_filterWas;
				prop.SortIndex = 3;
				prop.SeparatorGroup = separatorGroupSaved;
				prop.Minimal = 0;
				prop.Increment = 1;
				prop.DecimalPlaces = 0;
				prop.Maximal = 1000000000000000000;
				wwData.Add(prop);

				prop = new DynProperty(prefix + "VolumeProfile.ResultType", (int)ResultType, 185, group);
				prop.Visible = visible;
				prop.Enabled = Visible;
				prop.SortIndex = 5;
				prop.SeparatorGroup = separatorGroupSaved;
				prop.COMBOBOX_TYPE = 0;
				prop.DynPropertyRelationType = DynPropertyRelation.ParentEditorItem;
				prop.AssignedProperty = new List<string>() 
				{
					prefix + "VolumeProfile.CustomAmount",
					prefix + "VolumeProfile.ShowTotals"
				};
				prop.ObjectVariants = new object[] 
				{
					new Utils.ComboItem(
						Localizer.Translate("property.VolumeMode.Delta"),
						(int)VolumeMode.Delta),
					new Utils.ComboItem(
						Localizer.Translate("property.VolumeMode.TotalVolume"),
						(int)VolumeMode.TotalVolume),
					new Utils.ComboItem(
						Localizer.Translate("property.VolumeMode.BuyVolume"),
						(int)VolumeMode.BuyVolume),
					new Utils.ComboItem(
						Localizer.Translate("property.VolumeMode.SellVolume"),
						(int)VolumeMode.SellVolume),
					new Utils.ComboItem(
						Localizer.Translate("property.VolumeMode.AvgTotalSize"),
						(int)VolumeMode.AvgTotalSize),
					new Utils.ComboItem(
						Localizer.Translate("property.VolumeMode.AvgBuySize"),
						(int)VolumeMode.AvgBuySize),
					new Utils.ComboItem(
						Localizer.Translate("property.VolumeMode.AvgSellSize"),
						(int)VolumeMode.AvgSellSize),
					new Utils.ComboItem(
						Localizer.Translate("property.VolumeMode.CustomVolumeTrades"),
						(int)VolumeMode.CustomVolumeTrades),
					new Utils.ComboItem(
						Localizer.Translate("property.VolumeMode.CustomBuyVolumeTrades"),
						(int)VolumeMode.CustomBuyVolumeTrades),
					new Utils.ComboItem(
						Localizer.Translate("property.VolumeMode.CustomSellVolumeTrades"),
						(int)VolumeMode.CustomSellVolumeTrades),
					new Utils.ComboItem(
						Localizer.Translate("property.VolumeMode.Trades"),
						(int)VolumeMode.Trades),
					new Utils.ComboItem(
						Localizer.Translate("property.VolumeMode.BuySell"),
						(int)VolumeMode.BuySell)
				};
				wwData.Add(prop);

				// ShowTotals is enabled only for these modes, which leave out the three custom
				// trade modes; EnabilityValue ties the entry to the chosen ResultType.
				var showTotalEnabledModes = new int[] {
					(int)VolumeMode.Delta,
					(int)VolumeMode.TotalVolume,
					(int)VolumeMode.BuyVolume,
					(int)VolumeMode.AvgTotalSize,
					(int)VolumeMode.AvgBuySize,
					(int)VolumeMode.AvgSellSize,
					(int)VolumeMode.Trades,
					(int)VolumeMode.SellVolume,
					(int)VolumeMode.BuySell,
				};
				prop = new DynProperty(prefix + "VolumeProfile.ShowTotals", m_showTotalValue, 4, group);
				prop.Visible = visible;
				prop.Enabled = Visible && showTotalEnabledModes.Contains((int)ResultType);
				prop.SortIndex = 7;
				prop.EnabilityValue = showTotalEnabledModes;
				prop.SeparatorGroup = separatorGroupSaved;
				wwData.Add(prop);

				int digits = 2;
				double increment = 0.01;
				if (m_chartGraphRender != null)
					RectangleHelper.GetAmountDigits(m_chartGraphRender.CurrentInstrument, out digits, out increment, Utils.VOLHANDLER);
				prop = new DynProperty(prefix + "VolumeProfile.CustomAmount", CustomAmount, 1, group);
				prop.Visible = visible;
				prop.SortIndex = 6;
				prop.SeparatorGroup = separatorGroupSaved;
				prop.EnabilityValue = new int[]{
					(int)VolumeMode.CustomVolumeTrades,
						(int)VolumeMode.CustomBuyVolumeTrades,(int)VolumeMode.CustomSellVolumeTrades,
				};
				// CustomAmount is editable only in the three custom trade modes.
				prop.Enabled = ResultType == VolumeMode.CustomVolumeTrades || ResultType == VolumeMode.CustomBuyVolumeTrades || ResultType == VolumeMode.CustomSellVolumeTrades;
				prop.Minimal = 0;
				prop.DecimalPlaces = digits;
				prop.Increment = increment;
				wwData.Add(prop);


				//warning, these tow lines is strictly syncronized (CustomStep depends on PriceStep)
				prop = new DynProperty(prefix + "VolumeProfile.PriceStep", (int)m_priceStepType, 185, group);
				prop.Visible = visible;
				prop.Enabled = Visible;
				prop.SortIndex = 12;
				prop.SeparatorGroup = separatorGroupSaved;
				prop.COMBOBOX_TYPE = 0;
				prop.DynPropertyRelationType = DynPropertyRelation.ParentEditorItem;
				prop.AssignedProperty = new List<string>() { prefix + "VolumeProfile.CustomStep" };
				prop.ObjectVariants = new object[] 
				{
						new Utils.ComboItem(
							Localizer.Translate("property.VolumeProfile.PriceStep.MinTick"),
							(int)PriceStepType.MinTick),
						new Utils.ComboItem(
							Localizer.Translate("property.VolumeProfile.PriceStep.Custom"),
							(int)PriceStepType.Custom)
				};
				wwData.Add(prop);

				//warning: min tick step can change while application executes
				var instr = GetInstrument();
				// A custom step of zero shows the instrument's tick size. When an instrument
				// exists, its tick also becomes the editor's minimum and increment.
				double pipsSize = m_customPriceStep;
				if (m_customPriceStep == 0 && instr != null)
					pipsSize = (double)instr.PipsSize;
				prop = new DynProperty(prefix + "VolumeProfile.CustomStep", pipsSize, 1, group);
				prop.Visible = visible;
				prop.Enabled = Visible;
				prop.SortIndex = 13;
				prop.SeparatorGroup = separatorGroupSaved;
				GetInstrument();
				prop.Minimal = 0.00001;
				prop.DecimalPlaces = 5;
				prop.Maximal = 999999999;
				prop.Enabled = m_priceStepType == PriceStepType.Custom;
				prop.EnabilityValue = (int)PriceStepType.Custom;
				if (instr != null)
					prop.Increment = prop.Minimal = (double)instr.PipsSize;

				wwData.Add(prop);


				// Colors travel as ARGB integers, and callBack turns them back with
				// Color.FromArgb.
				prop = new DynProperty(prefix + "VolumeProfile.HistogramColor.Positive", PositiveColor.ToArgb(), 2, group);
				prop.Visible = visible;
				prop.Enabled = Visible;
				prop.SortIndex = 14;
				prop.SeparatorGroup = separatorGroupSaved;
				wwData.Add(prop);

				prop = new DynProperty(prefix + "VolumeProfile.HistogramColor.Negative", NegativeColor.ToArgb(), 2, group);
				prop.Visible = visible;
				prop.Enabled = Visible;
				prop.SortIndex = 15;
				prop.SeparatorGroup = separatorGroupSaved;
				wwData.Add(prop);

				prop = new DynProperty(prefix + "VolumeProfile.HistogramColor.MaxValue", MaxValueColor.ToArgb(), 2, group);
				prop.Visible = visible;
				prop.Enabled = Visible;
				prop.SortIndex = 16;
				prop.SeparatorGroup = separatorGroupSaved;
				wwData.Add(prop);

				prop = new DynProperty(prefix + "VolumeProfile.LabelVisibility", (int)LabelVisibility, 185, group);
				prop.Visible = visible;
				prop.Enabled = Visible;
				prop.SortIndex = 20;
				prop.SeparatorGroup = separatorGroupSaved;
				prop.COMBOBOX_TYPE = 0;
				prop.ObjectVariants = new object[] 
				{
						new Utils.ComboItem(
							Localizer.Translate("property.LabelVisibility.None"),
							(int)LabelPosition.None),
						new Utils.ComboItem(
							Localizer.Translate("property.LabelVisibility.Left"),
							(int)LabelPosition.Left),
						new Utils.ComboItem(
							Localizer.Translate("property.LabelVisibility.Right"),
							(int)LabelPosition.Right)
				};
				wwData.Add(prop);

				wwData.AddRange(AdditionalProperties(prefix, separatorGroupSaved, group, visible));

				return wwData;
			}
		}

		protected virtual ArrayList AdditionalProperties(string prefix, string separatorGroup, string group, bool visible)
		{
			// Adds the width, the calculating style, the controller window's own properties, the
			// period and the custom dates.
			ArrayList wwData = new ArrayList();

			DynProperty prop = new DynProperty(prefix + "VolumeProfile.Width", m_volumeProfileWidth, 0, group);
			prop.Visible = visible;
			prop.Enabled = Visible;
			prop.SortIndex = 4;
			prop.SeparatorGroup = separatorGroup;
			prop.Minimal = 0;
			prop.Increment = 1;
			prop.Maximal = 100;
			wwData.Add(prop);

			prop = new DynProperty(prefix + "VolumeProfile.CalculatingStyle", (int)CalculatingStyle, 185, group);
			prop.Visible = visible;
			prop.Enabled = Visible;
			prop.SortIndex = 7;
			prop.SeparatorGroup = separatorGroup;
			prop.COMBOBOX_TYPE = 0;
			prop.DynPropertyRelationType = DynPropertyRelation.ParentEditorItem;
			prop.AssignedProperty = new List<string>() 
			{
				prefix + "VolumeProfile.CalculatingPeriod"
			};
			// KeepRange belongs to the controller window but is linked to the calculating style
			// selector.
			if (m_renderer != null && m_renderer.Window != null)
				prop.AssignedProperty.Add(m_renderer.Window.BasePropertyPrefix + ".KeepRange");
			prop.ObjectVariants = new object[] 
			{
					new Utils.ComboItem(
						Localizer.Translate("property.VolumeProfile.FromPeriod"),
						(int)CalculatingStyleValues.Periodic),
					new Utils.ComboItem(
						Localizer.Translate("property.VolumeProfile.PriceRange"),
						(int)CalculatingStyleValues.Range)
			};
			wwData.Add(prop);


			if (m_renderer != null && m_renderer.Window != null)
			{
				ArrayList list = m_renderer.Window.Properties;
				prop = DynProperty.FindProperty(list, m_renderer.Window.BasePropertyPrefix + ".KeepRange");
				if (prop != null)
				{
					prop.Visible = visible;
					// KeepRange is editable only in Range style.
					prop.Enabled = Visible && CalculatingStyle == CalculatingStyleValues.Range;
					prop.EnabilityValue = (int)CalculatingStyleValues.Range;
					prop.SortIndex = 8;
					prop.SeparatorGroup = separatorGroup;
				}
				// All properties of the controller window are appended, not only KeepRange.
				wwData.AddRange(list);
			}

			prop = new DynProperty(prefix + "VolumeProfile.CalculatingPeriod", (int)m_drrPredefinedPeriodType, 185, group);
			prop.Visible = visible;
			prop.Enabled = Visible && CalculatingStyle == CalculatingStyleValues.Periodic;
			prop.EnabilityValue = (int)CalculatingStyleValues.Periodic;
			prop.SortIndex = 9;
			prop.SeparatorGroup = separatorGroup;
			prop.COMBOBOX_TYPE = 0;
			prop.DynPropertyRelationType = DynPropertyRelation.ParentEditorItem;
			prop.AssignedProperty = new List<string>() 
			{
				prefix + "VolumeProfile.RangeDate"
			};
			prop.ObjectVariants = new object[] 
			{
					new Utils.ComboItem(
						Localizer.Translate("enum.DateTimePeriodType.Today"),
						(int)DateTimePeriodType.Today),
					new Utils.ComboItem(
						Localizer.Translate("enum.DateTimePeriodType.Yesterday"),
						(int)DateTimePeriodType.Yesterday),
					new Utils.ComboItem(
						Localizer.Translate("enum.DateTimePeriodType.CurrentWeek"),
						(int)DateTimePeriodType.CurrentWeek),
					new Utils.ComboItem(
						Localizer.Translate("enum.DateTimePeriodType.LastWeek"),
						(int)DateTimePeriodType.LastWeek),
					new Utils.ComboItem(
						Localizer.Translate("enum.DateTimePeriodType.CurrentMonth"),
						(int)DateTimePeriodType.CurrentMonth),
					new Utils.ComboItem(
						Localizer.Translate("enum.DateTimePeriodType.LastMonth"),
						(int)DateTimePeriodType.LastMonth),
					new Utils.ComboItem(
						Localizer.Translate("enum.DateTimePeriodType.Custom"),
						(int)DateTimePeriodType.Custom)
			};
			wwData.Add(prop);

			// RangeDate holds the Periodic-style pair as a tuple. It is editable only for a Custom
			// period in Periodic style.
			prop = new DynProperty(prefix + "VolumeProfile.RangeDate", new Tuple<DateTime, DateTime>(m_drrFromDate, m_drrToDate), 5, group);
			prop.Visible = visible;
			prop.SortIndex = 10;
			prop.SeparatorGroup = separatorGroup;
			prop.Enabled = Visible && m_drrPredefinedPeriodType == DateTimePeriodType.Custom && CalculatingStyle == CalculatingStyleValues.Periodic;
			prop.EnabilityValue = (int)DateTimePeriodType.Custom;
			prop.ObjectVariants = new object[] 
			{
					DateTimePickerType.DateTimeTZ
			};
			wwData.Add(prop);					//RangeDate

			return wwData;
		}

		public override void callBack(ArrayList properties)
		{
			// While m_profileUpdateLocked is set, every QueueDataLoad triggered by these settings
			// only clears the profile. The real reload runs once, after the finally block.
			m_profileUpdateLocked = true;
			try
			{
				base.callBack(properties);

				string group = null;
				string separatorGroupSaved = null;
				string prefix = null;
				bool visible = true;
				GetPropertiesSettings(ref group, ref separatorGroupSaved, ref prefix, ref visible);

				DynProperty wwRect = DynProperty.FindProperty(properties, prefix + "VolumeProfile.Visible");
				if (wwRect != null)
					Visible = (bool)wwRect.Value;

				wwRect = DynProperty.FindProperty(properties, prefix + "VolumeProfile.Filter.Active");
				if (wwRect != null)
					m_filterWas = (bool)wwRect.Value;

				wwRect = DynProperty.FindProperty(properties, prefix + "VolumeProfile.Filter.Operator");
				if (wwRect != null)
					m_volFilterType = (ComparingSymbols)((int)wwRect.Value);

				wwRect = DynProperty.FindProperty(properties, prefix + "VolumeProfile.Filter.Value");
				if (wwRect != null)
					m_volFilterValue = (double)wwRect.Value;

				wwRect = DynProperty.FindProperty(properties, prefix + "VolumeProfile.ResultType");
				if (wwRect != null)
					ResultType = (VolumeMode)wwRect.Value;

				wwRect = DynProperty.FindProperty(properties, prefix + "VolumeProfile.CustomAmount");
				if (wwRect != null)
					CustomAmount = (double)wwRect.Value;

				wwRect = DynProperty.FindProperty(properties, prefix + "VolumeProfile.ShowTotals");
				if (wwRect != null)
				{
					// A ShowTotals entry that the editor shows as disabled turns totals off.
					if (wwRect.Enabled)
						m_showTotalValue = (bool)wwRect.Value;
					else
						m_showTotalValue = false;
				}

				wwRect = DynProperty.FindProperty(properties, prefix + "VolumeProfile.PriceStep");
				// PriceStep is applied only from an int value.
				if (wwRect != null && wwRect.Value is int)
					PriceStep = (PriceStepType)wwRect.Value;

				wwRect = DynProperty.FindProperty(properties, prefix + "VolumeProfile.CustomStep");
				// The custom step and the step type both feed updProfilePriceStep at the end of
				// this method.
				if (wwRect != null)
					m_customPriceStep = (double)wwRect.Value;

				wwRect = DynProperty.FindProperty(properties, prefix + "VolumeProfile.LabelVisibility");
				if (wwRect != null)
					LabelVisibility = (LabelPosition)wwRect.Value;

				wwRect = DynProperty.FindProperty(properties, prefix + "VolumeProfile.HistogramColor.Positive");
				if (wwRect != null)
					PositiveColor = Color.FromArgb((int)wwRect.Value);

				wwRect = DynProperty.FindProperty(properties, prefix + "VolumeProfile.HistogramColor.Negative");
				if (wwRect != null)
					NegativeColor = Color.FromArgb((int)wwRect.Value);

				wwRect = DynProperty.FindProperty(properties, prefix + "VolumeProfile.HistogramColor.MaxValue");
				if (wwRect != null)
					MaxValueColor = Color.FromArgb((int)wwRect.Value);

				AdditionalCallback(properties, prefix);

				// The step is recomputed after every setting and before the reload.
				updProfilePriceStep();
			}
			finally
			{
				m_profileUpdateLocked = false;
			}
			QueueDataLoad();
		}

		protected virtual void AdditionalCallback(ArrayList properties, string prefix)
		{
			DynProperty prop = DynProperty.FindProperty(properties, prefix + "VolumeProfile.Width");
			if (prop != null)
				m_volumeProfileWidth = (int)prop.Value;

			prop = DynProperty.FindProperty(properties, prefix + "VolumeProfile.CalculatingStyle");
			if (prop != null && prop.Value is int)
				CalculatingStyle = (CalculatingStyleValues)prop.Value;

			prop = DynProperty.FindProperty(properties, prefix + "VolumeProfile.CalculatingPeriod");
			if (prop != null && prop.Value is int)
				m_drrPredefinedPeriodType = (DateTimePeriodType)((int)prop.Value);

			prop = DynProperty.FindProperty(properties, prefix + "VolumeProfile.RangeDate");
			if (prop != null && prop.Value is Tuple<DateTime, DateTime> t)
			{
				this.m_drrFromDate = t.Item1;
				this.m_drrToDate = t.Item2;
			}

			if (m_renderer != null)
			{
				// The controller is shown only in Range style.
				m_renderer.Visible = CalculatingStyle == CalculatingStyleValues.Range;
				if (m_renderer.Window != null)
					m_renderer.Window.callBack(properties);

				// _visibilityChanged comes from the Visible assignment made earlier in callBack.
				if (_visibilityChanged)		//	set active range on range visibility change
					SetDeafaultRange(m_windowData, false);

				// In Range style the profile takes its range from the controller after the
				// controller window has applied the editor values.
				if (m_renderer.Visible)
				{
					RangeStart = m_renderer.RangeStart;
					RangeEnd = m_renderer.RangeEnd;
				}
			}
			// Reassigning the source reruns the validity check and clears the profile if it fails.
			DataSource = DataSource;
			// When this runs from callBack, m_profileUpdateLocked turns the load into a clear.
			QueueDataLoad();
		}

		protected virtual string[] AssignedPropertyForVisible(string prefix)
		{
			// Names of the editor entries tied to the Visible checkbox, each with the docking
			// prefix. Subclasses can override the list.
			return new string[]{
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

		#region Themes changing & localization
		public override void ThemeChanged()
		{
			base.ThemeChanged();

			// Theme colors go through the brush-recreating setters and replace any colors chosen
			// in the editor.
			FontColor = ThemeProvider.ThemeManager().BaseThemeInfo.Chart_VolumeBarFontColor;
			MaxValueColor = ThemeProvider.ThemeManager().BaseThemeInfo.Chart_VolumeProfileMaxValueColor;
			NegativeColor = ThemeProvider.ThemeManager().BaseThemeInfo.Chart_VolumeProfileNegativeValueColor;
			PositiveColor = ThemeProvider.ThemeManager().BaseThemeInfo.Chart_VolumeProfilePositiveValueColor;
			m_font = ThemeProvider.ThemeManager().BaseThemeInfo.Font_9px_regular;
			// Left and right profiles highlight their date range in different theme colors. A
			// controller here is expected to have a Window.
			if (m_renderer != null)
				m_renderer.Window.HighlightColor = Docking == DockStyle.Right? ThemeProvider.ThemeManager().BaseThemeInfo.Chart_RightVolumeProfileDateRangeColor: ThemeProvider.ThemeManager().BaseThemeInfo.Chart_LeftVolumeProfileDateRangeColor;
				
		}

		public override void Localize()
		{
			base.Localize();
			if (m_renderer != null)
				m_renderer.Title = Localizer.Translate("chart.volumeProfile.Name");
		}
		#endregion


		protected virtual void GetPropertiesSettings(ref string group, ref string separatorGroup, ref string prefix, ref bool visible)
		{
			// The prefix is the docking name. For DockStyle.Right, entries become names such as
			// RightVolumeProfile.Width.
			group = "property.VolumeProfile";
			separatorGroup = GetSeparatorGroup(Docking);
			prefix = Docking.ToString();
			visible = Docking == m_chartGraphRender.ProfileDockStyle;
		}

		public static string GetSeparatorGroup(DockStyle docking)
		{			
			// Each docking side gets its own separator group key for the editor.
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

		void updProfilePriceStep() 
		{
			// The min-tick step is the instrument's tick size, or 0.00001 when no instrument is
			// found. The Custom type uses m_customPriceStep as it stands.
			if (m_priceStepType != PriceStepType.Custom)
			{
				var instr = GetInstrument();
				m_profilePriceStep = instr == null ? 0.00001 : (double)instr.PipsSize;
			}
			else
				m_profilePriceStep = m_customPriceStep;
		}
		/// <summary>
		/// Checks boundaries to prevent exceptions in View or model on Draw
		/// </summary>
		/// <returns></returns>
		protected virtual bool IsDateTimeBordersValid()		
		{
			// Years before 1970 are rejected, and QueueDataLoad then skips the load without
			// clearing.
			if (RangeStart.Year < 1970 || RangeEnd.Year < 1970)
				return false;

			return true;
		}
	}
}
