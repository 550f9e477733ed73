/*
 * Runs a WinForms chart control that loads price history for the current instrument in the
 * background, wraps it in a CashSeries and gives that series to every renderer in the main window
 * and the indicator sub-windows. LoadChart cancels the previous load token and restarts the
 * history extender. LoadHistory then starts LoadHistoryWorker, which creates or reuses the
 * DepthSeries, calls ApplySeriesToRenderers, replaces and reloads indicators, and finally runs
 * UpdateOverlays2 for the instrument overlays. DrawBitmap clamps the scroll position and builds
 * the visible bars for the main series and every overlay before the base class paints. Settings
 * round-trip through DynProperty lists (Properties and callBack) and through XML. The shared
 * cashItem field, with cashItemSource, decides who may remove the loaded series; the static
 * usedChartIds list keeps chart IDs unique across instances.
 */
using AppCore;
using ChartModel;
using com.TalnoNor.Trading.AdvancedChartNamespace;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.cache.Tools;
using com.TalnoNor.Trading.cash;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using Localization;
using Scripting;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using TimeUtils;
using LorbeVik.Cache.Instruments;

namespace Charting
{
	[DrawingEnums.ChartName("AdvancedChart")]
	public partial class AdvancedChart2 : ChartControl, Side.ILevel2Listener, Localization.IChartItem, ChartCanvas, ChartHost, ModelView.IModelListener<ChartSettingId>, Localization.ChartControl, IContextMenuHost
	{
		/// <summary>
		/// The setter stores the path first, then builds a TextureBrush from the file when it
		/// exists and sets the brush to null otherwise. Any exception is swallowed, so an
		/// unreadable image leaves the new path stored while the previous brush stays in use.
		/// </summary>
		internal string BackgroundImagePath
		{
			get
			{
				return backgroundImagePath;
			}
			set
			{
				backgroundImagePath = value;
				try
				{
					// The old brush is disposed only after the replacement is assigned, so
					// DrawBitmap never picks up a brush that has already been disposed.
					Brush oldBrush = backgroundImageBrush;
					if (!string.IsNullOrEmpty(backgroundImagePath) && File.Exists(backgroundImagePath))
					{
						using (Image image = Image.FromFile(backgroundImagePath))
						{
							backgroundImageBrush = new TextureBrush(image);
						}
					}
					else
					{
						backgroundImageBrush = null;
					}
					// When the path is empty or missing, this disposes the previous texture and
					// DrawBitmap falls back to the solid background brush.
					oldBrush?.Dispose();
				}
				catch
				{
				}
			}
		}
		/// <summary>
		/// Returns null before chartProperties exists and after Dispose has cleared it, so callers
		/// can use ?. on the result.
		/// </summary>
		public AggregationOptions CurrentInstrument
		{
			get
			{
				if (chartProperties != null)
				{
					return chartProperties.Chart;
				}
				return null;
			}
		}
		/// <summary>
		/// These accessors dereference chartProperties directly and are only valid until Dispose
		/// sets it to null. CurrentTimeFrame is the exception, because it returns null instead.
		/// </summary>
		public Account CurrentAccount => chartProperties.Account;
		public ChartSelection CurrentTimeFrame => chartProperties?.CurrentSelection;
		public AdvancedChartDrawingType CurrentDrawingType => chartProperties.DrawingType;
		public PeriodDesc ChartPeriod => chartProperties.PeriodDescriptor;
		public History.HistoryMode HistoryType => chartProperties.HistoryMode;
		public bool IsRealTime => chartProperties.ShowAllSessions;
		public ChartActionProcessor ActionProcessor => actionProcessor;

		public event Action IndicatorsOverlaysChanged;

		/// <summary>
		/// Builds "TradableId:RouteId:DataType:kg", where kg is the first value PeriodHelper.Split
		/// returns for the current period; kh is discarded. CurrentTimeFrame must be non-null,
		/// because Split receives its period without a null check.
		/// </summary>
		public string ChartKey
		{
			get
			{
				int kg = 0;
				int kh = 0;
				PeriodHelper.Split(CurrentTimeFrame.GetPeriod(), ref kg, ref kh, null);
				return $"{CurrentInstrument?.TradableId}:{CurrentInstrument?.RouteId}:{CurrentTimeFrame?.DataType}:{kg}";
			}
		}
		/// <summary>
		/// Assigning the same value returns early. Otherwise the new mode is pushed to each
		/// ISnapAware element of the main window only; sub-window elements are not visited.
		/// </summary>
		public bool SnapToBars
		{
			get
			{
				return snapToBars;
			}
			set
			{
				if (snapToBars == value)
				{
					return;
				}
				snapToBars = value;
				foreach (ChartElement element in mainWindow.Elements)
				{
					if (element is ISnapAware)
					{
						((ISnapAware)element).ApplyNewSnapMode(snapToBars);
					}
				}
			}
		}
		/// <summary>
		/// Both margin flags live on the visual trading tool, so this property and
		/// ReserveLeftMargin read and write that object's state.
		/// </summary>
		public bool ReserveRightMargin
		{
			get
			{
				return visualTrading.ReserveRight;
			}
			set
			{
				visualTrading.ReserveRight = value;
			}
		}
		public bool ReserveLeftMargin
		{
			get
			{
				return visualTrading.ReserveLeft;
			}
			set
			{
				visualTrading.ReserveLeft = value;
			}
		}
		/// <summary>
		/// Null when the main renderer is gone (after Dispose) or holds a series that is not a
		/// CashSeries. Most data-dependent members check this first.
		/// </summary>
		public CashSeries DataSeries
		{
			get
			{
				if (mainRenderer != null)
				{
					return mainRenderer.Series as CashSeries;
				}
				return null;
			}
		}

		WindowsContainer ChartCanvas.WindowsContainer => layout;
		public InstrumentDescription InstrumentName => CurrentInstrument?.InstrumentDescription;
		public BarStatisticsRenderer OrderOverlay => barStatistics;
		/// <summary>
		/// Setting it also keeps the loading box visible in DrawLoadingMessages and forces a
		/// redraw.
		/// </summary>
		public bool ShowStatusText
		{
			get
			{
				return showStatusText;
			}
			set
			{
				showStatusText = value;
				Redraw();
			}
		}
		public TimelinePreview SidePanel => timelinePreview;
		/// <summary>
		/// The setter removes the previous id from usedChartIds but does not add the new one.
		/// GenerateChartId and callBack add it before assigning.
		/// </summary>
		public long ChartID
		{
			get
			{
				return chartId;
			}
			private set
			{
				// On the first assignment chartId is still -1 from the constructor, so nothing is
				// removed unless -1 was registered.
				if (usedChartIds.Contains(chartId))
				{
					usedChartIds.Remove(chartId);
				}
				chartId = value;
				// Every ToolManager in every window of every container receives the new id, so its
				// drawings stay tied to this chart.
				foreach (ToolManager manager in containers.SelectMany((WindowsContainer w) => w.Windows).SelectMany((ChartWindow2 w) => w.Elements).OfType<ToolManager>())
				{
					manager.ChartId = chartId;
				}
			}
		}
		/// <summary>
		/// Storing the percentage also recomputes barsToRight through PercentToBars. For example,
		/// an 800 px content width with 8 px bar spacing fits 100 bars, so 10 % gives 10 empty bars
		/// on the right.
		/// </summary>
		public double RightOffsetPercent
		{
			get
			{
				return rightOffsetPercent;
			}
			set
			{
				rightOffsetPercent = value;
				barsToRight = PercentToBars(rightOffsetPercent);
			}
		}
		/// <summary>
		/// userBarsToRight is derived the same way. ClampScrollPosition uses it only while the main
		/// window has a user offset.
		/// </summary>
		public double ScrollOffsetPercent
		{
			get
			{
				return scrollOffsetPercent;
			}
			set
			{
				scrollOffsetPercent = value;
				userBarsToRight = PercentToBars(scrollOffsetPercent);
			}
		}
		/// <summary>
		/// Turning it on queues a data load for each visible profile; the left and right profiles
		/// first reset to their default date range. Turning it off cancels loading on all three
		/// profiles whether they are visible or not.
		/// </summary>
		public bool VolumeProfileVisible
		{
			get
			{
				return volumeProfileVisible;
			}
			set
			{
				volumeProfileVisible = value;
				// The true branch does not null-check the profiles, relying on InitializeRenderers
				// having created all three.
				if (value)
				{
					if (leftVolumeProfile.Visible)
					{
						leftVolumeProfile.SetDeafaultRange(mainWindow, false);
						leftVolumeProfile.QueueDataLoad();
					}
					if (rightVolumeProfile.Visible)
					{
						rightVolumeProfile.SetDeafaultRange(mainWindow, false);
						rightVolumeProfile.QueueDataLoad();
					}
					if (fillVolumeProfile.Visible)
					{
						fillVolumeProfile.QueueDataLoad();
					}
				}
				else
				{
					// The false branch null-checks each profile before cancelling.
					if (leftVolumeProfile != null)
					{
						leftVolumeProfile.CancelDataLoad();
					}
					if (rightVolumeProfile != null)
					{
						rightVolumeProfile.CancelDataLoad();
					}
					if (fillVolumeProfile != null)
					{
						fillVolumeProfile.CancelDataLoad();
					}
				}
			}
		}

		public event Action ChartSettingsUpdated;

		public event EventHandler ChartScrolling;

		/// <summary>
		/// The requested value is forced to false unless the order flow surface feature is enabled.
		/// LoadChart assigns this property to itself so the check runs again for the current time
		/// frame.
		/// </summary>
		public bool Level2OnChartVisible
		{
			get
			{
				return level2Visible;
			}
			set
			{
				bool flag = value;
				if (flag && !services.Manager.IsFeatureEnabled("FUNCTION_CHART_ORDER_FLOW_SURFACE"))
				{
					flag = false;
				}
				// Only tick selections (period 0) store the flag back into the ChartSelection. For
				// other periods only the field changes.
				if (CurrentTimeFrame != null && CurrentTimeFrame.GetPeriod() == 0)
				{
					CurrentTimeFrame.ShowLevel2 = flag;
				}
				level2Visible = flag;
			}
		}
		/// <summary>
		/// Same pattern as Level2OnChartVisible, gated by the volume dots feature and stored into
		/// tick selections only.
		/// </summary>
		public bool VolumeDotsOnChartVisible
		{
			get
			{
				return volumeDotsVisible;
			}
			set
			{
				bool flag = value;
				if (flag && !services.Manager.IsFeatureEnabled("FUNCTION_CHART_VOLUME_DOTS"))
				{
					flag = false;
				}
				if (CurrentTimeFrame != null && CurrentTimeFrame.GetPeriod() == 0)
				{
					CurrentTimeFrame.ShowVolumeDots = flag;
				}
				volumeDotsVisible = flag;
			}
		}

		/// <summary>
		/// A null strategy leaves the current series untouched. Otherwise its parent series becomes
		/// cashItem, marked Strategy, so Dispose and ApplySeriesToRenderers never remove it; they
		/// remove only Owned items.
		/// </summary>
		public void AttachStrategy(Scripting.Strategy strategy)
		{
			if (strategy == null)
			{
				return;
			}
			// LoadHistoryWorker reuses this series instead of creating a new one, but only while
			// its instrument equals the chart's current instrument.
			cashItem = ((IndicatorSeries)strategy).Parent;
			cashItemSource = CashItemSource.Strategy;
		}
		public DepthSeries CurrentCashItem => cashItem;
		/// <summary>
		/// The constructor sets defaults, wires the settings model and event handlers, and builds
		/// all renderers. ThemeChanged runs after InitializeRenderers because it touches priceGrid,
		/// timeScaleSettings and the overlay elements.
		/// </summary>
		public AdvancedChart2(AdvancedChartPanelContext context, ServiceLocator app)
		{
			overlayElements = new List<ChartElement>();
			chartId = -1L;
			rightOffsetPercent = 10.0;
			scrollOffsetPercent = 10.0;
			userBarsToRight = -1;
			priceGrid = new PriceGridIndicator();
			timeScaleSettings = new TimeScaleSettings();
			disabledActions = new Dictionary<MenuItemKind, object>();
			volumeProfileDocking = DockStyle.Right;
			reloadOnChange = true;
			overlays = new List<InstrumentOverlay>();
			serviceLocator = ServiceLocator.Instance();
			services = app;
			// The predicate reports an action as enabled unless it is a key of disabledActions,
			// the same test as IsActionEnabled.
			chartProperties = new ChartProperties((MenuItemKind action) => !disabledActions.ContainsKey(action));
			settingsUpdater = new ChartSettingsUpdater(this)
			{
				Enabled = true
			};
			chartProperties.ModelItemChanged += MVCModelItemChanged;
			chartSettings = new IChartSettings(chartProperties);
			// This runs before any ToolManager exists, so the ChartID setter's loop finds nothing.
			// InitializeRenderers then passes the generated id to the new ToolManager.
			GenerateChartId();
			manager = services.Manager;
			ContextMenuStrip = new ContextMenuStrip();
			panelContext = context;
			actionProcessor = new ContextMenuBuilder(this);
			drawingController = new DrawingToolController(CreateDrawingTool, this);
			// The handler subscribes to a process-wide cache event; Dispose unsubscribes it when
			// services is still set.
			App.Charts.Drawings.DrawingToolsCache.Instance.ToolChanged += OnDrawingToolChanged;
			DateTime dateTime = Utils.GetExchangeTime();
			// The session end is 23:59:59 UTC on today's exchange date. CreateHistoryParams uses
			// it as ToTicks, and each new series uses it as its end date.
			chartProperties.SessionDate = new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, 23, 59, 59, DateTimeKind.Utc);
			AllowDrop = true;
			DragEnter += OnDragEnterHandler;
			DragLeave += OnDragLeaveHandler;
			DragDrop += OnDragDropHandler;
			// Renderers must exist before SnapToBars and BackgroundImagePath below, because those
			// setters walk mainWindow.Elements and feed DrawBitmap.
			InitializeRenderers();
			ThemeChanged();
			// The setter returns early on an unchanged value, so ISnapAware elements are only
			// updated if the field did not already hold true.
			SnapToBars = true;
			// The empty path sets the texture brush to null, so the first frames use the solid
			// background brush.
			BackgroundImagePath = string.Empty;
			drawingSyncMode = App.Charts.Drawings.DrawingSyncMode.Synchronized;
		}

		/// <summary>
		/// suppressDrawing makes DrawBitmap return immediately while fonts, brushes and the
		/// background color are being replaced. The finally block clears it and requests a redraw
		/// even if a theme lookup throws.
		/// </summary>
		public override void ThemeChanged()
		{
			painter.Reset();
			suppressDrawing = true;
			base.ThemeChanged();
			try
			{
				foreach (ChartElement element in overlayElements)
				{
					// Only the control-level overlay elements are told about the theme here;
					// window elements are left to base.ThemeChanged.
					element.ThemeChanged();
				}
				scaleFont = new Font(ThemeProvider.ThemeManager().Theme.Font_9px_regular, FontStyle.Regular);
				messageFont = new Font(ThemeProvider.ThemeManager().Theme.Font_11_25px_regular, FontStyle.Regular);
				messageBackBrush = ThemeProvider.ThemeManager().Theme.Chart_LoadIndicatorBrush;
				messageForeColor = ThemeProvider.ThemeManager().Theme.Chart_LoadIndicatorForeColor;
				borderPen = ThemeProvider.ThemeManager().Theme.Chart_BackgroundColorPen;
				dragOverImage = ThemeProvider.ThemeManager().Theme.GetBitmap("h_chart.advanced_chart.dragOver.png", false);
				// Assigning BackgroundColor rebuilds backgroundBrush, which DrawBitmap uses when
				// there is no background image.
				BackgroundColor = ThemeProvider.ThemeManager().Theme.Chart_BackgroundColor;
				priceGrid.ThemeChanged();
				timeScaleSettings.ThemeChanged();
			}
			catch (Exception ex)
			{
				Utils.Log(ex);
			}
			finally
			{
				suppressDrawing = false;
				painter.NeedsRedraw = true;
			}
		}

		/// <summary>
		/// Caches the localized loading text drawn by DrawLoadingMessages, and the VWAP text.
		/// </summary>
		public override void Localize()
		{
			base.Localize();
			loadingText = Localizer.Get("chart.loadingTickData");
			vwapText = Localizer.Get("chart.VWAPRenderer.CalculatingVWAP");
		}
		/// <summary>
		/// Builds the main window with right and left price scales, the tool manager and all
		/// main-window elements. It also builds the layout, the overlay elements drawn on top in
		/// OnPaint, and the bar statistics panel.
		/// </summary>
		private void InitializeRenderers()
		{
			PriceScaleRenderer2 priceScale = new PriceScaleRenderer2(this, priceGrid, PriceScaleKind.Default, null);
			PriceScaleRenderer2 priceScale2 = new PriceScaleRenderer2(this, priceGrid, PriceScaleKind.Default, null);
			scrollToBeginButton = new AdvancedCharts.ScrollToBeginButton(ActionProcessor);
			priceScale2.Side = ScaleSide.Left;
			DrawingToolsRenderer toolsRenderer = new DrawingToolsRenderer(drawingController);
			// The tool manager gets the id from GenerateChartId and window index 0, the main
			// window's index.
			toolManager = new ToolManager(ChartID, 0, this, services, toolsRenderer);
			mainWindow = new ChartWindow2(priceScale, toolManager, priceScale2);
			// The coordinates start without a series; ApplySeriesToRenderers later replaces them
			// for every window with calculators bound to the loaded series.
			mainWindow.Coordinates = new PeriodCalculator(mainWindow, null);
			priceScale.Window = mainWindow;
			priceScale2.Window = mainWindow;
			drawingToolBar = new DrawingToolBar(this);
			mainRenderer = new AdvancedChartRenderer(this)
			{
				Settings = chartSettings
			};
			selectedBarsRenderer = new SelectedBarsRenderer(mainRenderer, this)
			{
				Visible = false
			};
			WindowButtonsRenderer windowButtons = new WindowButtonsRenderer(this);
			tradesRenderer = new TradesRenderer(this);
			AdvancedChart2 control = this;
			// Each volume profile has its own date range controller under a separate property
			// group. Only the left one starts with a 12-day range.
			VolumeProfileChart volumeProfile = new VolumeProfileChart(this, new App.Charting.DateRangeController(this, new DateRangeStickGroup("property.VolumeProfile", "property.LeftVolumeProfile"))
			{
				RangeDays = 12
			}, chartSettings, mainWindow, actionProcessor)
			{
				Docking = DockStyle.Left
			};
			control.leftVolumeProfile = volumeProfile;
			rightVolumeProfile = new VolumeProfileChart(this, new App.Charting.DateRangeController(this, new DateRangeStickGroup("property.VolumeProfile", "property.RightVolumeProfile")), chartSettings, mainWindow, actionProcessor)
			{
				Docking = DockStyle.Right
			};
			fillVolumeProfile = new VolumeProfileIndicator(this, chartSettings, mainWindow, actionProcessor)
			{
				Docking = DockStyle.Fill
			};
			barPatternRenderer = new App.Charting.BarPatternRenderer(services, this);
			layout = new AdvancedChartLayout(this);
			layout.LayoutChanged += OnLayoutChanged;
			timelinePreview = new TimelinePreview(this, 150, 104);
			// The timeline preview renders with a clone of the chart settings rather than
			// chartSettings itself.
			timelinePreview.Renderer.Settings = chartSettings.Clone();
			tickLevel2 = new App.Charting.TickLevel2Chart(this);
			infoWindow = new InfoWindow(mainWindow);
			brokerInfo = new BrokerInfoWindow(mainWindow);
			vwapRenderer = new VwapRenderer(this, UpdatePlates);
			volumeDots = new VolumeDotsRenderer(this);
			// These are placeholder bounds; LayoutWindowsContainers later sets the layout to the
			// bitmap size.
			layout.Bounds = new Rectangle(0, 0, 100, 100);
			mainWindow.IsMain = true;
			layout.Windows.Add(mainWindow);
			// The watermark is inserted at index 0, ahead of every element added afterwards.
			mainWindow.Elements.Insert(0, new ChartWatermark(this));
			mainWindow.Elements.Add((ChartElement)(plotGroup = new PlotGroup(this)));
			mainWindow.Elements.Add((ChartElement)(mainWindow.ChildHost = new ChildRendererHost(this, isMainWindow: true)));
			mainWindow.Elements.Add(windowButtons);
			mainWindow.Elements.Add((ChartElement)(volumeBars = new VolumeBarsIndicator(actionProcessor, chartSettings)));
			mainWindow.Elements.Add(fillVolumeProfile);
			mainWindow.Elements.Add(leftVolumeProfile);
			mainWindow.Elements.Add(rightVolumeProfile);
			mainWindow.Elements.Add(tickLevel2);
			mainWindow.Elements.Add(tradesRenderer);
			mainWindow.Elements.Add(mainRenderer);
			mainWindow.Elements.Add(vwapRenderer);
			mainWindow.Elements.Add(volumeDots);
			mainWindow.Elements.Add(selectedBarsRenderer);
			mainWindow.Elements.Add(barPatternRenderer);
			mainWindow.Elements.Add(leftVolumeProfile);
			mainWindow.Elements.Add(rightVolumeProfile);
			mainWindow.Elements.Add(toolsRenderer);
			mainWindow.Elements.Add(toolManager);
			mainWindow.Elements.Add(mainWindow.ChildHost);
			mainWindow.Elements.Add((ChartElement)(axisRenderer = new AxisRenderer(this)));
			mainWindow.Elements.Add((ChartElement)(highLowOverlay = new HighLowOverlay(this)));
			mainWindow.Elements.Add((ChartElement)new TimeToNextBarRenderer(this));
			mainWindow.Elements.Add((ChartElement)new PriceLinesIndicator(this));
			// The visual trading tool is created after the other elements because it needs both
			// mainWindow and the shared drawing tools renderer.
			visualTrading = new VisualTradingTool(panelContext, this, services, mainWindow, toolsRenderer);
			mainWindow.Elements.Add(visualTrading);
			mainWindow.Elements.Add(windowButtons);
			mainWindow.Elements.Add((ChartElement)scrollToBeginButton);
			// Registering the layout in containers lets the ChartID setter, DrawingToolsAll,
			// DeleteDrawings and SelectAllDrawings reach this chart's windows.
			containers.Add(layout);
			mainWindow.Container = layout;
			mainWindow.DrawingTools.ToolsChanged += OnDrawingToolsChanged;
			// Window overlay elements belong to the main window only, unlike overlayElements
			// below, which this control draws itself.
			mainWindow.OverlayElements.Add((ChartElement)brokerInfo);
			mainWindow.OverlayElements.Add(infoWindow);
			ruler = new RulerTool();
			mainWindow.OverlayElements.Add(ruler);
			// overlayElements are painted after the bitmap in OnPaint and get mouse, cursor and
			// tooltip events before the base class does.
			overlayElements.Add((ChartElement)(trackCursor = new TrackCursorRenderer(this)));
			overlayElements.Add((ChartElement)(cursorInfoTool = new App.Charting.CursorInfoTool(this)));
			selectionTool = new App.Charting.SelectionTool(this);
			eraserTool = new App.Charting.EraserTool(this);
			overlayElements.Add(drawingToolBar);
			overlayElements.Add(selectionTool);
			overlayElements.Add((ChartElement)timelinePreview);
			// The eraser is attached to the layout so it spans every window; the session highlight
			// is inserted first in the layout's element list.
			layout.Elements.Add(eraserTool);
			layout.Elements.Insert(0, new SessionHighlightRenderer());
			barStatistics = new BarStatisticsRenderer(chartSettings, this);
			// AttachBarStatistics adds the panel to Elements and SidePanels only when it is not
			// already there, so repeated calls do not duplicate it.
			AttachBarStatistics();
		}
		/// <summary>
		/// Fires on layout changes so the overlay plot windows are positioned again.
		/// </summary>
		private void OnLayoutChanged()
		{
			if (plotGroup != null)
			{
				plotGroup.RelayoutPlots();
			}
		}
		/// <summary>
		/// Creates an indicator sub-window with Indicator-kind price scales and the index it will
		/// have once added. The window uses the current main series for its coordinates and shares
		/// the main window's DrawingToolsRenderer.
		/// </summary>
		public ChartWindow2 AddWindow()
		{
			PriceScaleRenderer2 priceScale = new PriceScaleRenderer2(this, priceGrid, PriceScaleKind.Indicator, null);
			PriceScaleRenderer2 priceScale2 = new PriceScaleRenderer2(this, priceGrid, PriceScaleKind.Indicator, null);
			priceScale2.Side = ScaleSide.Left;
			// layout.Windows.Count is read before the Add below, so it equals the index this
			// window is about to take.
			WindowToolsRenderer toolsRenderer = new WindowToolsRenderer(ChartID, layout.Windows.Count, this, services);
			toolsRenderer.Instrument = CurrentInstrument;
			ChartWindow2 window = new ChartWindow2(priceScale, toolsRenderer, priceScale2);
			// A null main series here gives coordinates without data until the next
			// ApplySeriesToRenderers rebinds them.
			window.Coordinates = new PeriodCalculator(window, mainRenderer.Series as CashSeries);
			window.Container = layout;
			// The shared drawing tools renderer goes in at index 1, right after the tools renderer
			// the ChartWindow2 constructor receives.
			window.Elements.Insert(1, mainWindow.FirstRenderer<DrawingToolsRenderer>());
			window.Elements.Add((ChartElement)(window.ChildHost = new ChildRendererHost(this, false)));
			window.Elements.Add(new WindowButtonsRenderer(this));
			// Heights are redistributed before the Add, so DistributeWindowHeights sees only the
			// existing windows in layout.Windows.
			DistributeWindowHeights(window);
			layout.Windows.Add(window);
			priceScale.Window = window;
			priceScale2.Window = window;
			window.DrawingTools.ToolsChanged += OnDrawingToolsChanged;
			return window;
		}
		/// <summary>
		/// First rescales every window so the reference window's ChartScale becomes 100. It then
		/// gives the new window (not yet in the list) a share, and scales the sub-windows down when
		/// their total would exceed a cap.
		/// </summary>
		private void DistributeWindowHeights(ChartWindow2 ww)
		{
			// For example, a reference scale of 50 gives a factor of 2, so every window's
			// ChartScale doubles and the reference window ends at 100.
			double num = 100.0 / layout.ReferenceWindow.ChartScale;
			for (int i = 0; i < layout.Windows.Count; i++)
			{
				layout.Windows[i].ChartScale *= num;
			}
			// With only one window present, the new one gets half of the reference window, 50.
			if (layout.Windows.Count == 1)
			{
				ww.ChartScale = layout.ReferenceWindow.ChartScale / 2.0;
			}
			// With sub-windows present, the new window gets their average. The sub-window total,
			// including the new one, is capped at 100 when one sub-window existed and at 200 when
			// there were more, and all sub-windows are scaled by cap / total.
			if (layout.Windows.Count >= 2)
			{
				double num2 = 0.0;
				for (int j = 0; j < layout.Windows.Count; j++)
				{
					if (!layout.Windows[j].IsMain)
					{
						num2 += layout.Windows[j].ChartScale;
					}
				}
				// Example: main 100 and subs 60 and 80 give a new window of 70 and a total of 210,
				// above the cap of 200. Each sub is then multiplied by 200/210, giving about 57,
				// 76 and 67.
				ww.ChartScale = num2 / (double)(layout.Windows.Count - 1);
				num2 += ww.ChartScale;
				double num3 = 0.0;
				if (layout.Windows.Count == 2)
				{
					num3 = layout.ReferenceWindow.ChartScale;
				}
				if (layout.Windows.Count > 2)
				{
					num3 = 2.0 * layout.ReferenceWindow.ChartScale;
				}
				// A total at or below the cap leaves every height as computed.
				if (!(num2 <= num3))
				{
					for (int k = 0; k < layout.Windows.Count; k++)
					{
						if (!layout.Windows[k].IsMain)
						{
							layout.Windows[k].ChartScale *= num3 / num2;
						}
					}
					ww.ChartScale *= num3 / num2;
				}
			}
		}
		/// <summary>
		/// Detaches the tools handler, removes the window and disposes it. Remaining renderers'
		/// WindowIndex values are renumbered by UpdateIndicatorWindows, the usual caller.
		/// </summary>
		public void RemoveWindow(ChartWindow2 ww)
		{
			ww.DrawingTools.ToolsChanged -= OnDrawingToolsChanged;
			layout.Windows.Remove(ww);
			ww.Dispose();
		}
		/// <summary>
		/// Sizes the layout to the current bitmap, lets the base class lay out the containers, then
		/// aligns the preview pointer with the scroll bar. Any exception is swallowed.
		/// </summary>
		public override void LayoutWindowsContainers()
		{
			try
			{
				if (layout != null)
				{
					layout.Bounds.Width = bitmapWidth;
					layout.Bounds.Height = bitmapHeight;
				}
				base.LayoutWindowsContainers();
				// The timeline preview's pointer is placed at the scroll bar's top edge.
				if (timelinePreview != null && layout != null && layout.ScrollBar != null)
				{
					timelinePreview.PointerY = layout.ScrollBar.Bounds.Y;
				}
				// The scroll-to-begin button is shown only while the scroll bar is visible.
				if (scrollToBeginButton != null && layout != null && layout.ScrollBar != null)
				{
					scrollToBeginButton.Visible = layout.ScrollBar.IsVisible;
				}
			}
			catch
			{
			}
		}
		public override void CalculateMinMax()
		{
			base.CalculateMinMax();
			if (plotGroup != null)
			{
				plotGroup.RefreshPlots();
			}
		}
		/// <summary>
		/// Each call builds a new DrawParams with a fresh Labels list and layout info measured on
		/// the given Graphics.
		/// </summary>
		protected override object GetAdvancedParamsForRenderer(Graphics gr)
		{
			return new DrawParams
			{
				Instrument = CurrentInstrument,
				Account = CurrentAccount,
				Renderer = mainRenderer,
				Font = scaleFont,
				CursorLocation = cursorLocation,
				CursorTime = cursorTime,
				CursorPrice = cursorPrice,
				Chart = this,
				Labels = new List<PriceLabel>(),
				LayoutInfo = GetAdvancedChartPriceScaleLayoutInfo(gr)
			};
		}

		/// <summary>
		/// The right width is the widest right-scale label across all windows, rounded up to a
		/// multiple of 5 and at least 46; for example 51 becomes 55 and 30 becomes 46. Bar
		/// statistics can widen it. For each sub-window, the right scale's Digits is also set to
		/// the largest indicator Digits from 0 to 7, or -1 when none qualifies.
		/// </summary>
		public override PriceScaleLayoutInfo GetAdvancedChartPriceScaleLayoutInfo(Graphics gr)
		{
			PriceScaleLayoutInfo layoutInfo = new PriceScaleLayoutInfo();
			int num = 0;
			for (int i = 0; i < layout.Windows.Count; i++)
			{
				// Label widths are measured on every window, the main one included, before the i
				// <= 0 check skips the Digits step for the main window.
				int num2 = layout.Windows[i].RightPriceScale.MeasureLabelWidth(DataSeries?.Settings, gr, CurrentInstrument);
				if (num < num2)
				{
					num = num2;
				}
				if (i <= 0)
				{
					continue;
				}
				PriceScaleRenderer2 priceScale = layout.Windows[i].RightPriceScale;
				// Starting at -1 with a strict greater-than test means only Digits of 0 through 7
				// are picked up, and -1 remains when no plot qualifies.
				int num3 = -1;
				for (int j = 0; j < layout.Windows[i].ChildHost.Renderers.Count; j++)
				{
					if (layout.Windows[i].ChildHost.Renderers[j] is IndicatorPlot2 plot && plot.ScriptIndicator != null && plot.ScriptIndicator.Digits != -1 && plot.ScriptIndicator.Digits < 8 && plot.ScriptIndicator.Digits > num3)
					{
						num3 = plot.ScriptIndicator.Digits;
					}
				}
				priceScale.Digits = num3;
			}
			// Integer rounding up to the next multiple of 5: 47 gives 50, and 50 stays 50.
			int num4 = (int)Math.Ceiling((double)num / 5.0) * 5;
			layoutInfo.RightWidth = ((num4 > 46) ? num4 : 46);
			if (barStatistics != null && barStatistics.Visible)
			{
				layoutInfo.RightWidth = Math.Max(layoutInfo.RightWidth, barStatistics.MeasureWidth(gr));
			}
			// Only active overlays with a loaded series count toward the left scale width.
			if (overlays.Count > 0)
			{
				num = 0;
				for (int k = 0; k < overlays.Count; k++)
				{
					if (overlays[k].Renderer != null && overlays[k].Renderer.Series != null && overlays[k].IsActive)
					{
						int num5 = overlays[k].Window.LeftPriceScale.MeasureLabelWidth(((CashSeries)overlays[k].Renderer.Series)?.Settings, gr, overlays[k].ChartInstrument);
						if (num < num5)
						{
							num = num5;
						}
					}
				}
				num4 = (int)Math.Ceiling((double)num / 5.0) * 5;
				// A width of 0 stays 0, which hides the left scale; any width from 1 to 46 is
				// raised to 46.
				layoutInfo.LeftWidth = ((num4 > 46 || num4 == 0) ? num4 : 46);
				layoutInfo.ShowLeft = layoutInfo.LeftWidth > 0;
				if (layoutInfo.ShowLeft)
				{
					// When the left scale is shown, both sides take the larger width so the plot
					// area stays symmetric.
					layoutInfo.LeftWidth = (layoutInfo.RightWidth = Math.Max(layoutInfo.RightWidth, layoutInfo.LeftWidth));
				}
			}
			else
			{
				layoutInfo.ShowLeft = false;
			}
			return layoutInfo;
		}

		/// <summary>
		/// Returns at once while suppressDrawing is set or after Dispose has cleared mainRenderer.
		/// Otherwise it paints the background, syncs the scroll state of every window and overlay
		/// to the main window, and builds the visible bars before the base class draws the
		/// elements. Exceptions abandon the frame silently.
		/// </summary>
		public override void DrawBitmap(Graphics gr)
		{
			try
			{
				if (suppressDrawing)
				{
					return;
				}
				AdvancedChartRenderer renderer = mainRenderer;
				if (renderer == null)
				{
					return;
				}
				// The window color is painted first, then either the texture or the solid brush
				// fills the control bounds.
				gr.Clear(ThemeProvider.ThemeManager().Theme.Window_BackgroundColor);
				if (backgroundImageBrush != null)
				{
					gr.FillRectangle(backgroundImageBrush, Bounds);
				}
				else
				{
					gr.FillRectangle(backgroundBrush, Bounds);
				}
				CashSeries series = renderer.Series as CashSeries;
				if (series != null)
				{
					// Bar counts are recomputed from the stored percentages each frame because the
					// bar spacing or the width may have changed since they were set.
					barsToRight = PercentToBars(RightOffsetPercent);
					userBarsToRight = PercentToBars(ScrollOffsetPercent);
					// Clamps the main window's LastVisibleBar before sub-windows copy it, so every
					// window scrolls identically.
					ClampScrollPosition(mainWindow, series, barsToRight, userBarsToRight);
					// Starts at 1 because window 0 is the main window, whose LastVisibleBar and
					// BarSpacing are the ones being copied.
					for (int i = 1; i < layout.Windows.Count; i++)
					{
						layout.Windows[i].LastVisibleBar = mainWindow.LastVisibleBar;
						layout.Windows[i].BarSpacing = mainWindow.BarSpacing;
					}
					// The first visible bar index is LastVisibleBar minus the rounded bar width
					// plus 1. For example, a last bar of 199 and a width of 100 build bars 100 to
					// 199.
					int num = (int)((double)mainWindow.LastVisibleBar - Math.Round(mainWindow.BarWidth)) + 1;
					series.BuildBars(num, mainWindow.LastVisibleBar, CurrentInstrument);
					// When no overlay is selected, or the selected one is inactive, the first
					// active overlay is selected; null is selected when none is active.
					if (SelectedOverlay == null || !SelectedOverlay.IsActive)
					{
						InstrumentOverlay activeOverlay = null;
						for (int j = 0; j < overlays.Count; j++)
						{
							if (overlays[j].IsActive)
							{
								activeOverlay = overlays[j];
								break;
							}
						}

						SelectedOverlay = activeOverlay;
					}
					// Every other active overlay copies the selected overlay's scale mode and
					// autoscale flag, so they share one left scale.
					if (selectedOverlay != null)
					{
						for (int k = 0; k < overlays.Count; k++)
						{
							if (overlays[k] != selectedOverlay && overlays[k].IsActive)
							{
								overlays[k].Settings.ScaleMode = selectedOverlay.Settings.ScaleMode;
								overlays[k].Window.AutoScale = SelectedOverlay.Window.AutoScale;
							}
						}
					}
					// The main window's left scale appears only when no overlay is selected. Each
					// overlay's own scale appears only when it is the selected, active one.
					mainWindow.LeftPriceScale.Visible = SelectedOverlay == null;
					for (int l = 0; l < overlays.Count; l++)
					{
						InstrumentOverlay overlay = overlays[l];
						overlay.Window.BarSpacing = mainWindow.BarSpacing;
						overlay.PriceScale.Visible = SelectedOverlay == overlays[l] && SelectedOverlay.IsActive;
						if (overlay.Renderer != null && overlay.Renderer.Series != null)
						{
							((CashSeries)overlay.Renderer.Series).BuildBars(num, mainWindow.LastVisibleBar, overlay.ChartInstrument);
						}
					}
				}
				base.DrawBitmap(gr);
				// The rectangle is shrunk by the pen width so the right and bottom border lines
				// fall inside the client area.
				if (borderPen != null)
				{
					Rectangle clientRectangle = ClientRectangle;
					clientRectangle.Width -= (int)borderPen.Width;
					clientRectangle.Height -= (int)borderPen.Width;
					gr.DrawRectangle(borderPen, clientRectangle);
				}
				// Loading boxes, trace text and the drag label are drawn only over valid data;
				// DrawNoData covers the other state.
				if (HasCorrectData)
				{
					DrawLoadingMessages(gr);
					if (Debugging.ChartTrace.Enabled && Debugging.ChartTrace.Messages != null)
					{
						for (int m = 0; m < Debugging.ChartTrace.Messages.Count; m++)
						{
							// Trace lines are stacked 20 px apart, starting at y = 40.
							gr.DrawString(Debugging.ChartTrace.Messages[m], ThemeProvider.ThemeManager().Theme.Font_13px_regular, Brushes.Red, 20f, 40 + m * 20);
						}
					}
					if (!string.IsNullOrEmpty(dragOverText))
					{
						SizeF sizeF = gr.MeasureString(dragOverText, ThemeProvider.ThemeManager().Theme.Font_11_25px_regular);
						// The drag label sits 15 px right of the cursor, is 21 px tall and is 3 px
						// wider than the measured text.
						Rectangle rectangle = new Rectangle(dragOverPoint.X + 15, dragOverPoint.Y, (int)sizeF.Width + 3, 21);
						ThemeProvider.DrawImageBox(gr, dragOverImage, rectangle, AdvancedButtonGroupLocation.None, true);
						gr.DrawString(dragOverText, ThemeProvider.ThemeManager().Theme.Font_11_25px_regular, ThemeProvider.ThemeManager().Theme.ContentColorBrushAsync, rectangle, Utils.CenteredFormat);
					}
				}
			}
			catch
			{
			}
		}
		/// <summary>
		/// Boxes are stacked upward from 25 px above the bottom of the main content; each drawn box
		/// moves y up by its height plus 5 px.
		/// </summary>
		private void DrawLoadingMessages(Graphics gr)
		{
			int y = mainWindow.ContentRectangle.Bottom - 25;
			// The loading box shows while the indicator reload thread runs, while volume reloads,
			// while ShowStatusText is on, or while a visible volume profile is loading. Only the
			// left profile also requires VolumeProfileVisible.
			if (indicatorThread != null || (mainRenderer.Series is CashSeries && (mainRenderer.Series as CashSeries).IsVolumeReloading) || ShowStatusText || (VolumeProfileVisible && leftVolumeProfile.Visible && leftVolumeProfile.IsLoading) || (rightVolumeProfile.Visible && rightVolumeProfile.IsLoading) || (fillVolumeProfile.Visible && fillVolumeProfile.IsLoading))
			{
				y -= DrawMessageBox(gr, loadingText, messageFont, messageBackBrush, messageForeColor, new Point(mainWindow.ContentRectangle.Left + 20, y), loadingTick);
				y -= 5;
			}
			// The VWAP box is drawn whenever the VWAP renderer reports a visible line.
			if (vwapRenderer.HasVisibleLine)
			{
				y -= DrawMessageBox(gr, "Calculating VWAP", messageFont, messageBackBrush, messageForeColor, new Point(mainWindow.ContentRectangle.Left + 20, y), loadingTick);
				y -= 5;
			}
		}
		/// <summary>
		/// The box is sized for the text plus the width of "...". When that plus 30 px of padding
		/// exceeds 140 px, the box grows by 15 px on each side and 9 px top and bottom, which also
		/// moves its origin up and left. Otherwise it is 140 px wide and 18 px taller than the
		/// text. The return value is the box height used for stacking.
		/// </summary>
		public int DrawMessageBox(Graphics gr, string text, Font font, Brush backBrush, Color foreColor, Point coords, int tick)
		{
			int num = 15;
			int num2 = 9;
			int num3 = 140;
			Size size = Size.Round(gr.MeasureString(text, font));
			Size size2 = Size.Round(gr.MeasureString("...", font));
			Rectangle rect = new Rectangle(coords, new Size(size.Width + size2.Width, size.Height));
			// Example: text of 60 px plus 10 px of dots plus 30 gives 100, which is within 140, so
			// the box is 140 wide. Text of 120 px gives 160 and the inflated branch.
			if (size.Width + size2.Width + num * 2 > num3)
			{
				rect.Inflate(num, num2);
			}
			else
			{
				rect.Size = new Size(num3, num2 * 2 + size.Height);
			}
			ThemeProvider.DrawRoundedBox(gr, rect, 7, text, backBrush, foreColor, null, false, null, null, false, false);
			// The number of dots equals tick, which OnRefreshTick cycles from 0 to 3, so the
			// trailing dots animate.
			string s = string.Empty.PadLeft(tick, '.');
			// Centring uses the text width plus the full "..." width, so the text does not shift
			// as the dot count changes.
			float x = (float)(rect.X + rect.Width / 2 - (size.Width + size2.Width) / 2);
			float y = rect.Y + rect.Height / 2 - size.Height / 2 + 1;
			using (SolidBrush foreBrush = new SolidBrush(foreColor))
			{
				gr.DrawString(text, font, foreBrush, x, y);
				gr.DrawString(s, font, foreBrush, x + (float)size.Width + 2f, y);
			}
			return rect.Height;
		}
		/// <summary>
		/// Keeps LastVisibleBar between BarWidth - 1 and Count - 1 + barsToRight. A window scrolled
		/// to the end is then pinned to the right edge, and a positive user offset pins it to Count
		/// - 1 + userBarsToRight. The user offset step runs last, so it wins.
		/// </summary>
		public static void ClampScrollPosition(ChartWindow2 window, CashSeries series, int barsToRight, int userBarsToRight = -1)
		{
			// Example: 500 bars with 10 bars on the right allow at most 509.
			if ((double)window.LastVisibleBar > (double)series.Count - 1.0 + (double)barsToRight)
			{
				window.LastVisibleBar = (int)((double)series.Count - 1.0 + (double)barsToRight);
			}
			// The lower bound keeps a full screen of bars in view at the left edge.
			if ((double)window.LastVisibleBar < window.BarWidth - 1.0)
			{
				window.LastVisibleBar = (int)window.BarWidth - 1;
			}
			if (window.ScrolledToEnd)
			{
				window.LastVisibleBar = (int)((double)series.Count - 1.0 + (double)barsToRight);
			}
			if (window.HasUserOffset && userBarsToRight > 0)
			{
				window.LastVisibleBar = (int)((double)series.Count - 1.0 + (double)userBarsToRight);
			}
		}
		/// <summary>
		/// The base class paints the chart bitmap. Overlay elements are then drawn straight onto
		/// the paint Graphics for the active window, sharing one DrawParams, and only when there is
		/// valid data.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			try
			{
				base.OnPaint(e);
				if (!HasCorrectData)
				{
					return;
				}
				object advancedParamsForRenderer = GetAdvancedParamsForRenderer(e.Graphics);
				for (int i = 0; i < overlayElements.Count; i++)
				{
					overlayElements[i].Draw(e.Graphics, activeWindow, layout, advancedParamsForRenderer);
				}
			}
			catch
			{
			}
		}
		/// <summary>
		/// Teardown order matters. Overlays and window renderers go first, then the owned series is
		/// removed, loading is cancelled and indicators are removed, and finally the fields are
		/// nulled and isDisposed is set so the interface members return defaults.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
		    try
		    {
		        // RemoveAllOverlays also removes each overlay's DepthSeries. Exceptions here are
		        // swallowed so the remaining cleanup still runs.
		        RemoveAllOverlays();
		        if (layout != null)
		        {
		            foreach (ChartWindow2 window in layout.Windows)
		            {
		                foreach (ChartElement element in window.AllRenderers)
		                {
		                    element.Dispose();
		                }
		            }
		        }
		    }
		    catch
		    {
		    }
		    // Only an Owned series is removed; External and Strategy series belong to whoever
		    // supplied them.
		    if (cashItem != null && cashItemSource == CashItemSource.Owned)
		    {
		        cashItem.Remove();
		    }
		    // Cancelling the token lets LoadHistoryWorker's wait on the countdown exit instead of
		    // blocking.
		    if (loadCancellation != null)
		    {
		        loadCancellation.Cancel();
		    }
		    // Runs before the indicators are removed, which keeps the history worker from applying
		    // a new series during teardown.
		    AbortHistoryThread();
		    RemoveAllIndicators(true, false);
		    if (chartProperties != null)
		    {
		        UnsubscribeInstrument(chartProperties.Chart);
		    }
		    // From here on the interface members return defaults, and suppressDrawing stops
		    // DrawBitmap from drawing.
		    isDisposed = true;
		    suppressDrawing = true;
		    if (mainWindow != null)
		    {
		        mainWindow.DrawingTools.ToolsChanged -= OnDrawingToolsChanged;
		        mainWindow = null;
		    }
		    if (eraserTool != null)
		    {
		        eraserTool.Dispose();
		        eraserTool = null;
		    }
		    if (selectionTool != null)
		    {
		        selectionTool.Dispose();
		        selectionTool = null;
		    }
		    if (historyExtender != null)
		    {
		        historyExtender.Stop();
		        historyExtender.Dispose();
		        historyExtender = null;
		    }
		    SelectedOverlay = null;
		    manager = null;
		    mainRenderer = null;
		    layout = null;
		    panelContext = null;
		    overlayElements.Clear();
		    drawingController = null;
		    if (contextMenu != null)
		    {
		        if (contextMenu is AssignableContextMenu)
		        {
		            ((AssignableContextMenu)contextMenu).UnAssign(this);
		        }
		        contextMenu = null;
		    }
		    actionProcessor = null;
		    // The services check guards the unsubscribe from the global drawing tools cache so it
		    // happens at most once.
		    if (services != null)
		    {
		        App.Charts.Drawings.DrawingToolsCache.Instance.ToolChanged -= OnDrawingToolChanged;
		        services = null;
		    }
		    if (chartProperties != null)
		    {
		        chartProperties.ModelItemChanged -= MVCModelItemChanged;
		        chartProperties.Dispose();
		        chartProperties = null;
		    }
		    if (settingsUpdater != null)
		    {
		        settingsUpdater = null;
		    }
		    // base.Dispose runs last, after every field this class depends on has been cleared.
		    base.Dispose(disposing);
		}
		/// <summary>
		/// The base menu is offered only over valid data; otherwise, or when the base returns none,
		/// the stored contextMenu is shown at the cursor.
		/// </summary>
		public override ContextMenuStrip GetContextMenu(MouseEventArgs e, ChartControl chart)
		{
			ContextMenuStrip contextMenuStrip = null;
			if (HasCorrectData)
			{
				contextMenuStrip = base.GetContextMenu(e, chart);
			}
			if (contextMenuStrip == null)
			{
				contextMenuStrip = contextMenu;
			}
			contextMenuStrip?.Show(Cursor.Position);
			return contextMenuStrip;
		}
		/// <summary>
		/// True only when at least one bar is loaded, no load is in progress and no error message
		/// is set.
		/// </summary>
		public override bool HasCorrectData
		{
			get
			{
				if (DataSeries != null && DataSeries.Count >= 1 && !isLoading)
				{
					return string.IsNullOrEmpty(errorMessage);
				}
				return false;
			}
		}
		/// <summary>
		/// Draws nothing until a history request has completed, because LoadHistoryWorker sets
		/// historyRequested in its finally block.
		/// </summary>
		protected override void DrawNoData(Graphics gr)
		{
			if (!historyRequested)
			{
				return;
			}
			// In silent mode, or while loading, nothing is drawn when an instrument and time frame
			// exist, so the empty area stays blank rather than showing "no data".
			if (loadingDisplayMode == LoadingDisplayMode.Silent || isLoading)
			{
				if (CurrentInstrument != null && CurrentTimeFrame != null)
				{
					return;
				}
			}
			// The text priority is the error message, then "no data" with the instrument name and
			// time frame, then noDataMessage or the default text.
			if (!string.IsNullOrEmpty(errorMessage))
			{
				noDataText = errorMessage;
			}
			else if (CurrentInstrument != null && CurrentTimeFrame != null)
			{
				noDataText = Localizer.Get("chart.noAvailableData") + " " + CurrentInstrument.DisplayName + " " + CurrentTimeFrame.ToString() + " ...      ";
			}
			else
			{
				noDataText = noDataMessage ?? Localizer.Get("chart.noAvailableData");
			}
			base.DrawNoData(gr);
		}
		/// <summary>
		/// The cancel request goes through the same action pipeline as menu commands; Escape calls
		/// this method.
		/// </summary>
		public override bool CancelAction(CancelActionContext context)
		{
			return actionProcessor.ProcessAdvancedChartAction(MenuItemFactory.Create(MenuItemKind.Cancel, context, true), false);
		}
		/// <summary>
		/// Resets the trace, notes the start time and returns silently when the manager is not
		/// connected. Otherwise it cancels the current series' loading, aborts any previous history
		/// thread and starts LoadHistoryWorker.
		/// </summary>
		private void LoadHistory(InstrumentDescription instrDescription, ChartSelection timeFrameInfo, CancellationToken token, bool reload = false, bool quiteLoad = false)
		{
			Debugging.ChartTrace.Painter = painter;
			Debugging.ChartTrace.Messages = new List<string>();
			painter.NeedsRedraw = true;
			loadStartTime = DateTime.Now;
			Debugging.ChartTrace.Write("Start change instrument: " + loadStartTime.ToString("H:mm:s:fff"));
			painter.NeedsRedraw = true;
			// An early return here leaves the loading flag untouched and does not set
			// historyRequested.
			if (!ServiceLocator.Instance().Manager.IsConnected())
			{
				return;
			}
			// Stopping the old series' loading first keeps it from competing with the new request.
			if (mainRenderer != null && mainRenderer.Series != null)
			{
				((CashSeries)mainRenderer.Series).CancelLoading();
			}
			try
			{
				if (Debugging.ChartTrace.Enabled)
				{
					Utils.Log("Reloading chart history");
				}
				AbortHistoryThread();
				// The five-element array order must match the unpacking in LoadHistoryWorker:
				// instrument, selection, reload, token, quiet flag.
				historyThread = ThreadRunner.Start(LoadHistoryWorker, new object[5]
				{
					instrDescription,
					timeFrameInfo,
					reload,
					token,
					quiteLoad
				});
				historyThread.Name = "ChartWrapper::LoadHistoryNew()";
			}
			catch
			{
			}
		}
		/// <summary>
		/// Runs off the UI thread. It validates the range, creates or reuses the series, applies it
		/// to the renderers, replaces and reloads indicators, updates windows and raises the loaded
		/// events. When the extender accepts the series it waits for indicator loading; otherwise
		/// it asks the extender for more history.
		/// </summary>
		private void LoadHistoryWorker(object obj)
		{
			try
			{
				HistoryInfo historyInfo = new HistoryInfo();
				// The history label's text provider is taken from this request's HistoryInfo,
				// which the HistoryParams below also carry.
				SetHistoryInfoProvider(historyInfo.GetText);
				LoadHistoryStarted?.Invoke();
				// The array positions are fixed by LoadHistory.
				InstrumentDescription instrument = (InstrumentDescription)((object[])obj)[0];
				ChartSelection chartParams = (ChartSelection)((object[])obj)[1];
				bool reload = (bool)((object[])obj)[2];
				CancellationToken token = (CancellationToken)((object[])obj)[3];
				bool quiteLoad = (bool)((object[])obj)[4];
				// Quiet loads never touch the loading flag, so HasCorrectData stays true and the
				// old chart remains visible while the data is replaced.
				if (!quiteLoad && loadingDisplayMode == LoadingDisplayMode.ShowLoading)
				{
					SetLoading(loading: true);
				}
				HistoryParams historyParams = CreateHistoryParams();
				historyParams.SetReload(reload);
				historyParams.SetInfo(historyInfo);
				// When both bounds are set and From is not before To, an error dialog is shown and
				// nothing loads; equal ticks also fail.
				if (historyParams.FromTicks != -1 && historyParams.ToTicks != -1 && historyParams.FromTicks >= historyParams.ToTicks)
				{
					Dialogs.MessageBoxHelper.ShowError(Localizer.Get("chart.incorrectRange"), Localizer.Get("chart.rangeError"));
					if (!quiteLoad)
					{
						SetLoading(loading: false);
					}
					return;
				}
				DepthSeries newCashItem = null;
				// An External source whose item has gone is treated as Owned, so the worker
				// creates its own series below.
				if (cashItemSource == CashItemSource.External && cashItem == null)
				{
					cashItemSource = CashItemSource.Owned;
				}
				// The extra Reload call happens only when there is no error message and
				// ReloadOnChange is on.
				bool flag = string.IsNullOrEmpty(errorMessage) && ReloadOnChange;
				// A strategy-owned series is reused only while its instrument equals the chart's
				// current instrument; otherwise the branch below may replace it.
				if (cashItemSource == CashItemSource.Strategy && CurrentInstrument?.InstrumentDescription == CurrentCashItem?.GetInstrument())
				{
					newCashItem = cashItem;
					if (flag)
					{
						newCashItem.Reload(0, null, true, historyParams);
					}
				}
				else if (chartParams.GetKind() == SelectionKind.Regular || (chartParams.GetKind() == SelectionKind.Cluster && ServiceLocator.Instance().Manager.IsFeatureEnabled("FUNCTION_CHART_CLUSTER")) || (chartParams.GetKind() == SelectionKind.MarketProfile && ServiceLocator.Instance().Manager.IsFeatureEnabled("FUNCTION_CHART_MARKET_PROFILE")))
				{
					// Regular selections always load here; cluster and market profile selections
					// load only when their feature is enabled. For any other kind newCashItem
					// stays null, and that null is what gets applied below.
					if (cashItem != null && cashItemSource == CashItemSource.Owned)
					{
						cashItem.Remove();
					}
					QuoteSubscriptionHub quoteHub = null;
					if (manager != null)
					{
						quoteHub = manager.GetQuoteHub();
					}
					Debugging.ChartTrace.Write("Start create CashItem and LoadHistory");
					// The new series becomes both cashItem and the local item, marked Owned so
					// Dispose and later loads remove it.
					cashItem = newCashItem = DepthSeries.CreateAndLoad(instrument, historyParams.GetSelection(), quoteHub, !quiteLoad, false, true);
					cashItemSource = CashItemSource.Owned;
					if (flag)
					{
						cashItem.Reload(0, null, true, historyParams);
					}
					Debugging.ChartTrace.Write("End create CashItem and LoadHistory");
				}
				// The three signals come from here after indicator replacement, from
				// ReloadIndicatorsWorker's finally block, and just before the Wait. Only the
				// Applied path waits.
				CountdownEvent countdownEvent = new CountdownEvent(3);
				Debugging.ChartTrace.Write("Start apply CashItem To renderers");
				// outerReplace is false because cashItem and cashItemSource were already set
				// above.
				ApplyResult result = ApplySeriesToRenderers(newCashItem, false, token, historyParams.IsReload(), false);
				Debugging.ChartTrace.Write("End apply CashItem To renderers");
				if (!quiteLoad)
				{
					// Quiet reloads keep the user's scroll position; normal loads jump back to the
					// right edge.
					ResetScroll();
				}
				for (int i = 0; i < overlays.Count; i++)
				{
					// Overlays are marked loading until UpdateOverlaysWorker gives them series for
					// the new history.
					overlays[i].Renderer.IsLoading = true;
				}
				// Each indicator is recreated against the new series before indicator reloading
				// starts.
				ReplaceIndicatorsForCashItem(newCashItem, historyParams);
				countdownEvent.Signal();
				// Indicators and VWAP reload only when the extender accepted the series or no
				// extender exists.
				if (result == ApplyResult.Applied)
				{
					ReloadIndicators(null, historyParams.IsReload(), token, countdownEvent);
					vwapRenderer.ReloadLines(historyParams.IsReload());
				}
				if (drawingController != null && drawingController.CurrentTool != null)
				{
					// Resetting to the same tool type restarts any half-finished drawing against
					// the new data.
					drawingController.Reset(drawingController.CurrentTool.ToolType);
				}
				// Manual scaling from the previous instrument would hide the new prices, so a
				// normal load requests autoscale once.
				if (!quiteLoad && mainWindow != null && !mainWindow.AutoScale)
				{
					mainWindow.RequestAutoScale();
				}
				if (!quiteLoad)
				{
					SetLoading(loading: false);
				}
				// Instrument and time frame changes set resetRangesPending. Every range-aware
				// renderer returns to its default range once real data is present, and only once.
				if (HasCorrectData && resetRangesPending)
				{
					foreach (IRangeSeries item in mainWindow.AllRenderers.Where((ChartElement x) => x is IRangeSeries))
					{
						item.SetDeafaultRange(mainWindow, false);
					}
					resetRangesPending = false;
				}
				UpdateWindowContent();
				RefreshIndicatorData();
				painter.NeedsRedraw = true;
				// BeginInvoke runs UpdateOverlays2 on the UI thread when the handle exists;
				// without a handle it runs inline on this worker.
				if (Created)
				{
					BeginInvoke(new WaitCallback(OnHistoryApplied), instrument);
				}
				else
				{
					OnHistoryApplied(instrument);
				}
				RaiseHistoryLoaded(newCashItem);
				// Cleared before the countdown wait, so a later AbortHistoryThread no longer
				// targets this thread.
				historyThread = null;
				DateTime dateTime = DateTime.Now;
				Debugging.ChartTrace.Write("Finish change instrument: " + dateTime.ToString("H:mm:s:fff"));
				Debugging.ChartTrace.Write("Total time: " + (dateTime - loadStartTime).ToString());
				Debugging.ChartTrace.Write("Start Drawing on chart");
				painter.Redraw();
				// Wait(token) throws when the load is cancelled, and the catch below then skips
				// AllLoadingFinished.
				if (result == ApplyResult.Applied)
				{
					countdownEvent.Signal();
					countdownEvent.Wait(token);
					RaiseAllLoadingFinished();
				}
				else
				{
					// result can differ from Applied only when historyExtender exists, so the
					// extender is non-null here; it is asked for older bars on another thread.
					ThreadRunner.Start(historyExtender.LoadMore, LoadDirection.Backward);
				}
			}
			catch
			{
			}
			finally
			{
				// Set even after an early return or an exception, which is what lets DrawNoData
				// start drawing.
				historyRequested = true;
			}
		}

		/// <summary>
		/// When false, LoadHistoryWorker still creates the series but skips the extra Reload call
		/// with the history parameters.
		/// </summary>
		public bool ReloadOnChange
		{
			get
			{
				return reloadOnChange;
			}
			set
			{
				reloadOnChange = value;
			}
		}
		/// <summary>
		/// Wraps the DepthSeries in a new chart series and rebinds every renderer, window
		/// coordinate and indicator to it. The previous main and preview series are disposed only
		/// after the swap.
		/// </summary>
		public ApplyResult ApplySeriesToRenderers(DepthSeries newCashItem, bool animation = false, object token = null, bool forceReload = false, bool outerReplace = true)
		{
			// External callers pass outerReplace true, and the supplied item then becomes cashItem
			// as External; any previous Owned item is removed first.
			if (outerReplace)
			{
				if (cashItem != null && cashItemSource == CashItemSource.Owned)
				{
					cashItem.Remove();
				}
				cashItem = newCashItem;
				cashItemSource = CashItemSource.External;
			}
			ApplyResult result = ApplyResult.Applied;
			// After Dispose this returns Applied without touching the renderers, although an outer
			// replacement above has already changed cashItem.
			if (chartProperties == null)
			{
				return result;
			}
			CashSeries oldSeries = ((mainRenderer != null) ? ((CashSeries)mainRenderer.Series) : null);
			CashSeries oldPreviewSeries = ((timelinePreview != null) ? ((CashSeries)timelinePreview.Renderer.Series) : null);
			// animation gives an IndexedSeries, as SetCashItemAndReload uses. useOverrideSeries
			// gives an OverrideSeries. Otherwise a CashSeries is built with the cancel token and
			// the force-reload flag.
			CashSeries newSeries = (animation ? new IndexedSeries(newCashItem, chartProperties.StartDate, chartProperties.SessionDate, chartSettings) : (useOverrideSeries ? new OverrideSeries(newCashItem, chartProperties.StartDate, chartProperties.SessionDate, chartSettings, chartProperties.Aggregation) : new CashSeries(newCashItem, chartProperties.StartDate, chartProperties.SessionDate, chartSettings, chartProperties.Aggregation, true, token, forceReload)));
			// The extender's Attach result decides whether data-heavy consumers are rebound below
			// and whether LoadHistoryWorker waits for indicators.
			if (historyExtender != null)
			{
				result = historyExtender.Attach(newSeries, chartProperties);
			}
			// Copying Offset from the old series keeps the new series aligned with the old one.
			if (oldSeries != null)
			{
				newSeries.Offset = oldSeries.Offset;
			}
			// The preview gets a clone, so its renderer and coordinates do not share the main
			// series object.
			CashSeries previewSeries = newSeries.Clone();
			mainRenderer.Series = newSeries;
			fillVolumeProfile.Series = newSeries;
			volumeBars.ItemSeries = newSeries;
			timelinePreview.Renderer.Series = previewSeries;
			timelinePreview.Window.Coordinates = new PeriodCalculator(timelinePreview.Window, previewSeries);
			tickLevel2.Series = newSeries.Source;
			brokerInfo.SelectedBrokers = newSeries.Source.IsOption();
			vwapRenderer.Series = newSeries;
			volumeDots.VolumeSeries = newSeries.Source;
			layout.ScrollBar.Series = newSeries;
			layout.TimeScale.Series = newSeries;
			// Every window, sub-windows included, gets coordinates bound to the new series, and
			// any bar statistics renderer in it gets the series and the cancel token.
			foreach (ChartWindow2 window in layout.Windows)
			{
				window.Coordinates = new PeriodCalculator(window, newSeries);
				BarStatisticsRenderer statistics = window.FirstRenderer<BarStatisticsRenderer>();
				if (statistics != null)
				{
					statistics.CashItemSeries = newSeries;
					if (token != null && token is CancellationToken)
					{
						statistics.CancelToken = (CancellationToken)token;
					}
				}
			}
			// All indicator plots draw against the new series.
			foreach (ChildRenderer item in IndicatorRenderers)
			{
				item.Series = newSeries;
			}
			// Volume profiles and the bar pattern renderer receive the raw DepthSeries only when
			// the series was applied.
			if (result == ApplyResult.Applied)
			{
				if (leftVolumeProfile != null)
				{
					leftVolumeProfile.DataSource = newCashItem;
				}
				if (rightVolumeProfile != null)
				{
					rightVolumeProfile.DataSource = newCashItem;
				}
				if (fillVolumeProfile != null)
				{
					fillVolumeProfile.DataSource = newCashItem;
				}
				if (barPatternRenderer != null)
				{
					barPatternRenderer.CurrentSeries = newCashItem;
				}
			}
			// Disposal comes last, so no renderer is left pointing at a disposed series.
			if (oldSeries != null)
			{
				oldSeries.Dispose();
			}
			if (oldPreviewSeries != null)
			{
				oldPreviewSeries.Dispose();
			}
			RequestRedraw();
			return result;
		}
		/// <summary>
		/// Only sets the flag; HasCorrectData and the drag and draw paths read it.
		/// </summary>
		public void SetLoading(bool loading)
		{
			isLoading = loading;
		}
		public bool IsLoadingHistory => isLoading;
		/// <summary>
		/// Waits 100 ms, then aborts and joins the previous history thread. Any exception is
		/// ignored, and historyThread then keeps its value.
		/// </summary>
		private void AbortHistoryThread()
		{
			if (historyThread != null)
			{
				try
				{
					Thread.Sleep(100);
					historyThread?.Abort();
					historyThread?.Join();
					historyThread = null;
				}
				catch
				{
				}
			}
		}
		/// <summary>
		/// Builds the request for the current instrument. It copies the selection, spans StartDate
		/// to SessionDate, and has Utils.AdjustHistoryRange adjust that range.
		/// </summary>
		internal HistoryParams CreateHistoryParams()
		{
			HistoryParams historyParams = new HistoryParams();
			// The account id and pin fall back to empty strings when there is no session.
			historyParams.AccountId = ((manager != null && manager.GetSession() != null && manager.GetSession().Account != null) ? manager.GetSession().Account.AccountId : "");
			historyParams.SetInstrument(CurrentInstrument);
			// Copying the selection keeps later time frame changes from altering a request already
			// in flight.
			historyParams.SetSelection(CurrentTimeFrame.Copy());
			historyParams.Pin = ((manager != null && manager.GetSession() != null) ? manager.GetSession().Pin : "");
			historyParams.SetUseDefaultHistory(HistoryType == History.HistoryMode.Default);
			historyParams.FromTicks = chartProperties.StartDate.Ticks;
			historyParams.ToTicks = chartProperties.SessionDate.Ticks;
			// The custom-range flag is passed only when the aggregation is Custom.
			Utils.AdjustHistoryRange(ref historyParams.FromTicks, ref historyParams.ToTicks, CurrentInstrument?.InstrumentDescription, DataSeries?.Source, null, false, chartProperties.Aggregation == RangeKind.Custom);
			historyParams.SetExtended(false);
			// For cluster analysis on instruments whose volume history is separate, the request's
			// DataType is set to 1.
			if (historyParams.GetSelection().Settings.TradeAnalysisType == SelectionKind.Cluster && CurrentInstrument?.VolumeHistoryMode == VolumeMode2.Separate)
			{
				historyParams.GetSelection().DataType = 1;
			}
			return historyParams;
		}
		/// <summary>
		/// Runs on the UI thread when the control has a handle, as scheduled by LoadHistoryWorker.
		/// </summary>
		private void OnHistoryApplied(object obj)
		{
			UpdateOverlays2();
		}

		public event Action<DepthSeries> HistoryLoaded;

		/// <summary>
		/// Subscribers receive the new series, which may be null; the history label refreshes
		/// afterwards either way.
		/// </summary>
		protected void RaiseHistoryLoaded(DepthSeries cashItem)
		{
			if (HistoryLoaded != null)
			{
				HistoryLoaded(cashItem);
			}
			RefreshHistoryInfo();
		}
		public void SetHistoryInfoProvider(Func<string> getHistoryInfo)
		{
			historyInfoLabel.SetProvider(getHistoryInfo);
		}
		public void RefreshHistoryInfo()
		{
			historyInfoLabel.Refresh();
		}
		public void RaiseAllLoadingFinished()
		{
			if (AllLoadingFinished != null)
			{
				AllLoadingFinished();
			}
		}
		public event PriceChangedHandler AllLoadingFinished;
		public event Action LoadHistoryStarted;
		/// <summary>
		/// While an overlay is being dragged, the dragged overlay follows the new selection, null
		/// included.
		/// </summary>
		public InstrumentOverlay SelectedOverlay
		{
			get
			{
				return selectedOverlay;
			}
			set
			{
				selectedOverlay = value;
				// draggedOverlay is only replaced while a drag on an overlay is in progress.
				if (draggedOverlay != null)
				{
					draggedOverlay = value;
				}
			}
		}
		/// <summary>
		/// Creates an overlay, registers its window with the plot group and the overlay list, then
		/// rebuilds plates and layout so a left scale can appear. LoadOverlays passes false and
		/// leaves loading to the next UpdateOverlays2, which OnHistoryApplied triggers.
		/// </summary>
		public InstrumentOverlay AddOverlay(InstrumentDescription instrDescr, bool callUpdateOverlays, AdvancedChartDrawingType style, int historyType)
		{
			InstrumentOverlay overlay = new InstrumentOverlay(this)
			{
				Instrument = instrDescr,
				HistoryType = historyType,
				DrawingType = style
			};
			// The overlay window must be in plotGroup before any layout pass so RelayoutPlots
			// positions it.
			plotGroup.OverlayWindows.Add(overlay.Window);
			overlays.Add(overlay);
			// UpdatePlates adds an overlay plate to the main window, creating the PlatesRenderer
			// if needed.
			UpdatePlates();
			LayoutWindowsContainers();
			if (callUpdateOverlays)
			{
				UpdateOverlays2();
			}
			painter.NeedsRedraw = true;
			return overlay;
		}
		/// <summary>
		/// Clears the selection if needed, removes the overlay's DepthSeries, unregisters its
		/// window and disposes it.
		/// </summary>
		public void RemoveOverlay(InstrumentOverlay over)
		{
			if (SelectedOverlay == over)
			{
				SelectedOverlay = null;
			}
			// The source is removed only when the renderer holds a CashSeries with a source.
			CashSeries series = ((over != null) ? over.Renderer?.Series : null) as CashSeries;
			if (series != null && series.Source != null)
			{
				series.Source.Remove();
			}

			plotGroup.OverlayWindows.Remove(over.Window);
			overlays.Remove(over);
			UpdatePlates();
			over.Dispose();
			painter.NeedsRedraw = true;
		}
		/// <summary>
		/// The list is copied first because RemoveOverlay changes overlays while the loop runs.
		/// </summary>
		public void RemoveAllOverlays()
		{
			List<InstrumentOverlay> list = new List<InstrumentOverlay>();
			list.AddRange(overlays);
			foreach (InstrumentOverlay item in list)
			{
				RemoveOverlay(item);
			}
		}
		/// <summary>
		/// Requires a connection and a manager. It aborts any earlier overlay thread and starts
		/// UpdateOverlaysWorker with the current time frame.
		/// </summary>
		public void UpdateOverlays2()
		{
			try
			{
				if (!ServiceLocator.Instance().Manager.IsConnected() || manager == null)
				{
					return;
				}
				// Abort failures are ignored, but the field is cleared only when Abort returns.
				if (overlaysThread != null)
				{
					try
					{
						overlaysThread.Abort();
						overlaysThread = null;
					}
					catch
					{
					}
				}
				// The selection is captured now, so a later time frame change does not affect this
				// run.
				overlaysThread = ThreadRunner.Start(UpdateOverlaysWorker, CurrentTimeFrame);
				if (overlaysThread != null)
				{
					overlaysThread.Name = "ChartWrapper::UpdateOverlays()";
				}
			}
			catch
			{
			}
		}
		/// <summary>
		/// For each overlay, requests history for its instrument with the chart's period, range,
		/// session type and date span, but with the overlay's own history type. The result is
		/// wrapped in a ChildSeries tied to the main series. An exception stops the remaining
		/// overlays, which keep IsLoading true.
		/// </summary>
		private void UpdateOverlaysWorker(object obj)
		{
			ChartSelection selection = (ChartSelection)obj;
			try
			{
				for (int i = 0; i < overlays.Count; i++)
				{
					InstrumentOverlay overlay = overlays[i];
					HistoryParams historyParams = new HistoryParams();
					Account account = ((manager != null && manager.GetSession() != null) ? manager.GetSession().Account : null);
					historyParams.AccountId = ((account != null) ? account.AccountId : "");
					// The account's spread plan is passed when a session account exists, and null
					// otherwise.
					historyParams.SetSelection(new ChartSelection(selection.GetPeriod(), overlay.HistoryType, selection.GetRange(), selection.GetSessionType(), account?.SpreadPlan));
					historyParams.FromTicks = chartProperties.StartDate.Ticks;
					historyParams.ToTicks = chartProperties.SessionDate.Ticks;
					historyParams.SetInstrument(overlay.ChartInstrument);
					CreateHistoryParams();
					// The child series receives the main CashSeries, so it follows the main
					// series.
					ChildSeries childSeries = new ChildSeries(DepthSeries.Create(overlay.Instrument, historyParams, manager, true), chartProperties.StartDate, chartProperties.SessionDate, overlay.Settings, mainRenderer.Series as CashSeries);
					overlay.Renderer.Series = childSeries;
					// A 0/0 price range means the window was never scaled, so autoscale is
					// requested once.
					if (overlay.Window.MinPrice == 0.0 && overlay.Window.MaxPrice == 0.0)
					{
						overlay.Window.RequestAutoScale();
					}
					overlay.Renderer.IsLoading = false;
				}
			}
			catch
			{
			}
			// Cleared after the loop, so UpdateOverlays2 sees no running thread.
			overlaysThread = null;
		}
		/// <summary>
		/// During a drag this pans the chart and returns handled. Otherwise the move goes to the
		/// overlay elements, then the base class, and the screener receives the cursor time and
		/// price.
		/// </summary>
		public override bool ProcessMouseMove(ChartMouseEventArgs e)
		{
			bool flag = false;
			// Stored so ProcessKeyState can refresh the cursor when Ctrl changes without the mouse
			// moving.
			lastMouseEvent = e;
			if (mouseMode == MouseMode.Dragging)
			{
				// Panning is skipped while loading. It needs either no scroll bar or a scroll bar
				// in DragMode, which DisableWindowDrag sets to true.
				if (!isLoading && (layout.ScrollBar == null || layout.ScrollBar.DragMode))
				{
					// Converts the pixel distance to bars using content width divided by visible
					// bar count. For example, 800 px showing 100 bars is 8 px per bar, so a 40 px
					// drag right moves the last visible bar 5 bars earlier.
					double num = ((double)e.Location.X - (double)dragStart.X) / (mainWindow.ContentRectangle.Width / mainWindow.BarWidth);
					CheckAndSeti1((int)Math.Round((double)dragStartBar - num), true, null, null, true);
					// Vertical panning applies to the dragged overlay's window, or to the active
					// window when the drag started in it and it is manually scaled.
					ChartWindow2 window = ((draggedOverlay != null) ? draggedOverlay.Window : activeWindow);
					if (window != null && !window.AutoScale && ((draggedOverlay != null) ? draggedOverlay.Window : GetWindowAt(dragStart)) == window)
					{
						// Pixels become price units through height divided by the price range.
						// With 400 px showing 100 to 120 (20 px per unit), a 40 px drag down adds
						// 2, giving 102 to 122.
						double num2 = ((double)e.Location.Y - (double)dragStart.Y) / (window.ContentRectangle.Height / (window.MaxPrice - window.MinPrice));
						// The log converter is passed only in log scale mode, so the shifted range
						// is interpreted on the right axis.
						window.SetMinMaxScale(dragStartMax + num2, dragStartMin + num2, (chartSettings.ScaleMode == PriceDisplayMode.Log) ? chartSettings.LogScale : null, false);
					}
					UpdateCursor(e);
					base.ProcessChartDragging(e);
					flag = true;
					e.Handled = true;
				}
			}
			else
			{
				if (!flag)
				{
					// Every overlay element receives the move.
					foreach (ChartElement element in overlayElements)
					{
						flag = element.ProcessMouseMove(e);
					}
				}
				if (!flag)
				{
					flag = base.ProcessMouseMove(e);
				}
				// When the screener is on and the mouse is over the chart, the cursor's price is
				// converted from the display scale back to a real price before being sent with its
				// time.
				if (Utils.IsQScreenerOn && isMouseOver)
				{
					double num3 = 0.0;
					// A null chartSettings falls back to absolute mode, where the Y value is
					// already a price.
					switch ((chartSettings != null) ? chartSettings.ScaleMode : PriceDisplayMode.Absolute)
					{
						case PriceDisplayMode.Absolute:
							num3 = mainWindow.Coordinates.YToPrice(cursorLocation.Y);
							break;
						case PriceDisplayMode.Relative:
							num3 = chartSettings.RelativeScale.ToPrice(mainWindow.Coordinates.YToPrice(cursorLocation.Y));
							break;
						case PriceDisplayMode.Log:
							num3 = chartSettings.LogScale.ToPrice(mainWindow.Coordinates.YToPrice(cursorLocation.Y));
							break;
					}
					Hashtable hashtable = new Hashtable
					{
						["time"] = (long)mainWindow.Coordinates.XToTime(cursorLocation.X),
						["price"] = num3
					};
					panelContext.ShowScreen(ChartScreenKind.ScreenerCursor, hashtable);
				}
			}
			return flag;
		}
		/// <summary>
		/// Records the drag origin and binds a shared context menu to this chart. Overlay elements
		/// get the press first, then the base class. An unhandled left press inside a window with
		/// data starts a pan.
		/// </summary>
		public override bool ProcessMouseDown(ChartMouseEventArgs e)
		{
			dragStart = e.Location;
			// An AssignableContextMenu can serve several charts; assigning it here makes its
			// commands act on this one.
			if (contextMenu is AssignableContextMenu)
			{
				((AssignableContextMenu)contextMenu).Assign(this);
			}
			bool flag = false;
			// The first overlay element that handles the press stops the loop.
			foreach (ChartElement element in overlayElements)
			{
				flag = element.ProcessMouseDown(e);
				if (flag)
				{
					break;
				}
			}
			if (!flag)
			{
				flag = base.ProcessMouseDown(e);
			}
			if (!flag)
			{
				// The dragged overlay's window wins, then the window under the mouse, then the
				// main window.
				ChartWindow2 window = ((draggedOverlay != null) ? draggedOverlay.Window : ((e.Window != null) ? e.Window : mainWindow));
				if (e.Button == MouseButtons.Left && window.ContentRectangle.Contains(e.Location) && mainRenderer != null && mainRenderer.Series != null)
				{
					// The anchors for ProcessMouseMove are the main window's last visible bar and
					// the target window's price range.
					dragStartBar = mainWindow.LastVisibleBar;
					dragStartMax = window.MaxPrice;
					dragStartMin = window.MinPrice;
					mouseMode = MouseMode.Dragging;
					flag = true;
					if (historyExtender != null)
					{
						historyExtender.BeginDrag();
					}
				}
			}
			return flag;
		}
		/// <summary>
		/// A right click while the ruler is measuring is swallowed. Any other click requests a
		/// recenter, which the next OnRefreshTick performs.
		/// </summary>
		protected override void OnMouseClick(MouseEventArgs e)
		{
			if (e.Button != MouseButtons.Right || ruler == null || !ruler.IsMeasuring)
			{
				recenterRequested = true;
				base.OnMouseClick(e);
			}
		}
		/// <summary>
		/// Every overlay element gets the release, then the base class when the element result is
		/// false.
		/// </summary>
		public override bool ProcessMouseUp(ChartMouseEventArgs e)
		{
			bool flag = false;
			foreach (ChartElement element in overlayElements)
			{
				flag = element.ProcessMouseUp(e);
			}
			if (!flag)
			{
				flag = base.ProcessMouseUp(e);
			}
			// Dragging ends and the extender is told the drag is over whatever handled the
			// release, so a pan cannot stay active.
			mouseMode = MouseMode.None;
			painter.NeedsRedraw = true;
			if (historyExtender != null)
			{
				historyExtender.EndDrag();
			}
			return flag;
		}
		/// <summary>
		/// Clearing lastMouseEvent stops ProcessKeyState from updating a cursor that is no longer
		/// over the chart.
		/// </summary>
		public override void ProcessMouseLeave(EventArgs e)
		{
			base.ProcessMouseLeave(e);
			lastMouseEvent = null;
			foreach (ChartElement element in overlayElements)
			{
				element.ProcessMouseLeave(e);
			}
			// The screener gets time 0 and price 0, which SimulateCursorAt on a linked chart
			// treats as "clear the cursor".
			if (Utils.IsQScreenerOn)
			{
				Hashtable hashtable = new Hashtable
				{
					["time"] = 0L,
					["price"] = 0.0
				};
				panelContext.ShowScreen(ChartScreenKind.ScreenerCursor, hashtable);
			}
		}
		public override void ProcessMouseEnter(EventArgs e)
		{
			base.ProcessMouseEnter(e);
			foreach (ChartElement element in overlayElements)
			{
				element.ProcessMouseEnter(e);
			}
		}
		/// <summary>
		/// Runs at most once per request, and only for a manually scaled main window with
		/// RecenterOnPrice on. It skips when the newest bar lies right of the visible area, then
		/// shifts the price scale to the current quote.
		/// </summary>
		public void UpdateLastPriceScale()
		{
			if (!recenterRequested)
			{
				return;
			}
			recenterRequested = false;
			// The request is consumed even when the checks below skip recentring.
			if (mainWindow == null || !mainWindow.RecenterOnPrice || mainWindow.AutoScale)
			{
				return;
			}
			double num = double.MaxValue;
			CashSeries series = mainRenderer?.Series as CashSeries;
			if (series == null || series.Source == null || CurrentInstrument == null)
			{
				return;
			}
			DepthSeries source = series.Source;
			// The newest bar's time is compared with the time at the right content edge; a bar
			// past that edge is off screen.
			long num2 = source.GetTime(source.Count - 1, 0);
			long num3 = (long)mainWindow.Coordinates.XToTime(mainWindow.ContentRectangle.Right);
			if (num2 > num3)
			{
				return;
			}
			double ask = CurrentInstrument.Level1.getAsk(CurrentAccount);
			double bid = CurrentInstrument.Level1.getBid(CurrentAccount);
			double lastPrice = CurrentInstrument.Level1.getLastPrice(CurrentAccount);
			// Tick quote series, except DataType 4, use the bid/ask midpoint, which becomes
			// double.MaxValue (skipped) when either side is NaN.
			if (source.GetPeriod() == 0 && source.DataKind == ChartDataType.Quote && source.DataType != 4)
			{
				num = ((!double.IsNaN(ask) && !double.IsNaN(bid)) ? ((bid + ask) / 2.0) : double.MaxValue);
			}
			else
			{
				// Otherwise DataType 4 follows the last price, DataType 1 the bid, and any other
				// type the ask.
				num = ((source.DataType == 4) ? lastPrice : ((source.DataType == 1) ? bid : ask));
			}
			if (!(num == double.MaxValue) && !double.IsNaN(num))
			{
				// The price is converted into the relative or log display scale, because
				// ShiftScaleToPrice works in the window's plotted values.
				switch ((chartSettings != null) ? chartSettings.ScaleMode : PriceDisplayMode.Absolute)
				{
					case PriceDisplayMode.Relative:
						num = chartSettings.RelativeScale.FromPrice(num);
						break;
					case PriceDisplayMode.Log:
						num = chartSettings.LogScale.FromPrice(num);
						break;
				}
				LogScaleConverter logScale = (chartSettings.ScaleMode == PriceDisplayMode.Log) ? chartSettings.LogScale : null;
				mainWindow.ShiftScaleToPrice(num, logScale);
			}
		}
		/// <summary>
		/// Each quote refreshes the day high and low on the main renderer and asks for a recenter
		/// and a redraw.
		/// </summary>
		public void newQuote(QuoteMessage message)
		{
			UpdateDayHighLow();
			recenterRequested = true;
			painter.NeedsRedraw = true;
		}
		/// <summary>
		/// Both values are looked up for the current account and the history mode resolved for this
		/// instrument.
		/// </summary>
		private void UpdateDayHighLow()
		{
			if (mainRenderer != null && CurrentInstrument != null)
			{
				mainRenderer.DayHigh = CurrentInstrument.InstrumentDayInfo.GetHigh(CurrentAccount, SelectionResolver.Resolve(HistoryType, CurrentInstrument));
				mainRenderer.DayLow = CurrentInstrument.InstrumentDayInfo.GetLow(CurrentAccount, SelectionResolver.Resolve(HistoryType, CurrentInstrument));
			}
		}
		/// <summary>
		/// Bid, ask and last updates reach this chart through the Level2 listener interface; null
		/// instruments are ignored.
		/// </summary>
		private void SubscribeInstrument(AggregationOptions ins)
		{
			if (ins != null)
			{
				ins.SubscribeListener(this, SubscriptionType.BidAskLast);
			}
		}
		private void UnsubscribeInstrument(AggregationOptions ins)
		{
			if (ins != null)
			{
				ins.UnsubscribeListener(this, SubscriptionType.BidAskLast);
			}
		}
		/// <summary>
		/// Periodic tick. It cycles loadingTick from 0 to 3 for the animated dots, forwards the
		/// tick to the tool manager, the extender and the Level2 chart, and performs any pending
		/// recenter.
		/// </summary>
		public void OnRefreshTick()
		{
			loadingTick++;
			if (loadingTick > 3)
			{
				loadingTick = 0;
			}
			painter.NeedsRedraw = true;
			if (toolManager != null)
			{
				toolManager.Tick();
			}
			if (historyExtender != null)
			{
				historyExtender.Tick();
			}
			if (tickLevel2 != null)
			{
				tickLevel2.RefreshIfDue();
			}
			// Recentring happens here, on the tick, rather than in the click or quote handlers
			// that request it.
			UpdateLastPriceScale();
		}
		/// <summary>
		/// Aborts the series' background workers and the bar statistics update; callBack calls this
		/// when no history-based feature remains enabled.
		/// </summary>
		public void RefreshDataAndOverlays()
		{
			if (mainRenderer != null && mainRenderer.Series is CashSeries)
			{
				((CashSeries)mainRenderer.Series).AbortWorkers();
			}
			if (barStatistics != null)
			{
				barStatistics.CancelUpdate();
			}
		}
		/// <summary>
		/// Starts a fresh load for the current instrument and time frame, cancelling the previous
		/// one.
		/// </summary>
		public void LoadChart(bool reload = false, bool quiteLoad = false, bool continueLoadingRequest = false)
		{
			// Self-assignment runs both setters again, so the feature checks and the selection
			// flags match the current time frame.
			Level2OnChartVisible = Level2OnChartVisible;
			VolumeDotsOnChartVisible = VolumeDotsOnChartVisible;
			if (CurrentTimeFrame == null)
			{
				Utils.Log(new Exception("Try load chart on unknown time frame"));
				return;
			}
			// The previous token is cancelled so a worker still waiting on its countdown stops.
			if (loadCancellation != null)
			{
				loadCancellation.Cancel();
			}
			CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();
			loadCancellation = cancellationTokenSource;
			// The extender restarts unless this call continues an earlier request, as
			// ReloadChartCallback does.
			if (historyExtender != null && !continueLoadingRequest)
			{
				historyExtender.Stop();
				historyExtender.Start();
			}
			if (CurrentInstrument != null)
			{
				LoadHistory(InstrumentName, CurrentTimeFrame, cancellationTokenSource.Token, reload, quiteLoad);
			}
		}
		/// <summary>
		/// Callback form of a quiet continuing reload: the scroll and loading state are kept and
		/// the extender is not restarted.
		/// </summary>
		public void ReloadChartCallback(object obj)
		{
			LoadChart(reload: false, quiteLoad: true, continueLoadingRequest: true);
		}

		public event Action RefreshRequested;

		/// <summary>
		/// Raises RefreshRequested for subscribers; nothing happens without any.
		/// </summary>
		internal void RaiseRefreshRequested()
		{
			if (RefreshRequested != null)
			{
				RefreshRequested();
			}
		}
		/// <summary>
		/// Bars that fit in the given percentage of the content width, rounded; 0 when there is no
		/// window or the spacing is 0.
		/// </summary>
		private int PercentToBars(double barsPercent)
		{
			if (mainWindow != null && mainWindow.BarSpacing != 0.0)
			{
				return (int)Math.Round(mainWindow.ContentRectangle.Width / mainWindow.BarSpacing * barsPercent / 100.0);
			}
			return 0;
		}
		/// <summary>
		/// Both crosshair lines are flipped independently, so a state with only one line shown
		/// stays mixed.
		/// </summary>
		public void TrackCursorInvert()
		{
			foreach (ChartElement element in overlayElements)
			{
				if (element is TrackCursorRenderer)
				{
					TrackCursorRenderer renderer = (TrackCursorRenderer)element;
					renderer.ShowHorizontal = !renderer.ShowHorizontal;
					renderer.ShowVertical = !renderer.ShowVertical;
				}
			}
		}
		/// <summary>
		/// Both grids turn on only when both are off; if either is visible, both turn off.
		/// </summary>
		public void ToggleGrid()
		{
			if (!priceGrid.GridVisible && !timeScaleSettings.GridVisible)
			{
				priceGrid.GridVisible = (timeScaleSettings.GridVisible = true);
			}
			else
			{
				priceGrid.GridVisible = (timeScaleSettings.GridVisible = false);
			}
			painter.NeedsRedraw = true;
		}
		/// <summary>
		/// Moves the crosshair to a given time and price supplied from outside, such as the
		/// screener, but only while the real mouse is not over this chart.
		/// </summary>
		public void SimulateCursorAt(long time, double price)
		{
			if (!isMouseOver)
			{
				// Time 0 with price 0 is the clear signal ProcessMouseLeave sends.
				if (time == 0L && price == 0.0)
				{
					ClearCursor();
					return;
				}
				double num = 0.0;
				// This is the reverse of the conversion in ProcessMouseMove: the real price is
				// mapped into the display scale before PriceToY.
				switch ((chartSettings != null) ? chartSettings.ScaleMode : PriceDisplayMode.Absolute)
				{
					case PriceDisplayMode.Absolute:
						num = price;
						break;
					case PriceDisplayMode.Relative:
						num = chartSettings.RelativeScale.FromPrice(price);
						break;
					case PriceDisplayMode.Log:
						num = chartSettings.LogScale.FromPrice(price);
						break;
				}
				int x = (int)Math.Round(mainWindow.Coordinates.TimeToX((decimal)time, null));
				int num2 = (int)Math.Round(mainWindow.Coordinates.PriceToY(num));
				// Y is clamped into the content rectangle so an off-screen price still puts the
				// cursor at the top or bottom edge.
				if (num2 < mainWindow.ContentRectangle.Y)
				{
					num2 = mainWindow.ContentRectangle.Y;
				}
				if (num2 > mainWindow.ContentRectangle.Bottom - 1)
				{
					num2 = mainWindow.ContentRectangle.Bottom - 1;
				}
				// A synthetic left-button move goes through the normal mouse path so every cursor
				// renderer updates.
				MouseEventArgs e = new MouseEventArgs(MouseButtons.Left, 0, x, num2, 0);
				ChartMouseEventArgs e2 = ToChartMouseEvent(e);
				ProcessMouseMove(e2);
				Redraw();
			}
		}
		/// <summary>
		/// Reacts to model changes by moving the subscription, pushing the instrument or account to
		/// the renderers, or reapplying time-frame-dependent settings. Instrument and time frame
		/// changes also set resetRangesPending for the next load.
		/// </summary>
		public void MVCModelItemChanged(ModelView.ModelItem<ChartSettingId> item)
		{
			switch (item.GetKind())
			{
				case ChartSettingId.Instrument:
					// The subscription moves from the previous chart to the new one, so quotes for
					// the old instrument stop.
					UnsubscribeInstrument(chartProperties.PreviousChart);
					SubscribeInstrument(chartProperties.Chart);
					if (chartProperties != null && chartProperties.Chart != null)
					{
						newQuote(chartProperties.Chart.LastQuote);
					}
					if (layout != null)
					{
						for (int j = 0; j < layout.Windows.Count; j++)
						{
							foreach (ChartElement element in layout.Windows[j].AllRenderers)
							{
								if (element is IEditable)
								{
									((IEditable)element).Instrument = chartProperties.Chart;
								}
							}
						}
					}
					// LoadHistoryWorker resets range renderers to their defaults once the new data
					// is present.
					resetRangesPending = true;
					break;
				// Every IAccountAware renderer in every window receives the new account.
				case ChartSettingId.Account:
					if (layout != null)
					{
						for (int i = 0; i < layout.Windows.Count; i++)
						{
							foreach (ChartElement element2 in layout.Windows[i].AllRenderers)
							{
								if (element2 is IAccountAware)
								{
									((IAccountAware)element2).Account = chartProperties.Account;
								}
							}
						}
					}
					break;
				// mainRenderer must exist here, so this is only valid before Dispose.
				case ChartSettingId.DrawingType:
					mainRenderer.DrawingType = chartProperties.DrawingType;
					break;
				case ChartSettingId.TimeFrame:
					// Cluster and market profile selections force absolute price display, which is
					// also why Properties hides the scale type for them.
					if (actionProcessor != null && CurrentTimeFrame != null && DataSeries != null && (CurrentTimeFrame.GetKind() == SelectionKind.Cluster || CurrentTimeFrame.GetKind() == SelectionKind.MarketProfile))
					{
						actionProcessor.ProcessAdvancedChartAction(MenuItemFactory.Create(MenuItemKind.SetPriceDisplayMode, new object[3]
						{
							PriceDisplayMode.Absolute,
							DataSeries.Settings ?? chartSettings,
							mainWindow
						}, true), false);
					}
					if (CurrentTimeFrame != null && CurrentTimeFrame.GetKind() == SelectionKind.Cluster)
					{
						mainRenderer.ResetClusterColorScheme();
					}
					// The flags come from the new selection, and the setters apply the feature
					// gates again.
					Level2OnChartVisible = CurrentTimeFrame?.ShowLevel2 ?? false;
					VolumeDotsOnChartVisible = CurrentTimeFrame?.ShowVolumeDots ?? false;
					mainWindow.SetZoomModeFromSettings(CurrentTimeFrame, mainRenderer.ScaleFont);
					UpdateDayHighLow();
					resetRangesPending = true;
					break;
			}
		}
		/// <summary>
		/// A pan over valid data shows SizeAll when the target window is manually scaled (both axes
		/// move) and SizeWE when it autoscales (horizontal only). Otherwise the first non-null
		/// cursor from the overlay elements, then from the selected overlay's renderers, then from
		/// the base class is used.
		/// </summary>
		public override Cursor GetCursor(ChartMouseEventArgs e)
		{
			if (mouseMode == MouseMode.Dragging && HasCorrectData)
			{
				ChartWindow2 window = ((draggedOverlay != null) ? draggedOverlay.Window : activeWindow);
				if (window != null)
				{
					if (!window.AutoScale)
					{
						return Cursors.SizeAll;
					}
					return Cursors.SizeWE;
				}
			}
			// The first overlay element that returns a cursor wins.
			foreach (ChartElement element in overlayElements)
			{
				Cursor cursor = element.GetCursor(e);
				if (cursor != null)
				{
					return cursor;
				}
			}
			if (SelectedOverlay != null)
			{
				foreach (ChartElement element2 in selectedOverlay.Window.AllRenderers)
				{
					Cursor cursor2 = element2.GetCursor(e);
					if (cursor2 != null)
					{
						return cursor2;
					}
				}
			}
			return base.GetCursor(e);
		}
		/// <summary>
		/// The first tooltip from the overlay elements wins, then the first from the selected
		/// overlay's renderers. A new one is shown only when it differs by reference from the
		/// current one; with none found, the base class handles it.
		/// </summary>
		public override void UpdateTooltip(ChartMouseEventArgs e = null)
		{
			TooltipInfo tooltip = null;
			foreach (ChartElement element in overlayElements)
			{
				tooltip = element.GetTooltip(e);
				if (tooltip != null)
				{
					break;
				}
			}
			if (tooltip == null && SelectedOverlay != null)
			{
				foreach (ChartElement element2 in selectedOverlay.Window.AllRenderers)
				{
					tooltip = element2.GetTooltip(e);
					if (tooltip != null)
					{
						break;
					}
				}
			}
			if (tooltip != null)
			{
				if (tooltip != currentTooltip)
				{
					currentTooltip = tooltip;
					if (currentTooltip != null)
					{
						// The bounds are mapped through the parent when there is one, because the
						// tooltip bounds are given in the parent's coordinates there.
						DrawingEnums.TooltipService.Instance().ShowTooltip(this, tooltip.Title, tooltip.Text, (Parent != null) ? Parent.RectangleToScreen(tooltip.Bounds) : RectangleToScreen(tooltip.Bounds), false, false);
					}
					else
					{
						DrawingEnums.TooltipService.Instance().ShowTooltip(this, string.Empty, true, false);
					}
				}
			}
			else
			{
				base.UpdateTooltip(e);
			}
		}
		/// <summary>
		/// Draws random ids in [0, 1000000) until one is not in usedChartIds, registers it, and
		/// then assigns it, which releases the previous id.
		/// </summary>
		public void GenerateChartId()
		{
			long num;
			do
			{
				num = idRandom.Next(0, 1000000);
			}
			while (usedChartIds.Contains(num));
			// Registering before the assignment keeps another chart from drawing the same id in
			// between.
			usedChartIds.Add(num);
			ChartID = num;
		}
		/// <summary>
		/// Each set disposes the previous solid brush and creates a new one for DrawBitmap.
		/// </summary>
		public Color BackgroundColor
		{
			set
			{
				backgroundColor = value;
				if (backgroundBrush != null)
					backgroundBrush.Dispose();
				backgroundBrush = new SolidBrush(value);
			}
			get
			{
				return backgroundColor;
			}
		}
		/// <summary>
		/// Builds the settings list the property editor shows and that callBack reads back. Entries
		/// in "property.hidden" are stored without being shown. Fit options are enabled only under
		/// autoscale and recenter only under manual scale. Volume entries move to the hidden group
		/// when the volume bars feature is off. Each entry name must match the name callBack looks
		/// for.
		/// </summary>
		public virtual ArrayList Properties
		{
			get
			{
				ArrayList arrayList = new ArrayList();
				// The chart id is saved as a hidden property so callBack can restore it.
				DynProperty dynProperty = new DynProperty("ID", ChartID, 3, "property.hidden");
				arrayList.Add(dynProperty);
				string text = "#-1#" + Localizer.Get("property.SeparatorGroup.WindowColors");
				dynProperty = new DynProperty("property.Backgr", ColorSerializer.ToInt(BackgroundColor), 2, "property.appearance")
				{
					SeparatorGroup = text,
					SortIndex = 0
				};
				arrayList.Add(dynProperty);
				dynProperty = new DynProperty("property.Backgr. Image", BackgroundImagePath, 56, "property.hidden")
				{
					SeparatorGroup = text,
					SortIndex = 2
				};
				arrayList.Add(dynProperty);
				text = "#0#" + Localizer.Get("property.SeparatorGroup.ScaleType");
				// The scale type choice is offered only for selections other than cluster and
				// market profile, which MVCModelItemChanged forces to absolute.
				if (CurrentTimeFrame != null && CurrentTimeFrame.GetKind() != SelectionKind.Cluster && CurrentTimeFrame.GetKind() != SelectionKind.MarketProfile)
				{
					dynProperty = new DynProperty("relativeScaleType", (int)chartSettings.ScaleMode, 185, "property.Price Scale")
					{
						SortIndex = 10,
						ObjectVariants = new object[3]
						{
							new Utils.ComboItem(Localizer.Get("property.GraphicType.Absolute"), 0),
							new Utils.ComboItem(Localizer.Get("property.GraphicType.Relative"), 1),
							new Utils.ComboItem(Localizer.Get("property.GraphicType.Log"), 2)
						},
						AssignedProperty = { "relativeCalcType", "logBase" },
						SeparatorGroup = text
					};
					arrayList.Add(dynProperty);
				}
				// The calculation type is enabled only when the scale type is 1 or 2, that is
				// relative or log.
				dynProperty = new DynProperty("relativeCalcType", (int)chartSettings.RelativeCalcType, 185, "property.Price Scale")
				{
					SortIndex = 20,
					EnabilityValue = new int[2] { 1, 2 },
					Enabled = (chartSettings.ScaleMode == PriceDisplayMode.Relative || chartSettings.ScaleMode == PriceDisplayMode.Log),
					ObjectVariants = new object[3]
					{
						new Utils.ComboItem(Localizer.Get("property.RelativeCalculationType.BeginOfTheData"), 1),
						new Utils.ComboItem(Localizer.Get("property.RelativeCalculationType.BeginOfTheDay"), 2),
						new Utils.ComboItem(Localizer.Get("property.RelativeCalculationType.BeginOfTheScreen"), 0)
					},
					SeparatorGroup = text
				};
				arrayList.Add(dynProperty);
				// The log base is enabled only for scale type 2 and is limited to 1 to 100 in
				// steps of 0.01.
				dynProperty = new DynProperty("logBase", chartSettings.LogScale.LogBase, 1, "property.Price Scale")
				{
					EnabilityValue = new int[1] { 2 },
					Enabled = (chartSettings.ScaleMode == PriceDisplayMode.Log),
					SortIndex = 30,
					Minimal = 1.0,
					Maximal = 100.0,
					Increment = 0.01,
					DecimalPlaces = 2,
					SeparatorGroup = text
				};
				arrayList.Add(dynProperty);
				text = "#1#" + Localizer.Get("property.SeparatorGroup.Zoom");
				// The autoscale combo is linked to the fit and recenter entries, whose Enabled
				// values below follow mainWindow.AutoScale.
				dynProperty = new DynProperty("autoYScale", Convert.ToInt32(mainWindow.AutoScale), 188, "property.Price Scale")
				{
					AssignedProperty = new List<string> { "FitIndicator", "FitOrders", "FitHighLow", "FitDrawings", "RecenterChart" },
					ObjectVariants = new object[2]
					{
						new Utils.ComboItem(Localizer.Get("property.autoYScale.Auto"), 1),
						new Utils.ComboItem(Localizer.Get("property.autoYScale.Manual"), 0)
					},
					SeparatorGroup = text,
					SortIndex = 0
				};
				arrayList.Add(dynProperty);
				dynProperty = new DynProperty("xScale", mainWindow.BarSpacing, 1, "property.hidden");
				arrayList.Add(dynProperty);
				arrayList.Add(new DynProperty("Level2OnChartVisibility", Level2OnChartVisible, 4, "property.hidden"));
				arrayList.Add(new DynProperty("VolumeDotsOnChartVisibility", VolumeDotsOnChartVisible, 4, "property.hidden"));
				// Each fit option is listed only when the action processor reports its action as
				// enabled; FitOrders is also hidden in light mode.
				if (actionProcessor.GetAdvancedChartActionState(MenuItemFactory.Create(MenuItemKind.FitIndicator, null, true)).Enabled)
				{
					dynProperty = new DynProperty("FitIndicator", mainWindow.IndicatorScaleOptions.FitIndicators, 4, "property.Price Scale")
					{
						EnabilityValue = Convert.ToInt32(true),
						Enabled = mainWindow.AutoScale,
						SortIndex = 1,
						SeparatorGroup = text
					};
					arrayList.Add(dynProperty);
				}
				if (actionProcessor.GetAdvancedChartActionState(MenuItemFactory.Create(MenuItemKind.FitOrders, null, true)).Enabled && !Utils.IsLightMode)
				{
					dynProperty = new DynProperty("FitOrders", visualTrading.UseInAutoscale, 4, "property.Price Scale")
					{
						EnabilityValue = Convert.ToInt32(true),
						Enabled = mainWindow.AutoScale,
						SortIndex = 2,
						SeparatorGroup = text
					};
					arrayList.Add(dynProperty);
				}
				if (actionProcessor.GetAdvancedChartActionState(MenuItemFactory.Create(MenuItemKind.FitHighLow, null, true)).Enabled)
				{
					HighLowOverlay highLow = mainWindow.FirstRenderer<HighLowOverlay>();
					if (highLow != null)
					{
						dynProperty = new DynProperty("FitHighLow", highLow.UseInAutoscale, 4, "property.Price Scale")
						{
							EnabilityValue = Convert.ToInt32(true),
							Enabled = mainWindow.AutoScale,
							SortIndex = 3,
							SeparatorGroup = text
						};
						arrayList.Add(dynProperty);
					}
				}
				dynProperty = new DynProperty("FitDrawings", mainWindow.DrawingTools.UseInAutoscale, 4, "property.Price Scale")
				{
					EnabilityValue = Convert.ToInt32(true),
					Enabled = mainWindow.AutoScale,
					SortIndex = 4,
					SeparatorGroup = text
				};
				arrayList.Add(dynProperty);
				// Recenter is the one option enabled under manual scale, matching the checks in
				// UpdateLastPriceScale.
				dynProperty = new DynProperty("RecenterChart", mainWindow.RecenterOnPrice, 4, "property.Price Scale")
				{
					EnabilityValue = Convert.ToInt32(false),
					Enabled = !mainWindow.AutoScale,
					SortIndex = 5,
					SeparatorGroup = text
				};
				arrayList.Add(dynProperty);
				// Model properties come first, then every overlay element, layout element and
				// window renderer add their own.
				arrayList.AddRange(chartProperties.Properties);
				foreach (ChartElement element in overlayElements)
				{
					arrayList.AddRange(element.Properties);
				}
				foreach (ChartElement element2 in layout.Elements)
				{
					arrayList.AddRange(element2.Properties);
				}
				foreach (ChartWindow2 window in layout.Windows)
				{
					foreach (ChartElement element3 in window.AllRenderers)
					{
						arrayList.AddRange(element3.Properties);
					}
				}
				// Collapsed is stored only for sub-windows; the height factor is stored for every
				// window, keyed by its index.
				for (int i = 0; i < layout.Windows.Count; i++)
				{
					if (i >= 1)
					{
						arrayList.Add(new DynProperty("Windows[" + i + "].Collapsed", layout.Windows[i].Collapsed, 4, "property.hidden"));
					}
					arrayList.Add(new DynProperty("Windows[" + i + "].HeightKoef", layout.Windows[i].ChartScale, 1, "property.hidden"));
				}
				arrayList.AddRange(priceGrid.Properties);
				arrayList.AddRange(timeScaleSettings.Properties);
				VolumeMode resultType = chartSettings.VolumeResultType;
				double customAmount = chartSettings.CustomVolumeAmount;
				int decimalPlaces = 2;
				double increment = 0.01d;
				// The instrument's price format sets the decimals and step of the custom volume
				// amount field.
				RectangleHelper.GetPriceFormat(CurrentInstrument, out decimalPlaces, out increment, Utils.ShowFullPrecision);
				// Listed under the volume category when the volume bars feature is enabled and
				// under the hidden group otherwise.
				dynProperty = new DynProperty("property.Volume.UseTicksData", chartSettings.UseTickData, 4, ServiceLocator.Instance().Manager.IsFeatureEnabled("FUNCTION_CHART_VOLUME_BARS") ? "property.Volume" : "property.hidden")
				{
					AssignedProperty = new List<string> { "property.Volume.ResultType" },
					Enabled = volumeBars.Visible,
					Inverse = false,
					SortIndex = 1
				};
				arrayList.Add(dynProperty);
				dynProperty = new DynProperty("property.Volume.ResultType", (int)resultType, 185, ServiceLocator.Instance().Manager.IsFeatureEnabled("FUNCTION_CHART_VOLUME_BARS") ? "property.Volume" : "property.hidden")
				{
					Enabled = (volumeBars.Visible && chartSettings.UseTickData),
					SortIndex = 6,
					COMBOBOX_TYPE = 0,
					DynPropertyRelationType = DynPropertyRelation.Enable,
					AssignedProperty = new List<string> { "property.Volume.CustomAmount" },
					ObjectVariants = new object[]
					{
						new Utils.ComboItem(Localizer.Get("property.VolumeMode.Delta"), 0),
						new Utils.ComboItem(Localizer.Get("property.VolumeMode.TotalVolume"), 2),
						new Utils.ComboItem(Localizer.Get("property.VolumeMode.BuyVolume"), 3),
						new Utils.ComboItem(Localizer.Get("property.VolumeMode.SellVolume"), 4),
						new Utils.ComboItem(Localizer.Get("property.VolumeMode.AvgTotalSize"), 5),
						new Utils.ComboItem(Localizer.Get("property.VolumeMode.AvgBuySize"), 6),
						new Utils.ComboItem(Localizer.Get("property.VolumeMode.AvgSellSize"), 7),
						new Utils.ComboItem(Localizer.Get("property.VolumeMode.CustomVolumeTrades"), 8),
						new Utils.ComboItem(Localizer.Get("property.VolumeMode.CustomBuyVolumeTrades"), 9),
						new Utils.ComboItem(Localizer.Get("property.VolumeMode.CustomSellVolumeTrades"), 10),
						new Utils.ComboItem(Localizer.Get("property.VolumeMode.BuySell"), 19)
					}
				};
				arrayList.Add(dynProperty);
				dynProperty = new DynProperty("property.Volume.CustomAmount", customAmount, 1, ServiceLocator.Instance().Manager.IsFeatureEnabled("FUNCTION_CHART_VOLUME_BARS") ? "property.Volume" : "property.hidden")
				{
					SortIndex = 7,
					EnabilityValue = new int[3] { 8, 9, 10 },
					Enabled = (volumeBars.Visible && (resultType == VolumeMode.CustomVolumeTrades || resultType == VolumeMode.CustomBuyVolumeTrades || resultType == VolumeMode.CustomSellVolumeTrades) && chartSettings.UseTickData),
					Minimal = 0.0,
					DecimalPlaces = decimalPlaces,
					Increment = increment
				};
				arrayList.Add(dynProperty);
				// The sort index of -1 places the volume profile switch before the docking
				// selector.
				dynProperty = new DynProperty("property.VolumeProfile.Active", VolumeProfileVisible, 4, "property.VolumeProfile")
				{
					SortIndex = -1
				};
				arrayList.Add(dynProperty);
				// The docking selector's relation type is Select, and it is linked to the
				// visibility properties of the three profiles.
				dynProperty = new DynProperty("property.VolumeProfile.DockingSelector", (int)volumeProfileDocking, 185, "property.VolumeProfile")
				{
					SortIndex = 0,
					COMBOBOX_TYPE = 0,
					DynPropertyRelationType = DynPropertyRelation.Select,
					AssignedProperty = new List<string>
					{
						"LeftVolumeProfile.Visible",
						"RightVolumeProfile.Visible",
						"FillVolumeProfile.Visible"
					},
					ObjectVariants = new object[3]
					{
						new Utils.ComboItem(Localizer.Get("property.RightVolumeProfile.Separator"), 4),
						new Utils.ComboItem(Localizer.Get("property.LeftVolumeProfile.Separator"), 3),
						new Utils.ComboItem(Localizer.Get("property.FillVolumeProfile.Separator"), 5)
					}
				};
				arrayList.Add(dynProperty);
				text = "#3#" + Localizer.Get("property.VolumeProfile.Appearance");
				dynProperty = new DynProperty("property.VolumeProfile.FontColor", leftVolumeProfile.FontColor.ToArgb(), 2, "property.VolumeProfile")
				{
					Enabled = Visible,
					SortIndex = 2,
					SeparatorGroup = text
				};
				arrayList.Add(dynProperty);
				return arrayList;
			}
		}

		/// <summary>
		/// Applies a property list produced by Properties or a saved template. Drawing is
		/// suppressed meanwhile, each element applies its part in its own try, and the layout runs
		/// again. Volume data reloads only when a history-based feature has just been turned on.
		/// </summary>
		public virtual void callBack(ArrayList v)
		{
			// The painter is reset and drawing suppressed so no frame is drawn with half-applied
			// settings.
			painter.Reset();
			suppressDrawing = true;
			// The state before applying is kept so the end of the method can detect an off-to-on
			// change.
			bool wasUpdatable = IsHistoryUpdatable;
			try
			{
				DynProperty propertyByName = DynProperty.FindProperty(v, "ID");
				long result;
				// A saved id is adopted only outside template loading and only when no other chart
				// uses it, so charts created from one template keep distinct ids.
				if (!Utils.IsTemplateLoading && propertyByName != null && long.TryParse(propertyByName.Value.ToString(), out result) && !usedChartIds.Contains(result))
				{
					usedChartIds.Add(result);
					ChartID = result;
				}
				propertyByName = DynProperty.FindProperty(v, "property.Backgr");
				if (propertyByName != null && propertyByName.Value != null)
				{
					BackgroundColor = ColorSerializer.FromInt((int)propertyByName.Value);
				}
				// A missing or empty image entry clears the background image.
				propertyByName = DynProperty.FindProperty(v, "property.Backgr. Image");
				if (propertyByName != null && propertyByName.Value != null && propertyByName.Value.ToString() != string.Empty)
				{
					BackgroundImagePath = propertyByName.Value.ToString();
				}
				else
				{
					BackgroundImagePath = string.Empty;
				}
				propertyByName = DynProperty.FindProperty(v, "relativeScaleType");
				if (propertyByName != null && propertyByName.Value != null)
				{
					chartSettings.ScaleMode = (PriceDisplayMode)int.Parse(propertyByName.Value.ToString());
				}
				propertyByName = DynProperty.FindProperty(v, "relativeCalcType");
				if (propertyByName != null && propertyByName.Value != null)
				{
					chartSettings.RelativeCalcType = (RelativeCalculationType)int.Parse(propertyByName.Value.ToString());
				}
				propertyByName = DynProperty.FindProperty(v, "logBase");
				if (propertyByName != null && propertyByName.Value != null)
				{
					// Values are cast to their exact boxed types. A mismatch throws, the outer
					// catch logs it, and every later step, chartProperties.callBack included, is
					// skipped.
					chartSettings.LogScale.LogBase = (double)propertyByName.Value;
				}
				propertyByName = DynProperty.FindProperty(v, "autoYScale");
				if (propertyByName != null && propertyByName.Value != null)
				{
					// Autoscale goes through the action processor so its side effects match the
					// menu command.
					actionProcessor.ProcessAdvancedChartAction(MenuItemFactory.Create(Convert.ToBoolean(Convert.ToInt32(propertyByName.Value)) ? MenuItemKind.AutoScaleOn : MenuItemKind.AutoScaleOff, mainWindow, true), false);
				}
				propertyByName = DynProperty.FindProperty(v, "xScale");
				if (propertyByName != null && propertyByName.Value != null)
				{
					mainWindow.BarSpacing = (double)propertyByName.Value;
				}
				propertyByName = DynProperty.FindProperty(v, "Level2OnChartVisibility");
				if (propertyByName?.Value != null)
				{
					Level2OnChartVisible = (bool)propertyByName.Value;
				}
				propertyByName = DynProperty.FindProperty(v, "VolumeDotsOnChartVisibility");
				if (propertyByName?.Value != null)
				{
					VolumeDotsOnChartVisible = (bool)propertyByName.Value;
				}
				propertyByName = DynProperty.FindProperty(v, "FitHighLow");
				if (propertyByName != null && propertyByName.Value != null)
				{
					HighLowOverlay highLow = mainWindow.FirstRenderer<HighLowOverlay>();
					if (highLow != null)
					{
						highLow.UseInAutoscale = (bool)propertyByName.Value;
					}
				}
				propertyByName = DynProperty.FindProperty(v, "FitIndicator");
				if (propertyByName != null && propertyByName.Value != null)
				{
					mainWindow.IndicatorScaleOptions.FitIndicators = (bool)propertyByName.Value;
				}
				propertyByName = DynProperty.FindProperty(v, "FitOrders");
				if (propertyByName != null && propertyByName.Value != null)
				{
					visualTrading.UseInAutoscale = (bool)propertyByName.Value;
				}
				propertyByName = DynProperty.FindProperty(v, "FitDrawings");
				if (propertyByName != null && propertyByName.Value != null)
				{
					mainWindow.DrawingTools.UseInAutoscale = (bool)propertyByName.Value;
				}
				propertyByName = DynProperty.FindProperty(v, "RecenterChart");
				if (propertyByName != null && propertyByName.Value != null)
				{
					mainWindow.RecenterOnPrice = (bool)propertyByName.Value;
				}
				// The inner try lets a failing element or window entry skip only the rest of this
				// block.
				try
				{
					foreach (ChartElement element in overlayElements)
					{
						// Each element applies the list in its own try, so one failing element
						// does not stop the others.
						try
						{
							element.callBack(v);
						}
						catch (Exception)
						{
						}
					}
					foreach (ChartElement element2 in layout.Elements)
					{
						try
						{
							element2.callBack(v);
						}
						catch (Exception)
						{
						}
					}
					foreach (ChartWindow2 window in layout.Windows)
					{
						foreach (ChartElement element3 in window.AllRenderers)
						{
							try
							{
								element3.callBack(v);
							}
							catch (Exception)
							{
							}
						}
					}
					// Window entries are matched by index, so the windows must already exist, for
					// example after indicators have been loaded.
					for (int i = 0; i < layout.Windows.Count; i++)
					{
						if (i >= 1)
						{
							propertyByName = DynProperty.FindProperty(v, "Windows[" + i + "].Collapsed");
							if (propertyByName != null)
							{
								layout.Windows[i].Collapsed = (bool)propertyByName.Value;
							}
						}
						propertyByName = DynProperty.FindProperty(v, "Windows[" + i + "].HeightKoef");
						if (propertyByName != null)
						{
							layout.Windows[i].ChartScale = (double)propertyByName.Value;
						}
					}
					priceGrid.callBack(v);
					timeScaleSettings.callBack(v);
					propertyByName = DynProperty.FindProperty(v, "property.Volume.UseTicksData");
					if (propertyByName != null)
					{
						chartSettings.UseTickData = (bool)propertyByName.Value;
					}
					propertyByName = DynProperty.FindProperty(v, "property.Volume.CustomAmount");
					if (propertyByName != null)
					{
						chartSettings.CustomVolumeAmount = (double)propertyByName.Value;
					}
					propertyByName = DynProperty.FindProperty(v, "property.Volume.ResultType");
					if (propertyByName != null)
					{
						chartSettings.VolumeResultType = (VolumeMode)propertyByName.Value;
					}
					// The VolumeProfileVisible setter queues or cancels the profile loads.
					propertyByName = DynProperty.FindProperty(v, "property.VolumeProfile.Active");
					if (propertyByName != null)
					{
						VolumeProfileVisible = (bool)propertyByName.Value;
					}
					propertyByName = DynProperty.FindProperty(v, "property.VolumeProfile.DockingSelector");
					if (propertyByName != null)
					{
						volumeProfileDocking = (DockStyle)(int)propertyByName.Value;
					}
					propertyByName = DynProperty.FindProperty(v, "property.VolumeProfile.FontColor");
					if (propertyByName != null)
					{
						Color fontColor = (Color)(rightVolumeProfile.FontColor = (fillVolumeProfile.FontColor = Color.FromArgb((int)propertyByName.Value)));
						leftVolumeProfile.FontColor = fontColor;
					}
				}
				catch
				{
				}
				// Model properties go last, after every renderer has applied its settings; the
				// zoom mode and the layout are then applied again.
				chartProperties.callBack(v);
				mainWindow.SetZoomModeFromSettings(CurrentTimeFrame, mainRenderer.ScaleFont);
				layout.LayoutWindows();
			}
			catch (Exception ex2)
			{
				Utils.Log(ex2);
			}
			finally
			{
				suppressDrawing = false;
			}
			// The event fires after drawing is re-enabled, even when applying failed.
			if (ChartSettingsUpdated != null)
			{
				ChartSettingsUpdated();
			}
			// With no history-based feature left, the series' background workers are stopped.
			if (!IsHistoryUpdatable)
			{
				RefreshDataAndOverlays();
			}
			// Volume is reloaded only on a change from not updatable to updatable, not on every
			// settings change.
			if (!wasUpdatable && IsHistoryUpdatable)
			{
				DataSeries.ReloadVolume(false);
			}
		}
		/// <summary>
		/// Indicators, drawing tools and overlays are written as separate child elements.
		/// </summary>
		public void SaveToXml(XmlElement xml)
		{
			SaveIndicators(xml);
			SaveDrawingTools(xml);
			SaveOverlays(xml);
		}
		/// <summary>
		/// Indicators load first so their sub-windows exist before drawing tools are assigned to
		/// windows by number.
		/// </summary>
		public void LoadFromXml(XmlElement xml)
		{
			LoadIndicators(xml);
			LoadDrawingTools(xml);
			LoadOverlays(xml);
		}
		/// <summary>
		/// Writes each IndicatorPlot2 with its module name and properties. Other renderers are
		/// skipped and counted, and every later plot's "property.Win num" is reduced by the count
		/// skipped so far.
		/// </summary>
		public void SaveIndicators(XmlElement xml)
		{
			int num = 0;
			XmlElement xmlElement = XmlHelper.Document.CreateElement("indicators");
			xml.AppendChild(xmlElement);
			List<ChildRenderer> list = IndicatorRenderers;
			for (int i = 0; i < list.Count; i++)
			{
				// The count only grows for renderers that are not IndicatorPlot2.
				if (!(list[i] is IndicatorPlot2 plot))
				{
					num++;
					continue;
				}
				IndicatorSeries indicator = plot.ScriptIndicator;
				XmlElement xmlElement2 = XmlHelper.Document.CreateElement("indicator");
				xmlElement2.Attributes.Append(XmlHelper.Document.CreateAttribute("name"));
				xmlElement2.Attributes["name"].Value = ((Processing.IndicatorProcessor)indicator).GetModuleName();
				ArrayList properties = plot.Properties;
				// The adjusted window number is written into the property list that
				// AppendProperties serializes.
				DynProperty dynProperty = DynProperty.FindProperty(properties, "property.Win num");
				if (dynProperty != null)
				{
					dynProperty.Value = (int)dynProperty.Value - num;
				}
				xmlElement.AppendChild(AppendProperties(xmlElement2, properties));
			}
		}
		/// <summary>
		/// Existing indicators are removed only when the XML contains at least one indicator
		/// element. Each one loads in its own try, and failures are logged.
		/// </summary>
		public void LoadIndicators(XmlElement xml)
		{
			XmlNodeList elementsByTagName = xml.GetElementsByTagName("indicator");
			// Without any indicator elements the current indicators stay as they are.
			if (elementsByTagName.Count > 0)
			{
				RemoveAllIndicators(true, false);
			}
			for (int i = 0; i < elementsByTagName.Count; i++)
			{
				try
				{
					LoadIndicator(elementsByTagName[i]);
				}
				catch (Exception ex)
				{
					Utils.Log(ex);
				}
			}
		}
		/// <summary>
		/// Resolves the indicator module by its stored name and, failing that, by file name in the
		/// indicators folder and the user indicators folder. Each folder is tried first directly,
		/// then under the stored parent folder name. The plot gets the saved properties and starts
		/// in the main window; UpdateIndicatorWindows then moves it to its window.
		/// </summary>
		private void LoadIndicator(XmlNode xml)
		{
			string text = xml.Attributes["name"].Value.Trim();
			IndicatorSeries indicator = services.Manager.GetIndicatorModule(text) as IndicatorSeries;
			if (indicator == null)
			{
				Utils.Log("Chart", "Indicator " + text + " not found.", LogLevel.Warning);
				// Each fallback runs only while the previous lookup returned null; a path
				// exception ends the search.
				try
				{
					string fileName = Path.GetFileName(text);
					string name = string.IsNullOrEmpty(Path.GetDirectoryName(text)) ? string.Empty : new DirectoryInfo(Path.GetDirectoryName(text)).Name;
					text = Path.Combine(SettingsFile.GetIndicatorsFolder(), fileName);
					indicator = services.Manager.GetIndicatorModule(text) as IndicatorSeries;
					if (indicator == null)
					{
						text = Path.Combine(SettingsFile.GetIndicatorsFolder(), name, fileName);
						indicator = services.Manager.GetIndicatorModule(text) as IndicatorSeries;
					}
					if (indicator == null)
					{
						text = Path.Combine(SettingsFile.GetUserIndicatorsFolder(), fileName);
						indicator = services.Manager.GetIndicatorModule(text) as IndicatorSeries;
					}
					if (indicator == null)
					{
						text = Path.Combine(SettingsFile.GetUserIndicatorsFolder(), name, fileName);
						indicator = services.Manager.GetIndicatorModule(text) as IndicatorSeries;
					}
				}
				catch
				{
				}
				if (indicator == null)
				{
					return;
				}
				Utils.Log("Chart", "Indicator was replaced " + text, LogLevel.Warning);
			}
			// Child nodes are turned into DynProperty objects and applied through the plot's
			// callBack, which sets its WindowIndex among other things.
			IndicatorPlot2 plot = new IndicatorPlot2(indicator, this);
			ArrayList arrayList = new ArrayList();
			for (int i = 0; i < xml.ChildNodes.Count; i++)
			{
				arrayList.Add(new DynProperty(xml.ChildNodes[i]));
			}
			// The plot is added to the main window first; UpdateIndicatorWindows moves it
			// according to its WindowIndex, creating windows as needed.
			plot.callBack(arrayList);
			mainWindow.ChildHost.Renderers.Add(plot);
			UpdateIndicatorWindows();
			// An indicator already bound to a chart keeps that binding.
			if (indicator.MainChart == null)
			{
				indicator.MainChart = this;
			}
			if (IndicatorAdded != null)
			{
				IndicatorAdded(plot);
			}
		}
		/// <summary>
		/// Writes the tools of every WindowToolsRenderer in the sub-windows. Each tool's properties
		/// get a "property.Win num" entry with its window index; the main window's tools are not
		/// written here.
		/// </summary>
		private void SaveDrawingTools(XmlElement xml)
		{
			XmlElement xmlElement = XmlHelper.Document.CreateElement("DrawingTools");
			xml.AppendChild(xmlElement);
			// Starts at 1, so window 0 is skipped.
			for (int i = 1; i < layout.Windows.Count; i++)
			{
				foreach (ChartElement element in layout.Windows[i].AllRenderers)
				{
					if (element is WindowToolsRenderer)
					{
						foreach (FormatHelper item in ((WindowToolsRenderer)element).Tools)
						{
							XmlElement xmlElement2 = XmlHelper.Document.CreateElement("DrawingTool");
							ArrayList properties = item.Tool.Properties;
							// The high sort index keeps the window number last among the tool's
							// properties.
							DynProperty dynProperty = new DynProperty("property.Win num", i, 180, "property.Parameters")
							{
								Minimal = 0.0,
								Maximal = layout.Windows.Count,
								SortIndex = 100000
							};
							properties.Add(dynProperty);
							xmlElement.AppendChild(AppendProperties(xmlElement2, properties));
						}
					}
				}
			}
		}
		/// <summary>
		/// Collects every WindowToolsRenderer in window order and loads each DrawingTool element
		/// into one of them; failures are logged per tool.
		/// </summary>
		private void LoadDrawingTools(XmlElement xml)
		{
			List<WindowToolsRenderer> list = new List<WindowToolsRenderer>();
			foreach (ChartWindow2 window in layout.Windows)
			{
				foreach (ChartElement element in window.AllRenderers)
				{
					if (element is WindowToolsRenderer)
					{
						list.Add((WindowToolsRenderer)element);
					}
				}
			}
			XmlNodeList elementsByTagName = xml.GetElementsByTagName("DrawingTool");
			for (int i = 0; i < elementsByTagName.Count; i++)
			{
				try
				{
					LoadDrawingTool(elementsByTagName[i], list);
				}
				catch (Exception ex)
				{
					Utils.Log(ex);
				}
			}
		}
		/// <summary>
		/// Reads the window number and tool type from the saved properties, creates the tool,
		/// applies all properties and stamps this chart's id. Window number n goes to the n-th
		/// collected renderer. A missing type creates nothing, and a window number of 0 or beyond
		/// the renderer count drops the tool.
		/// </summary>
		private void LoadDrawingTool(XmlNode xml, List<WindowToolsRenderer> renderers)
		{
			int num = 0;
			int num2 = -1;
			ArrayList arrayList = new ArrayList();
			for (int i = 0; i < xml.ChildNodes.Count; i++)
			{
				DynProperty dynProperty = new DynProperty(xml.ChildNodes[i]);
				if (dynProperty.Name == "property.Win num" && dynProperty.Value != null)
				{
					num = Convert.ToInt32(dynProperty.Value);
				}
				else if (dynProperty.Name == "ToolType" && dynProperty.Value != null)
				{
					num2 = Convert.ToInt32(dynProperty.Value);
				}
				arrayList.Add(dynProperty);
			}
			// -1 means no ToolType entry was found.
			if (num2 != -1)
			{
				App.Charts.Drawings.ChartDrawingTool tool = App.Charts.Drawings.ChartDrawingTool.Create((DataCacheToolToolType)num2);
				tool.callBack(arrayList);
				tool.ChartId = ChartID;
				FormatHelper item = FormatHelper.FromTool(tool, ChartID, null);
				// The saved window numbers start at 1, so renderers[num - 1] is the matching one.
				if (renderers.Count >= num && num > 0)
				{
					renderers[num - 1].Tools.Add(item);
				}
			}
		}
		/// <summary>
		/// Writes each overlay as an attribute set plus its renderer's properties. The instrument
		/// uses ValueFormatter when a chart instrument exists and the description's own Serialize
		/// otherwise.
		/// </summary>
		public void SaveOverlays(XmlElement xml)
		{
			XmlElement xmlElement = XmlHelper.Document.CreateElement("Overlays");
			xml.AppendChild(xmlElement);
			for (int i = 0; i < overlays.Count; i++)
			{
				InstrumentOverlay overlay = overlays[i];
				XmlElement xmlElement2 = XmlHelper.Document.CreateElement("overlay");
				xmlElement2.Attributes.Append(XmlHelper.Document.CreateAttribute("instrument"));
				xmlElement2.Attributes["instrument"].Value = ((overlay.ChartInstrument != null) ? ValueFormatter.Serialize(overlay.ChartInstrument) : overlay.Instrument.Serialize());
				xmlElement2.Attributes.Append(XmlHelper.Document.CreateAttribute("HistoryType"));
				xmlElement2.Attributes["HistoryType"].Value = overlay.HistoryType.ToString();
				xmlElement2.Attributes.Append(XmlHelper.Document.CreateAttribute("Style"));
				xmlElement2.Attributes["Style"].Value = ((int)overlay.DrawingType).ToString();
				xmlElement2.Attributes.Append(XmlHelper.Document.CreateAttribute("ShowOnChart"));
				xmlElement2.Attributes["ShowOnChart"].Value = overlay.Renderer.Visible.ToString();
				xmlElement2.Attributes.Append(XmlHelper.Document.CreateAttribute("ShowMarker"));
				xmlElement2.Attributes["ShowMarker"].Value = overlay.ShowMarker.ToString();
				xmlElement2.Attributes.Append(XmlHelper.Document.CreateAttribute("SeparateScale"));
				// "SeparateScale" stores IsActive, which LoadOverlays restores to IsActive.
				xmlElement2.Attributes["SeparateScale"].Value = overlay.IsActive.ToString();
				xmlElement2.Attributes.Append(XmlHelper.Document.CreateAttribute("MarkerColor"));
				xmlElement2.Attributes["MarkerColor"].Value = overlay.LineColor.ToArgb().ToString();
				foreach (DynProperty property in overlay.Renderer.Properties)
				{
					xmlElement2.AppendChild(property.ToXml());
				}
				xmlElement.AppendChild(xmlElement2);
			}
		}
		/// <summary>
		/// Reads only the first "Overlays" element and replaces all current overlays with its
		/// overlay children. Missing optional attributes default to true, or to the theme's solid
		/// price color for the marker. A parse failure ends the load silently.
		/// </summary>
		public void LoadOverlays(XmlElement xml)
		{
			XmlNodeList elementsByTagName = xml.GetElementsByTagName("Overlays");
			try
			{
				// With no Overlays element the current overlays stay.
				if (elementsByTagName == null || elementsByTagName.Count <= 0)
				{
					return;
				}
				// Existing overlays are removed only once the element is known to exist.
				RemoveAllOverlays();
				for (int i = 0; i < elementsByTagName[0].ChildNodes.Count; i++)
				{
					XmlNode xmlNode = elementsByTagName[0].ChildNodes[i];
					if (xmlNode.Name != "overlay")
					{
						continue;
					}
					InstrumentDescription instrDescr = ValueFormatter.Parse(xmlNode.Attributes["instrument"].Value);
					// The "HistoryType" attribute is passed to AddOverlay as the history type,
					// even though the local is named style.
					int style = int.Parse(xmlNode.Attributes["HistoryType"].Value);
					AdvancedChartDrawingType style2 = (AdvancedChartDrawingType)int.Parse(xmlNode.Attributes["Style"].Value);
					// Optional attributes allow older files that lack them.
					bool doShow = (xmlNode.Attributes["ShowOnChart"] == null) ? true : bool.Parse(xmlNode.Attributes["ShowOnChart"].Value);
					bool marker = (xmlNode.Attributes["ShowMarker"] == null) ? true : bool.Parse(xmlNode.Attributes["ShowMarker"].Value);
					bool separateScale = (xmlNode.Attributes["SeparateScale"] == null) ? true : bool.Parse(xmlNode.Attributes["SeparateScale"].Value);
					Color color = (xmlNode.Attributes["MarkerColor"] == null) ? ThemeProvider.ThemeManager().Theme.Chart_SolidPriceColor : Color.FromArgb(int.Parse(xmlNode.Attributes["MarkerColor"].Value));
					InstrumentOverlay overlay = AddOverlay(instrDescr, callUpdateOverlays: false, style2, style);
					if (overlay != null)
					{
						overlay.Renderer.Visible = doShow;
						overlay.ShowMarker = marker;
						overlay.IsActive = separateScale;
						overlay.LineColor = color;
					}
					if (xmlNode.ChildNodes == null || xmlNode.ChildNodes.Count <= 0)
					{
						continue;
					}
					ArrayList arrayList = new ArrayList();
					foreach (XmlNode childNode in xmlNode.ChildNodes)
					{
						arrayList.Add(new DynProperty(childNode));
					}
					overlay.Renderer.callBack(arrayList);
				}
			}
			catch
			{
			}
		}
		/// <summary>
		/// Appends each DynProperty entry as an XML child; other entries and any entry that fails
		/// to serialize are skipped. The same element is returned for chaining.
		/// </summary>
		internal static XmlElement AppendProperties(XmlElement xml, ArrayList list)
		{
			for (int i = 0; i < list.Count; i++)
			{
				try
				{
					if (list[i] is DynProperty dynProperty)
					{
						xml.AppendChild(dynProperty.ToXml());
					}
				}
				catch
				{
				}
			}
			return xml;
		}
		public void ResetVwap()
		{
			vwapRenderer?.RefreshTimeZone();
		}
		/// <summary>
		/// Attaches the indicator in the table to the current cashItem and refreshes the instance
		/// returned; the chart redraws either way. It runs inline or on ThreadRunner, as
		/// AddIndicator decides.
		/// </summary>
		private void AttachIndicatorWorker(object par)
		{
			try
			{
				if (!(par is Hashtable hashtable))
				{
					return;
				}
				// Without a loaded series nothing is attached, but the chart still redraws.
				if (cashItem != null)
				{
					IIndicator indicator = cashItem.AttachIndicator((IIndicator)hashtable["ScriptIndicator"]);
					if (indicator != null)
					{
						indicator.Refresh(false);
					}
				}
				Redraw();
			}
			catch
			{
			}
		}

		public event Action<IndicatorPlot2> IndicatorAdded;

		public event Action<IndicatorPlot2> IndicatorRemoved;

		/// <summary>
		/// Binds the indicator to the current instrument and time frame, wraps it in a plot and
		/// optionally runs its setup. It then attaches the indicator to the series (inline,
		/// synchronously or on a thread by context) and adds the plot to the main window. Returns
		/// false when the validator or the setup rejects it.
		/// </summary>
		public bool AddIndicator(IndicatorSeries indicator, bool setupProperties = true, bool visible = true, bool isAddSync = false)
		{
			// A null or disallowed indicator is rejected before any state changes.
			if (indicator == null || !ChartUtils.IndicatorValidator.IsAllowed(indicator))
			{
				return false;
			}
			// The instrument is resolved through the service locator; a null current instrument
			// passes null.
			indicator.InstrumentDescription = serviceLocator.ResolveInstrument(CurrentInstrument?.InstrumentDescription);
			indicator.TimeFrameInfo = CurrentTimeFrame;
			indicator.MainChart = this;
			IndicatorPlot2 plot = new IndicatorPlot2(indicator, this);
			// When setupProperties is false the indicator is accepted without the setup step.
			bool accepted = setupProperties ? plot.SetupProperties(panelContext, this) : true;
			plot.Visible = visible;
			UpdateIndicatorWindows();
			// A rejected setup returns before the plot is added to any window.
			if (!accepted)
			{
				return false;
			}
			Hashtable hashtable = new Hashtable();
			hashtable["ScriptIndicator"] = indicator;
			hashtable["Offline"] = false;
			// Inline indicators are attached on the calling thread. Context None never attaches.
			// Other contexts attach on a thread unless isAddSync is set.
			if (indicator.UsingContext == IndicatorContext.Inline)
			{
				AttachIndicatorWorker(hashtable);
			}
			else if (indicator.UsingContext != IndicatorContext.None)
			{
				if (isAddSync)
				{
					AttachIndicatorWorker(hashtable);
				}
				else
				{
                    ThreadRunner.Start(AttachIndicatorWorker, hashtable);
				}
			}
			// The plot starts in the main window's host; UpdateIndicatorWindows moves it to its
			// WindowIndex.
			plot.Series = mainRenderer.Series;
			mainWindow.ChildHost.Renderers.Add(plot);
			UpdateIndicatorWindows();
			if (IndicatorAdded != null)
			{
				IndicatorAdded(plot);
			}
			return true;
		}
		/// <summary>
		/// Adds a CustomIndicator plot; requires loaded data.
		/// </summary>
		public void AddIndicator(CustomIndicator indicator)
		{
			if (DataSeries == null || indicator == null)
			{
				return;
			}
			indicator.TimeFrameInfo = CurrentTimeFrame;
			IndicatorPlot plot = new IndicatorPlot(indicator, this);
			DepthSeries source = DataSeries.Source;
			// In synchronized mode the indicator goes to the series' own indicator host; otherwise
			// it goes through the manager, flagged when the series uses the default host.
			if (indicator.UsingContext != IndicatorContext.None)
			{
				if (isSynchronized)
				{
					if (source != null)
					{
						source.IndicatorHost.AddIndicator((IIndicator)indicator, false, false);
					}
				}
				else
				{
					bool method_update = source != null && source.IndicatorHost == ServiceLocator.Instance().Manager.DefaultIndicatorHost();
					manager.AddIndicator((IIndicator)indicator, method_update, false);
				}
			}
			plot.Series = mainRenderer.Series;
			mainWindow.ChildHost.Renderers.Add(plot);
			UpdateIndicatorWindows();
			painter.NeedsRedraw = true;
		}
		/// <summary>
		/// Marks script indicators as Removed, takes the renderer out of its window, raises
		/// IndicatorRemoved (only for a disposing IndicatorPlot2) and disposes the renderer. The
		/// indicator is then detached from cashItem, synchronously or on a thread.
		/// </summary>
		public void RemoveIndicatorRenderer(ChildRenderer indicatorRenderer, bool callCorrectIndicatorWindows = true, bool dispose = true, bool isRemoveSync = false)
		{
			if (indicatorRenderer != null)
			{
				IIndicator indicator = indicatorRenderer.Indicator;
				// The state is set before the renderer goes away.
				if (indicator is IndicatorSeries series && indicator.UsingContext != IndicatorContext.None)
				{
					series.SetState(IndicatorState.Removed);
				}
				// A WindowIndex beyond the current windows skips removal from a host but still
				// disposes the renderer.
				if (indicatorRenderer.WindowIndex < layout.Windows.Count)
				{
					layout.Windows[indicatorRenderer.WindowIndex].ChildHost.Renderers.Remove(indicatorRenderer);
				}
				// IndicatorRemoved fires only when dispose is true.
				if (IndicatorRemoved != null && dispose && indicatorRenderer is IndicatorPlot2 plot)
				{
					IndicatorRemoved(plot);
				}
				indicatorRenderer.Dispose();
				if (callCorrectIndicatorWindows)
				{
					UpdateIndicatorWindows();
				}
				// The detach runs off the UI thread unless isRemoveSync is set; Dispose uses the
				// threaded path.
				if (indicator.UsingContext != IndicatorContext.None)
				{
					Hashtable hashtable = new Hashtable();
					hashtable["ScriptIndicator"] = indicator;
					hashtable["dispose"] = dispose;
					if (isRemoveSync)
					{
						DetachIndicatorWorker(hashtable);
					}
					else
					{
                        ThreadRunner.Start(DetachIndicatorWorker, hashtable);
					}
				}
			}
		}
		/// <summary>
		/// Detaches the indicator from the current cashItem, passing the dispose flag on; the chart
		/// redraws even without a series.
		/// </summary>
		private void DetachIndicatorWorker(object par)
		{
			try
			{
				if (!(par is Hashtable hashtable))
				{
					return;
				}
				if (cashItem != null)
				{
					cashItem.DetachIndicator((IIndicator)hashtable["ScriptIndicator"], (bool)hashtable["dispose"]);
				}
				Redraw();
			}
			catch
			{
			}
		}
		/// <summary>
		/// IndicatorRenderers returns a new list, so removing renderers from the hosts does not
		/// disturb the loop. Windows are recomputed once at the end rather than for each renderer.
		/// </summary>
		public void RemoveAllIndicators(bool dispose = true, bool isRemoveSync = false)
		{
			// Null only after Dispose has cleared layout.
			List<ChildRenderer> list = IndicatorRenderers;
			if (list != null)
			{
				for (int i = 0; i < list.Count; i++)
				{
					RemoveIndicatorRenderer(list[i], callCorrectIndicatorWindows: false, dispose, isRemoveSync);
				}
				UpdateIndicatorWindows();
				Redraw();
			}
		}
		/// <summary>
		/// A new list each call, concatenating every window's child renderers in window order.
		/// </summary>
		public List<ChildRenderer> IndicatorRenderers
		{
			get
			{
				if (layout == null)
				{
					return null;
				}
				List<ChildRenderer> list = new List<ChildRenderer>();
				for (int i = 0; i < layout.Windows.Count; i++)
				{
					list.AddRange(layout.Windows[i].ChildHost.Renderers);
				}
				return list;
			}
		}
		private void ReplaceIndicatorsWorker(object obj)
		{
			ManualResetEvent manualResetEvent = null;
			CountdownEvent countdownEvent = null;
			try
			{
				object[] array = obj as object[];
				List<ChildRenderer> list = array[0] as List<ChildRenderer>;
				manualResetEvent = array[1] as ManualResetEvent;
				countdownEvent = array[2] as CountdownEvent;
				if (list == null)
				{
					return;
				}
				for (int i = 0; i < list.Count; i++)
				{
					try
					{
						IIndicator indicator = list[i].Indicator;
						if (indicator is IndicatorSeries series)
						{
							series.SetState(IndicatorState.Reloading);
						}
						ReplaceIndicatorInManager(indicator);
						list[i].NeedsReload = false;
					}
					catch
					{
					}
				}
			}
			catch
			{
			}
			finally
			{
				if (countdownEvent != null)
				{
					countdownEvent.Signal();
				}
				if (manualResetEvent != null)
				{
					manualResetEvent.Set();
				}
				Redraw();
			}
		}
		/// <summary>
		/// Aborts any running indicator reload thread and starts a new ReloadIndicatorsWorker with
		/// a four-element array.
		/// </summary>
		private void ReloadIndicators(ManualResetEvent indicatorFinishedEvent, bool forceReload, CancellationToken token, CountdownEvent totalLoadingData)
		{
			if (indicatorThread != null)
			{
				try
				{
					indicatorThread.Abort();
					indicatorThread = null;
				}
				catch
				{
				}
			}
			// The array order must match the unpacking in ReloadIndicatorsWorker: force flag, wait
			// event, token, countdown.
			indicatorThread = ThreadRunner.Start(ReloadIndicatorsWorker, new object[4]
			{
				forceReload,
				indicatorFinishedEvent,
				token,
				totalLoadingData
			});
		}
		/// <summary>
		/// Public form with no wait event, no cancellation and no countdown.
		/// </summary>
		public void ReloadIndicators()
		{
			ReloadIndicators(null, forceReload: false, CancellationToken.None, null);
		}
		/// <summary>
		/// Optionally waits for an event. It then reloads the volume when a history-based feature
		/// is on, rebinds bar statistics, queues the visible volume profiles and refreshes series
		/// overlay tools.
		/// </summary>
		private void ReloadIndicatorsWorker(object obj)
		{
			bool forceReload = false;
			ManualResetEvent manualResetEvent = null;
			CancellationToken token = CancellationToken.None;
			CountdownEvent countdownEvent = null;
			try
			{
				forceReload = (bool)((object[])obj)[0];
				manualResetEvent = (ManualResetEvent)((object[])obj)[1];
				token = (CancellationToken)((object[])obj)[2];
				countdownEvent = (CountdownEvent)((object[])obj)[3];
				// A null event means there is no wait.
				if (manualResetEvent != null)
				{
					manualResetEvent.WaitOne();
				}
				// Volume data reloads only when IsHistoryUpdatable reports a feature that needs
				// it.
				if (DataSeries != null && IsHistoryUpdatable)
				{
					DataSeries.ReloadVolume(forceReload);
				}
				BarStatisticsRenderer statistics = mainWindow?.FirstRenderer<BarStatisticsRenderer>();
				if (statistics != null)
				{
					statistics.CashItemSeries = DataSeries;
					statistics.CancelToken = token;
				}
				if (leftVolumeProfile != null && leftVolumeProfile.Visible && VolumeProfileVisible)
				{
					leftVolumeProfile.QueueDataLoad();
				}
				if (rightVolumeProfile != null && rightVolumeProfile.Visible && VolumeProfileVisible)
				{
					rightVolumeProfile.QueueDataLoad();
				}
				if (fillVolumeProfile != null && fillVolumeProfile.Visible && VolumeProfileVisible)
				{
					fillVolumeProfile.QueueDataLoad();
				}
				// Series overlay drawing tools refresh their data against the newly loaded
				// history.
				if (toolManager != null)
				{
					foreach (FormatHelper tool in toolManager.Tools)
					{
						if (tool is Tools.SeriesOverlayTool)
						{
							((Tools.SeriesOverlayTool)tool).RefreshSeries();
						}
					}
				}
			}
			catch
			{
			}
			finally
			{
				// The signal is always sent, so LoadHistoryWorker's countdown completes even when
				// this worker fails. Clearing indicatorThread removes the loading box.
				if (countdownEvent != null)
				{
					countdownEvent.Signal();
				}
				indicatorThread = null;
			}
		}
		private IIndicator ReplaceIndicatorInManager(IIndicator scriptInd)
		{
			DepthSeries source = ((CashSeries)mainRenderer.Series).Source;
			bool isThisInd = source != null && source.IndicatorHost == services.Manager.DefaultIndicatorHost();
			return manager.ReplaceIndicator(scriptInd, CurrentInstrument?.InstrumentDescription, CurrentTimeFrame, isThisInd, false);
		}
		/// <summary>
		/// For each renderer whose indicator uses a context, creates a fresh instance with copied
		/// settings. The new instance is bound to the new series' instrument and to a copy of the
		/// request selection, attached to the series and swapped into the renderer. The old
		/// instance is detached and disposed, and the new one refreshed.
		/// </summary>
		private void ReplaceIndicatorsForCashItem(DepthSeries newCashItem, HistoryParams historyParams)
		{
			foreach (ChildRenderer renderer in IndicatorRenderers)
			{
				IIndicator indicator = renderer.Indicator;
				// Renderers without an indicator, or with context None, keep their indicator as it
				// is.
				if (indicator == null || indicator.UsingContext == IndicatorContext.None)
				{
					continue;
				}
				IIndicator newIndicator = null;
				// Custom indicators are rebuilt from name and parameters, then get parameters,
				// input settings and properties copied.
				if (indicator is CustomIndicator custom)
				{
					newIndicator = CustomIndicator.Create(custom.Name, (object[])custom.Parameters);
					((CustomIndicator)newIndicator).Parameters = custom.Parameters;
					((CustomIndicator)newIndicator).InputSettings = custom.InputSettings;
					((CustomIndicator)newIndicator).callBack(custom.Properties);
				}
				else if (indicator is IndicatorSeries series)
				{
					// Script indicators get a fresh module instance by module name, with the old
					// properties applied; an unknown module leaves the renderer unchanged.
					newIndicator = ServiceLocator.Instance().Manager.GetIndicatorModule(((Processing.IndicatorProcessor)series).GetModuleName()) as IndicatorSeries;
					if (newIndicator != null)
					{
						((IndicatorSeries)newIndicator).callBack(series.Properties);
						((IndicatorSeries)newIndicator).MethodName = "newIndicator";
					}
				}
				if (newIndicator == null)
				{
					continue;
				}
				// newCashItem must be non-null here; a null item throws, and LoadHistoryWorker's
				// catch ends the load.
				newIndicator.InstrumentDescription = newCashItem.GetInstrument();
				newIndicator.TimeFrameInfo = historyParams.GetSelection().Copy();
				newIndicator.MainChart = this;
				// The new instance is attached before the old one is detached, so the renderer
				// never holds an unattached indicator.
				newCashItem.AttachIndicator(newIndicator);
				renderer.ReplaceIndicator(newIndicator);
				// The old indicator is detached with dispose true.
				if (indicator.Parent != null)
				{
					indicator.Parent.DetachIndicator(indicator, true);
				}
				newIndicator.Refresh(false);
				// Any plate for this renderer in any window is pointed at the new indicator so its
				// values update.
				for (int i = 0; i < layout.Windows.Count; i++)
				{
					PlatesRenderer plates = layout.Windows[i].FirstDataRenderer<PlatesRenderer>();
					if (plates == null)
					{
						continue;
					}
					PlateBase plate = plates.GetIndicatorPlate(renderer, false);
					if (plate is LinePlate)
					{
						((LinePlate)plate).Indicator = (IndicatorSeries)newIndicator;
					}
					else if (plate is IndicatorPlate)
					{
						((IndicatorPlate)(object)plate).Indicator = (CustomIndicator)newIndicator;
					}
				}
			}
		}
		/// <summary>
		/// First moves every renderer whose WindowIndex differs from its host window to the right
		/// window, adding windows as needed. Then it removes sub-windows whose first renderer is
		/// missing or has no indicator, and renumbers WindowIndex to the final positions.
		/// </summary>
		public void UpdateIndicatorWindows()
		{
			int count = layout.Windows.Count;
			for (int i = 0; i < count; i++)
			{
				for (int j = 0; j < layout.Windows[i].ChildHost.Renderers.Count; j++)
				{
					ChildRenderer renderer = layout.Windows[i].ChildHost.Renderers[j];
					// Renderers already in the right window are skipped.
					if (renderer == null || renderer.WindowIndex == i)
					{
						continue;
					}
					layout.Windows[i].ChildHost.Renderers.Remove(renderer);
					// Stepping j back compensates for the removal so the next renderer is not
					// skipped.
					j--;
					// A WindowIndex of 3 with two windows adds windows until index 3 exists.
					while (renderer.WindowIndex >= layout.Windows.Count)
					{
						AddWindow();
					}
					layout.Windows[renderer.WindowIndex].ChildHost.Renderers.Add(renderer);
				}
			}
			// The count is read again because the first pass may have added windows.
			count = layout.Windows.Count;
			List<ChartWindow2> list = new List<ChartWindow2>();
			for (int k = 1; k < count; k++)
			{
				ChildRenderer first = layout.Windows[k].ChildHost.Renderers.FirstOrDefault();
				if (first == null || first.Indicator == null)
				{
					list.Add(layout.Windows[k]);
				}
			}
			for (int l = 0; l < list.Count; l++)
			{
				RemoveWindow(list[l]);
			}
			// Example: windows main, A (empty) and B (plot index 2) lose A, and B's plot becomes
			// index 1.
			for (int m = 1; m < layout.Windows.Count; m++)
			{
				for (int n = 0; n < layout.Windows[m].ChildHost.Renderers.Count; n++)
				{
					layout.Windows[m].ChildHost.Renderers[n].WindowIndex = m;
				}
			}
			UpdateWindowContent();
			Redraw();
		}
		/// <summary>
		/// Marks each sub-window as having content when it holds an indicator with visible data,
		/// then rebuilds plates and the layout.
		/// </summary>
		private void UpdateWindowContent()
		{
			try
			{
				for (int i = 1; i < layout.Windows.Count; i++)
				{
					List<ChildRenderer> renderers = layout.Windows[i].ChildHost.Renderers;
					bool hasContent = false;
					for (int j = 0; j < renderers.Count; j++)
					{
						// Renderers other than IndicatorPlot2 count as content whenever they have
						// an indicator.
						if (renderers[j].Indicator != null && (!(renderers[j] is IndicatorPlot2 plot) || plot.HasVisibleData))
						{
							hasContent = true;
							break;
						}
					}
					layout.Windows[i].HasContent = hasContent;
				}
			}
			catch (Exception ex)
			{
				Utils.Log(ex);
			}
			// Plates and layout are refreshed even when the content scan throws.
			UpdatePlates();
			LayoutWindowsContainers();
		}
		/// <summary>
		/// Gives each window a PlatesRenderer on demand. The main window gets one plate per overlay
		/// plus a VWAP plate when VWAP is visible. Each window gets plates for indicators with
		/// visible data. IndicatorsOverlaysChanged is raised at the end.
		/// </summary>
		private void UpdatePlates()
		{
			int count = layout.Windows.Count;
			int j;
			for (int i = 0; i < count; i++)
			{
				PlatesRenderer plates = layout.Windows[i].FirstDataRenderer<PlatesRenderer>();
				// Overlay and VWAP plates belong only to window 0.
				if (i == 0)
				{
					List<OverlayPlate> list = new List<OverlayPlate>();
					if (overlays.Count > 0)
					{
						if (plates == null)
						{
							plates = new PlatesRenderer(this);
							layout.Windows[i].OverlayElements.Add(plates);
						}
						for (j = 0; j < overlays.Count; j++)
						{
							OverlayPlate item = plates.GetOverlayPlate(overlays[j], true);
							list.Add(item);
						}
					}
					if (plates != null)
					{
						plates.SetOverlayPlates(list);
					}
					VwapPlate vwapPlate = null;
					if (vwapRenderer.Visible)
					{
						if (plates == null)
						{
							plates = new PlatesRenderer(this);
							layout.Windows[i].OverlayElements.Add(plates);
						}
						vwapPlate = plates.GetVwapPlate(vwapRenderer);
					}
					if (plates != null)
					{
						plates.SetVwapPlate(vwapPlate);
					}
				}
				// Any window with at least one child renderer gets a PlatesRenderer, even if no
				// plate qualifies.
				List<PlateBase> list2 = new List<PlateBase>();
				for (j = 0; j < layout.Windows[i].ChildHost.Renderers.Count; j++)
				{
					try
					{
						if (plates == null)
						{
							plates = new PlatesRenderer(this);
							layout.Windows[i].OverlayElements.Add(plates);
						}
						// Same eligibility rule as UpdateWindowContent: an indicator and, for
						// IndicatorPlot2, visible data.
						if (layout.Windows[i].ChildHost.Renderers[j].Indicator != null && (!(layout.Windows[i].ChildHost.Renderers[j] is IndicatorPlot2) || ((IndicatorPlot2)layout.Windows[i].ChildHost.Renderers[j]).HasVisibleData))
						{
							PlateBase item2 = plates.GetIndicatorPlate(layout.Windows[i].ChildHost.Renderers[j], true);
							list2.Add(item2);
						}
					}
					catch
					{
					}
				}
				if (plates != null)
				{
					plates.SetIndicatorPlates(list2);
					plates.WindowIndex = i;
				}
			}
			// Raised after every window's plates are set.
			if (IndicatorsOverlaysChanged != null)
			{
				IndicatorsOverlaysChanged();
			}
		}
		/// <summary>
		/// Matches renderers by their indicator reference and returns the first match across
		/// windows in order.
		/// </summary>
		private IndicatorPlot2 FindIndicatorRenderer(Processing.IndicatorProcessor processor)
		{
			for (int i = 0; i < layout.Windows.Count; i++)
			{
				List<ChildRenderer> renderers = layout.Windows[i].ChildHost.Renderers;
				for (int j = 0; j < renderers.Count; j++)
				{
					if (renderers[j].Indicator == processor)
					{
						return (IndicatorPlot2)renderers[j];
					}
				}
			}
			return null;
		}
		/// <summary>
		/// Gathers every window's tools from every container into a new list.
		/// </summary>
		public List<FormatHelper> DrawingToolsAll
		{
			get
			{
				List<FormatHelper> list = new List<FormatHelper>();
				if (containers != null)
				{
					foreach (WindowsContainer container in containers)
					{
						if (container.Windows != null)
						{
							foreach (ChartWindow2 window in container.Windows)
							{
								if (window.DrawingTools != null)
								{
									list.AddRange(window.DrawingTools.GetAllTools());
								}
							}
						}
					}
				}
				return list;
			}
		}
		/// <summary>
		/// Same walk as DrawingToolsAll but collects only detached tools.
		/// </summary>
		public List<FormatHelper> DrawingToolsDetached
		{
			get
			{
				List<FormatHelper> list = new List<FormatHelper>();
				if (containers != null)
				{
					foreach (WindowsContainer container in containers)
					{
						if (container.Windows != null)
						{
							foreach (ChartWindow2 window in container.Windows)
							{
								if (window.DrawingTools != null)
								{
									list.AddRange(window.DrawingTools.GetDetachedTools());
								}
							}
						}
					}
				}
				return list;
			}
		}
		/// <summary>
		/// Only the selected drawings in each window are deleted; the Delete key calls this.
		/// </summary>
		public void DeleteDrawings()
		{
			if (containers != null)
			{
				foreach (WindowsContainer container in containers)
				{
					if (container.Windows != null)
					{
						foreach (ChartWindow2 window in container.Windows)
						{
							if (window.DrawingTools != null)
							{
								window.DrawingTools.DeleteSelected();
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// Factory passed to DrawingToolController. Each tool is stamped with the current
		/// instrument, this chart's id and the synchronization mode.
		/// </summary>
		private App.Charts.Drawings.ChartDrawingTool CreateDrawingTool(DataCacheToolToolType toolType)
		{
			App.Charts.Drawings.ChartDrawingTool result = App.Charts.Drawings.ChartDrawingTool.Create(toolType);
			result.Symbol = CurrentInstrument?.InstrumentDescription;
			result.ChartId = ChartID;
			result.IsSynchronized = (drawingSyncMode == App.Charts.Drawings.DrawingSyncMode.Synchronized);
			return result;
		}
		/// <summary>
		/// Reacts to the global drawing tools cache and redraws only when the changed tool's symbol
		/// equals the current instrument.
		/// </summary>
		private void OnDrawingToolChanged(App.Charts.Drawings.ChartDrawingTool tool)
		{
			if (tool != null && CurrentInstrument != null)
			{
				InstrumentDescription instrumentDescription = CurrentInstrument.InstrumentDescription;
				InstrumentDescription symbol = tool.Symbol;
				if (instrumentDescription == symbol)
				{
					painter.NeedsRedraw = true;
				}
			}
		}
		/// <summary>
		/// Tool list changes update the action processor's menu state.
		/// </summary>
		private void OnDrawingToolsChanged(List<FormatHelper> obj)
		{
			actionProcessor.UpdateState();
		}
		/// <summary>
		/// True with no data. Otherwise it requires the default 10 % right offset and the last
		/// visible bar exactly at Count - 1 plus that offset.
		/// </summary>
		public bool IsScrolledToEnd
		{
			get
			{
				if (DataSeries == null)
				{
					return true;
				}
				return mainWindow.LastVisibleBar == DataSeries.Count - 1 + PercentToBars(10.0) && RightOffsetPercent == 10.0;
			}
		}
		/// <summary>
		/// Restores the 10 % offset, which recomputes barsToRight, then scrolls to the last bar
		/// plus that offset.
		/// </summary>
		public void ResetScroll()
		{
			if (DataSeries != null)
			{
				RightOffsetPercent = 10.0;
				CheckAndSeti1(DataSeries.Count - 1 + barsToRight, allowChangeBarsToRight: false);
				Redraw();
			}
		}
		/// <summary>
		/// Clamps a requested last visible bar and applies it. It may ask the extender for older
		/// bars, may grow the right offset, and records a user offset for the main window.
		/// ChartScrolling is raised when the position changes, and the return value says whether it
		/// changed.
		/// </summary>
		public bool CheckAndSeti1(double newI1, bool allowChangeBarsToRight = false, ChartWindow2 window = null, PriceSeries series = null, bool allowAddNewBars = false)
		{
			ChartWindow2 targetWindow = window ?? mainWindow;
			PriceSeries targetSeries = series ?? mainRenderer.Series;
			if (targetSeries == null)
			{
				return false;
			}
			// When panning near the start of the data with allowAddNewBars, the extender is asked
			// for more history.
			if (allowAddNewBars && newI1 < (int)targetWindow.BarWidth && historyExtender != null)
			{
				historyExtender.RequestBars(newI1);
			}
			// The upper bound uses barsToRight as it was on entry.
			int num = targetSeries.Count - 1 + barsToRight;
			// With allowChangeBarsToRight, scrolling past the end widens the right offset instead,
			// up to 90 % of the visible bars. Example: 500 bars, 100 visible, a request of 540
			// gives 40 %; a request of 600 (100 %) is capped at 90 % and pulled back to the old
			// bound.
			if (newI1 > (double)num && allowChangeBarsToRight)
			{
				double num2 = (newI1 - (double)(targetSeries.Count - 1)) / targetWindow.BarWidth * 100.0;
				// The 90 % cap always leaves at least some data bars on screen.
				int num3 = 90;
				if (num2 > (double)num3)
				{
					RightOffsetPercent = num3;
					newI1 = num;
				}
				else
				{
					RightOffsetPercent = num2;
				}
			}
			else if (newI1 > (double)num)
			{
				newI1 = num;
			}
			// The lower bound keeps a full screen of bars, but only when the series is longer than
			// one screen.
			if (newI1 < targetWindow.BarWidth - 1.0 && (double)num > targetWindow.BarWidth)
			{
				newI1 = (int)targetWindow.BarWidth - 1;
			}
			// With fewer bars than fit, the view is pinned to the upper bound.
			if ((double)num < targetWindow.BarWidth)
			{
				newI1 = num;
			}
			// Only the main window records a scroll offset; ClampScrollPosition then keeps it
			// while HasUserOffset is true.
			if (window == null)
			{
				double num4 = (newI1 - (double)(targetSeries.Count - 1)) / targetWindow.BarWidth * 100.0;
				if (num4 > 0.0)
				{
					ScrollOffsetPercent = num4;
				}
				targetWindow.HasUserOffset = num4 > 0.0;
			}
			else
			{
				targetWindow.HasUserOffset = false;
			}
			// ScrolledToEnd is set when the request reaches the upper bound, so
			// ClampScrollPosition keeps the view pinned as bars arrive.
			if (targetWindow.LastVisibleBar != newI1)
			{
				if (ChartScrolling != null)
				{
					ChartScrolling(this, EventArgs.Empty);
				}
				targetWindow.ScrolledToEnd = (newI1 >= (double)num);
				targetWindow.LastVisibleBar = (int)newI1;
				return true;
			}
			return false;
		}
		/// <summary>
		/// Zooms horizontally so the rectangle's bar span fills the content width and scrolls its
		/// right edge to the last visible position. The window where the drag started is set to the
		/// rectangle's price range, and other manually scaled windows return to autoscale.
		/// </summary>
		public void ZoomToRectangle(Rectangle r, Point startPoint)
		{
			// A rectangle narrower than one bar is ignored.
			if (!((double)r.Width < mainWindow.BarSpacing))
			{
				double x = mainWindow.Coordinates.XToTime(r.Right);
				// The bar just left of the rectangle's right edge becomes the new last visible
				// bar.
				double num = (double)DataSeries.TimeToBarIndex((decimal)x, null) - 1.0;
				// Example: 200 px at 8 px per bar covers 25 bars; 800 px of content / 25 gives a
				// zoom step of 32.
				double num2 = (double)r.Width / mainWindow.BarSpacing;
				double num3 = mainWindow.ContentRectangle.Width / num2;
				mainWindow.SetZoomStep((int)Math.Round(num3));
				CheckAndSeti1((int)Math.Round(num));
				ChartWindow2 window = GetWindowAt(startPoint);
				// With no window at the start point only the horizontal zoom applies.
				if (window != null)
				{
					for (int i = 0; i < layout.Windows.Count; i++)
					{
						ChartWindow2 other = layout.Windows[i];
						if (other == window)
						{
							window.AutoScale = false;
							window.MaxPrice = window.Coordinates.YToPrice(r.Top);
							window.MinPrice = window.Coordinates.YToPrice(r.Bottom);
						}
						else if (!other.AutoScale)
						{
							other.RequestAutoScale();
						}
					}
				}
				Redraw();
			}
		}
		/// <summary>
		/// Escape cancels the current action, Delete removes selected drawings and Ctrl+A selects
		/// all; the base handler still runs for every key.
		/// </summary>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			switch (e.KeyCode)
			{
				case Keys.Escape:
					CancelAction(CancelActionContext.Keyboard);
					e.Handled = true;
					e.SuppressKeyPress = true;
					break;
				case Keys.Delete:
					DeleteDrawings();
					Redraw();
					e.Handled = true;
					e.SuppressKeyPress = true;
					break;
				case Keys.A:
					if (e.Modifiers == Keys.Control)
					{
						SelectAllDrawings();
						Redraw();
						e.Handled = true;
						e.SuppressKeyPress = true;
					}
					break;
			}
			base.OnKeyDown(e);
		}
		/// <summary>
		/// Selects the drawings of every window in every container.
		/// </summary>
		private void SelectAllDrawings()
		{
			foreach (WindowsContainer container in containers)
			{
				foreach (ChartWindow2 window in container.Windows)
				{
					window.DrawingTools?.SelectAll();
				}
			}
		}
		/// <summary>
		/// Holding Ctrl enables click-to-trade and suspends the ruler. Any other key while the
		/// ruler is suspended turns both off. The cursor refreshes from the last mouse event.
		/// </summary>
		public void ProcessKeyState(Keys KeysPressed, bool keyDown)
		{
			if (KeysPressed == Keys.Control || KeysPressed != Keys.Control && ruler.IsRulerSuspended)
			{
				keyDown = ((KeysPressed != Keys.Control) ? false : keyDown);
				visualTrading.ClickToTradeEnabled = keyDown;
				ruler.IsRulerSuspended = keyDown;
				if (lastMouseEvent != null)
				{
					UpdateCursor(lastMouseEvent);
				}
				painter.NeedsRedraw = true;
			}
		}
		/// <summary>
		/// Accepts a copy drop when the data holds an instrument source that has an instrument, or
		/// any string; otherwise the drop is refused.
		/// </summary>
		private void OnDragEnterHandler(object sender, DragEventArgs e)
		{
			object[] array = null;
			if (e.Data.GetDataPresent(typeof(object[])))
			{
				array = (object[])e.Data.GetData(typeof(object[]));
			}
			else if (e.Data.GetDataPresent(typeof(string)))
			{
				array = new object[1] { e.Data.GetData(typeof(string)) };
			}
			if (array != null)
			{
				object[] array2 = array;
				for (int i = 0; i < array2.Length; i++)
				{
					// One acceptable item is enough.
					if (array2[i] is IInstrumentSource source && source.GetCurrentInstrument() != null || array2[i] is string)
					{
						e.Effect = DragDropEffects.Copy;
						return;
					}
				}
			}
			e.Effect = DragDropEffects.None;
		}
		/// <summary>
		/// Clears the drag label and hands the dropped data to the panel's drop screen; string data
		/// takes priority over an object array.
		/// </summary>
		private void OnDragDropHandler(object sender, DragEventArgs e)
		{
			dragOverText = null;
			// A string payload is wrapped in a one-element array so the drop screen always
			// receives an object array.
			if (e.Data.GetDataPresent(typeof(string)))
			{
				object obj = e.Data.GetData(typeof(string));
				if (obj != null)
				{
					ShowDropScreen(new object[1] { obj });
				}
			}
			else if (e.Data.GetDataPresent(typeof(object[])))
			{
				object[] array = (object[])e.Data.GetData(typeof(object[]));
				if (array != null)
				{
					ShowDropScreen(array);
				}
			}
			painter.NeedsRedraw = true;
		}
		/// <summary>
		/// The panel receives the dropped objects under the "objectArray" key.
		/// </summary>
		private void ShowDropScreen(object[] obj)
		{
			Hashtable hashtable = new Hashtable();
			hashtable["objectArray"] = obj;
			panelContext.ShowScreen(ChartScreenKind.DropInstrument, hashtable);
		}
		private void OnDragLeaveHandler(object sender, EventArgs e)
		{
			dragOverText = null;
		}
		/// <summary>
		/// Tracks the drop point and builds the "change symbol" label for the instrument being
		/// dragged, which DrawBitmap draws next to the cursor.
		/// </summary>
		protected override void OnDragOver(DragEventArgs e)
		{
			dragOverPoint = PointToClient(new Point(e.X, e.Y));
			AggregationOptions instrument = null;
			if (e.Data.GetDataPresent(typeof(object[])))
			{
				object[] array = (object[])e.Data.GetData(typeof(object[]));
				if (array != null && array.Length != 0)
				{
					if (array[0] is IInstrumentSource)
					{
						instrument = ((IInstrumentSource)array[0]).GetCurrentInstrument();
					}
					else if (array[0] is InstrumentDescription)
					{
						instrument = ((Level2Instrument)services.Manager.GetInstrumentCache()).GetInstrument((InstrumentDescription)array[0]);
					}
					painter.NeedsRedraw = true;
				}
			}
			else if (e.Data.GetDataPresent(typeof(string)))
			{
				// With a string payload the instrument is read from InstrumentDescription data the
				// same drag object may also carry; without it no label is built.
				InstrumentDescription iD = (InstrumentDescription)e.Data.GetData(typeof(InstrumentDescription));
				if (iD != null)
				{
					instrument = ((Level2Instrument)services.Manager.GetInstrumentCache()).GetInstrument(iD);
					painter.NeedsRedraw = true;
				}
			}
			if (instrument != null)
			{
				dragOverText = Localizer.Get("chart.Change symbol") + " " + instrument.DisplayName;
			}
			base.OnDragOver(e);
		}
		ChartWindow2 ChartCanvas.MainWindow => mainWindow;
		int ChartCanvas.BarsToRight => barsToRight;
		/// <summary>
		/// Setting DragMode to true is what lets ProcessMouseMove pan while a scroll bar exists.
		/// </summary>
		public void DisableWindowDrag()
		{
			layout.ScrollBar.DragMode = true;
		}
		public void EnableWindowDrag()
		{
			layout.ScrollBar.DragMode = false;
		}
		public void RequestRedraw()
		{
			painter.NeedsRedraw = true;
		}
		public bool RemoveIndicatorByProcessor(Processing.IndicatorProcessor processor, bool dispose)
		{
			IndicatorPlot2 plot = FindIndicatorRenderer(processor);
			if (plot != null)
			{
				RemoveIndicatorRenderer(plot, true, dispose, false);
				return true;
			}
			return false;
		}
		public void RequestFullRedraw()
		{
			painter.NeedsFullRedraw = true;
		}
		/// <summary>
		/// Enters synchronized mode with a series supplied from outside. The series is applied as
		/// an External IndexedSeries and the view is scrolled to the end.
		/// </summary>
		public void SetCashItemAndReload(DepthSeries cash)
		{
			isSynchronized = true;
			ApplySeriesToRenderers(cash, animation: true, null);
			ResetScroll();
		}
		/// <summary>
		/// Leaving synchronized mode reloads the chart's own history; calling it while not
		/// synchronized does nothing.
		/// </summary>
		public void ExitSynchronizedMode()
		{
			if (isSynchronized)
			{
				isSynchronized = false;
				LoadChart();
			}
		}
		/// <summary>
		/// Quotes are processed only while synchronized.
		/// </summary>
		public void ForwardQuote(QuoteMessage quote)
		{
			if (isSynchronized)
			{
				newQuote(quote);
			}
		}
		/// <summary>
		/// Reports the date range the current request would cover; DataSeries must be non-null.
		/// </summary>
		public void GetLoadedRange(out DateTime start, out DateTime end)
		{
			HistoryParams historyParams = CreateHistoryParams();
			Utils.AdjustHistoryRange(ref historyParams.FromTicks, ref historyParams.ToTicks, CurrentInstrument?.InstrumentDescription, DataSeries.Source, null, false, false);
			start = new DateTime(historyParams.FromTicks);
			end = new DateTime(historyParams.ToTicks);
		}
		/// <summary>
		/// Scrolls so the bar at the given time becomes visible. Without data, or when the bar
		/// index is 0 or less, it does nothing.
		/// </summary>
		public void ScrollToTime(DateTime time, ChartUtils.EnsureVisibleMode ensureVisibleType)
		{
			if (DataSeries == null)
			{
				return;
			}
			int num = (int)mainWindow.Coordinates.TimeToBarIndex((decimal)time.Ticks);
			if (num <= 0)
			{
				return;
			}
			// A bar already strictly inside the visible span stays put unless right alignment is
			// requested.
			if (num < mainWindow.LastVisibleBar && (double)num > (double)mainWindow.LastVisibleBar - mainWindow.BarWidth && ensureVisibleType != ChartUtils.EnsureVisibleMode.RightAligned)
			{
				return;
			}
			// Centre mode adds half the visible width. Example: 100 visible bars and target bar
			// 300 give a last visible bar of 350.
			if (ensureVisibleType == ChartUtils.EnsureVisibleMode.Center)
			{
				num = (int)((double)num + mainWindow.BarWidth / 2.0);
			}
			// Right-aligned mode adds 20 % of the width, so target bar 300 gives 320.
			if (ensureVisibleType == ChartUtils.EnsureVisibleMode.RightAligned)
			{
				num = (int)((double)num + mainWindow.BarWidth * 0.2);
			}
			int num2 = num;
			if (num2 != mainWindow.LastVisibleBar)
			{
				CheckAndSeti1(num2);
			}
		}
		ScaleTheme ChartHost.priceScaleRendererSettings => priceGrid;
		PriceScaleRendererSettings ChartHost.timeScaleRendererSettings => timeScaleSettings;
		Rectangle ChartHost.TimeScaleRect => layout.TimeScale.ScaleRectangle;
		/// <summary>
		/// Adds bar statistics to the main window's elements and side panels once; without a
		/// renderer or window it does nothing.
		/// </summary>
		private void AttachBarStatistics()
		{
			if (mainRenderer == null || mainWindow == null)
			{
				return;
			}
			if (!mainWindow.Elements.Contains(barStatistics))
			{
				mainWindow.Elements.Add(barStatistics);
			}
			if (!mainWindow.SidePanels.Contains(barStatistics))
			{
				mainWindow.SidePanels.Add(barStatistics);
			}
		}
		private void DetachBarStatistics()
		{
			if (mainRenderer != null && mainWindow != null && barStatistics != null)
			{
				mainWindow.Elements.Remove(barStatistics);
				mainWindow.SidePanels.Remove(barStatistics);
			}
		}
		/// <summary>
		/// Refreshes the plates in every window, for example after new history.
		/// </summary>
		public void RefreshIndicatorData()
		{
			if (layout == null)
			{
				return;
			}
			foreach (ChartWindow2 window in layout.Windows)
			{
				PlatesRenderer plates = window.FirstDataRenderer<PlatesRenderer>();
				if (plates != null)
				{
					plates.RefreshPlates();
				}
			}
		}

		/// <summary>
		/// True when data exists and any feature needs volume history: volume bars with tick data,
		/// visible bar statistics, delta, or clusters showing volume, delta or trades.
		/// </summary>
		public bool IsHistoryUpdatable
		{
			get
			{
				BarStatisticsRenderer statistics = mainWindow.FirstRenderer<BarStatisticsRenderer>();
				if (DataSeries != null)
				{
					if (volumeBars != null && volumeBars.Visible && chartSettings.UseTickData)
					{
						return true;
					}
					if (statistics != null && statistics.Visible)
					{
						return true;
					}
					if (chartSettings.ShowDelta)
					{
						return true;
					}
					return chartSettings.ShowClusters && (chartSettings.ClusterValue == IChartSettings.ClusterValueType.Volume || chartSettings.ClusterValue == IChartSettings.ClusterValueType.Delta || chartSettings.ClusterValue == IChartSettings.ClusterValueType.Trades);
				}
				return false;
			}
		}
		/// <summary>
		/// Maps the integer to a history mode, with Default as the fallback.
		/// </summary>
		public void SetHistoryType(int historyType)
		{
			chartProperties.HistoryMode = History.HistoryModeHelper.FromInt(History.HistoryMode.Default, historyType);
		}
		/// <summary>
		/// Frees this chart's id for reuse, then disposes the control.
		/// </summary>
		public void ReleaseChartId()
		{
			usedChartIds.Remove(ChartID);
			base.Dispose();
		}
		void Localization.ChartControl.addIndicator(IndicatorSeries newIndicator)
		{
			AddIndicator(newIndicator, setupProperties: false);
		}
		void Localization.ChartControl.addIndicator(CustomIndicator newIndicator)
		{
			AddIndicator(newIndicator);
		}
		/// <summary>
		/// The first entry of the series' bar offsets, or 0 without data or offsets.
		/// </summary>
		int Localization.ChartControl.DataExtenderAmount
		{
			get
			{
				CashSeries series = DataSeries;
				if (series == null)
				{
					return 0;
				}
				List<int> offsets = series.BarOffsets;
				if (offsets.Count <= 0)
				{
					return 0;
				}
				return offsets[0];
			}
		}
		public event PaintChartHandler OnPaintChart
		{
			add
			{
			}
			remove
			{
			}
		}
		InstrumentDescription Localization.ChartControl.Symbol => chartProperties?.ActiveChart?.InstrumentDescription;
		/// <summary>
		/// Setting the period replaces the selection with a copy carrying the new period.
		/// </summary>
		int Localization.ChartControl.Period
		{
			get
			{
				return chartProperties.CurrentSelection.GetPeriod();
			}
			set
			{
				chartProperties.CurrentSelection = chartProperties.CurrentSelection.Copy(value);
			}
		}

		Account Localization.ChartControl.getAccount()
		{
			return chartProperties.Account;
		}

		ArrayList Localization.ChartControl.Indicators
		{
			get
			{
				List<ChildRenderer> list = IndicatorRenderers;
				ArrayList arrayList = new ArrayList(list.Count);
				foreach (ChildRenderer item in list)
				{
					arrayList.Add(item.Indicator);
				}
				return arrayList;
			}
		}

		/// <summary>
		/// The script-facing window queries return neutral values (0, -1, false or empty) once the
		/// chart is disposed.
		/// </summary>
		int Localization.ChartControl.WindowBarsPerChart()
		{
			if (isDisposed)
			{
				return 0;
			}
			return (int)mainWindow.BarWidth;
		}

		/// <summary>
		/// Total bars is the number of bar offsets in the series.
		/// </summary>
		int Localization.ChartControl.WindowBarsTotal()
		{
			if (isDisposed)
			{
				return 0;
			}
			return DataSeries.BarOffsets.Count;
		}

		/// <summary>
		/// The first renderer that reports a match supplies the window index; -1 otherwise.
		/// </summary>
		int Localization.ChartControl.WindowFind(IndicatorSeries sender, string name)
		{
			if (isDisposed)
			{
				return -1;
			}
			int result = -1;
			List<ChildRenderer> list = IndicatorRenderers;
			foreach (ChildRenderer item in list)
			{
				if (item.WindowFind(sender, name, ref result))
				{
					return result;
				}
			}
			return result;
		}

		/// <summary>
		/// Collects the window index of every renderer whose name matches.
		/// </summary>
		int[] Localization.ChartControl.WindowsFind(string name)
		{
			List<int> list = new List<int>();
			List<ChildRenderer> list2 = IndicatorRenderers;
			foreach (ChildRenderer item in list2)
			{
				int iWinInd = -1;
				if (item.WindowFindByName(name, ref iWinInd))
				{
					list.Add(iWinInd);
				}
			}
			return list.ToArray();
		}

		/// <summary>
		/// First visible bar is LastVisibleBar - BarWidth + 1, floored at 0, plus barsToRight.
		/// Example: last 209, width 100 and 10 bars on the right give 120.
		/// </summary>
		int Localization.ChartControl.WindowFirstVisibleBar()
		{
			if (isDisposed)
			{
				return 0;
			}
			int num = mainWindow.LastVisibleBar - (int)mainWindow.BarWidth + 1;
			if (num < 0)
			{
				num = 0;
			}
			num += barsToRight;
			return num;
		}

		/// <summary>
		/// False for an out-of-range index, for a collapsed window, or when no child renderer is
		/// visible.
		/// </summary>
		bool Localization.ChartControl.WindowIsVisible(int index)
		{
			if (isDisposed)
			{
				return false;
			}
			List<ChartWindow2> list = layout.Windows;
			if (index < 0 || index >= list.Count)
			{
				return false;
			}
			if (list[index].Collapsed)
			{
				return false;
			}
			List<ChildRenderer> list2 = list[index].ChildHost.Renderers;
			foreach (ChildRenderer item in list2)
			{
				if (item.Visible)
				{
					return true;
				}
			}
			return false;
		}

		double Localization.ChartControl.WindowPriceMax(int index)
		{
			if (isDisposed)
			{
				return 0.0;
			}
			return layout.Windows[index].MaxPrice;
		}

		double Localization.ChartControl.WindowPriceMin(int index)
		{
			if (isDisposed)
			{
				return 0.0;
			}
			return layout.Windows[index].MinPrice;
		}

		void Localization.ChartControl.WindowRedraw()
		{
			Redraw();
		}

		int Localization.ChartControl.WindowsTotal()
		{
			if (isDisposed)
			{
				return 0;
			}
			return layout.Windows.Count;
		}

		int Localization.ChartControl.BarsToRight()
		{
			if (isDisposed)
			{
				return 0;
			}
			return barsToRight;
		}

		/// <summary>
		/// Counts the empty slots right of the last data bar. Example: 500 bars with the reference
		/// window's last visible bar at 509 give 10.
		/// </summary>
		int Localization.ChartControl.VisibleBarsOffset
		{
			get
			{
				if (isDisposed)
				{
					return 0;
				}
				CashSeries series = DataSeries;
				if (series == null)
				{
					return 0;
				}
				return Math.Max(layout.ReferenceWindow.LastVisibleBar - series.BarOffsets.Count + 1, 0);
			}
		}

		/// <summary>
		/// Visible data bars are the visible width minus the empty slots, capped at the bar count;
		/// 100 wide with 10 empty gives 90.
		/// </summary>
		int Localization.ChartControl.VisibleBarsCount
		{
			get
			{
				if (isDisposed)
				{
					return 0;
				}
				CashSeries series = DataSeries;
				if (series == null)
				{
					return 0;
				}
				ChartWindow2 referenceWindow = layout.ReferenceWindow;
				int count = series.BarOffsets.Count;
				return Math.Min((int)referenceWindow.BarWidth - Math.Max(referenceWindow.LastVisibleBar - count + 1, 0), count);
			}
		}

		int Localization.ChartControl.ChartHistoryType => (int)HistoryType;

		/// <summary>
		/// displayIndex counts leftward from the rightmost shown bar. With empty slots on the right
		/// it starts from the last data bar, otherwise from the last visible bar. FindBar maps that
		/// bar to a source position, and the result counts that position back from the newest
		/// source entry; a miss gives -1.
		/// </summary>
		int Localization.ChartControl.GetBarIndex(int displayIndex)
		{
			if (isDisposed || displayIndex < 0)
			{
				return -1;
			}
			CashSeries series = DataSeries;
			int count = series.BarOffsets.Count;
			int lastVisibleBar = layout.ReferenceWindow.LastVisibleBar;
			int num = ((Math.Max(lastVisibleBar - count + 1, 0) > 0) ? (count - displayIndex - 1) : (lastVisibleBar - displayIndex));
			int num2 = series.FindBar(num, SearchMode.Exact);
			if (num2 < 0)
			{
				return -1;
			}
			// Example: a source of 1000 entries with the bar found at position 990 returns 9.
			return series.Source.Count - num2 - 1;
		}

		ArrayList Localization.ChartControl.Windows => new ArrayList(layout.Windows);

		Color Localization.ChartControl.BodyUpColor
		{
			get
			{
				return mainRenderer.UpBodyBrush.Color;
			}
			set
			{
				mainRenderer.UpBodyBrush = new SolidBrush(value);
			}
		}

		Color Localization.ChartControl.BodyBottomColor
		{
			get
			{
				return mainRenderer.DownBodyBrush.Color;
			}
			set
			{
				mainRenderer.DownBodyBrush = new SolidBrush(value);
			}
		}

		/// <summary>
		/// The window index is not range-checked; the point uses that window's coordinates.
		/// </summary>
		PointF Localization.ChartControl.GetChartPoint(DateTime time, double price, int windowNumber, bool allowIntrabar)
		{
			if (isDisposed)
			{
				return PointF.Empty;
			}
			ChartCoordinates coordinates = layout.Windows[windowNumber].Coordinates;
			return new PointF((float)coordinates.TimeToX((decimal)time.Ticks, null), (float)coordinates.PriceToY(price));
		}

		double[] Localization.ChartControl.GetAbsolutelyCoord(double x, double y, int wn)
		{
			if (isDisposed)
			{
				return new double[2];
			}
			ChartCoordinates coordinates = layout.Windows[wn].Coordinates;
			return new double[2]
			{
				coordinates.XToTime(x),
				coordinates.YToPrice(y)
			};
		}

		/// <summary>
		/// Calls from another thread are marshalled through the UI dispatcher before conversion.
		/// </summary>
		Point Localization.ChartControl.PointToClient(Point p)
		{
			if (isDisposed)
			{
				return Point.Empty;
			}
			ServiceLocator.Instance();
			if (Dialogs.UiDispatcher.Current() != null && Dialogs.UiDispatcher.Current().InvokeRequired())
			{
				return (Point)Dialogs.UiDispatcher.Current().Invoke(new Func<Point, Point>(PointToClient), p);
			}
			return PointToClient(p);
		}

		/// <summary>
		/// Marshals through the control's own Invoke when called off the UI thread.
		/// </summary>
		Point Localization.ChartControl.PointToScreen(Point p)
		{
			if (isDisposed)
			{
				return Point.Empty;
			}
			if (!InvokeRequired)
			{
				return PointToScreen(p);
			}
			return (Point)Invoke(new Func<Point, Point>(PointToScreen), p);
		}

		bool Localization.ChartControl.Disposed => isDisposed;
		/// <summary>
		/// The bar spacing in whole pixels, or -1 without a main window.
		/// </summary>
		public int BarsWidth
		{
			get
			{
				if (mainWindow == null)
				{
					return -1;
				}
				return (int)Math.Round(mainWindow.BarSpacing);
			}
		}
		
		bool Localization.ChartControl.GridHorizontalLineVisible
		{
			get
			{
				return priceGrid.GridVisible;
			}
			set
			{
				priceGrid.GridVisible = value;
			}
		}

		bool Localization.ChartControl.GridVerticalLineVisible
		{
			get
			{
				return timeScaleSettings.GridVisible;
			}
			set
			{
				timeScaleSettings.GridVisible = value;
			}
		}
		public bool AllowSynchronizedDrawings => drawingSyncMode == App.Charts.Drawings.DrawingSyncMode.Synchronized;
		/// <summary>
		/// The vertical grid lines come from the time scale settings and the horizontal ones from
		/// the price grid; the style travels as an integer cast.
		/// </summary>
		void Localization.ChartControl.GetGridVerticalLineSettings(Runtime.Script.Charts.LineSettings timeLine)
		{
			timeLine.Color = timeScaleSettings.GridColor;
			timeLine.Style = (Runtime.Script.LineStyle)timeScaleSettings.GridPenStyle;
			timeLine.Width = timeScaleSettings.GridWidth;
		}

		void Localization.ChartControl.SetGridVerticalLineSettings(Runtime.Script.Charts.LineSettings timeLine)
		{
			timeScaleSettings.GridColor = timeLine.Color;
			timeScaleSettings.GridPenStyle = (int)timeLine.Style;
			timeScaleSettings.GridWidth = timeLine.Width;
		}

		void Localization.ChartControl.GetGridHorizontalLineSettings(Runtime.Script.Charts.LineSettings priceLine)
		{
			priceLine.Color = priceGrid.GridColor;
			priceLine.Style = (Runtime.Script.LineStyle)priceGrid.GridPenStyle;
			priceLine.Width = priceGrid.GridWidth;
		}

		void Localization.ChartControl.SetGridHorizontalLineSettings(Runtime.Script.Charts.LineSettings priceLine)
		{
			priceGrid.GridColor = priceLine.Color;
			priceGrid.GridPenStyle = (int)priceLine.Style;
			priceGrid.GridWidth = priceLine.Width;
		}

		/// <summary>
		/// Static state shared by all charts: the id registry, its random source, and a flag set
		/// when the localizer lacks the trading limiting key.
		/// </summary>
		static AdvancedChart2()
		{
			tradingLimited = !Localizer.Exists("panel.advancedChart.TradingLimiting");
			usedChartIds = new List<long>();
			idRandom = new Random();
		}

		/// <summary>
		/// Same rule as the predicate the constructor gives to ChartProperties.
		/// </summary>
		private bool IsActionEnabled(MenuItemKind action)
		{
			return !disabledActions.ContainsKey(action);
		}
	}
}
