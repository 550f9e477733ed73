/*
 * Draws up to three volume-weighted average price lines over a chart's cash series, each with its
 * own calculation cycle, time window and pen. The outer renderer holds the shared settings (tick
 * data, historical mode, calculation price), checks whether the series aggregation is supported
 * and subscribes to the source's length-change events. Each nested line gets a points source from
 * VWAPLinePointsManager, receives results through UpdateVWAP and caches points keyed by interval
 * completion time. Drawing, autoscale and label formatting all read those cached points. Property
 * edits go through callBack, which compares settings snapshots taken before and after and reloads
 * only when the effective settings changed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using AppCore;
using ChartModel;
using Localization;
using TimeUtils;
using ChartDataType = com.TalnoNor.Trading.cash.ChartDataType;
using DynProperty = com.TalnoNor.Trading.util.DynProperty;
using Utils = com.TalnoNor.Trading.util.Utils;
using VWAPCalculationCycle = com.TalnoNor.Trading.cache.VWAPCalculationCycle;
using VWAPCalculationPrice = com.TalnoNor.Trading.cache.VWAPCalculationPrice;

namespace Charting
{
	/// <summary>
	/// Visible starts false, so no line loads until the renderer is shown. A line loads only when
	/// the renderer and that line are both visible and neither error flag is set.
	/// </summary>
	public class VwapRenderer : ChartElement
	{
		private bool useTickData;
		private bool isHistoricalMode;
		private VWAPCalculationPrice calculationPrice;
		private List<VwapLine> lines;
		private AdvancedChart2 chart;
		private PriceFormatter formatter;
		/// <summary>
		/// Set by CheckAggregation when the series period or data type is not supported. While it
		/// is true, Draw skips, Reload loads nothing and no length-change handler is subscribed.
		/// </summary>
		private bool hasAggregationError;
		/// <summary>
		/// Cleared by LoadTickData once a formatter exists; it blocks loading and drawing in the
		/// same way as the aggregation flag.
		/// </summary>
		private bool hasTickError;
		/// <summary>
		/// Invoked after every real change of Visible, so the owner can show or hide the VWAP
		/// plate.
		/// </summary>
		private Action toggleVwapPlate;
		/// <summary>
		/// Maps each calculation cycle to its localized plate name. It stays empty until Localize
		/// runs, and FormatLineLabel looks cycles up here.
		/// </summary>
		private Dictionary<VWAPCalculationCycle, string> cycleNames;
		private string statusText;
		/// <summary>
		/// Kept so that RefreshTimeZone reloads the lines only when the configured zone differs.
		/// </summary>
		private TimeZoneInfo timeZone;
		
		public VwapRenderer(AdvancedChart2 chart, Action toogleVWAPPlate)
			: base()
		{
			timeZone = ServiceLocator.Current().GetSettings().GetTimeZone();
			this.chart = chart;
			toggleVwapPlate = toogleVWAPPlate;
			calculationPrice = VWAPCalculationPrice.Close;
			lines = new List<VwapLine>();
			// Exactly three lines are created, numbered 1 to 3. ThemeChanged relies on indices 0
			// to 2, and each number becomes that line's property prefix.
			for (int i = 0; i < 3; ++i)
			    lines.Add(new VwapLine(i + 1, this));
			Visible = false;
			cycleNames = new Dictionary<VWAPCalculationCycle, string>();
		}
		
		public CashSeries Series 
		{ 
		    private get { return DataContext as CashSeries; } 
			set 
			{
			    // Detaches from the old source before DataContext is replaced, because afterwards
			    // Series already refers to the new value.
			    UnsubscribeVWAPSeriesData();
			    DataContext = value;
			    if (Series?.Source == null) return;
				// The formatter must come first: LoadTickData clears the tick error only when it
				// exists, and labels and rounding use it.
				formatter = ((Level2Instrument)ServiceLocator.Current().Instruments.GetLevel2Provider()).GetPriceFormatter(Series.Source.GetSymbol());
				CheckAggregation(); 
				LoadTickData();
				// Subscribing last lets it see the error flags just computed, so no handler is
				// added while either flag is set.
				SubscribeVWAPSeriesData(); 
			}
		}
		
		public int VisibleLineCount 
		{ 
		    get 
			{ 
			    // Counts lines whose own flag is set, whether or not the renderer itself is
			    // visible. FormatLineLabel and GetLineBrush index into this same visible subset.
			    return (from ln in lines where ln.visible select ln).Count(); 
			} 
		}
		
		public bool HasVisibleLine 
		{ 
		    get 
			{ 
			    // True when any line is dirty, that is, it has requested its points source and has
			    // not yet received the LinePointsSourceLoadRequired update.
			    return (from ln in lines where ln.dirty select ln).Any(); 
			} 
		}
		
		public string StatusMessage 
		{
			get { return statusText; }
			set 
			{
			    statusText = value;
				// Each status change repaints the window so the message shows at once; a null
				// chart or window skips the repaint.
				chart?.Window?.Repaint();
			}
		}
		
		public override bool Visible 
		{ 
		    get { return base.Visible; }
			set
			{
				// Assigning the current value does nothing, so there is no reload and no plate
				// toggle.
				if (Visible == value) return;
				base.Visible = value;
				// Reload releases each line's source and loads again only if the renderer is now
				// visible, so hiding frees all sources.
				ReloadLines(false);
				toggleVwapPlate?.Invoke();
			}
		}
		
		/// <summary>
		/// Autoscale follows visibility. The value passed to the setter is stored in the base but
		/// this getter never reads it back.
		/// </summary>
		public override bool UseInAutoscale { get => Visible; set => base.UseInAutoscale = value; }
		
		public override void Draw(Graphics gr, ChartWindow2 window, WindowsContainer windowsContainer, object advParams = null)
		{
		    // Nothing is drawn while hidden or while either error flag is set; each line also
		    // skips itself while it is hidden or dirty.
		    if (!Visible || hasAggregationError || hasTickError) return;
			DrawParams paneDrawingData = advParams as DrawParams;
			// DrawParams are required because each line adds its current-value price label to
			// PriceScaleLabels.
			if (null == paneDrawingData) return;
			CashSeries vwapSeries = Series;
		    if (null == vwapSeries) return;
			// Clipping and smoothing are restored after the loop, so later chart elements draw
			// with the previous state.
			gr.SetClip(window.ContentRectangle);
			SmoothingMode prevSmoothingMode = gr.SmoothingMode;
			gr.SmoothingMode = SmoothingMode.HighQuality;
			foreach (var lr in lines) lr.Render(gr, window, vwapSeries, paneDrawingData);
			gr.SmoothingMode = prevSmoothingMode;
			gr.ResetClip();
		}
			
		public override bool FindMinMax(out double min, out double max, ChartWindow2 window)
		{
			CashSeries vwapSeries = Series;
			if (null != vwapSeries)
			{
				Interval<long> windowInterval = new Interval<long>();
				decimal timeFrom = 0, timeTo = 0;
				// The range runs from the open time of the bar BarWidth (truncated to int) bars
				// before FirstBarToPaint to the open time of FirstBarToPaint. Only timeFrom is
				// used from each GetBarBounds call.
				vwapSeries.GetBarBounds(window.FirstBarToPaint - (int)window.BarWidth, ref timeFrom, ref timeTo);
				windowInterval.From = (long)timeFrom;
				vwapSeries.GetBarBounds(window.FirstBarToPaint, ref timeFrom, ref timeTo);
				windowInterval.To = (long)timeFrom;
				if (Interval<long>.IsValid(windowInterval, Interval<long>.Default()))
				{
					List<double> linesMaxList = new List<double>();
					List<double> linesMinList = new List<double>();
					foreach (var ln in lines)
					{
						Interval<double> vlMinMax = ln.GetWindowRange(windowInterval);
						if (Interval<double>.IsValid(vlMinMax, Interval<double>.Default()))
						{
						    // Each line's lowest value (From) goes into linesMaxList and its
						    // highest (To) into linesMinList, so the minimum of the first and the
						    // maximum of the second give the overall range. For lines spanning 10
						    // to 12 and 11 to 15, the result is 10 to 15.
						    linesMaxList.Add(vlMinMax.From);
						    linesMinList.Add(vlMinMax.To);
						}
					}
					if ((linesMaxList.Count > 0) && (linesMinList.Count > 0))
					{
						min = linesMaxList.Min();
						max = linesMinList.Max();
						return true;
					}
				}
			}
			
			// Reached when there is no series, the window range is invalid, or no visible, loaded
			// line has a nonzero value inside it.
			return base.FindMinMax(out min, out max, window);
		}
	
		private void CheckAggregation()
		{
			bool validAggregation = false;
			ChartSelection selection = Series.Source.Selection;
			int intervalMinutes = 0;
			int intervalType = 0;
			// Converts the period into a minute count and an interval type; the type is not used
			// again here.
			TradingDataHisoryRequest.ConvertIntervalTypeToMinutesCount(selection.GetPeriodMinutes(), ref intervalMinutes, ref intervalType, null);
			// Tick charts with no period are accepted at once. Otherwise a minute count of 0 or
			// 10093 is rejected before the data type is looked at.
			if (selection.GetPeriodMinutes() == 0 && ChartDataType.Tick == selection.GetDataType()) 
			    validAggregation = true;
			else if (intervalMinutes == 0 || intervalMinutes == 10093)
			    validAggregation = false;
			else
			{
			    ChartDataType curType = selection.GetDataType();
			    switch (curType)
				{
				    case ChartDataType.Time:
						SelectionKind selectionKind = selection.GetSelectionKind();
						// Time charts pass only with the default or custom selection kinds.
						validAggregation = (selectionKind == SelectionKind.Default || selectionKind == SelectionKind.Custom);
						break;
				    case ChartDataType.Ticks: case ChartDataType.Volume: case ChartDataType.Range: validAggregation = true; break;
				    case ChartDataType.Tick: 
						// A Tick data type with a nonzero period is rejected, unlike the
						// zero-period case above. Data types not listed leave validAggregation
						// false.
						validAggregation = false; 
						break;
				}
			}
			hasAggregationError = !validAggregation;
			// The status holds a localization key. ClearValues leaves it in place while the error
			// flag stays set.
			if (hasAggregationError) StatusMessage = "VWAPRenderer.Error.NotSupportedAggregation";
		}
		
		private void LoadTickData()
		{
			if (null == formatter) return;
			// Only the tick error is reset, and only once a formatter exists; with no formatter
			// the flag keeps its previous value.
			hasTickError = false;
		}

		public void ReloadLines(bool forceReload)
		{ 
		    // forceReload goes to each line, which passes it on as ForcedCycleStart through its
		    // next GetVWAPSettings snapshot.
		    lines.ForEach(lr => lr.Reload(forceReload)); 
		}
		
		private void OnCashDataLengthChanged(DepthSeries cashItem, int oldLength, int newLength)
		{
		    // Only the newest interval, at index newLength - 1, is forwarded, so each length
		    // change adds at most one point per line.
		    DepthInterval interval = cashItem.GetInterval(newLength - 1);
		    if (null != interval) lines.ForEach(lr => lr.OnInterval(interval));
		}

		public override ArrayList Properties
		{
			get
			{
				var tempList = base.Properties;
				// These property names must match the names callBack searches for.
				var visibilityProp = new DynProperty("VWAPRenderer.Visible", Visible, 4, "property.VWAP");
				visibilityProp.SortIndex = 10;
				tempList.Add(visibilityProp);
				
				var priceTypeProp = new DynProperty("VWAPRenderer.UseTickData", useTickData, 4, "property.VWAP");
				priceTypeProp.SortIndex = 20;
				priceTypeProp.Tooltip = Localizer.Localize("VWAPRenderer.UseTickData.Tooltip");
				// Links this setting to the calculation price property, which is enabled only
				// while tick data is off, as its Enabled below shows.
				priceTypeProp.AssignedProperty = new List<string> { "VWAPRenderer.CalculationPrice" };
				priceTypeProp.Inverse = true;
				tempList.Add(priceTypeProp);
				
				var tradingHoursRestictionProp = new DynProperty("VWAPRenderer.IsHistoricalMode", isHistoricalMode, 4, "property.VWAP");
				tradingHoursRestictionProp.SortIndex = 30;
				tradingHoursRestictionProp.Tooltip = Localizer.Localize("VWAPRenderer.IsHistoricalMode.Tooltip");
				tempList.Add(tradingHoursRestictionProp);
				
				var calculationPriceProp = new DynProperty("VWAPRenderer.CalculationPrice", (int)calculationPrice, 185, "property.VWAP");
				calculationPriceProp.SortIndex = 40;
				calculationPriceProp.Enabled = !useTickData;
				calculationPriceProp.COMBOBOX_TYPE = 0;
				List<object> cpVariants = new List<object>();
				// One combo item is built per VWAPCalculationPrice value, storing the enum's
				// integer, which callBack casts back.
				foreach (VWAPCalculationPrice priceType in Enum.GetValues(typeof(VWAPCalculationPrice)))
	    		    cpVariants.Add(new Utils.ComboItem(Localizer.Localize("VWAPRenderer.CalculationPrice." + priceType.ToString()), (int)priceType));
				calculationPriceProp.ObjectVariants = cpVariants.ToArray();
				tempList.Add(calculationPriceProp);
				
			    foreach (VwapLine lr in lines)
					tempList.AddRange(lr.LineProperties);
			    return tempList;
			}
		}
		
		public override void callBack(ArrayList properties)
		{
			base.callBack(properties);
			
			// Only shared fields change before the second snapshot, so a difference between the
			// two means a renderer-level setting changed.
			var oldValues = lines[0].GetVWAPSettings();
			
			DynProperty prop = DynProperty.FindProperty(properties, "VWAPRenderer.Visible");
			// Setting Visible may already reload the lines, and the per-line ApplyProperties below
			// may reload them again.
			if (null != prop) Visible = (bool)prop.Value;
			prop = DynProperty.FindProperty(properties, "VWAPRenderer.UseTickData");
			if (null != prop) useTickData = (bool)prop.Value;
			prop = DynProperty.FindProperty(properties, "VWAPRenderer.IsHistoricalMode");
			if (null != prop) isHistoricalMode = (bool)prop.Value;
			prop = DynProperty.FindProperty(properties, "VWAPRenderer.CalculationPrice");
			if (null != prop) calculationPrice = (VWAPCalculationPrice)prop.Value;

			// Runs again so the tick error matches the current formatter before the lines apply
			// their settings.
			LoadTickData();
		    var newValues = lines[0].GetVWAPSettings();
		    var parentChanged = !oldValues.Equals(newValues);
		    // parentChanged forces every line to reload, because all of them read the shared
		    // settings.
		    foreach (var ln in lines) ln.ApplyProperties(properties, parentChanged);
		}
			
		public void RefreshTimeZone()
		{
			TimeZoneInfo newTz = ServiceLocator.Current().GetSettings().GetTimeZone();
			if (timeZone != newTz)
			{
				timeZone = newTz;
				// All lines reload when the zone changed; an unchanged zone does nothing.
				ReloadLines(false);
			}
		}
		
		public void SetLineVisible(int lineIndex, bool value)
		{
			// Indexes all three lines, unlike the label and brush methods, which index visible
			// lines only. The flag is set directly without ApplyProperties, so Reload is called
			// here.
			if (lineIndex >= lines.Count) return;
			VwapLine vwapLine = lines[lineIndex];
			vwapLine.visible = value;
			vwapLine.Reload(false);
		}
		
		public string FormatLineLabel(int barIndex, int lineIndex)
		{
			CashSeries vS = Series;
			VwapLine vL = lines.Where(p => p.visible).ToList()[lineIndex];
			// Needs Localize to have filled cycleNames first.
			string cyclePrefix = cycleNames[vL.calculationCycle];
			if (vL.calculationCycle == VWAPCalculationCycle.Intraday)
				cyclePrefix = string.Format("{0}{1}", vL.GetCycleMinutes(), cyclePrefix);
			string lineVal = "---";
			VWAPPoint vP = null;
			if (null != vS && null != formatter)
			{
				// An index equal to the bar count means the spot after the last bar and shows the
				// live LastValue. Other indices look up the cached point by the bar's open time.
				if (barIndex == vS.Count)
					vP = vL.LastValue;
				else
				{
					long openTime = 0;
					openTime = vS.Source.GetOpenTime(barIndex);
					vP = vL.GetValueAt(openTime);
				}
				if (null != vP)
					lineVal = formatter.formatPrice(vP.Value, true);
			}
				
			return string.Format("{0}: {1}", cyclePrefix, lineVal);
		}
			
		public SolidBrush GetLineBrush(int lineIndex)
		{
			if (lineIndex >= lines.Count) return null;
			// As in FormatLineLabel, the index selects among visible lines. The returned brush is
			// disposed and replaced whenever the line's style changes.
			VwapLine vL = lines.Where(p => p.visible).ToList()[lineIndex];
			return vL.brush;
		}
		
		public double ScalePrice(double value)
		{
		    double result = value;
		    // Only the NCash and PCash display modes round to the market tick; any other mode
		    // returns the value unchanged.
		    switch (chart.DisplaySettings.PriceDisplayType)
			{
				case PriceDisplayMode.NCash: result = chart.DataSeries.CashCalculation.NMarket.RoundNearestTick(value);  break;
				case PriceDisplayMode.PCash: result = chart.DataSeries.CashCalculation.PMarket.RoundNearestTick(value); break;
			}
			return result;
		}
			
		private void SubscribeVWAPSeriesData()
		{
			CashSeries vS = Series;
			if (vS?.Source != null && !hasAggregationError && !hasTickError)
			    vS.Source.AddLengthChangedHandler(new DepthChangedHandler(OnCashDataLengthChanged));
		}
			
		private void UnsubscribeVWAPSeriesData()
		{
			CashSeries vS = Series;
			if (vS?.Source != null) 
			    vS.Source.RemoveLengthChangedHandler(new DepthChangedHandler(OnCashDataLengthChanged));
		}
		
		public override void ThemeChanged()
		{
		    base.ThemeChanged();
			// Indices 0 to 2 match the three lines built in the constructor. Each assignment
			// rebuilds that line's pen and brush.
			lines[0].LineColor = ThemeProvider.ThemeManager().ChartColorsDefinition.Chart_VWAPRenderer_Line1Color;
			lines[1].LineColor = ThemeProvider.ThemeManager().ChartColorsDefinition.Chart_VWAPRenderer_Line2Color;
			lines[2].LineColor = ThemeProvider.ThemeManager().ChartColorsDefinition.Chart_VWAPRenderer_Line3Color;
		}
			
		public override void Localize()
		{
		    base.Localize();
			// The dictionary is filled completely and then assigned, replacing the previous one in
			// a single step.
			Dictionary<VWAPCalculationCycle, string> ccDict = new Dictionary<VWAPCalculationCycle, string>();
			foreach (VWAPCalculationCycle cType in Enum.GetValues(typeof(VWAPCalculationCycle))) 
			    ccDict.Add(cType, Localizer.Localize("VWAPRenderer.Plate.CalculationCycle." + cType.ToString()));
			cycleNames = ccDict;
		}
			
		public override void Dispose()
		{
			base.Dispose();
		    UnsubscribeVWAPSeriesData();
		    // Disposing a line releases its points source and clears its values without resetting
		    // the status message.
		    lines.ForEach(vwL => vwL.Dispose());
		}
			
		/// <summary>
		/// A line is dirty from the moment Reload gets a points source until UpdateVWAP receives
		/// LinePointsSourceLoadRequired. While dirty or hidden it neither draws nor reports a
		/// range.
		/// </summary>
		private class VwapLine : IVWAPLine, IDisposable
		{
			internal bool visible;
			internal bool dirty;
			private int lineNumber;
			/// <summary>
			/// Null whenever the line is unloaded; OnInterval and the full rebuild do nothing
			/// without it.
			/// </summary>
			private VWAPLinePointsSource series;
			internal VWAPCalculationCycle calculationCycle;
			private Interval<TimeSpan> timeInterval;
			private int intradayCycle;
			private LineStyle lineStyle;
			private Pen pen;
			internal SolidBrush brush;
			private VwapRenderer parent;
			/// <summary>
			/// Points keyed by interval completion time in ticks. A load update rebuilds them all,
			/// and OnInterval adds new ones.
			/// </summary>
			private Dictionary<long, VWAPPoint> values;
			private VWAPPoint lastValue;
			/// <summary>
			/// X position of the live LastValue point, taken from the update that set it.
			/// </summary>
			private long lastTime;
			/// <summary>
			/// Latest live value not yet written into values; EnsureSourcePointsDictionaryLoaded
			/// writes it over the last entry.
			/// </summary>
			private VWAPPoint pendingValue;
			/// <summary>
			/// Used once by GetVWAPSettings, which reports it as ForcedCycleStart and then clears
			/// it.
			/// </summary>
			private bool forceReload;

			public VwapLine(int lineNumber, VwapRenderer parent)
			{
			    calculationCycle = VWAPCalculationCycle.Session;
			    // 864,000,000,000 ticks of 100 ns make exactly one day, so the default window
			    // covers the whole day.
			    timeInterval = new Interval<TimeSpan>(new TimeSpan(0), new TimeSpan(864000000000L));
			    intradayCycle = 1;
				// Assigning through the property builds the pen and brush, which would otherwise
				// stay null.
				lineSettings = new LineStyle(Color.Blue, 0, 3);
			    this.lineNumber = lineNumber;
			    this.parent = parent;
			    values = new Dictionary<long, VWAPPoint>();
			}
			
			private LineStyle lineSettings 
			{
			    get { return lineStyle; }
			    set
				{
					lineStyle = value;
			        // The previous pen and brush are disposed before new ones are made, so a brush
			        // obtained earlier from GetLineBrush is no longer usable.
			        pen?.Dispose(); 
			        brush?.Dispose();
					pen = new Pen(lineStyle.Color, (float)lineStyle.Width);
					Utils.setPenStyle(pen, lineStyle.DashStyle);
					brush = new SolidBrush(lineStyle.Color);
				}
			}
			
			public Color LineColor 
			{
				set
				{
					// The style is cloned before its color changes, so a LineStyle held elsewhere
					// is not altered.
					LineStyle lS = lineSettings.Clone();
					lS.Color = value;
					lineSettings = lS;
				}
			}
			
			public VWAPPoint LastValue { get { return lastValue; } private set { lastValue = value; } }
			
			public void Render(Graphics gr, ChartWindow2 window, CashSeries series, DrawParams parameters)
			{
			    if (!visible || dirty) return; 
				int barWidth, barGap;  
				AdvancedChartRenderer.CalculateBarWidths(window, out barWidth, out barGap); 
			    List<List<Point>> gList = new List<List<Point>>();
				long prevInterval = 0;
				List<Point> groupList = null;
				for (int i = 0; i < series.Inputs.Count; ++i)
				{
				    var dataInput = series.Inputs[i];
					// Only inputs with a cached, nonzero point produce a vertex.
					if (values.TryGetValue(dataInput.Time, out var vwapPoint) && (vwapPoint.Value != 0))
					{
					    var pPoint = new Point();
					    pPoint.X = (int)window.Scale.GetXByDate((decimal)dataInput.Date, null) + barGap + barWidth / 2;
					    pPoint.Y = (int)window.Scale.GetYByPrice(parent.ScalePrice(vwapPoint.Value));
					    // A change in the point's Interval starts a new group, so each calculation
					    // cycle becomes its own polyline segment; prevInterval starts at 0.
					    if (prevInterval != vwapPoint.Interval)
					    {
						    if ((null != groupList) && (groupList.Count > 0)) gList.Add(groupList);
						    groupList = new List<Point>();
						    prevInterval = vwapPoint.Interval;
					    }
					    groupList.Add(pPoint);
					}
					// After the last input, the live LastValue point at lastTime is added to the
					// open group and that group is stored. Groups are otherwise stored only when
					// the next one starts.
					if ((i == series.Inputs.Count - 1) && (null != groupList) && (groupList.Count > 0)) 
					{
						if ((null != LastValue) && (LastValue.Value != 0)) 
						{
							var pPoint = new Point();
					        pPoint.X = (int)window.Scale.GetXByDate(lastTime, null) + barGap + barWidth / 2;
					        pPoint.Y = (int)window.Scale.GetYByPrice(parent.ScalePrice(LastValue.Value));
							groupList.Add(pPoint);
						}
						gList.Add(groupList);
					}
			    }
				bool oneLinePointPerWindow;
				// If every group except the last has at most one point, all groups are joined into
				// one polyline. Otherwise each group with two or more points is drawn alone and
				// single points are dropped. Sizes 1, 1, 3 give one five-point line; sizes 4 and 3
				// give two lines.
				if (gList.Count > 1)
					oneLinePointPerWindow = !gList.Take(gList.Count - 1).Any(pl => (pl.Count > 1));
				else
					oneLinePointPerWindow = !gList.Any(pl => (pl.Count > 1));
				if (oneLinePointPerWindow)
				{
					Point[] points = gList.SelectMany(pl => pl).ToArray();
					if (points.Length > 1)
						gr.DrawLines(pen, points);
				}
				else
				{
					foreach (var pList in gList)
					{
						if (pList.Count > 1)
							gr.DrawLines(pen, pList.ToArray());
					}
				}
				
				if (null != LastValue && null != parent.formatter) 
				{
				    // The text shows the formatter's rounding, while the label position also goes
				    // through ScalePrice.
				    double vwapPriceRoundedVal = parent.formatter.RoundFloatPrice(LastValue.Value);
				    string vwapValueString = parent.formatter.formatPrice(vwapPriceRoundedVal, true);
					vwapPriceRoundedVal = parent.ScalePrice(vwapPriceRoundedVal);
				    parameters.PriceScaleLabels.Add(new PriceLabel(LabelStyle.RightLabel, vwapPriceRoundedVal, new SolidBrush(brush.Color), vwapValueString, null, null, null, -1));
				}
			}
			
			public Interval<double> GetWindowRange(Interval<long> windowInterval)
			{
				if (!visible || dirty) return Interval<double>.Default();
				// The pending live value is merged first so the range includes it.
				EnsureSourcePointsDictionaryLoaded();
				// Zero values are left out, as in Render and GetValueAt, which treat zero as no
				// point.
				var pointValues = values.Where(i => (i.Value.Value != 0) && windowInterval.Contains(i.Key)).Select(i => i.Value.Value);
				if (pointValues.Count() == 0) return Interval<double>.Default();
				// Both ends go through ScalePrice so the range matches where Render places the
				// points.
				return new Interval<double>() { From = parent.ScalePrice(pointValues.Min()), To = parent.ScalePrice(pointValues.Max()) };
			}
			
			public VWAPPoint GetValueAt(long ticks)
			{
				if (values.TryGetValue(ticks, out var vwapPoint) && (vwapPoint.Value != 0)) 
					return vwapPoint;
				return null;
			}
			
			public void Reload(bool forceReload = false)
			{
				UnloadLine();
				ClearValues(false);
				// The old source is always released and the values cleared first, so a line that
				// fails these checks ends up empty and not dirty.
				if (!parent.Visible || !visible || parent.hasAggregationError || parent.hasTickError || parent.Series == null) return;
			    this.forceReload = forceReload;
				LoadLine();
			    // dirty is set after LoadLine, and UpdateVWAP clears it when the source reports it
			    // has loaded.
			    dirty = true;
			}
			
			public void ClearValues(bool isDispose = false)
			{
				values.Clear();
				LastValue = null;
				pendingValue = null;
				// The error message stays while an error flag is set, and disposing never touches
				// the status.
				if (!isDispose && (!parent.hasAggregationError) && (!parent.hasTickError))
			    	parent.StatusMessage = null;
			}
			
			public void OnInterval(DepthInterval interval)
			{
				if ((null == interval) || (null == series) || (!visible)) return;
				var vlp = series.GetVWAPPoint(interval.Time);
			    // Dictionary.Add throws if the same completion time is already present. When the
			    // source has no point and bars are longer than the cycle, such as 1440-minute bars
			    // on a 60-minute intraday cycle, LastValue is reused.
			    if (null != vlp) values.Add(interval.CompleteTime, vlp);
			    else if ((null != LastValue) && (parent.Series.Source.GetPeriodMinutes() > GetCycleMinutes())) values.Add(interval.CompleteTime, LastValue);
			}
			
			private void EnsureVWapPointsDictionaryCaclulated()
			{
			    values.Clear();
			    CashSeries vS = parent.Series;
			    if (null == vS || null == series) return;
				for (int i = 0; i < vS.Count; ++i)
				{
					// Only bars whose open index is found exactly are sampled.
					int openIndex = vS.GetOpenIndex(i, SearchMode.Exact);
					if (openIndex >= 0)
					{
						DepthInterval interval = vS.Source.GetInterval(openIndex);
						if (null != interval)
						{
						    long intervalCompleteTime;
						    // Querying one tick before the bar ends gives the VWAP at the bar's
						    // last instant. With a real open time, the end is that time plus the
						    // period in minutes times 600,000,000 ticks, so 5-minute bars add
						    // 3,000,000,000 ticks.
						    if (interval.RealOpenTime.HasValue) intervalCompleteTime = interval.RealOpenTime.Value + vS.Source.GetPeriodMinutes() * 600000000L;
						    else intervalCompleteTime = interval.Time;
						    intervalCompleteTime -= 1;
						    VWAPPoint vlp = series.GetVWAPPoint(intervalCompleteTime);
							// Stored under CompleteTime, the key that OnInterval and
							// GetWindowRange also use.
							if (null != vlp) values.Add(interval.CompleteTime, vlp);
						}
					}
				}
			}
			
			private void EnsureSourcePointsDictionaryLoaded()
			{
				if ((null != pendingValue) && (values.Count > 0))
				{
				    // Enumerable.Last gives the final entry in the dictionary's enumeration order.
				    // The pending value overwrites it and is then dropped.
				    var last = values.Last();
				    values[last.Key] = pendingValue;
				    pendingValue = null;
				}
			}
			
			public VWAPLineSettings GetVWAPSettings()
			{
			    // This snapshot is compared with Equals in callBack and ApplyProperties to decide
			    // whether to reload.
			    VWAPLineSettings vSet = new VWAPLineSettings();
				vSet.VWapCalculationCycleType = calculationCycle;
				vSet.VWapCalculationPointPriceType = parent.calculationPrice;
				vSet.TickSizeHelper = parent.formatter;
				vSet.IntradayCycle = intradayCycle;
				vSet.HistoricalMode = parent.isHistoricalMode;
				vSet.TimeInterval = timeInterval;
				vSet.UseMarketDataTime = parent.useTickData;
				CashSeries vs = parent.Series;
				if (null != vs && (null != vs.Source))
				{
					vSet.VWAPDateTimeBounds = new VWAPDateTimeBounding(new DateTime(vs.StartTime), new DateTime(vs.EndTime));
					vSet.VWAPDateTimeBounds.MinimalTimeFrame = vs.Source.GetPeriodMinutes();
					vSet.VWAPDateTimeBounds.Period = vs.Source.Period;
					// Reading the settings uses up the force flag, so only the first snapshot
					// after a forced Reload carries it, and only when a series with a source
					// exists.
					vSet.VWAPDateTimeBounds.ForcedCycleStart = forceReload;
					forceReload = false;
				}
				return vSet;
			}
			
			public void UpdateVWAP(UpdateLineInfo info)
			{
			    if (null == info) return;
			    switch (info.InfoType)
				{
				    case UpdateLineInfoType.LinePointsSourceLoadRequired: 
						// Rebuilds values from the source, then takes the last entry as the live
						// value and its key as lastTime. An empty rebuild keeps the previous
						// LastValue.
						EnsureVWapPointsDictionaryCaclulated();
						if (values.Count > 0)
						{
						    var vlp = values.Last();
						    LastValue = vlp.Value;
						    lastTime = vlp.Key;
						}
						if (!string.IsNullOrEmpty(info.Message)) parent.StatusMessage = Localizer.Localize(info.Message);
						// Clearing dirty lets Render and GetWindowRange use the points.
						dirty = false;
						break;
				    case UpdateLineInfoType.CurrentValueChanged:
						if (null != info.CurrentValue)
				        {
				            // The live value updates the label and end point at once and stays
				            // pending until the range computation writes it into values.
				            LastValue = info.CurrentValue;
				            lastTime = info.CurrentValue.Time;
							pendingValue = info.CurrentValue;
				        }
						break;
				}
			}

            public ArrayList LineProperties
			{
				get
				{
					ArrayList vLProperties = new ArrayList();
			        string vlCategory = GetPrefix();
			        string vlGroup = string.Format("#{0}#{1} #{0}", lineNumber, Localizer.Localize("VWAPLineRenderer.Line"));
				    
			        // Names carry the line's prefix so ApplyProperties can find them again; both
			        // sides must change together.
			        var visiblityProp = new DynProperty(string.Concat(vlCategory, "Visible"), visible, 4, "property.VWAP");
			        visiblityProp.SortIndex = 10;
			        visiblityProp.PropertyComment = Localizer.Localize("VWAPLineRenderer.Visible");
			        visiblityProp.SeparatorGroup = vlGroup;
			        vLProperties.Add(visiblityProp);
			    	
			        var vwapCalculationCycle = new DynProperty(string.Concat(vlCategory, "CalculationCycle"), (int)calculationCycle, 185, "property.VWAP");
			        vwapCalculationCycle.SortIndex = 20;
			        vwapCalculationCycle.PropertyComment = Localizer.Localize("VWAPLineRenderer.CalculationCycle");
			        vwapCalculationCycle.Tooltip = Localizer.Localize("VWAPLineRenderer.CalculationCycle.Tooltip");
			        vwapCalculationCycle.COMBOBOX_TYPE = 0;
			        vwapCalculationCycle.SeparatorGroup = vlGroup;
			        List<object> cycleTypes = new List<object>();
			        foreach (VWAPCalculationCycle cType in Enum.GetValues(typeof(VWAPCalculationCycle))) cycleTypes.Add(new Utils.ComboItem(Localizer.Localize("VWAPLineRenderer.CalculationCycle." + cType.ToString()), (int)cType));
			        vwapCalculationCycle.ObjectVariants = cycleTypes.ToArray();
			        // Links the intraday minutes property, which is enabled only while the cycle
			        // is Intraday, as EnabilityValue below sets.
			        vwapCalculationCycle.AssignedProperty = new List<string> { string.Concat(vlCategory, "IntradayCycle") };
			        vLProperties.Add(vwapCalculationCycle);
			    	
					var timeIntervalProp = new DynProperty(string.Concat(vlCategory, "TimeInterval"), timeInterval, 212, "property.VWAP");
					timeIntervalProp.SortIndex = 30;
					timeIntervalProp.PropertyComment = Localizer.Localize("VWAPLineRenderer.TimeInterval");
			        timeIntervalProp.SeparatorGroup = vlGroup;
					vLProperties.Add(timeIntervalProp);
			    	
			        var intradayCalculationCycle = new DynProperty(string.Concat(vlCategory, "IntradayCycle"), intradayCycle, 0, "property.VWAP");
			        intradayCalculationCycle.SortIndex = 40;
			        // The intraday cycle is limited to 1 to 1440 minutes, at most one day.
			        intradayCalculationCycle.Minimal = 1d;
			        intradayCalculationCycle.Maximal = 1440d;
			        intradayCalculationCycle.Enabled = (calculationCycle == VWAPCalculationCycle.Intraday);
			        intradayCalculationCycle.EnabilityValue = (int)VWAPCalculationCycle.Intraday;
			        intradayCalculationCycle.PropertyComment = Localizer.Localize("VWAPLineRenderer.IntradayCycle");
			        intradayCalculationCycle.Tooltip = Localizer.Localize("VWAPLineRenderer.IntradayCycle.Tooltip");
			        intradayCalculationCycle.SeparatorGroup = vlGroup;
			        vLProperties.Add(intradayCalculationCycle);
			    	
			        // The editor gets a clone, so edits reach the line only through
			        // ApplyProperties.
			        var lineSetProps = new DynProperty(string.Concat(vlCategory, "LineSettings"), lineSettings.Clone(), 187, "property.VWAP");
			        lineSetProps.SortIndex = 50;
			        lineSetProps.PropertyComment = Localizer.Localize("VWAPLineRenderer.LineSettings");
			        lineSetProps.SeparatorGroup = vlGroup;
			        vLProperties.Add(lineSetProps);
			    	
					return vLProperties;
				}
			}
			
			public void ApplyProperties(ArrayList properties, bool parentChanged)
			{
			    // Snapshot taken before the changes; the later snapshot, together with the
			    // visibility and parent flags, decides whether to reload.
			    VWAPLineSettings vws = GetVWAPSettings();
			    bool visibleChanged = false;
			    string vlCategory = GetPrefix();
			    var visiblityProp = DynProperty.FindProperty(properties, string.Concat(vlCategory, "Visible"));
			    if (null != visiblityProp) 
			    { 
			        bool isVisible = (bool)visiblityProp.Value;
			        visibleChanged = (visible != isVisible);
			        visible = isVisible;
			    }
				
			    var vwapCalculationCycleProp = DynProperty.FindProperty(properties, string.Concat(vlCategory, "CalculationCycle")); 
			    if (null != vwapCalculationCycleProp) calculationCycle = (VWAPCalculationCycle)vwapCalculationCycleProp.Value;
			    var intradayCalculationCycleProp = DynProperty.FindProperty(properties, string.Concat(vlCategory, "IntradayCycle"));
			    if (null != intradayCalculationCycleProp) intradayCycle = (int)intradayCalculationCycleProp.Value;
			    
			    var timeIntervalProp = DynProperty.FindProperty(properties, string.Concat(vlCategory, "TimeInterval"));
			    if (null != timeIntervalProp) timeInterval = (Interval<TimeSpan>)timeIntervalProp.Value;
			    var lineSettingsProp = DynProperty.FindProperty(properties, string.Concat(vlCategory, "LineSettings"));
			    // A new style rebuilds the pen and brush at once but does not cause a reload by
			    // itself, because line style is not part of VWAPLineSettings.
			    if (null != lineSettingsProp) lineSettings = ((LineStyle)lineSettingsProp.Value).Clone();
			    VWAPLineSettings vwsNew = GetVWAPSettings();
			    if ((!vws.Equals(vwsNew)) || visibleChanged || parentChanged) Reload(false);
			}
			
			private void LoadLine()
			{
			    // The line passes itself as IVWAPLine to get a points source; Reload sets
			    // forceReload before this call.
			    series = VWAPLinePointsManager.Instance().GetVWAPLinePointsSource(this);
			}
			
			private void UnloadLine()
			{
			    if (null != series)
			    {
			        // Releasing by cache key pairs with the request in LoadLine, and setting
			        // series to null prevents a second release.
			        VWAPLinePointsManager.Instance().ReleaseVWAPLinePointsSource(series.CacheKey);
			        series = null;
			    }
			    dirty = false;
			}
			
			private string GetPrefix() { return string.Format("VWAPLineRenderer_{0}.", lineNumber); }
			
			/// <summary>
			/// Fixed cycles map to minutes: 1440 per day, 10080 per week (7 × 1440) and 43200 per
			/// month (30 × 1440). Intraday returns its set minutes, and any other cycle returns -1.
			/// </summary>
			public int GetCycleMinutes()
			{
				switch (calculationCycle)
				{
					case VWAPCalculationCycle.Session: 
						return 1440;
					case VWAPCalculationCycle.Week: 
						return 10080;
					case VWAPCalculationCycle.Month: 
						return 43200;
					case VWAPCalculationCycle.Intraday: 
						return intradayCycle;
				}
				return -1;
			}
				
			/// <summary>
			/// Releases the source and clears values without touching the status, then frees the
			/// pen and brush.
			/// </summary>
			public void Dispose() { UnloadLine(); ClearValues(true); pen?.Dispose(); brush?.Dispose(); }
        }
	}
}
