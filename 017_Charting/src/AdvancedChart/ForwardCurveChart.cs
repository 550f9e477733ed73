/*
 * Hosts a forward-curve chart in one panel with a single main window. InitWindows builds the price
 * scale, scroll area, zoom buttons, axis, crosshair overlay and drawing toolbar, and the
 * constructor adds the time scale and an info overlay to that window. SetSeries expects a list
 * whose last two entries drive the time scale and the zoom, crosshair and scroller, while every
 * earlier entry becomes a MarkerLineSeries; ProcessSeriesNewData first fits the vertical range to
 * the data. Properties and ApplyProperties export and re-read the chart's settings as DynProperty
 * lists and forward them to every renderer and window.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using static com.TalnoNor.Trading.util.Utils;
using com.TalnoNor.Trading.util;
using Charting;
using App.Charting;
using DrawingEnums;
using Localization;
using AppCore;
using ChartModel;
using DataProviders;
using DataSeries;

namespace AdvancedChart
{
	/// <summary>
	/// Forward curve chart
	/// </summary>
	[ChartName("AdvancedForwardCurveChart")]
	public partial class ForwardCurveChart : ChartControlBase, ChartHost
	{
		/// <summary>
		/// The setter turns the file into a TextureBrush that DrawBackground prefers over the solid
		/// color. An empty or missing path disposes and clears the brush. Any exception is
		/// swallowed, and the path is still updated.
		/// </summary>
		internal string BackgroundImagePath
		{
			set
			{
				backgroundImagePath = value;
				try
				{
					if (!string.IsNullOrEmpty(backgroundImagePath) && File.Exists(backgroundImagePath))
					{
						using (Image image = Image.FromFile(backgroundImagePath))
						{
							// The new brush is created before the old one is disposed, so a failed
							// image load leaves the previous brush in place.
							TextureBrush brush = new TextureBrush(image);
							if (backgroundImageBrush != null)
								backgroundImageBrush.Dispose();
							backgroundImageBrush = brush;
						}
					}
					else
					{
						if (backgroundImageBrush != null)
							backgroundImageBrush.Dispose();
						backgroundImageBrush = null;
					}
				}
				catch { }
			}
			get { return backgroundImagePath; }
		}

		/// <summary>Color of background</summary>
		public Color BackgroundColor
		{
			// Each assignment disposes the previous SolidBrush and creates a new one, so
			// backgroundBrush always matches backgroundColor.
			set
			{
				backgroundColor = value;
				if (backgroundBrush != null)
					backgroundBrush.Dispose();
				backgroundBrush = new SolidBrush(value);
			}
			get { return backgroundColor; }
		}

		public ForwardCurveChart(IDataProvider dataProvider, IChartActionProcessor panelActions)
			: base()
		{
			timeScaleSettings = new GridTimeScale();
			priceScaleSettings = new PriceGridIndicator();
			allowRelativeScale = true;
			this.dataProvider = dataProvider;
			this.panelActions = panelActions;
			// The info window is inserted at index 0, ahead of the crosshair and toolbar overlays
			// that InitWindows added to the same list.
			mMainAdvancedChartWindow.Overlays.Insert(0, scrollButtonRenderer = new ForwardCurveInfoWindow(mWindowsContainer, dataProvider));
			scrollButtonRenderer.Selectable = true;
			timeScaleControl = new TimeScaleRenderer(timeScaleSettings);
			timeScaleControl.Docking = DockStyle.Bottom;
			timeScaleControl.Size = new Size(0, 25);
			(mWindowsContainer as ChartPanel).TimeScale = timeScaleControl;
			mWindowsContainer.Renderers.Add(timeScaleControl);
			mWindowsContainer.Renderers.Add(priceScaleRenderer);
			mZoomButtons.Visible = true;
			mWindowsContainer.Renderers.Add(mZoomButtons);
			this.seriesLines = new List<MarkerLineSeries>();
			
			// Assigning through the setter clears any image brush, and ThemeChanged then creates
			// the solid background brush that DrawBackground needs.
			BackgroundImagePath = string.Empty;
			ThemeChanged();
			Localize();
		}
		public void SetSeries(List<PriceSeries> series, Dictionary<int, LineStyle> colors, bool allowRelativeScale, bool resetScale = false, int selectedLineId = -1)
		{
			this.allowRelativeScale = allowRelativeScale;
			// Without relative scaling, the shared marker settings are forced back to absolute
			// prices, which also affects the crosshair label format.
			if (!allowRelativeScale)
			{
				relativeScaleSettings.RelativeScaleType = PriceDisplayMode.Absolute;
			}
			// The vertical range is refitted before the count check, so a list with a single entry
			// still changes fYMin and fYMax.
			this.ProcessSeriesNewData((ChartWindow)mMainAdvancedChartWindow, series);
			// At least two entries are required because the last two are reserved for the time
			// scale and the scroll, zoom and crosshair renderers.
			if (series == null || series.Count < 2)
			{
				SetHasCorrectData(null);
				NotifyLayoutChanged();
				return;
			}
			this.SetHasCorrectData(series[0]);
			this.LayoutWindows();
			mWindowsContainer.LayoutWindows();
			int lastSelectedLineId = -1;
			foreach (MarkerLineSeries barsRend in seriesLines)
			{
				if (barsRend.IsSelected)
				{
					lastSelectedLineId = barsRend.Id;
				}
				mMainAdvancedChartWindow.Renderers.Remove(barsRend);
				barsRend.Dispose();
			}
			seriesLines.Clear();
			if (selectedLineId == -1)
			{
				selectedLineId = lastSelectedLineId;
			}
			// Only entries 0 to Count-3 become drawn lines, so a list of exactly two entries
			// leaves the main window without any lines.
			for (int i = 0; i < series.Count - 2; i++)
			{
				MarkerLineSeries bars = new MarkerLineSeries(series[i], relativeScaleSettings, this);
				// The Id comes from the series' CustomDataLinkId, and colors must contain that
				// key, otherwise the Dictionary indexer throws KeyNotFoundException.
				bars.Id = ((SeriesData)series[i]).CustomDataLinkId;
				bars.ColorStyleWidth = new LineStyle(colors[bars.Id].Color,
					colors[bars.Id].Style, colors[bars.Id].Width);
				bars.ShowYLabel = false;
				bars.CursorPosition = lastMouseLocation;
				bars.IsRemovable = true;
				bars.IsSelected = bars.Id == selectedLineId;
				if (bars.Id == 0)// Первая линия не подлежит удалению.
				{
					bars.IsRemovable = false;
				}
				mMainAdvancedChartWindow.Renderers.Add(bars);
				seriesLines.Add(bars);
			}
			// The second-to-last entry feeds the time axis, and the last entry is shared by the
			// zoom buttons, crosshair and scroller.
			timeScaleControl.Series = series[series.Count - 2];
			scrollButtonRenderer.FixedValue = 0;
			mZoomButtons.Series = series[series.Count - 1];
			trackCursorRenderer.Series = series[series.Count - 1];
			mScrollWindow.Series = series[series.Count - 1];
			// When y auto-adjustment is allowed, the scales are reset directly; otherwise only an
			// auto-scale request is made.
			if (resetScale)
			{
				if (mMainAdvancedChartWindow.AllowAdjustmentYScale)
				{
					mMainAdvancedChartWindow.ResetScales(null);
				}
				else
				{
					mMainAdvancedChartWindow.RequestAutoScale();
				}
			}
			if (scrollButtonRenderer != null)
			{
				scrollButtonRenderer.RebuildItems();
			}
			NotifyLayoutChanged();
		}

		/// <summary>
		/// Each child is disposed and then nulled, so a repeated call skips what was already
		/// released. This happens whatever the value of disposing.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (mDrawingToolBar != null)
				mDrawingToolBar.Dispose();
			mDrawingToolBar = null;
			if (mAxisRenderer != null)
				mAxisRenderer.Dispose();
			mAxisRenderer = null;
			if (mActionHandler != null)
				mActionHandler.Dispose();
			mActionHandler = null;
			if (mZoomButtons != null)
				mZoomButtons.Dispose();
			mZoomButtons = null;
			if (mScrollWindow != null)
				mScrollWindow.Dispose();
			mScrollWindow = null;
			if (trackCursorRenderer != null)
				trackCursorRenderer.Dispose();
			trackCursorRenderer = null;
			dataProvider = null;
			panelActions = null;
			if (scrollButtonRenderer != null)
				scrollButtonRenderer.Dispose();
			scrollButtonRenderer = null;
			if (backgroundBrush != null)
				backgroundBrush.Dispose();
			backgroundBrush = null;
			if (backgroundImageBrush != null)
				backgroundImageBrush.Dispose();
			backgroundImageBrush = null;
			base.Dispose(disposing);
		}


		/// <summary>
		/// Builds the container, the main window and its renderers. relativeScaleSettings must
		/// exist before the price scale renderer and the crosshair, which both receive it.
		/// </summary>
		protected override void InitWindows()
		{
			// Главный контейнер
			mWindowsContainer = new ChartPanel();
			mWindowsContainer.Bounds = new Rectangle(0, 0, 100, 100);
			this.Windows.Add(mWindowsContainer);
			priceScaleSettings.BackgroundStyles.Add(MenuItemKind.Table_Header);
			priceScaleSettings.BackgroundStyles.Add(MenuItemKind.Table_Header_Even);
			priceScaleSettings.BackgroundStyles.Add(MenuItemKind.Table_Header_Odd);
			priceScaleSettings.BackgroundStyles.Add(MenuItemKind.Table_Selection);
			relativeScaleSettings = new MarkerSettings();
			// По ценовой шкале
			priceScaleRenderer = new PriceScaleRenderer2(null, priceScaleSettings, AlignStyle.Right, relativeScaleSettings);
			// Основное окно графика (показывает цены и графики)
			mMainAdvancedChartWindow = AdvancedChartWindowFactory(priceScaleRenderer, null);
			// The initial view shows 50 bars, with index 0 as the last visible bar.
			mMainAdvancedChartWindow.fLastVisibleBarIndex = 0;
			mMainAdvancedChartWindow.fNbVisibleBars = 50;
			mMainAdvancedChartWindow.fPointsConverter = new PointsConverterImpl((ChartWindow)mMainAdvancedChartWindow);
			mWindowsContainer.MainWindow = mMainAdvancedChartWindow;
			mWindowsContainer.Windows.Add(mMainAdvancedChartWindow);
			priceScaleRenderer.WindowOwner = mMainAdvancedChartWindow;

			mDrawingToolBar = new CompactDrawingToolBar(this);
			mActionHandler = new ChartActionHandler(this);
			// The zoom buttons receive mActionHandler, so the handler is created first. The same
			// instance is stored in the container and in this class.
			mZoomButtons = mWindowsContainer.ZoomButtons = new ZoomButtons(mActionHandler);
			mZoomButtons.Layout = ZoomButtonsLayout.Default;
			//Окно, в котором рисуется серая область прокрутки
			mScrollWindow = mWindowsContainer.ScrollWindow = AdvancedChartScrollerRendererFactory(this);
			mMainAdvancedChartWindow.Renderers.Add(mAxisRenderer = new AxisRenderer(this));
			mScrollWindow.Visible = true;
			mWindowsContainer.Renderers.Add(mScrollWindow);

			trackCursorRenderer = new ForwardCurvePriceScaleRenderer(this, relativeScaleSettings);
			trackCursorRenderer.Docking = DockStyle.Right;
			trackCursorRenderer.UsePosition = true;
			mMainAdvancedChartWindow.Overlays.Add(trackCursorRenderer);
			mMainAdvancedChartWindow.Overlays.Add(mDrawingToolBar);

		}

		protected override void DrawBackground(Graphics gr)
		{
			// The frame is cleared to the theme's window color and then covered with the image
			// brush or, without an image, the solid chart color.
			gr.Clear(ThemeProvider.ThemeManager().Design.Window_BackgroundColor);// Рисуем фон
			if (backgroundImageBrush != null)
			{
				gr.FillRectangle(backgroundImageBrush, this.Bounds);
			}
			else
			{
				gr.FillRectangle(backgroundBrush, this.Bounds);
			}
		}
		protected override object GetAdvancedParamsForRenderer(Graphics gr)
		{
			DrawParams param = new DrawParams()
			{
				mIsDisplayingTick = IsCursorDisplayedTick,
				mActionPoints = new List<PriceLabel>(),
				mPriceScaleRendererInfo = new PriceScaleLayoutInfo()
			};

			// The measured label width is rounded up to a multiple of 5 with a floor of 46.
			// Example: 47.2 gives ceil(9.44)*5 = 50, and 30 gives 30, which is raised to 46.
			int scaleWidth = (int)Math.Ceiling(priceScaleRenderer.MeasureLabelWidth(relativeScaleSettings, gr, IsCursorDisplayedTick) / 5.0) * 5;
			param.mPriceScaleRendererInfo.mMaxAdvancedChartPriceScaleWidth = scaleWidth > 46 ? scaleWidth : 46;
			return param;
		}

		#region AdvancedChartParams
		/// <summary>Creates a base window</summary>
		/// <returns>A new instance of base window</returns>
		protected override ChartWindow2 AdvancedChartWindowFactory(PriceScaleRenderer2 priceScaleRenderer,
			ToolManager toolsRenderer)
		{
			return new ChartWindow(priceScaleRenderer, toolsRenderer);
		}
		/// <summary>Creates a scroll renderer</summary>
		/// <returns>A new scroll renderer</returns>
		protected override TimeScrollBar AdvancedChartScrollerRendererFactory(ChartCanvas chart)
		{
			return new ScrollerRendererImpl(chart);
		}
		#endregion

		#region IChart
		/// <summary>
		/// Only newI1 is used. Its distance from fYMax is converted to pixels through fScaleX and
		/// applied as a horizontal move. Example: newI1 = fYMax + 2 with fScaleX 10 moves by 20.
		/// </summary>
		public override bool CheckAndSeti1(double newI1, bool allowChangeBarsToRight,
			ChartWindow2 window = null, PriceSeries series = null, bool allowAddNewBars = false)
		{
			double dx = (newI1 - ((ChartWindow)mMainAdvancedChartWindow).fYMax) * mMainAdvancedChartWindow.fScaleX;
			return mMainAdvancedChartWindow.MoveX(dx);
		}

		public override bool ProcessMouseWheel(MouseEventArgs e)
		{
			Rectangle rect = mMainAdvancedChartWindow.ContentRectangle;
			if (rect.Contains(e.Location))
			{
				// Half the wheel delta is taken relative to the content width. Example: Delta 120
				// on a 600-pixel width gives -60/600 = -0.1, so forward scrolling gives a negative
				// value.
				double durationRelative = -(e.Delta / 2.0) / rect.Width;
				mMainAdvancedChartWindow.ZoomToCursor(durationRelative, e.Location);
				return true;
			}
			return base.ProcessMouseWheel(e);
		}

		public override void ThemeChanged()
		{
			base.ThemeChanged();
			if (timeScaleControl != null)
			{
				timeScaleControl.ThemeChanged();
			}
			if (priceScaleRenderer != null)
			{
				priceScaleRenderer.ThemeChanged();
			}
			timeScaleSettings.ThemeChanged();
			priceScaleSettings.ThemeChanged();
			BackgroundColor = ThemeProvider.ThemeManager().Design.Chart_BackgroundColor;
		}
		/// <summary>Processes mouse moving</summary>
		/// <param name="e">Data for handling</param>
		/// <returns>True if event was handled</returns>
		public override bool ProcessMouseMove(ChartMouseEventArgs e)
		{
			// The cursor is always recorded first, because SetSeries hands lastMouseLocation to
			// newly created lines.
			lastMouseLocation = e.Location;
			if (mMouseDragState != MouseMode.MouseDraggingNothing)
				return base.ProcessMouseMove(e);
			// The window pans only while the drag state equals MouseDraggingNothing. Example: the
			// cursor moves from (100,50) to (90,60), giving dx 10 and dy 10. The stored point is
			// updated afterwards, so the next deltas are relative.
			double dx = mLastCursorPresentation.X - e.X;
			mMainAdvancedChartWindow.MoveX(dx);

			double dy = e.Location.Y - mLastCursorPresentation.Y;
			mMainAdvancedChartWindow.MoveY(dy);
			mLastCursorPresentation = e.Location;
			UpdateCursor(e);
			e.Handled = true;
			return base.ProcessMouseMove(e);

		}
		public override ContextMenuStrip GetContextMenu(MouseEventArgs e, ChartControl chart)
		{
			ContextMenuStrip menu = null;

			// Without correct data, or when the base returns null, mNoDataMenu is used instead.
			// Any chosen menu is shown at the screen cursor and also returned.
			if (HasCorrectData) menu = base.GetContextMenu(e, chart);
			if (menu == null) menu = mNoDataMenu;
			if (menu != null) menu.Show(Cursor.Position);
			return menu;
		}

		public override PriceScaleLayoutInfo GetAdvancedChartPriceScaleLayoutInfo(Graphics gr)
		{
			PriceScaleLayoutInfo info = new PriceScaleLayoutInfo();
			
			int scaleWidth = (int)Math.Ceiling(priceScaleRenderer.MeasureLabelWidth(relativeScaleSettings, gr, IsCursorDisplayedTick) / 5.0) * 5;
			info.mMaxAdvancedChartPriceScaleWidth = scaleWidth > 46 ? scaleWidth : 46;
			return info;
		}

		public override void ZoomToRectangle(Rectangle rect, Point startPoint)
		{
			mMainAdvancedChartWindow.ZoomToRectangle(rect);
		}
		/// <summary>Processes the localize command</summary>
		public override void Localize()
		{
			base.Localize();
			mNoData = Localizer.GetString("panel.forwardCurve.chart.NoData");
		}
		#endregion
		#region Chart Addition
		public ScaleTheme priceScaleRendererSettings
		{
			get { return priceScaleSettings; }
		}

		public PriceScaleRendererSettings timeScaleRendererSettings
		{
			get { return timeScaleSettings; }
		}

		public void TrackCursorInvert()
		{
			if (trackCursorRenderer != null)
			{
				// The top and bottom track lines are each flipped on their own, so if they start
				// out different they stay different.
				trackCursorRenderer.drawTopSpreadTrackLine = !trackCursorRenderer.drawTopSpreadTrackLine;
				trackCursorRenderer.drawBottomSpreadTrackLine = !trackCursorRenderer.drawBottomSpreadTrackLine;
			}
		}

		public Rectangle TimeScaleRect
		{
			get { return timeScaleControl.Rectangle; }
		}
		#endregion Addition
		#region IPropertyContainer
		/// <summary>
		/// Group names carry a "#n#" prefix before the localized title. After the chart's own four
		/// properties, the list appends those of the container renderers, every renderer of each
		/// window, and both scale settings objects.
		/// </summary>
		public ArrayList Properties
		{
			get
			{
				ArrayList props = new ArrayList();
				String group = "#-1#" + Localizer.GetString("property.SeparatorGroup.WindowColors");
				DynProperty dynProp = new DynProperty("property.Backgr", ColorHelper.Color2Integer(backgroundColor), 2, "property.appearance"); ;
				dynProp.SeparatorGroup = group;
				dynProp.SortIndex = 0;
				props.Add(dynProp);
				dynProp = new DynProperty("property.Backgr. Image", backgroundImagePath, 56, "property.appearance");
				dynProp.SeparatorGroup = group;
				dynProp.SortIndex = 2;
				props.Add(dynProp);
				group = "#0#" + Localizer.GetString("property.SeparatorGroup.ScaleType");
				dynProp = new DynProperty("relativeScaleType", (int)relativeScaleSettings.RelativeScaleType,
					185, "property.Price Scale");
				dynProp.SortIndex = 10;
				dynProp.ObjectVariants = new object[] {
					new ComboItem(Localizer.GetString("property.GraphicType.Absolute"),0),
					new ComboItem(Localizer.GetString("property.GraphicType.Relative"),1)
				};
				dynProp.SeparatorGroup = group;
				props.Add(dynProp);
				group = "#1#" + Localizer.GetString("property.SeparatorGroup.Zoom");
				// The boolean auto-adjust flag is stored as 1 for automatic and 0 for manual,
				// matching the two combo items.
				dynProp = new DynProperty("autoYScale", Convert.ToInt32(mMainAdvancedChartWindow.AllowAdjustmentYScale)
					, 188, "property.Price Scale");
				dynProp.ObjectVariants = new object[] {
					new ComboItem(Localizer.GetString("property.autoYScale.Auto"), 1),
					new ComboItem(Localizer.GetString("property.autoYScale.Manual"), 0)
				};
				dynProp.SeparatorGroup = group;
				dynProp.SortIndex = 0;
				props.Add(dynProp);
				foreach (ChartElement rend in mWindowsContainer.Renderers)
				{
					props.AddRange(rend.Properties);
				}
				foreach (ChartWindow2 wind in mWindowsContainer.Windows)
				{
					foreach (ChartElement rend in wind.AllRenderers)
					{
						props.AddRange(rend.Properties);
					}
				}
				props.AddRange(priceScaleRendererSettings.Properties);
				props.AddRange(timeScaleRendererSettings.Properties);
				return props;
			}
		}

		public void ApplyProperties(ArrayList nextConfig)
		{
			// nodeUpdate is stopped here and not restarted by this method; RequestRedraw enables
			// it again. mInternalSettingOn stays true until the finally block.
			nodeUpdate.Stop();
			mInternalSettingOn = true;
			try
			{
				DynProperty tradeChartStyle = DynProperty.FindProperty(nextConfig, "property.Backgr");
				if (tradeChartStyle != null &&
					tradeChartStyle.Value != null)
				{
					BackgroundColor = ColorHelper.Integer2Color((int)tradeChartStyle.Value);
				}
				tradeChartStyle = DynProperty.FindProperty(nextConfig, "property.Backgr. Image");
				// A missing or empty image value clears the background image rather than keeping
				// the current one.
				if (tradeChartStyle != null && tradeChartStyle.Value != null && tradeChartStyle.Value.ToString() != string.Empty)
				{
					BackgroundImagePath = tradeChartStyle.Value.ToString();
				}
				else
				{
					BackgroundImagePath = string.Empty;
				}
				tradeChartStyle = DynProperty.FindProperty(nextConfig, "relativeScaleType");
				if (tradeChartStyle != null && tradeChartStyle.Value != null)
				{
					relativeScaleSettings.RelativeScaleType =
						(PriceDisplayMode)Int32.Parse(tradeChartStyle.Value.ToString());
				}
				tradeChartStyle = DynProperty.FindProperty(nextConfig, "autoYScale");
				if (tradeChartStyle != null && tradeChartStyle.Value != null)
				{
					// A nonzero value sends AdjustmentYScaleCheck and zero sends
					// AdjustmentYScaleClear, through the same action path as the menu.
					ActionProcessor.ProcessAdvancedChartAction(MenuItemFactory.Create(Convert.ToBoolean(Convert.ToInt32(tradeChartStyle.Value)) ? MenuItemKind.AdjustmentYScaleCheck : MenuItemKind.AdjustmentYScaleClear
						, mMainAdvancedChartWindow, true),
						false);
				}
				foreach (ChartElement rend in mWindowsContainer.Renderers)
				{
					// Each renderer's callBack runs in its own try block, so one renderer that
					// throws does not stop the others from receiving the configuration.
					try
					{
						rend.callBack(nextConfig);
					}
					catch (Exception exc)
					{
					}
				}
				foreach (ChartWindow2 wind in mWindowsContainer.Windows)
				{
					foreach (ChartElement rend in wind.AllRenderers)
					{
						try
						{
							rend.callBack(nextConfig);
						}
						catch (Exception exc)
						{
						}
					}
				}
				priceScaleRendererSettings.callBack(nextConfig);
				timeScaleRendererSettings.callBack(nextConfig);
				// Layout runs last, after every renderer and scale setting has applied its values.
				mWindowsContainer.LayoutWindows();
			}
			catch (Exception exc1)
			{
				Utils.ShowException(exc1);
			}
			finally
			{
				mInternalSettingOn = false;
			}
		}
		/// <summary>
		/// Only the first line with a matching Id is removed and disposed, and the info window's
		/// items are then rebuilt. When no line matches, layout is still notified; when the list is
		/// empty, nothing happens at all.
		/// </summary>
		public void RemoveSeries(int id)
		{
			if (seriesLines == null || seriesLines.Count == 0)
				return;
			MarkerLineSeries rend = null;
			foreach (MarkerLineSeries barsRend in seriesLines)
			{
				if (barsRend.Id == id)
				{
					rend = barsRend;
					mMainAdvancedChartWindow.Renderers.Remove(barsRend);
					break;
				}
			}
			if (rend != null)
			{
				rend.Dispose();
				seriesLines.Remove(rend);
				if (scrollButtonRenderer != null)
					scrollButtonRenderer.RebuildItems();
			}
			NotifyLayoutChanged();
		}
		public void RequestRedraw()
		{
			nodeUpdate.Enabled = true;
		}
		#endregion
		/// <summary>
		/// Each series is treated as having its low at index 0 and its high at the last index, and
		/// empty series are skipped. The padded data range becomes the default, and the current
		/// range is then clamped into it.
		/// </summary>
		private void ProcessSeriesNewData(ChartWindow window, List<PriceSeries> series)
		{
			if (series == null)
				return;
			double? priceMin = null;
			double? priceMax = null;
			foreach (PriceSeries ser in series)
			{
				if (ser.Count == 0)
					continue;
				var valueMin = ser.GetValue(0, 0);
				if (priceMin == null || priceMin > valueMin)
					priceMin = valueMin;
				var valueMax = ser.GetValue(ser.Count - 1, 0);
				if (priceMax == null || priceMax < valueMax)
					priceMax = valueMax;
			}
			// When no series has any values, the default range starts as 0 to 0 before padding is
			// added.
			window.fYMinDf = priceMin ?? 0;
			window.fYMaxDf = priceMax ?? 0;
			window.AddPixelPadding(ref window.fYMinDf, ref window.fYMaxDf);
			// A collapsed range, where fYMin equals fYMax, is replaced by the default before
			// clamping. Example: default 10–20 and current 5–15 give 10–15, while current 25–30
			// clamps to 25–20 and is reset to 10–20.
			if (window.fYMin == window.fYMax)
			{
				window.fYMin = window.fYMinDf;
				window.fYMax = window.fYMaxDf;
			}
			window.fYMin = Math.Max(window.fYMin, window.fYMinDf);
			window.fYMax = Math.Min(window.fYMax, window.fYMaxDf);
			if (window.fYMin > window.fYMax)
			{
				window.fYMin = window.fYMinDf;
				window.fYMax = window.fYMaxDf;
			}
		}
	}

	public partial class ForwardCurvePriceScaleRenderer : CrossHair
	{
		public ForwardCurvePriceScaleRenderer(ChartHost chart, IChartSettings chartSettings)
			: base(chart)
		{
			this.chartSettings = chartSettings;
		}

		/// <summary>
		/// Without an instrument, the base formatting is used. Missing chart settings count as
		/// absolute. Any mode other than the three handled cases yields an empty string.
		/// </summary>
		protected override string GetFormattedY(int index, double dataX, AggregationOptions instrument)
		{
			if (instrument == null)
				return base.GetFormattedY(index, dataX, instrument);
			string info = string.Empty;
			PriceDisplayMode rel = chartSettings != null ? chartSettings.RelativeScaleType : PriceDisplayMode.Absolute;
			switch (rel)
			{
				case PriceDisplayMode.Absolute:
					double priceRounded = (double)instrument.RoundPriceToNearestPointSize(dataX);
					info += instrument.formatPrice(priceRounded, true);
					break;
				case PriceDisplayMode.Percentage:
					info += dataX.ToString("N2") + "%";
					break;
				case PriceDisplayMode.ZScore:
					// The z-score is turned back into a price and rounded before formatting, so
					// this label shows a price rather than the score.
					info += instrument.formatPrice(instrument.roundPrice(chartSettings.ZScorePriceHandler.GetPriceByZScore(dataX)), true);
					break;
			}
			return info;
		}
	}
}
