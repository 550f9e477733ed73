namespace Charting
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Windows.Forms;
    using System.Xml;
    using AdvancedCharts;
    using App.CumulativeCharts;
    using App.Drawing;
    using AppHost;
    using Assets;
    using ChartStyles;
    using ChartTools;
    using com.TalnoNor.Trading;
    using com.TalnoNor.Trading.AdvancedChartNamespace;
    using com.TalnoNor.Trading.cache;
    using com.TalnoNor.Trading.cache.Tools;
    using com.TalnoNor.Trading.cash;
    using com.TalnoNor.Trading.controls.AdvancedStyle;
    using com.TalnoNor.Trading.message;
    using com.TalnoNor.Trading.util;
    using Mvc;
    using Runtime.Script;
    using Runtime.Script.Charts;
    using Scripting;
    using LorbeVik.Cache.Instruments;
    using CashItem = Charting3.ChartHost;
    using ChartSelection = Charting3.TimeFrameInfo;
    using IQuoteListener = App.Alerts.IQuoteListener;
    using MenuAction = global::Charting.ChartActionType;
    using ContextMenuFactory = global::Charting.ChartAction;
    using ChartObject = Indicators.ScriptIndicator;
    using ChartIndicator = Indicators.IndicatorBase;
    using IndicatorBase = Indicators.IScriptItem;
    using XmlHelper = global::Charting.SettingsXmlStore;
    using LineStyle = ChartStyles.LineStyle;
    using PeriodHelper = Charting3.PeriodHelper;
    using ChartHost = global::Charting.IChartHost;
    using ChartItems;
    using DataProcessor = global::Charting.ChartActionProcessor;
    using ToolFactory = global::Charting.ChartToolController;
    using ITerminalScreens = ChartStyles.ChartPanelContext;
    using ScaleMode = Charting.ScaleSide;
    using AppPaths = global::Resources.ProjectPaths;
    using LogLevel = global::OrderTypes.QuoteField2;
    using HistoryRequest = Charting3.HistoryRequest;
    // The service the chart's bar stores are subscribed through: the session's quote cache.
    using QuoteSubscriptionService = TradeHistory.QuoteCache;
    using HistoryLoadCallback = Charting3.LoadProgress;
    using StrategyProcessor = ScriptHosting.ScriptHost;
    using IndicatorContext = Indicators.ScriptContextKind;
    using IScriptProcessor = Indicators.ScriptIndicator;
    using StringFormats = Localization.TextFormats;
    using MessageBoxes = Dialogs.MessageBoxes;
    using LogScaleConverter = Charting.LogConverter;
    // The window's coordinate converter (time/price <-> pixels).
    using ChartScale = Charting.ICoordinateMapper;
    using UiInvoker = Dialogs.UiInvoker;
    // A dragged row that gives its instrument (and account).
    using IInstrumentSource = Charting.ITradingContext;

    [AdvancedControls.ComponentName("AdvancedChart")]
    public partial class AdvancedChartControl : AdvancedChartBase, IQuoteListener, ChildTool, global::ChartControl, IItemChangedListener<ChartPropertyKey>, IChartHost
    {
        /// <summary>
        /// Gets or sets the background image path.
        /// </summary>
        internal string BackgroundImagePath
        {
            // The path is stored first. The texture brush that DrawBitmap fills the control with
            // is then rebuilt from the file, or dropped when the path is empty or the file does
            // not exist.
            set
            {
                this.BackgroundImagePathValue = value;
                // Any failure to read or decode the image is swallowed. Because the old brush is
                // released only after the new one has been built, a failed load leaves the earlier
                // texture in use while the path already holds the new value.
                try
                {
                    if (!string.IsNullOrEmpty(this.BackgroundImagePathValue) && File.Exists(this.BackgroundImagePathValue))
                    {
                        // The brush keeps its own copy of the image, so the file is closed once
                        // the brush is made, and the previous brush is released.
                        using (Image image = Image.FromFile(this.BackgroundImagePathValue))
                        {
                            TextureBrush texture = new TextureBrush(image);
                            this.BackgroundTexture?.Dispose();
                            this.BackgroundTexture = texture;
                        }
                    }
                    else
                    {
                        // With no texture, DrawBitmap falls back to BackgroundBrush, which the
                        // ChartBackgroundColor setter keeps in step with the background color.
                        this.BackgroundTexture?.Dispose();
                        this.BackgroundTexture = null;
                    }
                }
                catch
                {
                }
            }
            get
            {
                return this.BackgroundImagePathValue;
            }
        }

        /// <summary>
        /// Gets the instrument.
        /// </summary>
        public Trading.Orders.IInstrument CurrentInstrument
        {
            // Null when the model is gone, as after Dispose, or when no instrument is chosen yet;
            // most members here read the instrument through this property and check it for null.
            get
            {
                if (this.ChartModel != null) return this.ChartModel.Instrument;
                else return null;
            }
        }

        /// <summary>
        /// Gets the account.
        /// </summary>
        public Account CurrentAccount
        {
            // Unlike CurrentInstrument, this reads the model without a null check, so it needs
            // ChartModel to be set. CreateHistoryParams, ApplyPendingCenter and UpdateDayHighLow
            // read it while loading and drawing.
            get
            {
                return this.ChartModel.Account;
            }
        }

        /// <summary>
        /// Gets the time frame info.
        /// </summary>
        public ChartSelection CurrentTimeFrame
        {
            // Null both when the model is gone and when it has no selection. ReloadChart refuses
            // to load without it, and CreateHistoryParams needs it set because it duplicates it.
            get
            {
                return this.ChartModel?.CurrentSelection;
            }
        }

        /// <summary>
        /// Gets the window style.
        /// </summary>
        public AdvancedChartDrawingType ChartStyle
        {
            // ChartStyle, ChartDataType, HistoryType and ShowAllSessions all pass straight through
            // to the model and, like CurrentAccount, need it to exist.
            get
            {
                return this.ChartModel.DrawingType;
            }
        }

        public ChartStyles.ChartScale ChartDataType
        {
            get
            {
                return this.ChartModel.CurrentInterval;
            }
        }

        /// <summary>
        /// Gets the history type.
        /// </summary>
        public ChartSeriesKind HistoryType
        {
            get
            {
                return this.ChartModel.HistoryMode;
            }
        }

        public bool ShowAllSessions
        {
            get
            {
                return this.ChartModel.ShowAllSessions;
            }
        }

        public ChartActionProcessor ActionProcessor
        {
            // The processor built in the constructor that executes menu actions such as Cancel,
            // ChangeScaleType and the autoscale switches; Dispose sets the field to null.
            get
            {
                return this.ActionProcessorField;
            }
        }

        /// <summary>
        /// Raised at the end of UpdatePlates, after the overlay, VWAP and indicator plates of every
        /// window have been rebuilt.
        /// </summary>
        public event Action IndicatorsOverlaysChanged;

        /// <summary>
        /// Gets the UID
        /// </summary>
        public string ChartKey
        {
            // Formats the tradable id, route id, history type and resolved period, separated by
            // colons. ResolvePeriod splits the selection's period into period and order, and only
            // the period part goes into the key. The instrument parts come out empty without an
            // instrument, but the time frame must be set because its Period is read before any
            // null check.
            get
            {
                int period = 0, order = 0;
                PeriodHelper.ResolvePeriod(this.CurrentTimeFrame.Period, ref period, ref order, null);
                return string.Format("{0}:{1}:{2}:{3}", this.CurrentInstrument?.TradableId, this.CurrentInstrument?.RouteId, this.CurrentTimeFrame?.HistoryType, period);
            }
        }

        public bool SnapModeEnabled
        {
            get
            {
                return this.SnapModeValue;
            }
            // A repeated value is ignored. On a change, the new mode goes to every main-window
            // renderer that implements ISnapHandler; indicator windows are not walked. The
            // constructor sets true, which differs from the field's default of false, so the main
            // window's snap handlers get the mode once at start-up.
            set
            {
                if (this.SnapModeValue == value)
                    return;
                this.SnapModeValue = value;
                foreach (ChartIndicatorBase renderer in this.MainWindow2.Renderers)
                {
                    if (renderer is ISnapHandler)
                    {
                        ((ISnapHandler)renderer).ApplyNewSnapMode(this.SnapModeValue);
                    }
                }
            }
        }

        public bool ShowGridLines
        {
            // These grid flags belong to the trading tool in OrdersRenderer. ToggleGrid and the
            // ChartHost grid members use the price and time scale settings instead.
            get
            {
                return this.OrdersRenderer.GridLinesVisible;
            }
            set
            {
                this.OrdersRenderer.GridLinesVisible = value;
            }
        }

        public bool ShowTimeGridLines
        {
            get
            {
                return this.OrdersRenderer.TimeGridLinesVisible;
            }
            set
            {
                this.OrdersRenderer.TimeGridLinesVisible = value;
            }
        }

        /// <summary>
        /// Gets the data.
        /// </summary>
        public ChartSeries2 CurrentSeries
        {
            get
            {
                // Null when no series renderer exists, as after Dispose, or when its series is not
                // a ChartSeries2.
                if (this.CurrentSeriesRenderer != null)
                {
                    return this.CurrentSeriesRenderer.Series as ChartSeries2;
                }
                return null;
            }
        }

        /// <summary>
        /// The ChartControl interface sees the same layout object as the public WindowsContainer
        /// property.
        /// </summary>
        ChartWindowManager global::ChartControl.WindowsContainer
        {
            get
            {
                return this.WindowsContainer;
            }
        }

        /// <summary>
        /// Gets the name of the instrument.
        /// </summary>
        public InstrumentDescription InstrumentName
        {
            get
            {
                return this.CurrentInstrument?.InstrumentDescription;
            }
        }

        internal DataSourceInfoWindow TimeFrameRenderer
        {
            // TimeFrameRenderer and DataSourceInfo are one field; InitializeRenderers creates the
            // info window and adds it to the main window's plates through this setter.
            get
            {
                return this.DataSourceInfo;
            }
            set
            {
                this.DataSourceInfo = value;
            }
        }

        public BarStatisticsIndicator OrderRenderer
        {
            // Returns the bar statistics indicator held in JumpRenderer.
            get
            {
                return this.JumpRenderer;
            }
        }

        public bool ShowLevel2
        {
            get
            {
                return this.ShowLevel2Value;
            }
            // Marks the chart dirty so the change is drawn. While this flag is on,
            // DrawLoadingLabels shows the loading label. It is separate from Level2Visible, which
            // is checked against the session's permissions.
            set
            {
                this.ShowLevel2Value = value;
                this.MarkChartDirty();
            }
        }

        public TimelinePreview InfoRenderer
        {
            // Returns the mini chart preview built in InitializeRenderers. ApplyCashItem replaces
            // its preview series with a clone of each new main series.
            get
            {
                return this.MiniChartRenderer;
            }
        }

        /// <summary>
        /// Gets or sets the chart ID.
        /// </summary>
        /// <value>The chart ID.</value>
        public long ChartID
        {
            get
            {
                return this.ChartIdValue;
            }
            // Releases the old ID from the static UsedChartIds list; the callers, GenerateChartId
            // and callBack, add the new one before they assign it. Every ChartToolManager in every
            // window of every container then gets the new ID, so their drawings stay tied to this
            // chart. During construction GenerateChartId runs before InitializeRenderers, so the
            // main tool manager gets the ID through its constructor instead.
            private set
            {
                if (UsedChartIds.Contains(this.ChartIdValue))
                    UsedChartIds.Remove(this.ChartIdValue);
                this.ChartIdValue = value;
                foreach (ChartToolManager manager in this.Containers.SelectMany((ChartWindowManager w) => w.Windows2).SelectMany((ChartWindow w) => w.Renderers).OfType<ChartToolManager>())
                    manager.chartId = this.ChartIdValue;
            }
        }

        public double BarsToRightPercent
        {
            get
            {
                return this.BarsToRightValue;
            }
            // Stores the right margin as a percentage of the main window's width and converts it
            // into whole bars at once. Example: an 800 px window with 8 px bars holds 100 bars, so
            // 10 percent gives 10 empty bars after the last one. DrawBitmap repeats the conversion
            // on every frame because bar width and window size can change.
            set
            {
                this.BarsToRightValue = value;
                this.BarsToRightBars = this.BarsFromPercent(this.BarsToRightValue);
            }
        }

        public double BarsToRightOffset
        {
            get
            {
                return this.BarsToRightOffsetValue;
            }
            // The offset the user left by dragging past the last bar, kept in percent and in bars
            // like BarsToRightPercent. ClampWindowBars uses the bar value when the main window has
            // KeepRightOffset set and the value is above 0. The constructor starts the bar value
            // at -1, so it has no effect until a conversion sets it.
            set
            {
                this.BarsToRightOffsetValue = value;
                this.BarsToRightOffsetBars = this.BarsFromPercent(this.BarsToRightOffsetValue);
            }
        }

        public bool VolumeProfileActive
        {
            get
            {
                return this.VolumeProfileFlag;
            }
            // Switching on resets the left and right profiles to their default range on the main
            // window and asks each visible profile to load; the fill profile only loads, with no
            // range reset. The early return after the fill profile only ends the setter. Switching
            // off cancels any load of all three profiles, visible or not.
            set
            {
                this.VolumeProfileFlag = value;
                if (value)
                {
                    if (this.LeftVolumeProfile.Visible)
                    {
                        this.LeftVolumeProfile.SetDeafaultRange(this.MainWindow2, false);
                        this.LeftVolumeProfile.RequestLoad();
                    }
                    if (this.RightVolumeProfile.Visible)
                    {
                        this.RightVolumeProfile.SetDeafaultRange(this.MainWindow2, false);
                        this.RightVolumeProfile.RequestLoad();
                    }
                    if (this.FillVolumeProfile.Visible)
                    {
                        this.FillVolumeProfile.RequestLoad();
                        return;
                    }
                }
                else
                {
                    if (this.LeftVolumeProfile != null)
                    {
                        this.LeftVolumeProfile.CancelLoad();
                    }
                    if (this.RightVolumeProfile != null)
                    {
                        this.RightVolumeProfile.CancelLoad();
                    }
                    if (this.FillVolumeProfile != null)
                    {
                        this.FillVolumeProfile.CancelLoad();
                    }
                }
            }
        }

        public event Action UpdateChartSettings;

        /// <summary>
        /// Occurs when pane has been scrolled.
        /// </summary>
        public event EventHandler ChartScrolling;

        public bool Level2Visible
        {
            get
            {
                return this.Level2Flag;
            }
            // The value is stored before ValidateLevel2 runs, which may turn it back off and
            // copies it into the current selection.
            set
            {
                this.Level2Flag = value;
                this.ValidateLevel2();
            }
        }

        /// <summary>
        /// Turns the flag off when the session lacks the order-flow permission, so a saved or
        /// requested true cannot enable it. Only a selection with Period 0 takes the result back;
        /// for other selections IsLevel2Visible is left as it is, and MVCModelItemChanged reads it
        /// back from there when the selection changes. ReloadChart calls this before each load, so
        /// a permission change takes effect.
        /// </summary>
        private void ValidateLevel2()
        {
            if (this.Level2Flag && !UserSession.Current.IsFunctionAllowed("FUNCTION_CHART_ORDER_FLOW_SURFACE"))
                this.Level2Flag = false;
            if (this.CurrentTimeFrame != null && this.CurrentTimeFrame.Period == 0)
                this.CurrentTimeFrame.IsLevel2Visible = this.Level2Flag;
        }

        public bool VolumeDotsVisible
        {
            get
            {
                return this.VolumeDotsFlag;
            }
            set
            {
                this.VolumeDotsFlag = value;
                this.ValidateVolumeDots();
            }
        }

        /// <summary>
        /// The same two steps as ValidateLevel2, applied to the volume dots flag: clear it without
        /// the volume-dots permission, and copy it into a Period 0 selection.
        /// </summary>
        private void ValidateVolumeDots()
        {
            if (this.VolumeDotsFlag && !UserSession.Current.IsFunctionAllowed("FUNCTION_CHART_VOLUME_DOTS"))
                this.VolumeDotsFlag = false;
            if (this.CurrentTimeFrame != null && this.CurrentTimeFrame.Period == 0)
                this.CurrentTimeFrame.IsVolumeDotsVisible = this.VolumeDotsFlag;
        }

        /// <summary>
        /// Takes the cash item that the strategy's script object belongs to and marks its source as
        /// Strategy. LoadHistoryWorker then reuses that item instead of creating one when the
        /// instrument matches. This chart removes only an Own item, so Dispose and later loads
        /// leave the strategy's item in place. A null strategy changes nothing.
        /// </summary>
        public void SetStrategyCashItem(StrategyProcessor strategy)
        {
            if (strategy == null) return;
            this.CurrentCashItemRef = ((ChartObject)strategy).Parent;
            this.CashItemState = CashItemSource.Strategy;
        }

        public CashItem CurrentCashItem
        {
            get
            {
                return this.CurrentCashItemRef;
            }
        }

        /// <summary>
        /// Properties offers the FitAlerts setting only while this is true.
        /// </summary>
        public bool HasOrderAlerts
        {
            get
            {
                return this.AlertsRenderer != null && this.AlertsRenderer.HasAlerts;
            }
        }

        /// <summary>
        /// Builds the model, the action and tool helpers and the renderers, then applies the theme
        /// and the defaults. The order matters: DisabledActions must exist before the model's
        /// predicate can be called, and ScaleSettings, the chart ID, the action processor and the
        /// tool controller must exist before InitializeRenderers passes them to the renderers it
        /// creates.
        /// </summary>
        public AdvancedChartControl(ITerminalScreens context, Charting.AppContext app)
        {
            this.Renderers = new List<ChartIndicatorBase>();
            // -1 is a value the first ChartID assignment can release from UsedChartIds without
            // touching a real ID, since generated IDs lie from 0 to 999999.
            this.ChartIdValue = -1L;
            // Both right margins start at 10 percent; ScrollToEnd and IsScrolledToEnd use the same
            // 10.
            this.BarsToRightValue = 10.0;
            this.BarsToRightOffsetValue = 10.0;
            // -1 keeps the user's right offset out of ClampWindowBars, which applies it only when
            // it is above 0, until a drag sets it.
            this.BarsToRightOffsetBars = -1;
            this.PriceScaleSettings = new CustomMarkingsIndicator();
            this.TimeScaleSettings = new TimeScaleSeparators();
            this.DisabledActions = new Dictionary<MenuAction, object>();
            this.VolumeProfileDocking = DockStyle.Right;
            this.ShowHistoryStatusFlag = true;
            this.Overlays = new List<InstrumentChartController>();
            // CurrentAppContext is the shared instance, which AddIndicator uses to resolve
            // instrument descriptions. AppContext is the one passed in; it is handed to renderers
            // and cleared by Dispose.
            this.CurrentAppContext = Charting.AppContext.Instance;
            this.AppContext = app;
            // The model asks DisabledActions, created above, whether a menu action is enabled, the
            // same test IsActionEnabled makes.
            this.ChartModel = new ChartSettings((MenuAction action) => !this.DisabledActions.ContainsKey(action));
            // Dispose detaches this handler again, but only while AppContext is still set.
            UserSession.Current.DCache.StaticDataChanged += new EventHandler(this.ChartModel.OnDataRefreshed);
            this.CommandExecutor = new ChartCommandExecutor(this);
            this.CommandExecutor.Enabled = true;
            // Every model change, such as instrument, account, drawing type or selection, is
            // routed to MVCModelItemChanged.
            this.ChartModel.ModelItemChanged += new ItemChangedHandler<ChartPropertyKey>(this.MVCModelItemChanged);
            // The scale settings wrap the model and are shared by the series, volume and profile
            // renderers created in InitializeRenderers; the mini chart gets a clone.
            this.ScaleSettings = new CashItemSettings(this.ChartModel);
            // The ID must exist before InitializeRenderers, which passes it to the main window's
            // tool manager.
            this.GenerateChartId();
            this.DataCache = UserSession.Current;
            // The control's own menu only takes its context-menu message (the chart shows its menu on the click); empty, it
            // does not open, so the chart's menu keeps closing at a click elsewhere.
            base.ContextMenuStrip = new ChartTools.ChartActionToolStrip();
            this.TerminalScreens = context;
            // The action processor and the tool controller are created before InitializeRenderers.
            // It gives the first to the alert button and the volume renderers and the second to
            // the placement handler.
            this.ActionProcessorField = new DataProcessor(this);
            this.ToolCreator = new ToolFactory(new Func<DataCacheToolToolType, DrawingTool>(this.CreateTool), this);
            // Tool changes come from one manager shared by all charts. OnToolChanged filters them
            // by instrument, and Dispose detaches the handler when AppContext is set.
            ChartTools.ToolManager.Instance.ToolChanged += new ToolEventHandler(this.OnToolChanged);
            DateTime dateTime = Utils.ServerTime;
            // Sets the end of the history range to the next midnight in server time, marked as
            // UTC. A server time of 14:30 gives 23:59:59 of that day plus one second, that is
            // 00:00:00 of the following day. CreateHistoryParams sends these ticks as the
            // request's EndTicks.
            this.ChartModel.HistoryStartDate = new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, 23, 59, 59, DateTimeKind.Utc).AddSeconds(1.0);
            base.AllowDrop = true;
            // Drag and drop of instruments: entering decides the effect, OnDragOver builds the
            // label, and dropping opens the change-symbol screen.
            base.DragEnter += new DragEventHandler(this.HandleDragEnter);
            base.DragLeave += new EventHandler(this.HandleDragLeave);
            base.DragDrop += new DragEventHandler(this.HandleDragDrop);
            // History reloads reported by the session arrive in OnHistoryReloaded, which reloads
            // the chart when they match its instrument and period.
            UserSession.Current.AddHistoryReloadHandler(new Action<HistoryReloadResponse>(this.OnHistoryReloaded));
            this.InitializeRenderers();
            // Runs after InitializeRenderers because it walks Renderers and the scale settings,
            // and it builds the fonts the loading labels use.
            this.ThemeChanged();
            // The field starts false, so this assignment reaches the setter's step that passes the
            // mode to the main window's snap handlers.
            this.SnapModeEnabled = true;
            // An empty path clears any texture, so the background brush is used.
            this.BackgroundImagePath = string.Empty;
            // New drawing tools are created synchronized; CreateTool reads this mode.
            this.SyncDrawingsMode = DrawingBehavior.Synchronized;
        }

        /// <summary>
        /// Pauses the render timer and sets IsRendering so that DrawBitmap returns early while
        /// fonts, brushes, colors and images are being replaced. The finally block clears the flag
        /// and requests a redraw even when a step threw; exceptions are logged.
        /// </summary>
        public override void ThemeChanged()
        {
            this.RenderTimer.Pause();
            this.IsRendering = true;
            base.ThemeChanged();
            try
            {
                // Only the control-level Renderers list is walked here.
                foreach (ChartIndicatorBase renderer in this.Renderers)
                {
                    renderer.ThemeChanged();
                }
                Theme theme = ThemeManager.Instance.ActiveTheme;
                ThemeColors colors = theme.Colors;

                // New fonts are created from the application's font list on every theme change.
                // DrawLoadingLabels uses DefaultFont, and GetAdvancedParamsForRenderer passes
                // SmallFont to the renderers.
                this.SmallFont = new Font(AppHost.AppContext2.GetInstance().FontList.GetSmallFont(), FontStyle.Regular);
                this.DefaultFont = new Font(AppHost.AppContext2.GetInstance().FontList.GetDefaultFont(), FontStyle.Regular);
                this.OverlayBackBrush = theme.Brushes.ChartLoadIndicatorBrush;
                this.LoadingForeColor = colors.Chart_LoadIndicatorForeColor;
                // Assigning the background color also rebuilds BackgroundBrush through its setter.
                this.ChartBackgroundColor = colors.Chart_BackgroundColor;
                this.DragOverImage = theme.GetBitmap("h_chart.advanced_chart.dragOver.png", false);
                this.PriceScaleSettings.ThemeChanged();
                this.TimeScaleSettings.ThemeChanged();
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }
            finally
            {
                this.IsRendering = false;
                this.RenderTimer.Invalidated = true;
            }
        }

        /// <summary>
        /// These two texts are the captions DrawLoadingLabels draws for data loading and for the
        /// VWAP calculation.
        /// </summary>
        public override void Localize()
        {
            base.Localize();
            this.LoadingDataText = Localization2.Translate("chart.loadingTickData");
            this.VwapCalculatingText = Localization2.Translate("chart.VWAPRenderer.CalculatingVWAP");
        }

        /// <summary>
        /// Creates the main window and every renderer, plate and tool it holds, and registers the
        /// main window as the first entry of the layout's Windows2. Many loops rely on index 0
        /// being the main window: DrawBitmap syncs windows from 1, SaveDrawingTools saves from 1,
        /// and RebuildIndicatorWindows never removes index 0. It reads ActionProcessor,
        /// ToolCreator, ScaleSettings and ChartID, so the constructor sets those first.
        /// </summary>
        private void InitializeRenderers()
        {
            // The two price scales share PriceScaleSettings; the second is moved to the right
            // side, so the window has one scale on each side.
            PriceScaleRenderer2 priceScale = new PriceScaleRenderer2(this, this.PriceScaleSettings, WindowType.Main, null);
            PriceScaleRenderer2 secondPriceScale = new PriceScaleRenderer2(this, this.PriceScaleSettings, WindowType.Main, null);
            this.AlertRenderer = new ChartIconButton(this.ActionProcessor);
            secondPriceScale.Side = ScaleMode.Right;
            // One placement handler serves the main window's tool manager, the trading tool and,
            // through CreateOverlayWindow, every indicator window.
            ToolPlacementHandler placementHandler = new ToolPlacementHandler(this.ToolCreator);
            // The main window's tool manager gets window index 0 and the current chart ID; the
            // ChartID setter updates it later.
            this.SignalRenderer = new ChartToolManager(this.ChartID, 0, this, this.AppContext, placementHandler);
            this.MainWindow2 = new ChartWindow(priceScale, this.SignalRenderer, secondPriceScale);
            // No series exists yet, so the converter starts without one. ApplyCashItem replaces
            // every window's converter with one bound to the loaded series.
            this.MainWindow2.Converter = new CoordinateConverter(this.MainWindow2, null);
            // The scales need a reference back to the window, so they are linked once the window
            // has been built.
            priceScale.Window = this.MainWindow2;
            secondPriceScale.Window = this.MainWindow2;
            this.TrackCursorRenderer = new DrawingToolBar(this);
            this.CurrentSeriesRenderer = new AdvancedChartRenderer(this);
            this.CurrentSeriesRenderer.Settings = this.ScaleSettings;
            this.BarSelection = new BarSelectionTool(this.CurrentSeriesRenderer, this);
            // Bar selection starts hidden.
            this.BarSelection.Visible = false;
            IndicatorLayer indicatorLayer = new IndicatorLayer(this);
            this.ChangeSymbolRenderer = new SeasonalityRenderer(this);
            // The left profile docks left and carries its own date range settings with priority
            // 12. The right one docks right, and the fill profile spans the window without a date
            // range of its own. All three share ScaleSettings and the action processor.
            this.LeftVolumeProfile = new VolumeProfileRenderer(this, new CumulativeDateRange(this, new DateRangeSettings("property.VolumeProfile", "property.LeftVolumeProfile")) { Priority = 12 }, this.ScaleSettings, this.MainWindow2, this.ActionProcessorField) { Docking = DockStyle.Left };
            this.RightVolumeProfile = new VolumeProfileRenderer(this, new CumulativeDateRange(this, new DateRangeSettings("property.VolumeProfile", "property.RightVolumeProfile")), this.ScaleSettings, this.MainWindow2, this.ActionProcessorField) { Docking = DockStyle.Right };
            this.FillVolumeProfile = new VolumeProfileIndicator(this, this.ScaleSettings, this.MainWindow2, this.ActionProcessorField) { Docking = DockStyle.Fill };
            this.DragRenderer = new BarPatternRenderer(this.AppContext, this);
            this.WindowsContainer = new ChartWindowLayout(this);
            // After the windows are resized, OnWindowsResized lays the indicators renderer out
            // again.
            this.WindowsContainer.WindowsResized += new UpdateCallback(this.OnWindowsResized);
            // The mini chart is 150 by 104 pixels. Its settings are a clone, so its scale can
            // differ from the main chart's.
            this.MiniChartRenderer = new TimelinePreview(this, 150, 104);
            this.MiniChartRenderer.InfoItem.Settings = this.ScaleSettings.Clone();
            this.ChartSession = new DataBoxWindow(this.MainWindow2);
            this.ProfileScaleRenderer = new BrokerInfoWindow(this.MainWindow2);
            this.CrosshairRenderer = new VwapRenderer(this, new Action(this.UpdatePlates));
            this.MarkerRenderer = new VolumeDotsRenderer(this);
            this.TimeLabelRenderer = new DividendsInfoWindow(this, UserSession.Current);
            // A placeholder size; LayoutWindowsContainers sets the control's real width and height
            // before each layout.
            this.WindowsContainer.LayoutRect = new Rectangle(0, 0, 100, 100);
            this.MainWindow2.IsMain = true;
            // The main window becomes index 0 of Windows2.
            this.WindowsContainer.Windows2.Add(this.MainWindow2);
            // The watermark is inserted ahead of every renderer added after it.
            this.MainWindow2.Renderers.Insert(0, new ChartWatermark(this));
            this.MainWindow2.Renderers.Add(this.IndicatorsRenderer = new IndicatorsRenderer(this));
            this.MainWindow2.Renderers.Add(this.MainWindow2.SeriesGroup = new WindowSeriesGroup(this, true));
            this.MainWindow2.Renderers.Add(indicatorLayer);
            this.MainWindow2.Renderers.Add(this.VolumeRenderer = new VolumeIndicator(this.ActionProcessorField, this.ScaleSettings));
            this.MainWindow2.Renderers.Add(this.FillVolumeProfile);
            this.MainWindow2.Renderers.Add(this.LeftVolumeProfile);
            this.MainWindow2.Renderers.Add(this.RightVolumeProfile);
            this.MainWindow2.Renderers.Add(this.ChangeSymbolRenderer);
            this.MainWindow2.Renderers.Add(this.CurrentSeriesRenderer);
            this.MainWindow2.Renderers.Add(this.CrosshairRenderer);
            this.MainWindow2.Renderers.Add(this.MarkerRenderer);
            this.MainWindow2.Renderers.Add(this.BarSelection);
            this.MainWindow2.Renderers.Add(this.DragRenderer);
            this.MainWindow2.Renderers.Add(this.LeftVolumeProfile);
            this.MainWindow2.Renderers.Add(this.RightVolumeProfile);
            this.MainWindow2.Renderers.Add(placementHandler);
            this.MainWindow2.Renderers.Add(this.SignalRenderer);
            this.MainWindow2.Renderers.Add(this.MainWindow2.SeriesGroup);
            this.MainWindow2.Renderers.Add(this.ZoomSelection = new ZoomSelectionTool(this));
            this.MainWindow2.Renderers.Add(this.HighLowRenderer = new HighLowOverlay(this));
            this.MainWindow2.Renderers.Add(new TimeToNextBarIndicator(this));
            this.MainWindow2.Renderers.Add(new LastPriceIndicator(this));
            // The trading tool is built after the renderers above, with the main window and the
            // shared placement handler, and then appended to the window's renderers.
            this.OrdersRenderer = new VisualTradingChartTool(this.TerminalScreens, this, this.AppContext, this.MainWindow2, placementHandler);
            this.MainWindow2.Renderers.Add(this.OrdersRenderer);
            this.MainWindow2.Renderers.Add(indicatorLayer);
            this.MainWindow2.Renderers.Add(this.AlertRenderer);
            // Registers the layout in the base class's list of containers. The ChartID setter,
            // DrawingToolRenderers, SelectedDrawingTools, RemoveSelectedTools and SelectAllTools
            // walk that list.
            this.Containers.Add(this.WindowsContainer);
            this.MainWindow2.Container = this.WindowsContainer;
            // A change in a window's tool selection refreshes the action processor's state.
            // CreateOverlayWindow subscribes indicator windows the same way, and RemoveWindow and
            // Dispose detach the handlers.
            this.MainWindow2.Tools.SelectedToolsChanged += new Action<List<ChartDrawing>>(this.OnSelectedToolsChanged);
            // Plates are the info panels on top of the main window: dividends, broker info, data
            // box and data source, plus the ruler.
            this.MainWindow2.Plates.Add(this.TimeLabelRenderer);
            this.MainWindow2.Plates.Add(this.ProfileScaleRenderer);
            this.MainWindow2.Plates.Add(this.ChartSession);
            this.MainWindow2.Plates.Add(this.TimeFrameRenderer = new DataSourceInfoWindow(this));
            this.Ruler = new RulerTool();
            this.MainWindow2.Plates.Add(this.Ruler);
            // OnPaint draws these control-level renderers after the base paint, and they see
            // mouse, cursor and tooltip events before the base class does.
            this.Renderers.Add(this.GridRenderer = new CrossHairRenderer(this));
            this.Renderers.Add(this.AlertsRenderer = new NewAlertRenderer(this));
            this.ClickOverlay = new RectangleSelectTool(this);
            this.InfoOverlay = new EraserTool(this);
            this.Renderers.Add(this.TrackCursorRenderer);
            this.Renderers.Add(this.ClickOverlay);
            this.Renderers.Add(this.MiniChartRenderer);
            // Shared renderers belong to the layout rather than to one window; the session
            // highlighter is inserted at the front of that list.
            this.WindowsContainer.SharedRenderers.Add(this.InfoOverlay);
            this.WindowsContainer.SharedRenderers.Insert(0, new SessionHighlighter());
            // The bar statistics indicator is created last and attached to the main window's
            // renderers and price renderers.
            this.JumpRenderer = new BarStatisticsIndicator(this.ScaleSettings, this);
            this.AttachJumpRenderer();
        }

        /// <summary>
        /// Raised by the layout after the windows are resized; the indicators renderer lays itself
        /// out again.
        /// </summary>
        private void OnWindowsResized()
        {
            if (this.IndicatorsRenderer != null)
                this.IndicatorsRenderer.UpdateLayout();
        }

        /// <summary>
        /// Builds an indicator window below the main one, appends it to Windows2 and returns it.
        /// Its tools layer gets the current instrument and the current window count as its index,
        /// which is the position the window takes when appended. The converter is bound to the
        /// current series, so a new window lines up with the existing bars. RebuildIndicatorWindows
        /// calls this until the window an indicator asks for exists.
        /// </summary>
        public ChartWindow CreateOverlayWindow()
        {
            PriceScaleRenderer2 priceScale = new PriceScaleRenderer2(this, this.PriceScaleSettings, WindowType.Indicator, null);
            PriceScaleRenderer2 secondPriceScale = new PriceScaleRenderer2(this, this.PriceScaleSettings, WindowType.Indicator, null);
            secondPriceScale.Side = ScaleMode.Right;
            ToolsLayer toolsLayer = new ToolsLayer(this.ChartID, this.WindowsContainer.Windows2.Count, this, this.AppContext);
            toolsLayer.Instrument = this.CurrentInstrument;
            ChartWindow window = new ChartWindow(priceScale, toolsLayer, secondPriceScale);
            window.Converter = new CoordinateConverter(window, this.CurrentSeriesRenderer.Series as ChartSeries2);
            window.Container = this.WindowsContainer;
            // The shared placement handler from the main window is inserted at position 1 of the
            // new window's renderers.
            window.Renderers.Insert(1, this.MainWindow2.FindRendererOfType<ToolPlacementHandler>());
            window.Renderers.Add(window.SeriesGroup = new WindowSeriesGroup(this, false));
            window.Renderers.Add(new IndicatorLayer(this));
            // Heights are shared out before the window is added, so DistributeWindowHeights counts
            // only the existing windows.
            this.DistributeWindowHeights(window);
            this.WindowsContainer.Windows2.Add(window);
            priceScale.Window = window;
            secondPriceScale.Window = window;
            window.Tools.SelectedToolsChanged += new Action<List<ChartDrawing>>(this.OnSelectedToolsChanged);
            return window;
        }

        /// <summary>
        /// Gives the new window a height share, PaddingPercent, and rescales the others. First
        /// every share is scaled so the primary window's share becomes 100: a primary share of 25
        /// multiplies all shares by 4. With only the main window present, the new one gets half of
        /// it, 50. With more windows, the new one gets the average share of the non-main windows,
        /// and if the non-main total then exceeds a cap (100 with two windows, 200 with more),
        /// every non-main share is scaled down to fit.
        /// </summary>
        private void DistributeWindowHeights(ChartWindow ww)
        {
            double num = 100.0 / this.WindowsContainer.PrimaryWindow.PaddingPercent;
            for (int i = 0; i < this.WindowsContainer.Windows2.Count; i++)
            {
                this.WindowsContainer.Windows2[i].PaddingPercent *= num;
            }
            if (this.WindowsContainer.Windows2.Count == 1)
            {
                ww.PaddingPercent = this.WindowsContainer.PrimaryWindow.PaddingPercent / 2.0;
            }
            if (this.WindowsContainer.Windows2.Count >= 2)
            {
                double num2 = 0.0;
                for (int i = 0; i < this.WindowsContainer.Windows2.Count; i++)
                {
                    if (!this.WindowsContainer.Windows2[i].IsMain)
                    {
                        num2 += this.WindowsContainer.Windows2[i].PaddingPercent;
                    }
                }
                // Example: main 100 and four indicator windows of 50 each give a count of 5, an
                // average of 50 for the new window and a total of 250. The cap of 200 scales every
                // indicator share by 0.8, to 40.
                ww.PaddingPercent = num2 / (double)(this.WindowsContainer.Windows2.Count - 1);
                num2 += ww.PaddingPercent;
                double num3 = 0.0;
                if (this.WindowsContainer.Windows2.Count == 2)
                {
                    num3 = this.WindowsContainer.PrimaryWindow.PaddingPercent;
                }
                if (this.WindowsContainer.Windows2.Count > 2)
                {
                    num3 = 2.0 * this.WindowsContainer.PrimaryWindow.PaddingPercent;
                }
                if (num2 > num3)
                {
                    for (int i = 0; i < this.WindowsContainer.Windows2.Count; i++)
                    {
                        if (!this.WindowsContainer.Windows2[i].IsMain)
                        {
                            this.WindowsContainer.Windows2[i].PaddingPercent *= num3 / num2;
                        }
                    }
                    ww.PaddingPercent *= num3 / num2;
                }
            }
        }

        /// <summary>
        /// Detaches the tool-selection handler, removes the window from the layout and disposes it.
        /// The remaining windows keep their indices until RebuildIndicatorWindows renumbers them.
        /// </summary>
        public void RemoveWindow(ChartWindow ww)
        {
            ww.Tools.SelectedToolsChanged -= new Action<List<ChartDrawing>>(this.OnSelectedToolsChanged);
            this.WindowsContainer.Windows2.Remove(ww);
            ww.Dispose();
        }

        /// <summary>
        /// Sizes the layout to the control's last width and height, then lets the base class lay
        /// out the windows. Afterwards the mini chart pointer is placed at the top of the
        /// navigator, and the alert button is shown only while the navigator is visible. Any
        /// exception ends the layout quietly.
        /// </summary>
        public override void LayoutWindowsContainers()
        {
            try
            {
                if (this.WindowsContainer != null)
                {
                    this.WindowsContainer.LayoutRect.Width = this.WidthBase;
                    this.WindowsContainer.LayoutRect.Height = this.HeightBase;
                }
                base.LayoutWindowsContainers();
                if (this.MiniChartRenderer != null && this.WindowsContainer != null && this.WindowsContainer.Navigator != null)
                {
                    this.MiniChartRenderer.PointerY = this.WindowsContainer.Navigator.Bounds.Y;
                }
                if (this.AlertRenderer != null && this.WindowsContainer != null && this.WindowsContainer.Navigator != null)
                {
                    this.AlertRenderer.Visible = this.WindowsContainer.Navigator.IsVisible;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// After the base class computes the price ranges, the indicators renderer recalculates all
        /// its items against them.
        /// </summary>
        public override void CalculateMinMax()
        {
            base.CalculateMinMax();
            if (this.IndicatorsRenderer != null)
                this.IndicatorsRenderer.RecalculateAll();
        }

        /// <summary>
        /// Bundles the context that OnPaint's control-level renderers draw with: instrument,
        /// account, series renderer, small font, mouse location, the control and its client area.
        /// Labels starts as a new empty list on each call, and LayoutInfo is measured with the
        /// Graphics of the current paint.
        /// </summary>
        protected override object GetAdvancedParamsForRenderer(Graphics gr)
        {
            return new DrawParams
            {
                Instrument = this.CurrentInstrument,
                Account = this.CurrentAccount,
                SeriesRenderer = this.CurrentSeriesRenderer,
                Font = this.SmallFont,
                MouseLocation = this.MouseLocation,
                Panel = this.ChartPanel,
                ChartRect = this.ChartRect,
                Chart = this,
                Labels = new List<ChartDrawItem>(),
                LayoutInfo = this.GetAdvancedChartPriceScaleLayoutInfo(gr)
            };
        }

        /// <summary>
        /// Measures how wide the price scales must be. The main scale takes the widest label of any
        /// window, rounded up to a multiple of 5 and at least 46 pixels: a widest label of 52 gives
        /// 55, one of 30 gives 46. A visible bar statistics indicator can widen it further.
        /// Overlays get a second width, measured the same way, and when that scale is shown both
        /// widths are set to the larger one so the scales line up.
        /// </summary>
        public override LayoutInfo GetAdvancedChartPriceScaleLayoutInfo(Graphics gr)
        {
            LayoutInfo layoutInfo = new LayoutInfo();
            int num = 0;
            for (int i = 0; i < this.WindowsContainer.Windows2.Count; i++)
            {
                int num2 = this.WindowsContainer.Windows2[i].PriceScale.MeasureLabelWidth(this.CurrentSeries?.Settings, gr, this.CurrentInstrument);
                if (num < num2)
                {
                    num = num2;
                }
                // For indicator windows, MaxPrecision becomes the largest digit count from 0 to 7
                // among their indicator plates, or -1 when no plate reports one in that range.
                if (i > 0)
                {
                    PriceScaleRenderer2 priceScale = this.WindowsContainer.Windows2[i].PriceScale;
                    int num3 = -1;
                    for (int j = 0; j < this.WindowsContainer.Windows2[i].SeriesGroup.Indicators.Count; j++)
                    {
                        IndicatorPlate plate = this.WindowsContainer.Windows2[i].SeriesGroup.Indicators[j] as IndicatorPlate;
                        if (plate != null && plate.Processor != null && plate.Processor.IndicatorsDigits != -1 && plate.Processor.IndicatorsDigits < 8 && plate.Processor.IndicatorsDigits > num3)
                        {
                            num3 = plate.Processor.IndicatorsDigits;
                        }
                    }
                    priceScale.MaxPrecision = num3;
                }
            }
            int num4 = (int)Math.Ceiling((double)num / 5.0) * 5;
            layoutInfo.PriceScaleWidth = ((num4 > 46) ? num4 : 46);
            if (this.JumpRenderer != null && this.JumpRenderer.Visible)
            {
                layoutInfo.PriceScaleWidth = Math.Max(layoutInfo.PriceScaleWidth, this.JumpRenderer.GetLabelWidth(gr));
            }
            if (this.Overlays.Count > 0)
            {
                num = 0;
                for (int k = 0; k < this.Overlays.Count; k++)
                {
                    if (this.Overlays[k].Renderer != null && this.Overlays[k].Renderer.Series != null && this.Overlays[k].IsActive)
                    {
                        int num5 = this.Overlays[k].Window.LeftPriceScale.MeasureLabelWidth(((ChartSeries2)this.Overlays[k].Renderer.Series)?.Settings, gr, this.Overlays[k].instrumentCache);
                        if (num < num5)
                        {
                            num = num5;
                        }
                    }
                }
                // The same rounding as above, except that 0 stays 0: when no active overlay
                // carries a series, nothing is measured and the overlay scale is hidden.
                num4 = (int)Math.Ceiling((double)num / 5.0) * 5;
                layoutInfo.OverlayScaleWidth = ((num4 > 46 || num4 == 0) ? num4 : 46);
                layoutInfo.ShowOverlayScale = (layoutInfo.OverlayScaleWidth > 0);
                if (layoutInfo.ShowOverlayScale)
                {
                    layoutInfo.OverlayScaleWidth = (layoutInfo.PriceScaleWidth = Math.Max(layoutInfo.PriceScaleWidth, layoutInfo.OverlayScaleWidth));
                }
            }
            else
            {
                layoutInfo.ShowOverlayScale = false;
            }
            return layoutInfo;
        }

        /// <summary>
        /// Paints one frame into the buffer. It returns at once while IsRendering is set, as during
        /// theme changes and settings callbacks, and when no series renderer exists. Before the
        /// base draw it applies any pending scroll, clamps the main window's last bar, copies the
        /// last bar and bar width to the other windows, builds bar infos for the visible range of
        /// the main series and of each overlay, and decides which overlay shows its price scale.
        /// Exceptions are swallowed.
        /// </summary>
        public override void DrawBitmap(Graphics gr)
        {
            try
            {
                if (this.IsRendering)
                {
                    return;
                }
                AdvancedChartRenderer seriesRenderer = this.CurrentSeriesRenderer;
                if (seriesRenderer == null)
                {
                    return;
                }
                gr.Clear(ThemeManager.Instance.ActiveTheme.Colors.Window_BackgroundColor);
                // A loaded background image replaces the solid background brush.
                if (this.BackgroundTexture != null)
                {
                    gr.FillRectangle(this.BackgroundTexture, this.Bounds);
                }
                else
                {
                    gr.FillRectangle(this.BackgroundBrush, this.Bounds);
                }
                // A drag stores its target bar as PendingLastBar (CheckAndSeti1 with isScrolling),
                // and that value is applied here once per frame.
                if (this.MainWindow2.PendingLastBar.HasValue)
                {
                    this.MainWindow2.LastBar = this.MainWindow2.PendingLastBar.Value;
                    this.MainWindow2.PendingLastBar = null;
                }
                ChartSeries2 series = seriesRenderer.Series as ChartSeries2;
                if (series != null)
                {
                    // The right margins are converted from percent again, since bar width or
                    // window width may have changed since they were set.
                    this.BarsToRightBars = this.BarsFromPercent(this.BarsToRightPercent);
                    this.BarsToRightOffsetBars = this.BarsFromPercent(this.BarsToRightOffset);
                    ClampWindowBars(this.MainWindow2, series, this.BarsToRightBars, this.BarsToRightOffsetBars);
                    for (int i = 1; i < this.WindowsContainer.Windows2.Count; i++)
                    {
                        this.WindowsContainer.Windows2[i].LastBar = this.MainWindow2.LastBar;
                        this.WindowsContainer.Windows2[i].BarWidth = this.MainWindow2.BarWidth;
                    }
                    // The first visible bar: with LastBar 199 and 100 visible bars, bar infos are
                    // built for bars 100 to 199.
                    int num = (int)(this.MainWindow2.LastBar - Math.Round(this.MainWindow2.VisibleBarCount)) + 1;
                    series.BuildBarInfos(num, this.MainWindow2.LastBar, this.CurrentInstrument);
                    // When no overlay is selected, or the selected one has lost its separate
                    // scale, the first overlay with IsActive set is chosen, or none.
                    if (this.SelectedOverlay == null || !this.SelectedOverlay.IsActive)
                    {
                        InstrumentChartController selected = null;
                        for (int j = 0; j < this.Overlays.Count; j++)
                        {
                            if (this.Overlays[j].IsActive)
                            {
                                selected = this.Overlays[j];
                                break;
                            }
                        }
                        this.SelectedOverlay = selected;
                    }
                    // Every other active overlay follows the selected overlay's scale type and
                    // autoscale setting.
                    if (this.SelectedOverlayItem != null)
                    {
                        for (int k = 0; k < this.Overlays.Count; k++)
                        {
                            if (this.Overlays[k] != this.SelectedOverlayItem && this.Overlays[k].IsActive)
                            {
                                this.Overlays[k].Settings.ScaleType = this.SelectedOverlayItem.Settings.ScaleType;
                                this.Overlays[k].Window.AutoScale = this.SelectedOverlay.Window.AutoScale;
                            }
                        }
                    }
                    // The main window's left price scale shows only while no overlay is selected;
                    // an overlay's own scale shows only when it is the selected one and active.
                    this.MainWindow2.LeftPriceScale.Visible = this.SelectedOverlay == null;
                    for (int i = 0; i < this.Overlays.Count; i++)
                    {
                        InstrumentChartController overlay = this.Overlays[i];
                        overlay.Window.BarWidth = this.MainWindow2.BarWidth;
                        overlay.PriceScale.Visible = (this.SelectedOverlay == this.Overlays[i] && this.SelectedOverlay.IsActive);
                        if (overlay.Renderer != null && overlay.Renderer.Series != null)
                        {
                            ((ChartSeries2)overlay.Renderer.Series).BuildBarInfos(num, this.MainWindow2.LastBar, overlay.instrumentCache);
                        }
                    }
                }
                base.DrawBitmap(gr);
                // Loading labels, debug text and the drop label are drawn only when the chart has
                // valid data.
                if (!this.HasCorrectData)
                {
                    return;
                }
                this.DrawLoadingLabels(gr);
                if (NativeGdi.DebugMode && NativeGdi.DebugMessages != null)
                {
                    for (int l = 0; l < NativeGdi.DebugMessages.Count; l++)
                    {
                        gr.DrawString(NativeGdi.DebugMessages[l], AppHost.AppContext2.GetInstance().FontList.GetDebugFont(), Brushes.Red, 20f, (float)(40 + l * 20));
                    }
                }
                // While an instrument is dragged over the chart, its label is drawn 15 pixels
                // right of the cursor, 21 pixels high and 3 pixels wider than the text.
                if (!string.IsNullOrEmpty(this.DropMessage))
                {
                    SizeF sizeF = gr.MeasureString(this.DropMessage, AppHost.AppContext2.GetInstance().FontList.GetDefaultFont());
                    Rectangle rectangle = new Rectangle(this.DropPoint.X + 15, this.DropPoint.Y, (int)sizeF.Width + 3, 21);
                    ThemeManager.DrawButtonImage(gr, this.DragOverImage, rectangle, AdvancedButtonGroupLocation.Single, true);
                    gr.DrawString(this.DropMessage, AppHost.AppContext2.GetInstance().FontList.GetDefaultFont(), ThemeManager.Instance.ActiveTheme.Brushes.ContentTextBrush, rectangle, StringFormats.CenterCenter);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Draws the loading label and the VWAP label, starting 25 pixels above the bottom of the
        /// main window. The first label's height plus 5 pixels is subtracted from the position
        /// before the VWAP label is drawn, so the VWAP label sits above the first.
        /// </summary>
        private void DrawLoadingLabels(Graphics gr)
        {
            int num = this.MainWindow2.ClientRectangle.Bottom - 25;
            bool flag;
            // The "loading" label shows while any of these applies: an indicator load thread is
            // running, tick volume is loading, Level2 is shown, or a visible profile is still
            // loading. The left profile is checked only when profiles are active; the right and
            // fill profiles are checked regardless. A load thread counts while it runs: one that
            // ends before its starter stores it stays in the field.
            if (this.IndicatorThread != null && this.IndicatorThread.IsAlive)
                flag = true;
            else if (this.CurrentSeriesRenderer.Series is ChartSeries2 && ((ChartSeries2)this.CurrentSeriesRenderer.Series).IsVolumeLoading)
                flag = true;
            else if (this.ShowLevel2)
                flag = true;
            else if (this.VolumeProfileActive && this.LeftVolumeProfile.Visible && this.LeftVolumeProfile.IsLoading)
                flag = true;
            else if (this.RightVolumeProfile.Visible && this.RightVolumeProfile.IsLoading)
                flag = true;
            else
                flag = (this.FillVolumeProfile.Visible && this.FillVolumeProfile.IsLoading);
            if (flag)
            {
                num -= this.DrawLoadingLabel(gr, this.LoadingDataText, this.DefaultFont, this.OverlayBackBrush, this.LoadingForeColor, new Point(this.MainWindow2.ClientRectangle.Left + 20, num), this.PulseTick);
                num -= 5;
            }
            // The VWAP label shows while the VWAP renderer has an update pending.
            if (this.CrosshairRenderer.HasPendingUpdate)
            {
                this.DrawLoadingLabel(gr, this.VwapCalculatingText, this.DefaultFont, this.OverlayBackBrush, this.LoadingForeColor, new Point(this.MainWindow2.ClientRectangle.Left + 20, num), this.PulseTick);
            }
        }

        /// <summary>
        /// Draws one rounded label with text and animated dots, and returns its height so callers
        /// can stack labels. The box starts at coords, sized to the text plus three dots. If that
        /// width plus 15 pixels of padding on each side exceeds 140, the box is inflated by 15
        /// horizontally and 9 vertically on every side, which also moves it up and left; otherwise
        /// it becomes exactly 140 wide and the text height plus 18 high, with coords as its
        /// top-left corner.
        /// </summary>
        public int DrawLoadingLabel(Graphics gr, string text, Font font, Brush backBrush, Color foreColor, Point coords, int tick)
        {
            int num = 15;
            int num2 = 9;
            int num3 = 140;
            Size size = Size.Round(gr.MeasureString(text, font));
            Size size2 = Size.Round(gr.MeasureString("...", font));
            Rectangle rectangle = new Rectangle(coords, new Size(size.Width + size2.Width, size.Height));
            // Example: text 80 wide and dots 12 wide give 122, within 140, so the box is 140 wide;
            // text 120 wide gives 162, so the box is inflated to 162.
            if (size.Width + size2.Width + num * 2 > num3)
            {
                rectangle.Inflate(num, num2);
            }
            else
            {
                rectangle.Size = new Size(num3, num2 * 2 + size.Height);
            }
            App.Runtime.ThemeManager.DrawRoundedPanelCorners(gr, rectangle, 7, text, backBrush, foreColor, null, false, null, null, false, false);
            // tick dots follow the text. OnTimerTick cycles PulseTick through 0 to 3, so the dots
            // grow and then reset.
            string value = string.Empty.PadLeft(tick, '.');
            // Text and dots are centered as one block, measured as the text plus the full
            // three-dot width.
            int num4 = rectangle.X + rectangle.Width / 2 - (size.Width + size2.Width) / 2;
            int num5 = rectangle.Y + rectangle.Height / 2 - size.Height / 2 + 1;
            using (SolidBrush foreBrush = new SolidBrush(foreColor))
            {
                gr.DrawString(text, font, foreBrush, (float)num4, (float)num5);
                gr.DrawString(value, font, foreBrush, (float)(num4 + size.Width + 2), (float)num5);
            }
            return rectangle.Height;
        }

        /// <summary>
        /// Keeps a window's last visible bar within range. The rules run in order, and later ones
        /// win. Example with 500 bars, barsToRight 10 and 100 visible bars: a last bar above 509
        /// becomes 509, one below 99 becomes 99, StickToEnd sets 509, and KeepRightOffset with
        /// userBarsToRight 25 sets 524. The default of -1 for userBarsToRight disables the last
        /// rule.
        /// </summary>
        public static void ClampWindowBars(ChartWindow window, ChartSeries2 series, int barsToRight, int userBarsToRight = -1)
        {
            if (window.LastBar > series.Count - 1 + barsToRight)
            {
                window.LastBar = series.Count - 1 + barsToRight;
            }
            if ((double)window.LastBar < window.VisibleBarCount - 1.0)
            {
                window.LastBar = (int)window.VisibleBarCount - 1;
            }
            if (window.StickToEnd)
            {
                window.LastBar = series.Count - 1 + barsToRight;
            }
            if (window.KeepRightOffset && userBarsToRight > 0)
            {
                window.LastBar = series.Count - 1 + userBarsToRight;
            }
        }

        /// <summary>
        /// After the base paint, and only when the chart has valid data, runs the control-level
        /// renderers over the windows with one shared set of draw parameters. Exceptions are
        /// swallowed.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            try
            {
                base.OnPaint(e);
                if (!this.HasCorrectData)
                {
                    return;
                }
                object advancedParamsForRenderer = this.GetAdvancedParamsForRenderer(e.Graphics);
                for (int i = 0; i < this.Renderers.Count; i++)
                {
                    this.Renderers[i].Draw(e.Graphics, this.MainWindowRef, this.WindowsContainer, advancedParamsForRenderer);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Releases the chart's parts in an order the steps depend on. Overlays and window
        /// renderers go first. Then come this chart's own cash item, but not one that came from a
        /// strategy or an outside caller, then the load token, the load thread and the indicators;
        /// removing the indicators reads WindowsContainer, so it must come before that field is
        /// cleared below. The chart ID stays in UsedChartIds here; DisposeChart removes it first.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                this.RemoveAllOverlays();
                if (this.WindowsContainer != null)
                {
                    foreach (ChartWindow window in this.WindowsContainer.Windows2)
                    {
                        foreach (ChartIndicatorBase renderer in window.AllRenderers)
                        {
                            renderer.Dispose();
                        }
                    }
                }
            }
            catch
            {
            }
            // Only an Own cash item is removed here; External and Strategy items stay with whoever
            // supplied them.
            if (this.CurrentCashItemRef != null && this.CashItemState == CashItemSource.Own)
            {
                this.CurrentCashItemRef.Remove();
            }
            if (this.CancellationSource != null)
            {
                this.CancellationSource.Cancel();
            }
            this.AbortHistoryLoading();
            // Indicators are removed with dispose set but not synchronously, so their removal from
            // the cash item is queued on the thread pool.
            this.RemoveAllIndicators(true, false);
            if (this.ChartModel != null)
            {
                this.UnsubscribeQuotes(this.ChartModel.Instrument);
            }
            // From here on, the ChartHost members return their neutral values and DrawBitmap
            // returns early.
            this.IsDisposed = true;
            this.IsRendering = true;
            if (this.MainWindow2 != null)
            {
                this.MainWindow2.Tools.SelectedToolsChanged -= new Action<List<ChartDrawing>>(this.OnSelectedToolsChanged);
                this.MainWindow2 = null;
            }
            if (this.InfoOverlay != null)
            {
                this.InfoOverlay.Dispose();
                this.InfoOverlay = null;
            }
            if (this.ClickOverlay != null)
            {
                this.ClickOverlay.Dispose();
                this.ClickOverlay = null;
            }
            this.BackgroundBrush?.Dispose();
            this.BackgroundBrush = null;
            this.BackgroundTexture?.Dispose();
            this.BackgroundTexture = null;
            if (this.ChartActions != null)
            {
                this.ChartActions.Stop();
                this.ChartActions.Dispose();
                this.ChartActions = null;
            }
            this.SelectedOverlay = null;
            this.DataCache = null;
            this.CurrentSeriesRenderer = null;
            this.WindowsContainer = null;
            this.TerminalScreens = null;
            this.Renderers.Clear();
            this.ToolCreator = null;
            if (this.ContextMenuOverride != null)
            {
                if (this.ContextMenuOverride is IAssignableMenu)
                {
                    ((IAssignableMenu)this.ContextMenuOverride).UnAssign(this);
                }
                this.ContextMenuOverride = null;
            }
            this.ActionProcessorField = null;
            if (this.ChartModel != null)
            {
                // The data cache is looked up only while AppContext is still set, which is why
                // this runs before AppContext is cleared below.
                global::TradeHistory.DataCache2 dataCache = (this.AppContext == null ? null : UserSession.Current.DCache);
                if (dataCache != null)
                {
                    dataCache.StaticDataChanged -= new EventHandler(this.ChartModel.OnDataRefreshed);
                }
                this.ChartModel.ModelItemChanged -= new ItemChangedHandler<ChartPropertyKey>(this.MVCModelItemChanged);
                this.ChartModel.Dispose();
                this.ChartModel = null;
            }
            if (this.AppContext != null)
            {
                ChartTools.ToolManager.Instance.ToolChanged -= new ToolEventHandler(this.OnToolChanged);
                // Detaches the tool and history-reload handlers the constructor attached.
                UserSession.Current.RemoveHistoryReloadHandler(new Action<HistoryReloadResponse>(this.OnHistoryReloaded));
                this.AppContext = null;
            }
            if (this.CommandExecutor != null)
            {
                this.CommandExecutor = null;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Uses the base class's menu only while the chart has valid data, falls back to
        /// ContextMenuOverride, and shows whichever menu it found at the cursor position.
        /// </summary>
        public override ContextMenuStrip GetContextMenu(MouseEventArgs e, AdvancedChartBase chart)
        {
            ContextMenuStrip contextMenuStrip = null;
            if (this.HasCorrectData)
            {
                contextMenuStrip = base.GetContextMenu(e, chart);
            }
            if (contextMenuStrip == null)
            {
                contextMenuStrip = this.ContextMenuOverride;
            }
            if (contextMenuStrip != null)
            {
                contextMenuStrip.Show(Cursor.Position);
            }
            return contextMenuStrip;
        }

        /// <summary>
        /// True once the series has at least one bar, the loading flag is off and no error text is
        /// set. While a load has the loading flag set, this is false, which suppresses the
        /// control-level renderers and the loading labels.
        /// </summary>
        public override bool HasCorrectData
        {
            get
            {
                return this.CurrentSeries != null && this.CurrentSeries.Count >= 1 && !this.LoadingFlag && string.IsNullOrEmpty(this.ErrorText);
            }
        }

        /// <summary>
        /// Draws nothing until the first load attempt finishes, and nothing while a load runs for a
        /// chosen instrument and time frame. Otherwise the message is the error text if one is set,
        /// else the no-data text with the instrument name and time frame, else NoDataText or the
        /// generic no-data text.
        /// </summary>
        protected override void DrawNoData(Graphics gr)
        {
            if (!this.InitialLoadDone)
            {
                return;
            }
            if (this.HistoryLoadState == HistoryLoadStage.Loading || this.LoadingFlag)
            {
                if (this.CurrentInstrument != null && this.CurrentTimeFrame != null)
                {
                    return;
                }
            }
            if (!string.IsNullOrEmpty(this.ErrorText))
            {
                this.NoDataMessage = this.ErrorText;
            }
            else if (this.CurrentInstrument != null && this.CurrentTimeFrame != null)
            {
                this.NoDataMessage = Localization2.Translate("chart.noAvailableData") + " " + this.CurrentInstrument.DisplayName + " " + this.CurrentTimeFrame.ToString() + " ...      ";
            }
            else
            {
                this.NoDataMessage = this.NoDataText ?? Localization2.Translate("chart.noAvailableData");
            }
            base.DrawNoData(gr);
        }

        /// <summary>
        /// Sends the Cancel action through the action processor; the Escape key calls this with the
        /// default context.
        /// </summary>
        public override bool CancelAction(ChartAction context)
        {
            return this.ActionProcessorField.ProcessAdvancedChartAction(ContextMenuFactory.CreateActionMessage(MenuAction.Cancel, context, true), false);
        }

        /// <summary>
        /// Starts an asynchronous history load. It resets the debug trace, notes the start time,
        /// and returns at once while the session is not ready. The current series is detached from
        /// its cash item, any running load thread is aborted, and LoadHistoryWorker is started on
        /// the thread pool. The argument array must match the order the worker unpacks:
        /// description, time frame, reload, token, quiet flag. The reload flag arrives in the
        /// worker as isAlreadySubscribed. Exceptions are swallowed.
        /// </summary>
        private void LoadHistory(InstrumentDescription instrDescription, ChartSelection timeFrameInfo, CancellationToken token, bool reload = false, bool quiteLoad = false)
        {
            NativeGdi.DebugTimer = this.RenderTimer;
            NativeGdi.DebugMessages = new List<string>();
            this.RenderTimer.Invalidated = true;
            this.LoadStartTime = DateTime.Now;
            NativeGdi.Trace("Start change instrument: " + this.LoadStartTime.ToString("H:mm:s:fff"));
            this.RenderTimer.Invalidated = true;
            if (!UserSession.Current.IsReady)
            {
                return;
            }
            if (this.CurrentSeriesRenderer != null && this.CurrentSeriesRenderer.Series != null)
            {
                ((ChartSeries2)this.CurrentSeriesRenderer.Series).DetachCashItem();
            }
            try
            {
                if (NativeGdi.DebugMode)
                {
                    Utils.Log("Reloading chart history", Array.Empty<object>());
                }
                this.AbortHistoryLoading();
                this.LoadThread = ThreadPoolHost.Run(new WaitCallback(this.LoadHistoryWorker), new object[]
                {
                    instrDescription,
                    timeFrameInfo,
                    reload,
                    token,
                    quiteLoad
                });
                this.LoadThread.Name = "ChartWrapper::LoadHistoryNew()";
            }
            catch
            {
            }
        }

        /// <summary>
        /// Loads the history and hands it to the chart, on a thread-pool thread. It builds the
        /// request, gets a cash item according to where the chart's data comes from, applies it,
        /// reattaches the indicators, and starts the indicator data load and the VWAP reload. For a
        /// Normal result it then waits for the indicator load before raising AllLoadingFinished.
        /// Any exception ends it quietly, and InitialLoadDone is set in every case so that
        /// DrawNoData starts showing messages.
        /// </summary>
        private void LoadHistoryWorker(object obj)
        {
            try
            {
                // The progress object supplies the status text shown while loading;
                // RaiseLoadHistoryNewFinished clears it again.
                HistoryLoadCallback historyCallback = new HistoryLoadCallback();
                this.SetHistoryInfo(new Func<string>(historyCallback.GetStatusText));
                this.LoadHistoryNewStarted?.Invoke();
                InstrumentDescription instrDescription = (InstrumentDescription)((object[])obj)[0];
                ChartSelection timeFrame = (ChartSelection)((object[])obj)[1];
                bool isAlreadySubscribed = (bool)((object[])obj)[2];
                CancellationToken token = (CancellationToken)((object[])obj)[3];
                bool quiteLoad = (bool)((object[])obj)[4];
                // The loading flag is set only for a non-quiet load before any history stage has
                // started. Quiet loads, such as ContinueLoading, keep the current picture.
                if (!quiteLoad && this.HistoryLoadState == HistoryLoadStage.NotStarted)
                {
                    this.SetLoading(true);
                }
                HistoryRequest request = this.CreateHistoryParams();
                request.SetAlreadySubscribed(isAlreadySubscribed);
                request.Progress = historyCallback;
                // A range whose start is not before its end is rejected with an error box; the
                // check applies only when both ends are set. The loading flag set above is cleared
                // again.
                if (request.StartTicks != -1L && request.EndTicks != -1L && request.StartTicks >= request.EndTicks)
                {
                    MessageBoxes.ShowMessage(Localization2.Translate("chart.incorrectRange"), Localization2.Translate("chart.rangeError"), global::Dialogs.PromptButtons.OK, global::Dialogs.PromptIcon.Error);
                    if (!quiteLoad)
                    {
                        this.SetLoading(false);
                    }
                    return;
                }
                CashItem cashItem = null;
                // An external source that has lost its cash item falls back to Own, so a new item
                // is created below.
                if (this.CashItemState == CashItemSource.External && this.CurrentCashItemRef == null)
                {
                    this.CashItemState = CashItemSource.Own;
                }
                // History is reloaded into the cash item only while no error is shown and
                // ShowHistoryStatus is on.
                bool reloadHistory = string.IsNullOrEmpty(this.ErrorText) && this.ShowHistoryStatus;
                // A strategy's cash item for the same instrument is reused rather than replaced:
                // it is cleared and, when history is to be reloaded, reloaded with the request.
                if (this.CashItemState == CashItemSource.Strategy && this.CurrentInstrument?.InstrumentDescription == this.CurrentCashItem?.InstrumentDescription)
                {
                    if (this.CurrentCashItemRef != null)
                    {
                        this.CurrentCashItemRef.Clear();
                    }
                    cashItem = this.CurrentCashItemRef;
                    if (reloadHistory)
                    {
                        cashItem.Reload(0, null, true, request);
                    }
                }
                else if (timeFrame.GetAnalysisKind() == SelectionKind.Standard || (timeFrame.GetKind() == SelectionKind.Cluster && UserSession.Current.IsFunctionAllowed("FUNCTION_CHART_CLUSTER")) || (timeFrame.GetKind() == SelectionKind.Profile && UserSession.Current.IsFunctionAllowed("FUNCTION_CHART_MARKET_PROFILE")))
                {
                    // The chart's previous own item is removed before a new one is fetched.
                    if (this.CurrentCashItemRef != null && this.CashItemState == CashItemSource.Own)
                    {
                        this.CurrentCashItemRef.Remove();
                    }
                    QuoteSubscriptionService subscriptionService = null;
                    if (this.DataCache != null)
                    {
                        subscriptionService = this.DataCache.GetSubscriptionService();
                    }
                    NativeGdi.Trace("Start create CashItem and LoadHistory");
                    // The item is fetched or created for the instrument with the request's options
                    // and the session's subscription service; the fourth argument passes
                    // !quiteLoad.
                    this.CurrentCashItemRef = cashItem = CashItem.GetOrCreate(instrDescription, request.Options, subscriptionService, !quiteLoad, false, true);
                    this.CashItemState = CashItemSource.Own;
                    if (reloadHistory)
                    {
                        this.CurrentCashItemRef.Reload(0, null, true, request);
                    }
                    NativeGdi.Trace("End create CashItem and LoadHistory");
                }
                // Three signals end the wait below: one after ReattachIndicators, one from
                // LoadIndicatorsDataWorker when it finishes, and one just before the wait.
                CountdownEvent loadingCountdown = new CountdownEvent(3);
                NativeGdi.Trace("Start apply CashItem To renderers");
                // outerReplace is false, so the ownership state chosen above is kept.
                CashApplyResult applyResult = this.ApplyCashItem(cashItem, false, token, request.GetForceReload(), false);
                NativeGdi.Trace("End apply CashItem To renderers");
                if (!quiteLoad)
                {
                    // A non-quiet load moves the view to the newest bar; ContinueLoading keeps the
                    // user's position.
                    this.ScrollToEnd();
                }
                // Overlays show as loading until UpdateOverlaysWorker has given them new series.
                for (int i = 0; i < this.Overlays.Count; i++)
                {
                    this.Overlays[i].Renderer.IsLoading = true;
                }
                // Indicators are rebuilt on the new cash item before their data is loaded.
                this.ReattachIndicators(cashItem, request);
                loadingCountdown.Signal();
                if (applyResult == CashApplyResult.Normal)
                {
                    this.LoadIndicatorsData(null, request.GetForceReload(), token, loadingCountdown);
                    // The VWAP lines subscribe on the chart's thread, so that each marks itself loading
                    // before its answer, which comes through the chart's message queue.
                    if (this.InvokeRequired)
                        this.BeginInvoke(new Action(() => this.CrosshairRenderer.ReloadLines(request.GetForceReload())));
                    else
                        this.CrosshairRenderer.ReloadLines(request.GetForceReload());
                }
                // The active drawing tool restarts with the same tool type on the new data.
                if (this.ToolCreator != null && this.ToolCreator.CurrentTool != null)
                {
                    this.ToolCreator.Reset(this.ToolCreator.CurrentTool.ToolType);
                }
                // A manually scaled main window is asked to autoscale once after a non-quiet load.
                if (!quiteLoad && this.MainWindow2 != null && !this.MainWindow2.AutoScale)
                {
                    this.MainWindow2.RequestAutoscale();
                }
                if (!quiteLoad)
                {
                    this.SetLoading(false);
                }
                // After an instrument or selection change, which sets AutoscaleNeeded in
                // MVCModelItemChanged, every range provider in the main window resets to its
                // default range. This happens once, and only when the data is valid.
                if (this.HasCorrectData && this.AutoscaleNeeded)
                {
                    foreach (ChartIndicatorBase renderer in this.MainWindow2.AllRenderers.Where((ChartIndicatorBase x) => x is IChartRangeProvider))
                    {
                        ((IChartRangeProvider)renderer).SetDeafaultRange(this.MainWindow2, false);
                    }
                    this.AutoscaleNeeded = false;
                }
                this.UpdateWindowsVisibility();
                this.RefreshWindowsDrawing();
                this.RenderTimer.Invalidated = true;
                // OnHistoryLoaded starts the overlay reload. Once the window handle exists it runs
                // on the UI thread through BeginInvoke; before that it runs directly on this
                // thread.
                if (this.Created)
                {
                    base.BeginInvoke(new WaitCallback(this.OnHistoryLoaded), new object[]
                    {
                        instrDescription
                    });
                }
                else
                {
                    this.OnHistoryLoaded(instrDescription);
                }
                // Listeners get the cash item, then the history info provider is cleared.
                this.RaiseLoadHistoryNewFinished(cashItem);
                // Cleared before the wait below, so AbortHistoryLoading in a later load does not
                // target this thread while it waits for the indicators.
                this.LoadThread = null;
                DateTime now = DateTime.Now;
                NativeGdi.Trace("Finish change instrument: " + now.ToString("H:mm:s:fff"));
                NativeGdi.Trace("Total time: " + (now - this.LoadStartTime).ToString());
                NativeGdi.Trace("Start Drawing on chart");
                this.RenderTimer.RedrawIfNeeded();
                // Only a Normal apply started the indicator load, so only then is the countdown
                // waited on. The wait takes the load's token: a newer ReloadChart cancels it, the
                // wait throws, the catch ends the worker, and AllLoadingFinished is not raised for
                // the old load.
                if (applyResult == CashApplyResult.Normal)
                {
                    loadingCountdown.Signal();
                    loadingCountdown.Wait(token);
                    this.RaiseAllLoadingFinished();
                }
                else
                {
                    // For any other result, the AllLoadingFinished watch event is raised through
                    // ChartActions on the thread pool.
                    ThreadPoolHost.Run(new WaitCallback(this.ChartActions.RaiseWatch), WatchEvent.AllLoadingFinished);
                }
            }
            catch
            {
            }
            finally
            {
                this.InitialLoadDone = true;
            }
        }

        public bool ShowHistoryStatus
        {
            get
            {
                return this.ShowHistoryStatusFlag;
            }
            // Read by LoadHistoryWorker: while this is off, the cash item is not reloaded with
            // history.
            set
            {
                this.ShowHistoryStatusFlag = value;
            }
        }

        /// <summary>
        /// Puts a cash item on the chart and returns the watcher's verdict, which is Normal unless
        /// ChartActions reports otherwise. With outerReplace, the item comes from outside: the
        /// chart's own item is removed, and the new one is marked External, so this chart does not
        /// remove it later. The item is wrapped in a new series, and every renderer, the navigator,
        /// the time scale and each window converter are pointed at it; the old series and preview
        /// are disposed only after the switch.
        /// </summary>
        public CashApplyResult ApplyCashItem(CashItem newCashItem, bool animation = false, object token = null, bool forceReload = false, bool outerReplace = true)
        {
            if (outerReplace)
            {
                if (this.CurrentCashItemRef != null && this.CashItemState == CashItemSource.Own)
                {
                    this.CurrentCashItemRef.Remove();
                }
                this.CurrentCashItemRef = newCashItem;
                this.CashItemState = CashItemSource.External;
            }
            CashApplyResult result = CashApplyResult.Normal;
            // On a chart whose model is gone, only the ownership step above has run.
            if (this.ChartModel == null)
            {
                return result;
            }
            ChartSeries2 oldSeries = (this.CurrentSeriesRenderer != null) ? ((ChartSeries2)this.CurrentSeriesRenderer.Series) : null;
            ChartSeries2 oldPreviewSeries = (this.MiniChartRenderer != null) ? ((ChartSeries2)this.MiniChartRenderer.InfoItem.Series) : null;
            ChartSeries2 newSeries;
            // Animation, used by ApplyCashPreview, wraps the item in a LimitedSeries. Otherwise it
            // becomes an ExtraDataSeries when UseExtraDataSeries is set, else a ChartSeries2 that
            // takes the token and the force-reload flag.
            if (animation)
            {
                newSeries = new LimitedSeries(newCashItem, this.ChartModel.RangeStart, this.ChartModel.HistoryStartDate, this.ScaleSettings);
            }
            else
            {
                newSeries = this.UseExtraDataSeries ? new ExtraDataSeries(newCashItem, this.ChartModel.RangeStart, this.ChartModel.HistoryStartDate, this.ScaleSettings, this.ChartModel.RangeType) : new ChartSeries2(newCashItem, this.ChartModel.RangeStart, this.ChartModel.HistoryStartDate, this.ScaleSettings, this.ChartModel.RangeType, true, token, forceReload);
            }
            if (this.ChartActions != null)
            {
                result = this.ChartActions.Apply(newSeries, this.ChartModel);
            }
            // The new series takes over the old series' offset.
            if (oldSeries != null)
            {
                newSeries.Offset = oldSeries.Offset;
            }
            // The mini chart gets its own clone of the series, with its own converter.
            ChartSeries2 previewSeries = newSeries.Clone();
            this.CurrentSeriesRenderer.Series = newSeries;
            this.FillVolumeProfile.Series = newSeries;
            this.VolumeRenderer.CashSeries = newSeries;
            this.MiniChartRenderer.InfoItem.Series = previewSeries;
            this.MiniChartRenderer.PreviewWindow.Converter = new CoordinateConverter(this.MiniChartRenderer.PreviewWindow, previewSeries);
            this.TimeLabelRenderer.Series = newSeries;
            this.ProfileScaleRenderer.Data = newSeries.CashItem.GetBrokerInfo();
            this.CrosshairRenderer.ChartSeries = newSeries;
            this.MarkerRenderer.BarData = newSeries.CashItem;
            this.WindowsContainer.Navigator.Series = newSeries;
            this.WindowsContainer.TimeScale.Series = newSeries;
            // Each window gets a converter bound to the new series. Statistics indicators also get
            // the series, and they get the token only when it is a CancellationToken.
            foreach (ChartWindow window in this.WindowsContainer.Windows2)
            {
                window.Converter = new CoordinateConverter(window, newSeries);
                BarStatisticsIndicator statistics = window.FindRendererOfType<BarStatisticsIndicator>();
                if (statistics != null)
                {
                    statistics.ActiveSeries = newSeries;
                    if (token != null && token is CancellationToken)
                    {
                        statistics.CancelToken = (CancellationToken)token;
                    }
                }
            }
            foreach (AdvancedChartBaseIndicatorRenderer renderer in this.IndicatorRenderers)
            {
                renderer.Series = newSeries;
            }
            // The volume profiles and the pattern renderer receive the cash item only for a Normal
            // result.
            if (result == CashApplyResult.Normal)
            {
                if (this.LeftVolumeProfile != null)
                {
                    this.LeftVolumeProfile.DataSource = newCashItem;
                }
                if (this.RightVolumeProfile != null)
                {
                    this.RightVolumeProfile.DataSource = newCashItem;
                }
                if (this.FillVolumeProfile != null)
                {
                    this.FillVolumeProfile.DataSource = newCashItem;
                }
                if (this.DragRenderer != null)
                {
                    this.DragRenderer.BarData = newCashItem;
                }
            }
            // The old series are disposed after every renderer has been moved to the new one.
            if (oldSeries != null)
            {
                oldSeries.Dispose();
            }
            if (oldPreviewSeries != null)
            {
                oldPreviewSeries.Dispose();
            }
            this.RequestRedraw();
            return result;
        }

        /// <summary>
        /// HasCorrectData and DrawNoData read this flag. LoadHistoryWorker sets and clears it
        /// around non-quiet loads, and drags are ignored while it is set.
        /// </summary>
        public void SetLoading(bool loading)
        {
            this.LoadingFlag = loading;
        }

        public bool IsLoading
        {
            get
            {
                return this.LoadingFlag;
            }
        }

        /// <summary>
        /// Aborts the history loading.
        /// </summary>
        private void AbortHistoryLoading()
        {
            // Waits 100 ms, then aborts the load thread and forgets it. The null-conditional
            // covers the worker clearing LoadThread itself during the wait; exceptions from the
            // abort are swallowed.
            if (this.LoadThread != null)
            {
                try
                {
                    Thread.Sleep(100);
                    this.LoadThread?.Abort();
                    this.LoadThread = null;
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Builds the history request for the current chart: account ids, instrument, a copy of the
        /// selection, the user id as pin, the trades flag, and the model's range corrected by
        /// Utils.CorrectChartDataPeriod, with the session flag set when the range type is Session.
        /// The selection is duplicated so that changes to the request's options leave the model's
        /// selection untouched. The time frame must be set, since Duplicate is called on it.
        /// </summary>
        internal HistoryRequest CreateHistoryParams()
        {
            HistoryRequest request = new HistoryRequest();
            // Falls back to an empty account id when the cache, user or account is missing.
            request.InstrumentsAccount = this.DataCache?.GetUser()?.Account?.AccountId ?? string.Empty;
            request.Account = this.CurrentAccount;
            request.SetInstrument(this.CurrentInstrument);
            request.Options = this.CurrentTimeFrame.Duplicate();
            request.Pin = ((this.DataCache != null && this.DataCache.GetUser() != null) ? this.DataCache.GetUser().Id : "");
            request.SetTradesHistory(this.HistoryType == ChartSeriesKind.Trades);
            request.StartTicks = this.ChartModel.RangeStart.Ticks;
            request.EndTicks = this.ChartModel.HistoryStartDate.Ticks;
            Utils.CorrectChartDataPeriod(ref request.StartTicks, ref request.EndTicks, this.CurrentInstrument?.InstrumentDescription, this.CurrentSeries != null ? this.CurrentSeries.CashItem : null, null, false, this.ChartModel.RangeType == RangeKind.Session);
            request.SetIncremental(false);
            // For cluster selections on instruments with Matched volume history, the request's
            // price type is forced to 1.
            // (The selection's kind: its mode's cluster study. Matched volume history = the actual
            // traded volume, Charting3.VolumeHistoryMode.Actual.)
            if (request.Options.GetKind() == SelectionKind.Cluster)
            {
                Trading.Orders.IInstrument instrument = this.CurrentInstrument;
                bool matched = instrument != null && instrument.VolumeHistoryMode == Charting3.VolumeHistoryMode.Actual;
                if (matched)
                {
                    request.Options.HistoryType = 1;
                }
            }
            return request;
        }

        /// <summary>
        /// Runs after each history load and starts the overlay reload.
        /// </summary>
        private void OnHistoryLoaded(object obj)
        {
            this.UpdateOverlays2();
        }

        public event Action<CashItem> LoadHistoryNewFinished;

        /// <summary>
        /// Raises LoadHistoryNewFinished with the loaded cash item, then clears the history info
        /// provider through RefreshOverlays.
        /// </summary>
        protected void RaiseLoadHistoryNewFinished(CashItem cashItem)
        {
            this.LoadHistoryNewFinished?.Invoke(cashItem);
            this.RefreshOverlays();
        }

        /// <summary>
        /// Installs the function whose text describes the load in progress.
        /// </summary>
        public void SetHistoryInfo(Func<string> getHistoryInfo)
        {
            this.HistoryInfoProvider.SetProvider(getHistoryInfo);
        }

        /// <summary>
        /// Only clears the history info provider.
        /// </summary>
        public void RefreshOverlays()
        {
            this.HistoryInfoProvider.Clear();
        }

        /// <summary>
        /// Raised by LoadHistoryWorker once the history and the indicator data of a Normal load
        /// have finished.
        /// </summary>
        public void RaiseAllLoadingFinished()
        {
            this.AllLoadingFinished?.Invoke();
        }

        public event UpdateCallback AllLoadingFinished;

        /// <summary>
        /// Raised by LoadHistoryWorker on its own thread before it builds the request.
        /// </summary>
        public event Action LoadHistoryNewStarted;

        public InstrumentChartController SelectedOverlay
        {
            get
            {
                return this.SelectedOverlayItem;
            }
            // SelectedOverlayWrapper reads and writes the same field, so the second assignment
            // stores the value just set again.
            set
            {
                this.SelectedOverlayItem = value;
                if (this.SelectedOverlayWrapper != null)
                {
                    this.SelectedOverlayWrapper = value;
                }
            }
        }

        /// <summary>
        /// Adds an overlaid instrument: a new controller whose window is registered with the
        /// indicators renderer. Plates and layout are then refreshed, so the overlay scale width is
        /// measured. Data is loaded here only when callUpdateOverlays is set; LoadOverlays passes
        /// false and relies on UpdateOverlays2, which OnHistoryLoaded starts after the next history
        /// load.
        /// </summary>
        public InstrumentChartController AddOverlay(InstrumentDescription instrDescr, bool callUpdateOverlays, AdvancedChartDrawingType style, int historyType)
        {
            InstrumentChartController overlay = new InstrumentChartController(this);
            overlay.Instrument = instrDescr;
            overlay.HistoryType = historyType;
            overlay.DrawingType = style;
            this.IndicatorsRenderer.AdvChartItems.Add(overlay.Window);
            this.Overlays.Add(overlay);
            this.UpdatePlates();
            this.LayoutWindowsContainers();
            if (callUpdateOverlays)
            {
                this.UpdateOverlays2();
            }
            this.RenderTimer.Invalidated = true;
            return overlay;
        }

        /// <summary>
        /// Removes an overlay. It clears the selection if it pointed at this overlay, removes the
        /// cash item of the overlay's series, unregisters its window, refreshes the plates and
        /// disposes the controller. A null overlay passes through the null checks.
        /// </summary>
        public void RemoveOverlay(InstrumentChartController over)
        {
            if (this.SelectedOverlay == over)
            {
                this.SelectedOverlay = null;
            }
            ChartSeries2 series = (over != null ? over.Renderer?.Series : null) as ChartSeries2;
            if (series != null && series.CashItem != null)
            {
                series.CashItem.Remove();
            }
            this.IndicatorsRenderer.AdvChartItems.Remove(over != null ? over.Window : null);
            this.Overlays.Remove(over);
            this.UpdatePlates();
            over?.Dispose();
            this.RenderTimer.Invalidated = true;
        }

        /// <summary>
        /// Works on a copy because RemoveOverlay removes entries from Overlays.
        /// </summary>
        public void RemoveAllOverlays()
        {
            List<InstrumentChartController> list = new List<InstrumentChartController>();
            list.AddRange(this.Overlays);
            foreach (InstrumentChartController over in list)
            {
                this.RemoveOverlay(over);
            }
        }

        /// <summary>
        /// Restarts the overlay load. It returns while the session is not ready or after Dispose
        /// has cleared DataCache; otherwise it aborts a running overlay thread and starts
        /// UpdateOverlaysWorker with the current selection object. Exceptions are swallowed.
        /// </summary>
        public void UpdateOverlays2()
        {
            try
            {
                if (!UserSession.Current.IsReady || this.DataCache == null)
                {
                    return;
                }
                if (this.OverlayThread != null)
                {
                    try
                    {
                        this.OverlayThread.Abort();
                        this.OverlayThread = null;
                    }
                    catch
                    {
                    }
                }
                this.OverlayThread = ThreadPoolHost.Run(new WaitCallback(this.UpdateOverlaysWorker), this.CurrentTimeFrame);
                if (this.OverlayThread != null)
                {
                    this.OverlayThread.Name = "ChartWrapper::UpdateOverlays()";
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Loads the overlays one after another on the thread pool, each request reusing the
        /// chart's range and account. Each cash item is loaded synchronously and wrapped in a
        /// LinkedSeries tied to the main series. An exception stops the loop and leaves the later
        /// overlays marked as loading; OverlayThread is cleared in either case.
        /// </summary>
        private void UpdateOverlaysWorker(object obj)
        {
            ChartSelection timeFrame = (ChartSelection)obj;
            try
            {
                for (int i = 0; i < this.Overlays.Count; i++)
                {
                    InstrumentChartController overlay = this.Overlays[i];
                    HistoryRequest request = new HistoryRequest();
                    Account account = this.DataCache?.GetUser()?.Account;
                    request.InstrumentsAccount = (account != null) ? account.AccountId : "";
                    request.Account = this.ChartModel.Account;
                    // Each overlay uses the chart's period, session and aggregation (the time
                    // frame's mode: data type, cluster / profile study) with its own history type.
                    request.Options = new ChartSelection(timeFrame.Period, overlay.HistoryType, timeFrame.Mode, this.ChartModel.Account?.SpreadPlan, timeFrame.OnlyMainSession);
                    request.StartTicks = this.ChartModel.RangeStart.Ticks;
                    request.EndTicks = this.ChartModel.HistoryStartDate.Ticks;
                    request.SetInstrument(overlay.instrumentCache);
                    this.CreateHistoryParams();
                    LinkedSeries series = new LinkedSeries(CashItem.Load(overlay.Instrument, request, this.DataCache, true), this.ChartModel.RangeStart, this.ChartModel.HistoryStartDate, overlay.Settings, this.CurrentSeriesRenderer.Series as ChartSeries2);
                    overlay.Renderer.Series = series;
                    // A price range still at 0 to 0 means the window was never scaled, so it
                    // autoscales once.
                    if (overlay.Window.PriceMin == 0.0 && overlay.Window.PriceMax == 0.0)
                    {
                        overlay.Window.RequestAutoscale();
                    }
                    overlay.Renderer.IsLoading = false;
                }
            }
            catch
            {
            }
            this.OverlayThread = null;
        }

        /// <summary>
        /// Handles mouse movement. While dragging, the pixel distance is turned into bars and
        /// prices to pan the view. Otherwise the control-level renderers and then the base class
        /// get the move, and with synchronized crosshairs in trading mode the cursor's time and
        /// price are sent to the sync-cursor screen.
        /// </summary>
        public override bool ProcessMouseMove(ChartHitMouseEventArgs e)
        {
            bool flag = false;
            this.LastMouseEvent = e;
            if (this.MouseDragState == MouseMode.Dragging)
            {
                // Panning is ignored while loading and while the navigator's scrolling is locked
                // by EnableScrollLock.
                if (!this.LoadingFlag && (this.WindowsContainer.Navigator == null || this.WindowsContainer.Navigator.ScrollEnabled))
                {
                    // Bars moved equals pixels moved divided by pixels per bar. Example: an 800 px
                    // window showing 100 bars has 8 px per bar, so a 40 px drag to the right gives
                    // 5, and the last bar moves 5 bars back. The new position is stored as pending
                    // and applied by DrawBitmap.
                    double num = (e.Location.X - this.MouseDownPoint.X) / (this.MainWindow2.ClientRectangle.Width / this.MainWindow2.VisibleBarCount);
                    this.CheckAndSeti1((int)Math.Round(this.DragStartBar - num), true, null, null, true, true);
                    ChartWindow window = (this.SelectedOverlayWrapper != null) ? this.SelectedOverlayWrapper.Window : this.MainWindowRef;
                    // Vertical panning happens only with manual scaling, and only in the window
                    // where the drag started or in the selected overlay's window.
                    if (window != null && !window.AutoScale)
                    {
                        ChartWindow startWindow = (this.SelectedOverlayWrapper != null) ? this.SelectedOverlayWrapper.Window : this.FindWindowAtPoint3(this.MouseDownPoint);
                        if (startWindow == window)
                        {
                            // Price moved equals pixels moved divided by pixels per price unit.
                            // Example: a 400 px window spanning 10 units has 40 px per unit, so a
                            // 20 px move downward adds 0.5 to both ends of the range. An inverted
                            // window (IsPlotEnabled) reverses the sign.
                            double num2 = (e.Location.Y - this.MouseDownPoint.Y) / (window.ClientRectangle.Height / (window.PriceMax - window.PriceMin));
                            if (window.IsPlotEnabled)
                            {
                                num2 *= -1.0;
                            }
                            window.SetMinMaxScale(this.DragStartMax + num2, this.DragStartMin + num2, (this.ScaleSettings.ScaleType == DataMode.Logarithmic) ? this.ScaleSettings.LogScale : null, false);
                        }
                    }
                    this.UpdateCursor(e);
                    base.ProcessChartDragging(e);
                    flag = true;
                    e.Handled = true;
                }
            }
            else
            {
                // Every control renderer sees the move, and the result kept is the last
                // renderer's.
                foreach (ChartIndicatorBase renderer in this.Renderers)
                {
                    flag = renderer.ProcessMouseMove(e);
                }
                if (!flag)
                {
                    flag = base.ProcessMouseMove(e);
                }
                if (Utils.syncCrossHair && this.TradingMode)
                {
                    // The price under the cursor: the converter's PriceToPixel gives the scale
                    // value for the cursor's y, and relative and log scales turn that value back
                    // into a price.
                    double price = 0.0;
                    switch (this.ScaleSettings.ScaleType)
                    {
                        case DataMode.Absolute:
                            price = this.MainWindow2.Converter.PriceToPixel(this.MouseLocation.Y);
                            break;
                        case DataMode.Relative:
                            price = this.ScaleSettings.RelativeScale.FromScale(this.MainWindow2.Converter.PriceToPixel(this.MouseLocation.Y));
                            break;
                        case DataMode.Logarithmic:
                            price = this.ScaleSettings.LogScale.FromScale(this.MainWindow2.Converter.PriceToPixel(this.MouseLocation.Y));
                            break;
                    }
                    // Other charts receive this through SetCursorPosition.
                    Hashtable hashtable = new Hashtable();
                    hashtable["time"] = (long)this.MainWindow2.Converter.PixelToTime(this.MouseLocation.X);
                    hashtable["price"] = price;
                    this.TerminalScreens.ShowScreen(ScreenType.SyncCursor, hashtable);
                }
            }
            return flag;
        }

        /// <summary>
        /// Handles a press. It records the point, lets a shared context menu assign itself to this
        /// chart, and offers the press to the control renderers until one takes it, then to the
        /// base class. A left press that nobody took, inside a window that has a series, starts a
        /// drag and records the last bar and the price range the drag will offset.
        /// </summary>
        public override bool ProcessMouseDown(ChartHitMouseEventArgs e)
        {
            this.MouseDownPoint = e.Location;
            if (this.ContextMenuOverride is IAssignableMenu)
            {
                ((IAssignableMenu)this.ContextMenuOverride).Assign(this);
            }
            bool flag = false;
            foreach (ChartIndicatorBase renderer in this.Renderers)
            {
                flag = renderer.ProcessMouseDown(e);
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
                // The drag window is the selected overlay's window, else the window under the
                // cursor, else the main window.
                ChartWindow window = (this.SelectedOverlayWrapper != null) ? this.SelectedOverlayWrapper.Window : ((e.CursorInObject != null) ? e.CursorInObject : this.MainWindow2);
                if (e.Button == MouseButtons.Left && window.ClientRectangle.Contains(e.Location) && this.CurrentSeriesRenderer != null && this.CurrentSeriesRenderer.Series != null)
                {
                    this.DragStartBar = this.MainWindow2.LastBar;
                    this.DragStartMax = window.PriceMax;
                    this.DragStartMin = window.PriceMin;
                    this.MouseDragState = MouseMode.Dragging;
                    flag = true;
                    if (this.ChartActions != null)
                    {
                        this.ChartActions.BeginDrag();
                    }
                }
            }
            return flag;
        }

        /// <summary>
        /// A right click while the ruler is measuring is ignored. Any other click asks for
        /// recentering, which OnTimerTick applies.
        /// </summary>
        protected override void OnMouseClick(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right && this.Ruler != null && this.Ruler.IsMeasuring)
            {
                return;
            }
            this.CenterPending = true;
            base.OnMouseClick(e);
        }

        /// <summary>
        /// Every control renderer sees the release. The drag ends in any case, a redraw is
        /// requested, and ChartActions is told the drag has ended.
        /// </summary>
        public override bool ProcessMouseUp(ChartHitMouseEventArgs e)
        {
            bool flag = false;
            foreach (ChartIndicatorBase renderer in this.Renderers)
            {
                flag = renderer.ProcessMouseUp(e);
            }
            if (!flag)
            {
                flag = base.ProcessMouseUp(e);
            }
            this.MouseDragState = MouseMode.None;
            this.RenderTimer.Invalidated = true;
            if (this.ChartActions != null)
            {
                this.ChartActions.EndDrag();
            }
            return flag;
        }

        /// <summary>
        /// Forgets the last mouse event, which OnControlKeyState uses to refresh the cursor. With
        /// synchronized crosshairs it also sends time 0 and price 0, which SetCursorPosition on
        /// other charts treats as clearing the cursor.
        /// </summary>
        public override void ProcessMouseLeave(EventArgs e)
        {
            base.ProcessMouseLeave(e);
            this.LastMouseEvent = null;
            foreach (ChartIndicatorBase renderer in this.Renderers)
            {
                renderer.ProcessMouseLeave(e);
            }
            if (Utils.syncCrossHair)
            {
                Hashtable hashtable = new Hashtable();
                hashtable["time"] = 0L;
                hashtable["price"] = 0.0;
                this.TerminalScreens.ShowScreen(ScreenType.SyncCursor, hashtable);
            }
        }

        public override void ProcessMouseEnter(EventArgs e)
        {
            base.ProcessMouseEnter(e);
            foreach (ChartIndicatorBase renderer in this.Renderers)
            {
                renderer.ProcessMouseEnter(e);
            }
        }

        /// <summary>
        /// Recenters the manual price scale on the current price after a click or quote, once per
        /// request. It runs only with Recenter on and autoscale off, and only when the last bar
        /// lies no further right than the window's right edge. The price is the bid/ask midpoint
        /// for period 0 default data whose history type is not 4; otherwise history type 4 uses the
        /// last price, 1 the bid and any other the ask. Example: a bid of 1.2000 and an ask of
        /// 1.2004 give 1.2002.
        /// </summary>
        public void ApplyPendingCenter()
        {
            if (this.CenterPending)
            {
                // Cleared first, so a return below also consumes the request.
                this.CenterPending = false;
                if (this.MainWindow2 == null)
                {
                    return;
                }
                if (!this.MainWindow2.Recenter)
                {
                    return;
                }
                if (this.MainWindow2.AutoScale)
                {
                    return;
                }
                double price = double.MaxValue;
                ChartSeries2 series = this.CurrentSeriesRenderer?.Series as ChartSeries2;
                if (series == null || series.CashItem == null || this.CurrentInstrument == null)
                {
                    return;
                }
                CashItem cashItem = series.CashItem;
                long lastTime = cashItem.GetTime(cashItem.Count - 1, 0);
                long rightTime = (long)this.MainWindow2.Converter.PixelToTime(this.MainWindow2.ClientRectangle.Right);
                if (lastTime > rightTime)
                {
                    return;
                }
                double ask = this.CurrentInstrument.Level1.getAsk(this.CurrentAccount);
                double bid = this.CurrentInstrument.Level1.getBid(this.CurrentAccount);
                double last = this.CurrentInstrument.Level1.getLastPrice(this.CurrentAccount, true);
                if (cashItem.Period == 0 && cashItem.ChartDataType == com.TalnoNor.Trading.cash.ChartDataType.Default && cashItem.HistoryType != 4)
                {
                    if (!double.IsNaN(ask) && !double.IsNaN(bid))
                    {
                        price = (bid + ask) / 2.0;
                    }
                    else
                    {
                        price = double.MaxValue;
                    }
                }
                else
                {
                    price = (series.CashItem.HistoryType == 4) ? last : ((series.CashItem.HistoryType == 1) ? bid : ask);
                }
                // A missing midpoint or price leaves the view as it is.
                if (price == double.MaxValue || double.IsNaN(price))
                {
                    return;
                }
                // The price is converted into the scale's units before the window keeps it in
                // place.
                switch (this.ScaleSettings.ScaleType)
                {
                    case DataMode.Relative:
                        price = this.ScaleSettings.RelativeScale.ToScale(price);
                        break;
                    case DataMode.Logarithmic:
                        price = this.ScaleSettings.LogScale.ToScale(price);
                        break;
                }
                LogScaleConverter logScale = (this.ScaleSettings.ScaleType == DataMode.Logarithmic) ? this.ScaleSettings.LogScale : null;
                this.MainWindow2.KeepPriceAt(price, logScale);
            }
        }

        /// <summary>
        /// Quote listener callback, subscribed through SubscribeQuotes. It refreshes the day high
        /// and low, asks for recentering on the next tick and requests a redraw.
        /// </summary>
        public void newQuote(QuoteMessage message)
        {
            this.UpdateDayHighLow();
            this.CenterPending = true;
            this.RenderTimer.Invalidated = true;
        }

        /// <summary>
        /// The day high and low come from the instrument's day info, for the current account and
        /// the history type mapped for this chart.
        /// </summary>
        private void UpdateDayHighLow()
        {
            if (this.CurrentSeriesRenderer != null && this.CurrentInstrument != null)
            {
                this.CurrentSeriesRenderer.DayHigh = this.CurrentInstrument.InstrumentDayInfo.HighPriceFor(this.CurrentAccount, HistoryMapper.GetHistoryType(this.HistoryType, this.CurrentInstrument));
                this.CurrentSeriesRenderer.DayLow = this.CurrentInstrument.InstrumentDayInfo.LowPriceFor(this.CurrentAccount, HistoryMapper.GetHistoryType(this.HistoryType, this.CurrentInstrument));
            }
        }

        /// <summary>
        /// Subscribes this control to last quotes. MVCModelItemChanged pairs this with
        /// UnsubscribeQuotes for the previous instrument, and Dispose unsubscribes.
        /// </summary>
        private void SubscribeQuotes(Trading.Orders.IInstrument ins)
        {
            if (ins != null)
            {
                ins.SubscribeListener(this, AppHost.HistoryType.LastQuote, HistoryFlags.Request, true);
            }
        }

        private void UnsubscribeQuotes(Trading.Orders.IInstrument ins)
        {
            if (ins != null)
            {
                ins.UnsubscribeListener(this, AppHost.HistoryType.LastQuote, HistoryFlags.Request);
            }
        }

        /// <summary>
        /// Timer step: cycles PulseTick through 0, 1, 2 and 3 for the loading dots, requests a
        /// redraw, ticks the drawing tools and ChartActions, and applies a pending recenter.
        /// </summary>
        public void OnTimerTick()
        {
            this.PulseTick++;
            if (this.PulseTick > 3)
            {
                this.PulseTick = 0;
            }
            this.RenderTimer.Invalidated = true;
            if (this.SignalRenderer != null)
            {
                this.SignalRenderer.TickAllTools();
            }
            if (this.ChartActions != null)
            {
                this.ChartActions.Tick();
            }
            this.ApplyPendingCenter();
        }

        /// <summary>
        /// Stops the main series' workers and cancels the statistics calculation. callBack calls
        /// this when no setting needs trading data any more.
        /// </summary>
        public void RestartCalculations()
        {
            if (this.CurrentSeriesRenderer != null && this.CurrentSeriesRenderer.Series is ChartSeries2)
            {
                ((ChartSeries2)this.CurrentSeriesRenderer.Series).StopWorkers();
            }
            if (this.JumpRenderer != null)
            {
                this.JumpRenderer.CancelCalculation();
            }
        }

        /// <summary>
        /// Starts a fresh load of the current instrument. Permissions for Level2 and volume dots
        /// are checked first; without a time frame it logs and returns. The previous load's token
        /// is cancelled and a new source is created, so a worker still waiting on the old token
        /// stops. ChartActions is stopped and reset unless the load continues an earlier request.
        /// Without an instrument, nothing is loaded.
        /// </summary>
        public void ReloadChart(bool reload = false, bool quiteLoad = false, bool continueLoadingRequest = false)
        {
            this.ValidateLevel2();
            this.ValidateVolumeDots();
            if (this.CurrentTimeFrame == null)
            {
                Utils.LogException(new Exception("Try load chart on unknown time frame"));
                return;
            }
            if (this.CancellationSource != null)
            {
                this.CancellationSource.Cancel();
            }

            CancellationTokenSource cancellationSource = new CancellationTokenSource();
            this.CancellationSource = cancellationSource;
            if (this.ChartActions != null && !continueLoadingRequest)
            {
                this.ChartActions.Stop();
                this.ChartActions.Reset();
            }

            if (this.CurrentInstrument != null)
            {
                this.LoadHistory(this.InstrumentName, this.CurrentTimeFrame, cancellationSource.Token, reload, quiteLoad);
            }
        }

        /// <summary>
        /// A quiet load that keeps ChartActions running, does not scroll to the end and does not
        /// touch the loading flag.
        /// </summary>
        public void ContinueLoading()
        {
            this.ReloadChart(false, true, true);
        }

        public event Action RefreshIsRequired;

        internal void RaiseRefreshIsRequired()
        {
            this.RefreshIsRequired?.Invoke();
        }

        /// <summary>
        /// Converts a percentage of the main window's width into whole bars: width divided by bar
        /// width gives the bars that fit, and that percentage of them is rounded. Example: 800 px
        /// at 8 px per bar is 100 bars, so 10 percent gives 10 and 15 percent gives 15. Returns 0
        /// before the main window exists or when the bar width is 0.
        /// </summary>
        private int BarsFromPercent(double barsPercent)
        {
            if (this.MainWindow2 != null && this.MainWindow2.BarWidth != 0.0)
            {
                return (int)Math.Round((double)this.MainWindow2.ClientRectangle.Width / this.MainWindow2.BarWidth * barsPercent / 100.0);
            }
            return 0;
        }

        /// <summary>
        /// Flips both horizontal and vertical tracking of every crosshair among the control-level
        /// renderers.
        /// </summary>
        public void TrackCursorInvert()
        {
            foreach (ChartIndicatorBase renderer in this.Renderers)
            {
                CrossHairRenderer crossHair = renderer as CrossHairRenderer;
                if (crossHair != null)
                {
                    crossHair.TrackHorizontal = !crossHair.TrackHorizontal;
                    crossHair.TrackVertical = !crossHair.TrackVertical;
                }
            }
        }

        /// <summary>
        /// If either grid is on, both are switched off; otherwise both are switched on. A price
        /// grid on and a time grid off give both off.
        /// </summary>
        public void ToggleGrid()
        {
            if (this.PriceScaleSettings.GridVisible || this.TimeScaleSettings.GridVisible)
            {
                this.PriceScaleSettings.GridVisible = (this.TimeScaleSettings.GridVisible = false);
            }
            else
            {
                this.PriceScaleSettings.GridVisible = (this.TimeScaleSettings.GridVisible = true);
            }
            this.RenderTimer.Invalidated = true;
        }

        /// <summary>
        /// Shows a cursor sent from another chart. A chart in trading mode ignores it, and time 0
        /// with price 0 clears the hover state. Otherwise the price is converted into scale units,
        /// both values are converted into pixels, y is clamped into the main window, and a
        /// synthetic left-button move is hit-tested and processed as if the mouse were there.
        /// </summary>
        public void SetCursorPosition(long time, double price)
        {
            if (this.TradingMode)
            {
                return;
            }
            if (time == 0L && price == 0.0)
            {
                this.ResetHoverState();
                return;
            }
            double num = 0.0;
            switch (this.ScaleSettings.ScaleType)
            {
                case DataMode.Absolute:
                    num = price;
                    break;
                case DataMode.Relative:
                    num = this.ScaleSettings.RelativeScale.ToScale(price);
                    break;
                case DataMode.Logarithmic:
                    num = this.ScaleSettings.LogScale.ToScale(price);
                    break;
            }
            int num2 = (int)Math.Round(this.MainWindow2.Converter.TimeToPixel((decimal)time, null));
            int num3 = (int)Math.Round(this.MainWindow2.Converter.PriceToValue(num));
            if (num3 < this.MainWindow2.ClientRectangle.Y)
            {
                num3 = this.MainWindow2.ClientRectangle.Y;
            }
            if (num3 > this.MainWindow2.ClientRectangle.Bottom - 1)
            {
                num3 = this.MainWindow2.ClientRectangle.Bottom - 1;
            }
            MouseEventArgs mouseEventArgs = new MouseEventArgs(MouseButtons.Left, 0, num2, num3, 0);
            ChartHitMouseEventArgs e = this.HitTestMouse(mouseEventArgs);
            this.ProcessMouseMove(e);
            this.MarkChartDirty();
        }

        /// <summary>
        /// Processes MVC Model On Item Changed event.
        /// </summary>
        public void MVCModelItemChanged(IChartItem<ChartPropertyKey> item)
        {
            // Reacts to a change in the model. An instrument change moves the quote subscription,
            // feeds the last quote through newQuote, gives the new instrument to every autoscale
            // source and requests a range reset. An account change reaches every chart element and
            // the alerts, and a drawing-type change reaches the series renderer. Only a selection
            // change falls through to the steps after the switch; other keys are ignored.
            switch (item.GetKey())
            {
                case ChartPropertyKey.Instrument:
                    this.UnsubscribeQuotes(this.ChartModel.PreviousInstrument);
                    this.SubscribeQuotes(this.ChartModel.Instrument);
                    if (this.ChartModel.Instrument != null)
                    {
                        this.newQuote(this.ChartModel.Instrument.LastQuote);
                    }
                    if (this.WindowsContainer != null)
                    {
                        for (int i = 0; i < this.WindowsContainer.Windows2.Count; i++)
                        {
                            foreach (ChartIndicatorBase renderer in this.WindowsContainer.Windows2[i].AllRenderers)
                            {
                                if (renderer is IAutoscaleSource)
                                {
                                    ((IAutoscaleSource)renderer).Instrument = this.ChartModel.Instrument;
                                }
                            }
                        }
                    }
                    this.AutoscaleNeeded = true;
                    return;
                case ChartPropertyKey.Account:
                    if (this.WindowsContainer != null)
                    {
                        for (int j = 0; j < this.WindowsContainer.Windows2.Count; j++)
                        {
                            foreach (ChartIndicatorBase renderer in this.WindowsContainer.Windows2[j].AllRenderers)
                            {
                                if (renderer is IChartElement2)
                                {
                                    ((IChartElement2)renderer).Account = this.ChartModel.Account;
                                }
                            }
                        }
                    }
                    if (this.AlertsRenderer != null)
                    {
                        this.AlertsRenderer.Account = this.ChartModel.Account;
                    }
                    return;
                case ChartPropertyKey.DrawingType:
                    this.CurrentSeriesRenderer.dhv = this.ChartModel.DrawingType;
                    return;
                case ChartPropertyKey.Selection:
                    break;
                default:
                    return;
            }
            // Cluster and profile selections force an absolute scale through the ChangeScaleType
            // action; Properties stops offering the scale type for them.
            if (this.ActionProcessorField != null && this.CurrentTimeFrame != null && this.CurrentSeries != null)
            {
                if (this.CurrentTimeFrame.GetKind() == SelectionKind.Cluster || this.CurrentTimeFrame.GetKind() == SelectionKind.Profile)
                {
                    this.ActionProcessorField.ProcessAdvancedChartAction(ContextMenuFactory.CreateActionMessage(MenuAction.ChangeScaleType, new object[]
                    {
                        DataMode.Absolute,
                        this.CurrentSeries.Settings ?? this.ScaleSettings,
                        this.MainWindow2
                    }, true), false);
                }
            }
            if (this.CurrentTimeFrame != null && this.CurrentTimeFrame.GetKind() == SelectionKind.Cluster)
            {
                this.CurrentSeriesRenderer.ResetColorScheme();
            }
            // The new selection's Level2 and volume-dots flags are read back through the setters,
            // which check the permissions again.
            this.Level2Visible = (this.CurrentTimeFrame?.IsLevel2Visible ?? false);
            this.VolumeDotsVisible = (this.CurrentTimeFrame?.IsVolumeDotsVisible ?? false);
            this.MainWindow2.ApplyZoomMode(this.CurrentTimeFrame, this.CurrentSeriesRenderer.profileFont);
            this.UpdateDayHighLow();
            this.AutoscaleNeeded = true;
        }

        /// <summary>
        /// Picks the cursor. While dragging over valid data it is SizeAll for free panning with
        /// manual scaling, or SizeWE when autoscale allows only horizontal panning. Otherwise the
        /// first control renderer that returns a cursor wins, then the first renderer of the
        /// selected overlay's window, and the base class comes last.
        /// </summary>
        public override Cursor GetCursor(ChartHitMouseEventArgs e)
        {
            if (this.MouseDragState == MouseMode.Dragging && this.HasCorrectData)
            {
                ChartWindow window = (this.SelectedOverlayWrapper != null) ? this.SelectedOverlayWrapper.Window : this.MainWindowRef;
                if (window != null)
                {
                    if (!window.AutoScale)
                    {
                        return Cursors.SizeAll;
                    }
                    return Cursors.SizeWE;
                }
            }
            foreach (ChartIndicatorBase renderer in this.Renderers)
            {
                Cursor cursor = renderer.GetCursor(e);
                if (cursor != null)
                {
                    return cursor;
                }
            }
            if (this.SelectedOverlay != null)
            {
                foreach (ChartIndicatorBase renderer in this.SelectedOverlayItem.Window.AllRenderers)
                {
                    Cursor cursor2 = renderer.GetCursor(e);
                    if (cursor2 != null)
                    {
                        return cursor2;
                    }
                }
            }
            return base.GetCursor(e);
        }

        /// <summary>
        /// Shows the first tooltip offered by a control renderer, or else by the selected overlay's
        /// window. The same tooltip object as last time is not shown again. Its bounds are turned
        /// into screen coordinates through the parent when there is one. Without a tooltip, the
        /// base class handles it.
        /// </summary>
        public override void UpdateTooltip(ChartHitMouseEventArgs e = null)
        {
            ChartTooltip tooltip = null;
            foreach (ChartIndicatorBase renderer in this.Renderers)
            {
                tooltip = renderer.GetTooltip(e);
                if (tooltip != null)
                {
                    break;
                }
            }
            if (tooltip == null && this.SelectedOverlay != null)
            {
                foreach (ChartIndicatorBase renderer in this.SelectedOverlayItem.Window.AllRenderers)
                {
                    tooltip = renderer.GetTooltip(e);
                    if (tooltip != null)
                    {
                        break;
                    }
                }
            }
            if (tooltip != null)
            {
                if (tooltip == this.LastTooltip)
                {
                    return;
                }
                this.LastTooltip = tooltip;
                TooltipTypes.ToolTipR.Instance().Show(this, tooltip.Title, tooltip.Text, base.Parent != null ? base.Parent.RectangleToScreen(tooltip.Bounds) : base.RectangleToScreen(tooltip.Bounds), false, false);
                return;
            }
            base.UpdateTooltip(e);
        }

        /// <summary>
        /// Draws random IDs from 0 to 999999 until one is not in the static UsedChartIds list, then
        /// registers and assigns it; the ChartID setter releases the previous ID.
        /// </summary>
        public void GenerateChartId()
        {
            long num;
            do
            {
                num = (long)IdRandom.Next(0, 1000000);
            }
            while (UsedChartIds.Contains(num));
            UsedChartIds.Add(num);
            this.ChartID = num;
        }

        public Color ChartBackgroundColor
        {
            // Stores the color that Properties reports and that DrawBitmap falls back to.
            set
            {
                this.BackgroundColor = value;
                // DrawBitmap fills with this brush when no texture is set; the previous one is
                // released.
                this.BackgroundBrush?.Dispose();
                this.BackgroundBrush = new SolidBrush(value);
            }
            get
            {
                return this.BackgroundColor;
            }
        }

        /// <summary>
        /// Override this property in chart to set chart properties.
        /// </summary>
        public virtual ArrayList Properties
        {
            // Builds the settings list that the properties dialog shows and that callBack reads
            // back by the same names. Each item carries a type code, a category, a group through
            // ParentGroup and a sort index. An item's DependentNames lists the items it controls,
            // and CompareValue lists the parent values under which a dependent item applies.
            // Renderer, window, scale and model settings are appended, followed by the volume and
            // volume-profile entries.
            get
            {
                ArrayList arrayList = new ArrayList();
                // The chart ID is saved in a hidden item so callBack can restore it.
                PropertyItem item = new PropertyItem("ID", this.ChartID, 3, "property.hidden");
                arrayList.Add(item);
                string separator = "#-1#" + Localization2.Translate("property.SeparatorGroup.WindowColors");
                item = new PropertyItem("property.Backgr", this.ChartBackgroundColor.ToArgb(), 2, "property.appearance");
                item.ParentGroup = separator;
                item.SortIndex = 0;
                arrayList.Add(item);
                item = new PropertyItem("property.Backgr. Image", this.BackgroundImagePath, 56, "property.hidden");
                item.ParentGroup = separator;
                item.SortIndex = 2;
                arrayList.Add(item);
                separator = "#0#" + Localization2.Translate("property.SeparatorGroup.ScaleType");
                item = new PropertyItem("property.ScaleType.IsInverted", this.MainWindow2.IsPlotEnabled, 4, "property.Price Scale");
                item.SortIndex = 5;
                item.ParentGroup = separator;
                arrayList.Add(item);
                // The scale type is offered only outside cluster and profile selections, which
                // MVCModelItemChanged forces to an absolute scale.
                if (this.CurrentTimeFrame != null && this.CurrentTimeFrame.GetKind() != SelectionKind.Cluster && this.CurrentTimeFrame.GetKind() != SelectionKind.Profile)
                {
                    item = new PropertyItem("relativeScaleType", (int)this.ScaleSettings.ScaleType, 185, "property.Price Scale");
                    item.SortIndex = 10;
                    item.Items = new object[]
                    {
                        new Utils.ComboItem(Localization2.Translate("property.GraphicType.Absolute"), 0),
                        new Utils.ComboItem(Localization2.Translate("property.GraphicType.Relative"), 1),
                        new Utils.ComboItem(Localization2.Translate("property.GraphicType.Log"), 2)
                    };
                    item.DependentNames.AddRange(new string[]
                    {
                        "relativeCalcType",
                        "logBase"
                    });
                    item.ParentGroup = separator;
                    arrayList.Add(item);
                }
                item = new PropertyItem("relativeCalcType", (int)this.ScaleSettings.RelativeCalculation, 185, "property.Price Scale");
                item.SortIndex = 20;
                // Applies for scale types 1 and 2, which the scale-type combo above lists as
                // Relative and Log.
                item.CompareValue = new int[]
                {
                    1,
                    2
                };
                item.Enabled = (this.ScaleSettings.ScaleType == DataMode.Relative || this.ScaleSettings.ScaleType == DataMode.Logarithmic);
                item.Items = new object[]
                {
                    new Utils.ComboItem(Localization2.Translate("property.RelativeCalculationType.BeginOfTheData"), 1),
                    new Utils.ComboItem(Localization2.Translate("property.RelativeCalculationType.BeginOfTheDay"), 2),
                    new Utils.ComboItem(Localization2.Translate("property.RelativeCalculationType.BeginOfTheScreen"), 0)
                };
                item.ParentGroup = separator;
                arrayList.Add(item);
                item = new PropertyItem("logBase", this.ScaleSettings.LogScale.LogBase, 1, "property.Price Scale");
                // Applies for scale type 2, Log; the base ranges from 1.01 to 100 in steps of
                // 0.01.
                item.CompareValue = new int[]
                {
                    2
                };
                item.Enabled = (this.ScaleSettings.ScaleType == DataMode.Logarithmic);
                item.SortIndex = 30;
                item.MinValue = 1.01;
                item.MaxValue = 100.0;
                item.Increment = 0.01;
                item.DecimalPlaces = 2;
                item.ParentGroup = separator;
                arrayList.Add(item);
                separator = "#1#" + Localization2.Translate("property.SeparatorGroup.Zoom");
                // The combo stores 1 for Auto and 0 for Manual. The Fit items depend on it and are
                // enabled only under autoscale, while RecenterChart applies with manual scaling.
                item = new PropertyItem("autoYScale", Convert.ToInt32(this.MainWindow2.AutoScale), 188, "property.Price Scale");
                item.DependentNames = new List<string>(new string[]
                {
                    "FitIndicator",
                    "FitOrders",
                    "FitHighLow",
                    "FitDrawings",
                    "RecenterChart",
                    "FitAlerts"
                });
                item.Items = new object[]
                {
                    new Utils.ComboItem(Localization2.Translate("property.autoYScale.Auto"), 1),
                    new Utils.ComboItem(Localization2.Translate("property.autoYScale.Manual"), 0)
                };
                item.ParentGroup = separator;
                item.SortIndex = 0;
                arrayList.Add(item);
                // Bar width and the Level2 and volume-dots flags are stored hidden so callBack can
                // restore them.
                item = new PropertyItem("xScale", this.MainWindow2.BarWidth, 1, "property.hidden");
                arrayList.Add(item);
                arrayList.Add(new PropertyItem("Level2OnChartVisibility", this.Level2Visible, 4, "property.hidden"));
                arrayList.Add(new PropertyItem("VolumeDotsOnChartVisibility", this.VolumeDotsVisible, 4, "property.hidden"));
                // Each Fit item appears only when its menu action is enabled in the action
                // processor.
                if (this.ActionProcessorField.GetAdvancedChartActionState(ContextMenuFactory.CreateActionMessage(MenuAction.FitIndicator, null, true)).Enabled)
                {
                    item = new PropertyItem("FitIndicator", this.MainWindow2.AutoscaleOptions.FitIndicators, 4, "property.Price Scale");
                    item.CompareValue = Convert.ToInt32(true);
                    item.Enabled = this.MainWindow2.AutoScale;
                    item.SortIndex = 1;
                    item.ParentGroup = separator;
                    arrayList.Add(item);
                }
                if (this.ActionProcessorField.GetAdvancedChartActionState(ContextMenuFactory.CreateActionMessage(MenuAction.FitOrders, null, true)).Enabled)
                {
                    item = new PropertyItem("FitOrders", this.OrdersRenderer.AutoscalePositions, 4, "property.Price Scale");
                    item.CompareValue = Convert.ToInt32(true);
                    item.Enabled = this.MainWindow2.AutoScale;
                    item.SortIndex = 2;
                    item.ParentGroup = separator;
                    arrayList.Add(item);
                }
                if (this.ActionProcessorField.GetAdvancedChartActionState(ContextMenuFactory.CreateActionMessage(MenuAction.FitHighLow, null, true)).Enabled)
                {
                    HighLowOverlay highLow = this.MainWindow2.FindRendererOfType<HighLowOverlay>();
                    if (highLow != null)
                    {
                        item = new PropertyItem("FitHighLow", highLow.UseInAutoscale, 4, "property.Price Scale");
                        item.CompareValue = Convert.ToInt32(true);
                        item.Enabled = this.MainWindow2.AutoScale;
                        item.SortIndex = 3;
                        item.ParentGroup = separator;
                        arrayList.Add(item);
                    }
                }
                item = new PropertyItem("FitDrawings", this.MainWindow2.Tools.UseInAutoscale, 4, "property.Price Scale");
                item.CompareValue = Convert.ToInt32(true);
                item.Enabled = this.MainWindow2.AutoScale;
                item.SortIndex = 4;
                item.ParentGroup = separator;
                arrayList.Add(item);
                // FitAlerts also needs alerts enabled in the application and order alerts on this
                // chart.
                if (this.ActionProcessorField.GetAdvancedChartActionState(ContextMenuFactory.CreateActionMessage(MenuAction.FitAlerts, null, true)).Enabled && !Utils.AlertsDisabled && this.HasOrderAlerts)
                {
                    item = new PropertyItem("FitAlerts", this.OrdersRenderer.AutoscaleOrders, 4, "property.Price Scale")
                    {
                        CompareValue = Convert.ToInt32(true),
                        Enabled = this.MainWindow2.AutoScale,
                        SortIndex = 5,
                        ParentGroup = separator
                    };
                    arrayList.Add(item);
                }
                item = new PropertyItem("RecenterChart", this.MainWindow2.Recenter, 4, "property.Price Scale");
                item.CompareValue = Convert.ToInt32(false);
                item.Enabled = !this.MainWindow2.AutoScale;
                item.SortIndex = 5;
                item.ParentGroup = separator;
                arrayList.Add(item);
                // Model, control renderer, shared renderer and window renderer settings follow, in
                // that order.
                arrayList.AddRange(this.ChartModel.Properties);
                foreach (ChartIndicatorBase renderer in this.Renderers)
                {
                    arrayList.AddRange(renderer.Properties);
                }
                foreach (ChartIndicatorBase renderer in this.WindowsContainer.SharedRenderers)
                {
                    arrayList.AddRange(renderer.Properties);
                }
                foreach (ChartWindow window in this.WindowsContainer.Windows2)
                {
                    foreach (ChartIndicatorBase renderer in window.AllRenderers)
                    {
                        arrayList.AddRange(renderer.Properties);
                    }
                }
                // Per window index, named Windows[i]: the collapsed state for indicator windows
                // and the height share for all windows.
                for (int i = 0; i < this.WindowsContainer.Windows2.Count; i++)
                {
                    if (i >= 1)
                    {
                        arrayList.Add(new PropertyItem("Windows[" + i.ToString() + "].Collapsed", this.WindowsContainer.Windows2[i].Collapsed, 4, "property.hidden"));
                    }
                    arrayList.Add(new PropertyItem("Windows[" + i.ToString() + "].HeightKoef", this.WindowsContainer.Windows2[i].PaddingPercent, 1, "property.hidden"));
                }
                arrayList.AddRange(this.PriceScaleSettings.Properties);
                arrayList.AddRange(this.TimeScaleSettings.Properties);
                VolumeMode volumeMode = this.ScaleSettings.VolumeMode;
                double customAmount = this.ScaleSettings.CustomVolumeAmount;
                int numOfDecimalsToRoundTo = 2;
                double stepSize = 0.01;
                // The decimal places and step for the custom volume amount follow the instrument's
                // precision, starting from 2 and 0.01.
                ChartDrawingUtils.GetPrecisionAndIncrement(this.CurrentInstrument, out numOfDecimalsToRoundTo, out stepSize, ProductType.General);
                // Without the volume-bars permission, the volume items go into the hidden
                // category.
                item = new PropertyItem("property.Volume.UseTicksData", this.ScaleSettings.UseTicksData, 4, UserSession.Current.IsFunctionAllowed("FUNCTION_CHART_VOLUME_BARS") ? "property.Volume" : "property.hidden");
                item.DependentNames = new List<string>
                {
                    "property.Volume.ResultType"
                };
                item.Enabled = this.VolumeRenderer.Visible;
                item.IsReadOnly = false;
                item.SortIndex = 1;
                arrayList.Add(item);
                item = new PropertyItem("property.Volume.ResultType", (int)volumeMode, 185, UserSession.Current.IsFunctionAllowed("FUNCTION_CHART_VOLUME_BARS") ? "property.Volume" : "property.hidden");
                item.Enabled = (this.VolumeRenderer.Visible && this.ScaleSettings.UseTicksData);
                item.SortIndex = 6;
                item.ValueType = 0;
                item.EditorKind = PropertyEditorKind.Default;
                item.DependentNames = new List<string>
                {
                    "property.Volume.CustomAmount"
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
                    new Utils.ComboItem(Localization2.Translate("property.VolumeMode.BuySell"), 19)
                };
                arrayList.Add(item);
                item = new PropertyItem("property.Volume.CustomAmount", customAmount, 1, UserSession.Current.IsFunctionAllowed("FUNCTION_CHART_VOLUME_BARS") ? "property.Volume" : "property.hidden");
                item.SortIndex = 7;
                // Applies for volume modes 8, 9 and 10, the three custom modes listed in the combo
                // above.
                item.CompareValue = new int[]
                {
                    8,
                    9,
                    10
                };
                item.Enabled = (this.VolumeRenderer.Visible && (volumeMode == VolumeMode.CustomVolumeTrades || volumeMode == VolumeMode.CustomBuyVolumeTrades || volumeMode == VolumeMode.CustomSellVolumeTrades) && this.ScaleSettings.UseTicksData);
                item.MinValue = 0.0;
                item.DecimalPlaces = numOfDecimalsToRoundTo;
                item.Increment = stepSize;
                arrayList.Add(item);
                item = new PropertyItem("property.VolumeProfile.Active", this.VolumeProfileActive, 4, "property.VolumeProfile");
                item.SortIndex = -1;
                arrayList.Add(item);
                item = new PropertyItem("property.VolumeProfile.DockingSelector", (int)this.VolumeProfileDocking, 185, "property.VolumeProfile");
                item.SortIndex = 0;
                item.ValueType = 0;
                item.EditorKind = PropertyEditorKind.ComboBox;
                item.DependentNames = new List<string>
                {
                    "LeftVolumeProfile.Visible",
                    "RightVolumeProfile.Visible",
                    "FillVolumeProfile.Visible"
                };
                item.Items = new object[]
                {
                    new Utils.ComboItem(Localization2.Translate("property.RightVolumeProfile.Separator"), 4),
                    new Utils.ComboItem(Localization2.Translate("property.LeftVolumeProfile.Separator"), 3),
                    new Utils.ComboItem(Localization2.Translate("property.FillVolumeProfile.Separator"), 5)
                };
                arrayList.Add(item);
                string text = "#3#" + Localization2.Translate("property.VolumeProfile.Appearance");
                // The left profile's font color stands for all three profiles; callBack applies it
                // to each.
                item = new PropertyItem("property.VolumeProfile.FontColor", this.LeftVolumeProfile.FontColor.ToArgb(), 2, "property.VolumeProfile");
                item.Enabled = base.Visible;
                item.SortIndex = 2;
                item.ParentGroup = text;
                arrayList.Add(item);
                return arrayList;
            }
        }

        /// <summary>
        /// Applies a settings list built like Properties. Rendering pauses while values are set,
        /// and HasTradingData before and after decides whether calculations stop or volume data
        /// reloads. Items are looked up by name, and a missing item leaves its setting as it is.
        /// Each renderer's callBack has its own try, so one failure does not stop the others; a
        /// failed cast elsewhere in that block skips its remaining steps silently.
        /// </summary>
        public virtual void callBack(ArrayList v)
        {
            this.RenderTimer.Pause();
            this.IsRendering = true;
            bool hadTradingData = this.HasTradingData;
            try
            {
                PropertyItem item = PropertyItem.Find(v, "ID");
                long id;
                // During template loading, or when another chart holds the saved ID, the chart
                // keeps its generated ID.
                if (!Utils.IsTemplateLoading && item != null && long.TryParse(item.Value.ToString(), out id) && !UsedChartIds.Contains(id))
                {
                    UsedChartIds.Add(id);
                    this.ChartID = id;
                }
                item = PropertyItem.Find(v, "property.Backgr");
                if (item != null && item.Value != null)
                {
                    this.ChartBackgroundColor = Color.FromArgb((int)item.Value);
                }
                item = PropertyItem.Find(v, "property.Backgr. Image");
                if (item != null && item.Value != null && item.Value.ToString() != string.Empty)
                {
                    this.BackgroundImagePath = item.Value.ToString();
                }
                else
                {
                    this.BackgroundImagePath = string.Empty;
                }
                item = PropertyItem.Find(v, "relativeScaleType");
                if (item != null && item.Value != null)
                {
                    // Parsed from the value's text into the enum.
                    this.ScaleSettings.ScaleType = (DataMode)int.Parse(item.Value.ToString());
                }
                item = PropertyItem.Find(v, "property.ScaleType.IsInverted");
                if (item != null)
                {
                    object value = item.Value;
                    if (value is bool)
                    {
                        this.MainWindow2.IsPlotEnabled = (bool)value;
                    }
                }
                item = PropertyItem.Find(v, "relativeCalcType");
                if (item != null && item.Value != null)
                {
                    this.ScaleSettings.RelativeCalculation = (RelativeCalcType)int.Parse(item.Value.ToString());
                }
                item = PropertyItem.Find(v, "logBase");
                if (item != null && item.Value != null)
                {
                    // The log base is unboxed as a double, so the item must hold a double.
                    this.ScaleSettings.LogScale.LogBase = (double)item.Value;
                }
                item = PropertyItem.Find(v, "autoYScale");
                if (item != null && item.Value != null)
                {
                    // Autoscale is switched through the AutoScaleOn or AutoScaleOff action rather
                    // than set directly.
                    this.ActionProcessorField.ProcessAdvancedChartAction(ContextMenuFactory.CreateActionMessage(Convert.ToBoolean(Convert.ToInt32(item.Value)) ? MenuAction.AutoScaleOn : MenuAction.AutoScaleOff, this.MainWindow2, true), false);
                }
                item = PropertyItem.Find(v, "xScale");
                if (item != null && item.Value != null)
                {
                    this.MainWindow2.BarWidth = (double)item.Value;
                }
                item = PropertyItem.Find(v, "Level2OnChartVisibility");
                if (item?.Value != null)
                {
                    this.Level2Visible = (bool)item.Value;
                }
                item = PropertyItem.Find(v, "VolumeDotsOnChartVisibility");
                if (item?.Value != null)
                {
                    this.VolumeDotsVisible = (bool)item.Value;
                }
                item = PropertyItem.Find(v, "FitHighLow");
                if (item != null && item.Value != null)
                {
                    HighLowOverlay highLow = this.MainWindow2.FindRendererOfType<HighLowOverlay>();
                    if (highLow != null)
                    {
                        highLow.UseInAutoscale = (bool)item.Value;
                    }
                }
                item = PropertyItem.Find(v, "FitIndicator");
                if (item != null && item.Value != null)
                {
                    this.MainWindow2.AutoscaleOptions.FitIndicators = (bool)item.Value;
                }
                item = PropertyItem.Find(v, "FitOrders");
                if (item != null && item.Value != null)
                {
                    this.OrdersRenderer.AutoscalePositions = (bool)item.Value;
                }
                item = PropertyItem.Find(v, "FitDrawings");
                if (item != null && item.Value != null)
                {
                    this.MainWindow2.Tools.UseInAutoscale = (bool)item.Value;
                }
                item = PropertyItem.Find(v, "FitAlerts");
                if (item != null && item.Value != null)
                {
                    this.OrdersRenderer.AutoscaleOrders = (bool)item.Value;
                }
                item = PropertyItem.Find(v, "RecenterChart");
                if (item != null && item.Value != null)
                {
                    this.MainWindow2.Recenter = (bool)item.Value;
                }
                try
                {
                    foreach (ChartIndicatorBase renderer in this.Renderers)
                    {
                        try
                        {
                            renderer.callBack(v);
                        }
                        catch (Exception)
                        {
                        }
                    }
                    foreach (ChartIndicatorBase renderer in this.WindowsContainer.SharedRenderers)
                    {
                        try
                        {
                            renderer.callBack(v);
                        }
                        catch (Exception)
                        {
                        }
                    }
                    foreach (ChartWindow window in this.WindowsContainer.Windows2)
                    {
                        foreach (ChartIndicatorBase renderer in window.AllRenderers)
                        {
                            try
                            {
                                renderer.callBack(v);
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                    for (int i = 0; i < this.WindowsContainer.Windows2.Count; i++)
                    {
                        if (i >= 1)
                        {
                            item = PropertyItem.Find(v, "Windows[" + i.ToString() + "].Collapsed");
                            if (item != null)
                            {
                                this.WindowsContainer.Windows2[i].Collapsed = (bool)item.Value;
                            }
                        }
                        item = PropertyItem.Find(v, "Windows[" + i.ToString() + "].HeightKoef");
                        if (item != null)
                        {
                            this.WindowsContainer.Windows2[i].PaddingPercent = (double)item.Value;
                        }
                    }
                    this.PriceScaleSettings.callBack(v);
                    this.TimeScaleSettings.callBack(v);
                    item = PropertyItem.Find(v, "property.Volume.UseTicksData");
                    if (item != null)
                    {
                        this.ScaleSettings.UseTicksData = (bool)item.Value;
                    }
                    item = PropertyItem.Find(v, "property.Volume.CustomAmount");
                    if (item != null)
                    {
                        this.ScaleSettings.CustomVolumeAmount = (double)item.Value;
                    }
                    item = PropertyItem.Find(v, "property.Volume.ResultType");
                    if (item != null)
                    {
                        this.ScaleSettings.VolumeMode = (VolumeMode)item.Value;
                    }
                    item = PropertyItem.Find(v, "property.VolumeProfile.Active");
                    if (item != null)
                    {
                        this.VolumeProfileActive = (bool)item.Value;
                    }
                    item = PropertyItem.Find(v, "property.VolumeProfile.DockingSelector");
                    if (item != null)
                    {
                        this.VolumeProfileDocking = (DockStyle)((int)item.Value);
                    }
                    item = PropertyItem.Find(v, "property.VolumeProfile.FontColor");
                    if (item != null)
                    {
                        VolumeProfileRenderer leftProfile = this.LeftVolumeProfile;
                        Color fontColor;
                        this.RightVolumeProfile.FontColor = (fontColor = this.FillVolumeProfile.FontColor = Color.FromArgb((int)item.Value));
                        leftProfile.FontColor = fontColor;
                    }
                }
                catch
                {
                }
                // The model's settings come after the renderers'. The zoom mode is then applied
                // for the current selection, and the windows are laid out again.
                this.ChartModel.callBack(v);
                this.MainWindow2.ApplyZoomMode(this.CurrentTimeFrame, this.CurrentSeriesRenderer.profileFont);
                this.WindowsContainer.LayoutWindows();
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }
            finally
            {
                // IsRendering is cleared even after an error.
                this.IsRendering = false;
            }
            this.UpdateChartSettings?.Invoke();
            // Without a setting that needs trading data, running calculations stop; when such a
            // setting was just switched on, volume data is reloaded.
            if (!this.HasTradingData)
            {
                this.RestartCalculations();
            }
            if (!hadTradingData && this.HasTradingData)
            {
                this.CurrentSeries.ReloadVolumeData(false);
            }
        }

        /// <summary>
        /// Writes indicators, drawing tools and overlays as three child elements of the given
        /// element.
        /// </summary>
        public void SaveSettings(XmlElement xml)
        {
            this.SaveIndicators(xml);
            this.SaveDrawingTools(xml);
            this.SaveOverlays(xml);
        }

        /// <summary>
        /// Loads in the same order. Indicators come first because they recreate the indicator
        /// windows that saved drawing tools refer to by window number.
        /// </summary>
        public void LoadSettings(XmlElement xml)
        {
            this.LoadIndicators(xml);
            this.LoadDrawingTools(xml);
            this.LoadOverlays(xml);
        }

        /// <summary>
        /// Writes one indicator element per indicator plate, named by its script path with the
        /// application folder replaced by a placeholder, and holding the plate's properties.
        /// Renderers that are not plates are skipped and counted, and each saved window number is
        /// lowered by the number skipped so far: a plate in window 2 after one skipped renderer is
        /// saved with window 1.
        /// </summary>
        public void SaveIndicators(XmlElement xml)
        {
            int skipped = 0;
            XmlElement node = XmlHelper.XmlDocumentProvider.CreateElement("indicators");
            xml.AppendChild(node);
            List<AdvancedChartBaseIndicatorRenderer> list = this.IndicatorRenderers;
            for (int i = 0; i < list.Count; i++)
            {
                IndicatorPlate plate = list[i] as IndicatorPlate;
                if (plate == null)
                {
                    skipped++;
                }
                else
                {
                    ChartObject processor = plate.Processor;
                    XmlElement xmlElement = XmlHelper.XmlDocumentProvider.CreateElement("indicator");
                    xmlElement.Attributes.Append(XmlHelper.XmlDocumentProvider.CreateAttribute("name"));
                    xmlElement.Attributes["name"].Value = CollapseProgramPath(((IScriptProcessor)processor).FilePath);
                    ArrayList properties = plate.Properties;
                    PropertyItem item = PropertyItem.Find(properties, "property.Win num");
                    if (item != null)
                    {
                        item.Value = (int)item.Value - skipped;
                    }
                    node.AppendChild(AppendProperties(xmlElement, properties));
                }
            }
        }

        /// <summary>
        /// Reads every indicator element below the given one. Unless the element is a style, the
        /// chart's indicators are removed first, so a style adds to what is already there. A
        /// failing indicator is logged, and the others still load.
        /// </summary>
        public void LoadIndicators(XmlElement xml)
        {
            XmlNodeList elementsByTagName = xml.GetElementsByTagName("indicator");
            if (xml.Name != "style")
            {
                this.RemoveAllIndicators(true, false);
            }
            for (int i = 0; i < elementsByTagName.Count; i++)
            {
                try
                {
                    this.LoadIndicator(elementsByTagName[i]);
                }
                catch (Exception e)
                {
                    Utils.LogException(e);
                }
            }
        }

        /// <summary>
        /// Restores one indicator from XML. The saved path has its placeholder expanded. If no
        /// module is found there, the indicators folder and then the user scripts folder are tried,
        /// each first with the file name alone and then inside a folder named like the saved parent
        /// folder. Example: a saved path ending in Trend\Ma tries IndicatorsFolder\Ma, then
        /// IndicatorsFolder\Trend\Ma, then the same two under MyScriptsIndicatorsFolder. If none is
        /// found, the indicator is skipped after logging.
        /// </summary>
        private void LoadIndicator(XmlNode xml)
        {
            string text = ExpandProgramPath(xml.Attributes["name"].Value.Trim());
            ChartObject indicatorModule = UserSession.Current.GetIndicatorModule(text) as ChartObject;
            if (indicatorModule == null)
            {
                Utils.Log("Chart", "Indicator " + text + " not found.", LogLevel.System);
                try
                {
                    string fileName = Path.GetFileName(text);
                    string name = string.IsNullOrEmpty(Path.GetDirectoryName(text)) ? string.Empty : new DirectoryInfo(Path.GetDirectoryName(text)).Name;
                    text = Path.Combine(AppPaths.IndicatorsFolder, fileName);
                    indicatorModule = UserSession.Current.GetIndicatorModule(text) as ChartObject;
                    if (indicatorModule == null)
                    {
                        text = Path.Combine(AppPaths.IndicatorsFolder, name, fileName);
                        indicatorModule = UserSession.Current.GetIndicatorModule(text) as ChartObject;
                    }
                    if (indicatorModule == null)
                    {
                        text = Path.Combine(AppPaths.MyScriptsIndicatorsFolder, fileName);
                        indicatorModule = UserSession.Current.GetIndicatorModule(text) as ChartObject;
                    }
                    if (indicatorModule == null)
                    {
                        text = Path.Combine(AppPaths.MyScriptsIndicatorsFolder, name, fileName);
                        indicatorModule = UserSession.Current.GetIndicatorModule(text) as ChartObject;
                    }
                }
                catch
                {
                }
                if (indicatorModule != null)
                {
                    Utils.Log("Chart", "Indicator was replaced " + text, LogLevel.System);
                }
                else
                {
                    return;
                }
            }
            // The scheme properties load first, and the saved properties are applied over them.
            IndicatorPlate plate = new IndicatorPlate(indicatorModule, this);
            plate.LoadSchemeMyProperties();
            ArrayList arrayList = new ArrayList();
            for (int i = 0; i < xml.ChildNodes.Count; i++)
            {
                arrayList.Add(new PropertyItem(xml.ChildNodes[i]));
            }
            plate.callBack(arrayList);
            // The plate starts in the main window; RebuildIndicatorWindows moves it to its saved
            // window, creating windows as needed.
            this.MainWindow2.SeriesGroup.Indicators.Add(plate);
            this.RebuildIndicatorWindows();
            // The indicator's MainChart is set only if it has none.
            if (indicatorModule.MainChart == null)
            {
                indicatorModule.MainChart = this;
            }
            this.AddIndicatorRenderer?.Invoke(plate);
        }

        /// <summary>
        /// Replaces the [%PROGRAM%] placeholder with the application folder. CollapseProgramPath
        /// below does the reverse when saving, so saved paths follow the install folder.
        /// </summary>
        private static string ExpandProgramPath(string path)
        {
            if (!string.IsNullOrEmpty(path) && path.Contains("[%PROGRAM%]"))
            {
                return path.Replace("[%PROGRAM%]", AppPaths.ApplicationFolder);
            }
            return path;
        }

        private static string CollapseProgramPath(string path)
        {
            if (!string.IsNullOrEmpty(path) && path.Contains(AppPaths.ApplicationFolder))
            {
                return path.Replace(AppPaths.ApplicationFolder, "[%PROGRAM%]");
            }
            return path;
        }

        /// <summary>
        /// Writes the tools of every tools layer in the indicator windows, starting at window 1.
        /// Each tool's properties get an added window-number item that holds the window's index.
        /// </summary>
        private void SaveDrawingTools(XmlElement xml)
        {
            XmlElement node = XmlHelper.XmlDocumentProvider.CreateElement("DrawingTools");
            xml.AppendChild(node);
            for (int i = 1; i < this.WindowsContainer.Windows2.Count; i++)
            {
                foreach (ChartIndicatorBase renderer in this.WindowsContainer.Windows2[i].AllRenderers)
                {
                    if (renderer is ToolsLayer)
                    {
                        foreach (ChartDrawing drawing in ((ToolsLayer)renderer).Tools)
                        {
                            XmlElement xmlElement = XmlHelper.XmlDocumentProvider.CreateElement("DrawingTool");
                            ArrayList list = drawing.Tool.Properties;
                            PropertyItem item = new PropertyItem("property.Win num", i, 180, "property.Parameters");
                            item.MinValue = 0.0;
                            item.MaxValue = (double)this.WindowsContainer.Windows2.Count;
                            item.SortIndex = 100000;
                            list.Add(item);
                            node.AppendChild(AppendProperties(xmlElement, list));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Collects the tools layers of all windows in window order and loads each DrawingTool
        /// element into them; a failing tool is logged, and the rest still load.
        /// </summary>
        private void LoadDrawingTools(XmlElement xml)
        {
            List<ToolsLayer> list = new List<ToolsLayer>();
            foreach (ChartWindow window in this.WindowsContainer.Windows2)
            {
                foreach (ChartIndicatorBase renderer in window.AllRenderers)
                {
                    if (renderer is ToolsLayer)
                    {
                        list.Add((ToolsLayer)renderer);
                    }
                }
            }
            XmlNodeList elementsByTagName = xml.GetElementsByTagName("DrawingTool");
            for (int i = 0; i < elementsByTagName.Count; i++)
            {
                try
                {
                    this.LoadDrawingTool(elementsByTagName[i], list);
                }
                catch (Exception e)
                {
                    Utils.LogException(e);
                }
            }
        }

        /// <summary>
        /// Builds one drawing tool from its saved properties. The window number and tool type are
        /// picked out, while every item is kept for the tool's callBack. Without a tool type
        /// nothing is created. The tool is tied to this chart's ID and added to the layer at
        /// position number − 1: window 2 with three layers goes to the second layer. A number of 0
        /// or less, or one above the layer count, leaves the tool unattached.
        /// </summary>
        private void LoadDrawingTool(XmlNode xml, List<ToolsLayer> renderers)
        {
            int windowNumber = 0;
            int toolType = -1;
            ArrayList arrayList = new ArrayList();
            for (int i = 0; i < xml.ChildNodes.Count; i++)
            {
                PropertyItem item = new ToolProperty(xml.ChildNodes[i]);
                if (item.Name == "property.Win num" && item.Value != null)
                {
                    windowNumber = Convert.ToInt32(item.Value);
                }
                else if (item.Name == "ToolType" && item.Value != null)
                {
                    toolType = Convert.ToInt32(item.Value);
                }
                arrayList.Add(item);
            }
            if (toolType != -1)
            {
                DrawingTool tool = DrawingTool.CreateTool((DataCacheToolToolType)toolType, false);
                tool.callBack(arrayList);
                tool.ChartId = new long?(this.ChartID);
                ChartDrawing drawing = ChartDrawing.CreateTool(tool, this.ChartID, null);
                if (renderers.Count >= windowNumber && windowNumber > 0)
                {
                    renderers[windowNumber - 1].Tools.Add(drawing);
                }
            }
        }

        /// <summary>
        /// Writes one overlay element per overlay with its instrument, history type, style,
        /// visibility, marker, separate-scale flag (IsActive) and marker color as ARGB, plus its
        /// renderer's properties as children. The instrument is serialized from the instrument
        /// cache when present, otherwise from the description.
        /// </summary>
        public void SaveOverlays(XmlElement xml)
        {
            XmlElement node = XmlHelper.XmlDocumentProvider.CreateElement("Overlays");
            xml.AppendChild(node);
            for (int i = 0; i < this.Overlays.Count; i++)
            {
                InstrumentChartController overlay = this.Overlays[i];
                XmlElement xmlElement = XmlHelper.XmlDocumentProvider.CreateElement("overlay");
                xmlElement.Attributes.Append(XmlHelper.XmlDocumentProvider.CreateAttribute("instrument"));
                xmlElement.Attributes["instrument"].Value = ((overlay.instrumentCache != null) ? InstrumentComparer.Serialize(overlay.instrumentCache) : overlay.Instrument.Serialize());
                xmlElement.Attributes.Append(XmlHelper.XmlDocumentProvider.CreateAttribute("HistoryType"));
                xmlElement.Attributes["HistoryType"].Value = overlay.HistoryType.ToString();
                xmlElement.Attributes.Append(XmlHelper.XmlDocumentProvider.CreateAttribute("Style"));
                xmlElement.Attributes["Style"].Value = ((int)overlay.DrawingType).ToString();
                xmlElement.Attributes.Append(XmlHelper.XmlDocumentProvider.CreateAttribute("ShowOnChart"));
                xmlElement.Attributes["ShowOnChart"].Value = overlay.Renderer.Visible.ToString();
                xmlElement.Attributes.Append(XmlHelper.XmlDocumentProvider.CreateAttribute("ShowMarker"));
                xmlElement.Attributes["ShowMarker"].Value = overlay.ShowMarker.ToString();
                xmlElement.Attributes.Append(XmlHelper.XmlDocumentProvider.CreateAttribute("SeparateScale"));
                xmlElement.Attributes["SeparateScale"].Value = overlay.IsActive.ToString();
                xmlElement.Attributes.Append(XmlHelper.XmlDocumentProvider.CreateAttribute("MarkerColor"));
                xmlElement.Attributes["MarkerColor"].Value = overlay.LineColor.ToArgb().ToString();
                foreach (PropertyItem item in overlay.Renderer.Properties)
                {
                    xmlElement.AppendChild(item.ToXmlNode());
                }
                node.AppendChild(xmlElement);
            }
        }

        /// <summary>
        /// Replaces the overlays with those in the first Overlays element, if there is one. Missing
        /// visibility, marker and separate-scale attributes default to true, and a missing color
        /// defaults to the theme's price color. Overlays are added without loading data. Any
        /// failure ends the loop silently and keeps the overlays added so far.
        /// </summary>
        public void LoadOverlays(XmlElement xml)
        {
            XmlNodeList elementsByTagName = xml.GetElementsByTagName("Overlays");
            try
            {
                if (elementsByTagName != null && elementsByTagName.Count > 0)
                {
                    this.RemoveAllOverlays();
                    for (int i = 0; i < elementsByTagName[0].ChildNodes.Count; i++)
                    {
                        XmlNode xmlNode = elementsByTagName[0].ChildNodes[i];
                        if (xmlNode.Name == "overlay")
                        {
                            InstrumentDescription instrDescr = InstrumentComparer.Deserialize(xmlNode.Attributes["instrument"].Value);
                            int historyType = int.Parse(xmlNode.Attributes["HistoryType"].Value);
                            AdvancedChartDrawingType drawingType = (AdvancedChartDrawingType)int.Parse(xmlNode.Attributes["Style"].Value);
                            bool visible = xmlNode.Attributes["ShowOnChart"] == null || bool.Parse(xmlNode.Attributes["ShowOnChart"].Value);
                            bool showMarker = xmlNode.Attributes["ShowMarker"] == null || bool.Parse(xmlNode.Attributes["ShowMarker"].Value);
                            bool separateScale = xmlNode.Attributes["SeparateScale"] == null || bool.Parse(xmlNode.Attributes["SeparateScale"].Value);
                            Color markerColor = (xmlNode.Attributes["MarkerColor"] != null) ? Color.FromArgb(int.Parse(xmlNode.Attributes["MarkerColor"].Value)) : ThemeManager.Instance.ActiveTheme.Colors.Chart_SolidPriceColor;
                            InstrumentChartController overlay = this.AddOverlay(instrDescr, false, drawingType, historyType);
                            overlay.Renderer.Visible = visible;
                            overlay.ShowMarker = showMarker;
                            overlay.IsActive = separateScale;
                            overlay.LineColor = markerColor;
                            if (xmlNode.ChildNodes != null && xmlNode.ChildNodes.Count > 0)
                            {
                                ArrayList arrayList = new ArrayList();
                                foreach (XmlNode childNode in xmlNode.ChildNodes)
                                {
                                    arrayList.Add(new PropertyItem(childNode));
                                }
                                overlay.Renderer.callBack(arrayList);
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Appends each PropertyItem in the list as an XML node, skipping other entries and any
        /// item that fails to serialize, and returns the element for chaining.
        /// </summary>
        internal static XmlElement AppendProperties(XmlElement xml, ArrayList list)
        {
            for (int i = 0; i < list.Count; i++)
            {
                try
                {
                    PropertyItem item = list[i] as PropertyItem;
                    if (item != null)
                    {
                        xml.AppendChild(item.ToXmlNode());
                    }
                }
                catch
                {
                }
            }
            return xml;
        }

        /// <summary>
        /// Only refreshes the VWAP renderer's time zone.
        /// </summary>
        public void ClearEnabled()
        {
            this.CrosshairRenderer?.RefreshTimeZone();
        }

        /// <summary>
        /// Registers a script indicator with the current cash item and refreshes it. It runs
        /// directly or on the thread pool, with a hashtable holding the indicator under
        /// ScriptIndicator. Without a cash item only the redraw happens; exceptions are swallowed.
        /// </summary>
        private void RefreshIndicator(object par)
        {
            try
            {
                Hashtable hashtable = par as Hashtable;
                if (hashtable == null)
                {
                    return;
                }
                if (this.CurrentCashItemRef != null)
                {
                    IndicatorBase indicator = this.CurrentCashItemRef.AddIndicator((IndicatorBase)hashtable["ScriptIndicator"]);
                    if (indicator != null)
                    {
                        indicator.Refresh(false);
                    }
                }
                this.MarkChartDirty();
            }
            catch
            {
            }
        }

        public event Action<IndicatorPlate> AddIndicatorRenderer;

        public event Action<IndicatorPlate> RemoveIndicatorRenderer;

        /// <summary>
        /// Adds a script indicator and returns whether it was added. A null script, or one the
        /// validator refuses, gives false. The indicator is bound to the chart's instrument, time
        /// frame and chart and wrapped in a plate, which optionally gets the user's scheme
        /// properties and is shown in the properties screen; cancelling the screen gives false. A
        /// Context1 script is refreshed at once and a Context2 script not at all; any other is
        /// refreshed on the thread pool unless isAddSync asks for a direct call.
        /// </summary>
        public bool AddIndicator(ChartObject indicator, bool setupProperties = true, bool visible = true, bool useUserSchemeProperties = true, bool isAddSync = false)
        {
            if (indicator == null)
            {
                return false;
            }
            if (!IndicatorValidator.CanAdd(indicator))
            {
                return false;
            }
            indicator.InstrumentDescription = this.CurrentAppContext.ResolveDescription(this.CurrentInstrument?.InstrumentDescription);
            indicator.TimeFrameInfo = this.CurrentTimeFrame;
            indicator.MainChart = this;
            IndicatorPlate plate = new IndicatorPlate(indicator, this);
            if (useUserSchemeProperties)
            {
                plate.LoadSchemeMyProperties();
            }
            bool accepted = setupProperties ? plate.ShowPropertiesScreen(this.TerminalScreens, this) : true;
            plate.Visible = visible;
            this.RebuildIndicatorWindows();
            if (!accepted)
            {
                return false;
            }
            // The plate is in its window before the script's Init runs, so the script finds its
            // window there (ChartSource.FindWindow).
            plate.Series = this.CurrentSeriesRenderer.Series;
            this.MainWindow2.SeriesGroup.Indicators.Add(plate);
            Hashtable hashtable = new Hashtable();
            hashtable["ScriptIndicator"] = indicator;
            hashtable["Offline"] = false;
            if (indicator.UsingContext == global::Indicators.ScriptContextKind.Context1)
            {
                this.RefreshIndicator(hashtable);
            }
            else if (indicator.UsingContext != global::Indicators.ScriptContextKind.Context2)
            {
                if (isAddSync)
                {
                    this.RefreshIndicator(hashtable);
                }
                else
                {
                    ThreadPoolHost.Run(new WaitCallback(this.RefreshIndicator), hashtable);
                }
            }
            this.RebuildIndicatorWindows();
            this.AddIndicatorRenderer?.Invoke(plate);
            return true;
        }

        /// <summary>
        /// Adds multiple security indicator.
        /// </summary>
        /// <param name="indicator"></param>
        public void AddIndicator(ChartIndicator indicator)
        {
            // Adds a built-in indicator with a colored renderer. Unless it is Context2, it is
            // registered with the preview cash item's controller during a cash preview, or
            // otherwise with the session cache, which is told whether the cash item runs on the
            // dummy controller.
            if (this.CurrentSeries == null || indicator == null)
            {
                return;
            }
            indicator.TimeFrameInfo = this.CurrentTimeFrame;
            ColoredIndicator renderer = new ColoredIndicator(indicator, this);
            CashItem cashItem = this.CurrentSeries.CashItem;
            if (indicator.UsingContext != global::Indicators.ScriptContextKind.Context2)
            {
                if (this.CashPreviewActive)
                {
                    if (cashItem != null)
                    {
                        cashItem.Controller.AddIndicator((IndicatorBase)indicator, false, false);
                    }
                }
                else
                {
                    bool isDummyProcessor = cashItem != null && cashItem.Controller == UserSession.Current.GetDummyController();
                    this.DataCache.AddIndicator((IndicatorBase)indicator, isDummyProcessor, false);
                }
            }
            renderer.Series = this.CurrentSeriesRenderer.Series;
            this.MainWindow2.SeriesGroup.Indicators.Add(renderer);
            this.RebuildIndicatorWindows();
            this.RenderTimer.Invalidated = true;
        }

        /// <summary>
        /// Removes an indicator renderer. A script that is not in Context2 is told it was removed,
        /// the renderer leaves its window's group and is disposed, and the windows are rebuilt
        /// unless the caller will do that once for many removals. RemoveIndicatorRenderer is raised
        /// only when a plate is disposed. The indicator is then removed from the cash item,
        /// directly with isRemoveSync or otherwise on the thread pool.
        /// </summary>
        public void RemoveIndicator(AdvancedChartBaseIndicatorRenderer indicatorRenderer, bool callCorrectIndicatorWindows = true, bool dispose = true, bool isRemoveSync = false)
        {
            if (indicatorRenderer != null)
            {
                IndicatorBase indicator = indicatorRenderer.Indicator;
                ChartObject chartObject = indicator as ChartObject;
                if (chartObject != null && indicator.UsingContext != global::Indicators.ScriptContextKind.Context2)
                {
                    chartObject.OnColoringThemeChanged(ColoringChangeReason.Removed);
                }
                // A WindowIndex beyond the window count skips the removal from a group.
                if (indicatorRenderer.WindowIndex < this.WindowsContainer.Windows2.Count)
                {
                    this.WindowsContainer.Windows2[indicatorRenderer.WindowIndex].SeriesGroup.Indicators.Remove(indicatorRenderer);
                }
                if (this.RemoveIndicatorRenderer != null & dispose && indicatorRenderer is IndicatorPlate)
                {
                    this.RemoveIndicatorRenderer(indicatorRenderer as IndicatorPlate);
                }
                indicatorRenderer.Dispose();
                if (callCorrectIndicatorWindows)
                {
                    this.RebuildIndicatorWindows();
                }
                if (indicator.UsingContext != global::Indicators.ScriptContextKind.Context2)
                {
                    Hashtable hashtable = new Hashtable();
                    hashtable["ScriptIndicator"] = indicator;
                    hashtable["dispose"] = dispose;
                    if (isRemoveSync)
                    {
                        this.RemoveIndicatorWorker(hashtable);
                        return;
                    }
                    ThreadPoolHost.Run(new WaitCallback(this.RemoveIndicatorWorker), hashtable);
                }
            }
        }

        /// <summary>
        /// Removes the indicator from the current cash item, disposing it as requested, then
        /// redraws; without a cash item only the redraw happens.
        /// </summary>
        private void RemoveIndicatorWorker(object par)
        {
            try
            {
                Hashtable hashtable = par as Hashtable;
                if (hashtable == null)
                {
                    return;
                }
                if (this.CurrentCashItemRef != null)
                {
                    this.CurrentCashItemRef.RemoveIndicator((IndicatorBase)hashtable["ScriptIndicator"], (bool)hashtable["dispose"]);
                }
                this.MarkChartDirty();
            }
            catch
            {
            }
        }

        /// <summary>
        /// IndicatorRenderers returns a new list, so renderers can be removed while it is iterated;
        /// the windows are rebuilt once at the end.
        /// </summary>
        public void RemoveAllIndicators(bool dispose = true, bool isRemoveSync = false)
        {
            List<AdvancedChartBaseIndicatorRenderer> list = this.IndicatorRenderers;
            if (list != null)
            {
                for (int i = 0; i < list.Count; i++)
                {
                    this.RemoveIndicator(list[i], false, dispose, isRemoveSync);
                }
                this.RebuildIndicatorWindows();
                this.MarkChartDirty();
            }
        }

        /// <summary>
        /// A new list of every window's indicator renderers in window order, or null after Dispose
        /// has cleared the layout.
        /// </summary>
        public List<AdvancedChartBaseIndicatorRenderer> IndicatorRenderers
        {
            get
            {
                if (this.WindowsContainer == null)
                {
                    return null;
                }
                List<AdvancedChartBaseIndicatorRenderer> list = new List<AdvancedChartBaseIndicatorRenderer>();
                for (int i = 0; i < this.WindowsContainer.Windows2.Count; i++)
                {
                    list.AddRange(this.WindowsContainer.Windows2[i].SeriesGroup.Indicators);
                }
                return list;
            }
        }

        /// <summary>
        /// Recreates the given indicators on the thread pool. Each script is told its parameters
        /// changed, the indicator is replaced through the session cache, and its renderer is marked
        /// clean; a failure skips only that indicator. The argument array holds the list, an
        /// optional event and an optional countdown, and both are signalled in the finally block
        /// along with a redraw.
        /// </summary>
        private void RecalculateIndicatorsWorker(object obj)
        {
            ManualResetEvent finishedEvent = null;
            CountdownEvent countdownEvent = null;
            try
            {
                object[] array = obj as object[];
                List<AdvancedChartBaseIndicatorRenderer> list = array[0] as List<AdvancedChartBaseIndicatorRenderer>;
                finishedEvent = (array[1] as ManualResetEvent);
                countdownEvent = (array[2] as CountdownEvent);
                if (list == null)
                {
                    return;
                }
                for (int i = 0; i < list.Count; i++)
                {
                    try
                    {
                        IndicatorBase indicator = list[i].Indicator;
                        ChartObject chartObject = indicator as ChartObject;
                        if (chartObject != null)
                        {
                            chartObject.OnColoringThemeChanged(ColoringChangeReason.ParametersChanged);
                        }
                        this.RecreateIndicator(indicator);
                        list[i].IsDirty = false;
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
                if (finishedEvent != null)
                {
                    finishedEvent.Set();
                }
                this.MarkChartDirty();
            }
        }

        /// <summary>
        /// Aborts a running indicator-data thread and starts LoadIndicatorsDataWorker on the thread
        /// pool; the argument order must match the worker's unpacking.
        /// </summary>
        private void LoadIndicatorsData(ManualResetEvent indicatorFinishedEvent, bool forceReload, CancellationToken token, CountdownEvent totalLoadingData)
        {
            if (this.IndicatorThread != null)
            {
                try
                {
                    this.IndicatorThread.Abort();
                    this.IndicatorThread = null;
                }
                catch
                {
                }
            }
            this.IndicatorThread = ThreadPoolHost.Run(new WaitCallback(this.LoadIndicatorsDataWorker), new object[]
            {
                forceReload,
                indicatorFinishedEvent,
                token,
                totalLoadingData
            });
        }

        /// <summary>
        /// Starts indicator loading with no event to wait for, no forced reload, no token and no
        /// countdown.
        /// </summary>
        public void LoadIndicatorsData()
        {
            this.LoadIndicatorsData(null, false, CancellationToken.None, null);
        }

        /// <summary>
        /// Loads volume-related data and refreshes tools after a history load. It first waits for
        /// the given event, if any. Volume data reloads only when a setting needs trading data, the
        /// statistics indicator gets the series and the token, visible profiles load while profiles
        /// are active, and tool handlers refresh. The finally block signals the countdown, which
        /// counts toward LoadHistoryWorker's wait, and clears IndicatorThread, which takes that
        /// thread out of the loading label's condition.
        /// </summary>
        private void LoadIndicatorsDataWorker(object obj)
        {
            bool forceReload = false;
            ManualResetEvent indicatorFinishedEvent = null;
            CancellationToken cancellationToken = CancellationToken.None;
            CountdownEvent countdownEvent = null;
            try
            {
                forceReload = (bool)((object[])obj)[0];
                indicatorFinishedEvent = (ManualResetEvent)((object[])obj)[1];
                cancellationToken = (CancellationToken)((object[])obj)[2];
                countdownEvent = (CountdownEvent)((object[])obj)[3];
                if (indicatorFinishedEvent != null)
                {
                    indicatorFinishedEvent.WaitOne();
                }
                if (this.CurrentSeries != null && this.HasTradingData)
                {
                    this.CurrentSeries.ReloadVolumeData(forceReload);
                }
                BarStatisticsIndicator statistics = this.MainWindow2?.FindRendererOfType<BarStatisticsIndicator>();
                if (statistics != null)
                {
                    statistics.ActiveSeries = this.CurrentSeries;
                    statistics.CancelToken = cancellationToken;
                }
                if (this.LeftVolumeProfile != null && this.LeftVolumeProfile.Visible && this.VolumeProfileActive)
                {
                    this.LeftVolumeProfile.RequestLoad();
                }
                if (this.RightVolumeProfile != null && this.RightVolumeProfile.Visible && this.VolumeProfileActive)
                {
                    this.RightVolumeProfile.RequestLoad();
                }
                if (this.FillVolumeProfile != null && this.FillVolumeProfile.Visible && this.VolumeProfileActive)
                {
                    this.FillVolumeProfile.RequestLoad();
                }
                if (this.SignalRenderer != null)
                {
                    foreach (ChartDrawing drawing in this.SignalRenderer.Tools)
                    {
                        ChartToolHandler handler = drawing as ChartToolHandler;
                        if (handler != null)
                        {
                            handler.Refresh();
                        }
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
                this.IndicatorThread = null;
            }
        }

        /// <summary>
        /// Replaces an indicator through the session cache for the current instrument and time
        /// frame, telling the cache whether the cash item runs on the dummy controller. It needs a
        /// series renderer that holds a ChartSeries2.
        /// </summary>
        private IndicatorBase RecreateIndicator(IndicatorBase scriptInd)
        {
            CashItem cashItem = ((ChartSeries2)this.CurrentSeriesRenderer.Series).CashItem;
            bool isDummyProcessor = cashItem != null && cashItem.Controller == UserSession.Current.GetDummyController();
            return this.DataCache.ReplaceIndicator(scriptInd, this.CurrentInstrument?.InstrumentDescription, this.CurrentTimeFrame, isDummyProcessor, false);
        }

        /// <summary>
        /// Moves each indicator, except Context2 ones, onto a new cash item by building a fresh
        /// copy. A built-in indicator is recreated from its name and arguments and given the old
        /// setup and properties; a script is loaded again by file path and given the old
        /// properties. The copy is bound to the new cash item and swapped into the renderer, the
        /// old indicator is removed from its host, the copy is refreshed, and the plate in each
        /// window's toolbar is pointed at it. A script whose file is not found keeps the old
        /// indicator.
        /// </summary>
        private void ReattachIndicators(CashItem newCashItem, HistoryRequest historyParams)
        {
            foreach (AdvancedChartBaseIndicatorRenderer renderer in this.IndicatorRenderers)
            {
                IndicatorBase indicator = renderer.Indicator;
                if (indicator != null && indicator.UsingContext != global::Indicators.ScriptContextKind.Context2)
                {
                    IndicatorBase newIndicator = null;
                    if (indicator is ChartIndicator)
                    {
                        ChartIndicator chartIndicator = indicator as ChartIndicator;
                        newIndicator = ChartIndicator.Create(chartIndicator.Name, (object[])chartIndicator.Arguments);
                        ((ChartIndicator)newIndicator).Arguments = chartIndicator.Arguments;
                        ((ChartIndicator)newIndicator).ScriptSetup = chartIndicator.ScriptSetup;
                        ((ChartIndicator)newIndicator).callBack(chartIndicator.Properties);
                    }
                    else if (indicator is ChartObject)
                    {
                        ChartObject chartObject = indicator as ChartObject;
                        newIndicator = UserSession.Current.GetIndicatorModule(((IScriptProcessor)chartObject).FilePath) as ChartObject;
                        if (newIndicator != null)
                        {
                            ((ChartObject)newIndicator).callBack(chartObject.Properties);
                            ((ChartObject)newIndicator).SetupProperties = "newIndicator";
                        }
                    }
                    if (newIndicator != null)
                    {
                        newIndicator.InstrumentDescription = newCashItem.InstrumentDescription;
                        newIndicator.TimeFrameInfo = historyParams.Options.Duplicate();
                        newIndicator.MainChart = this;
                        newCashItem.AddIndicator(newIndicator);
                        renderer.ReplaceIndicator(newIndicator);
                        if (indicator.Parent != null)
                        {
                            indicator.Parent.RemoveIndicator(indicator, true);
                        }
                        newIndicator.Refresh(false);
                        for (int j = 0; j < this.WindowsContainer.Windows2.Count; j++)
                        {
                            PlateToolbar toolbar = this.WindowsContainer.Windows2[j].FindPrimaryRenderer<PlateToolbar>();
                            if (toolbar != null)
                            {
                                global::IndicatorPlate plate = toolbar.GetIndicatorPlate(renderer, false);
                                if (plate is IndicatorPlateItem)
                                {
                                    ((IndicatorPlateItem)plate).Indicator = (ChartObject)newIndicator;
                                }
                                else if (plate is ColoredPlate)
                                {
                                    ((ColoredPlate)plate).Indicator = (ChartIndicator)newIndicator;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Puts each indicator renderer into the window its WindowIndex names, then removes empty
        /// indicator windows and renumbers the rest. A renderer in the wrong window is moved, and
        /// windows are created until its index exists; j-- makes up for the removal. The window
        /// count is taken first, so this pass does not scan newly created windows.
        /// </summary>
        public void RebuildIndicatorWindows()
        {
            int count = this.WindowsContainer.Windows2.Count;
            for (int i = 0; i < count; i++)
            {
                for (int j = 0; j < this.WindowsContainer.Windows2[i].SeriesGroup.Indicators.Count; j++)
                {
                    AdvancedChartBaseIndicatorRenderer renderer = this.WindowsContainer.Windows2[i].SeriesGroup.Indicators[j];
                    if (renderer != null && renderer.WindowIndex != i)
                    {
                        this.WindowsContainer.Windows2[i].SeriesGroup.Indicators.Remove(renderer);
                        j--;
                        // Example: a renderer with WindowIndex 3 sitting in the main window while
                        // two windows exist causes windows 2 and 3 to be created and is then added
                        // to window 3.
                        while (renderer.WindowIndex >= this.WindowsContainer.Windows2.Count)
                        {
                            this.CreateOverlayWindow();
                        }
                        this.WindowsContainer.Windows2[renderer.WindowIndex].SeriesGroup.Indicators.Add(renderer);
                    }
                }
            }
            count = this.WindowsContainer.Windows2.Count;
            List<ChartWindow> list = new List<ChartWindow>();
            // An indicator window is kept only when its first renderer holds an indicator that is
            // not a temporary script; others, including empty windows, are removed. The loop
            // starts at 1, so the main window is not removed.
            for (int k = 1; k < count; k++)
            {
                AdvancedChartBaseIndicatorRenderer first = this.WindowsContainer.Windows2[k].SeriesGroup.Indicators.FirstOrDefault<AdvancedChartBaseIndicatorRenderer>();
                if (first != null && first.Indicator != null)
                {
                    ChartObject chartObject = first.Indicator as ChartObject;
                    if (chartObject == null || !chartObject.IsTemporary())
                    {
                        continue;
                    }
                }
                list.Add(this.WindowsContainer.Windows2[k]);
            }
            for (int l = 0; l < list.Count; l++)
            {
                this.RemoveWindow(list[l]);
            }
            // After removals, WindowIndex is set to each window's position: with windows main, A
            // (empty) and B, A is removed and B's renderers get index 1.
            for (int m = 1; m < this.WindowsContainer.Windows2.Count; m++)
            {
                for (int n = 0; n < this.WindowsContainer.Windows2[m].SeriesGroup.Indicators.Count; n++)
                {
                    this.WindowsContainer.Windows2[m].SeriesGroup.Indicators[n].WindowIndex = m;
                }
            }
            this.UpdateWindowsVisibility();
            this.MarkChartDirty();
        }

        /// <summary>
        /// Marks each indicator window as having indicators when one of its renderers holds an
        /// indicator; a plate counts only with valid indicator data. Errors are logged, and the
        /// plates and layout are then refreshed.
        /// </summary>
        private void UpdateWindowsVisibility()
        {
            try
            {
                for (int i = 1; i < this.WindowsContainer.Windows2.Count; i++)
                {
                    List<AdvancedChartBaseIndicatorRenderer> list = this.WindowsContainer.Windows2[i].SeriesGroup.Indicators;
                    bool flag = false;
                    for (int j = 0; j < list.Count; j++)
                    {
                        if (list[j].Indicator != null)
                        {
                            if (!(list[j] is IndicatorPlate) || ((IndicatorPlate)list[j]).HasValidIndicatorData)
                            {
                                flag = true;
                                break;
                            }
                        }
                    }
                    this.WindowsContainer.Windows2[i].HasIndicators = flag;
                }
            }
            catch (Exception e)
            {
                Utils.LogException(e);
            }
            this.UpdatePlates();
            this.LayoutWindowsContainers();
        }

        /// <summary>
        /// Rebuilds the plate toolbars, creating a toolbar for a window only when it has something
        /// to show. The main window gets one plate per overlay, plus the VWAP plate while the VWAP
        /// renderer is visible; VwapPlate holds that plate or null. Every window gets plates for
        /// its indicators, skipping plates without valid data. Each toolbar is refreshed, handed
        /// its plates and told its window index, and IndicatorsOverlaysChanged is raised at the
        /// end.
        /// </summary>
        private void UpdatePlates()
        {
            int count = this.WindowsContainer.Windows2.Count;
            for (int i = 0; i < count; i++)
            {
                PlateToolbar toolbar = this.WindowsContainer.Windows2[i].FindPrimaryRenderer<PlateToolbar>();
                if (i == 0)
                {
                    List<OverlayPlate> overlayPlates = new List<OverlayPlate>();
                    if (this.Overlays.Count > 0)
                    {
                        if (toolbar == null)
                        {
                            toolbar = new PlateToolbar(this);
                            this.WindowsContainer.Windows2[i].Plates.Add(toolbar);
                        }
                        for (int j = 0; j < this.Overlays.Count; j++)
                        {
                            OverlayPlate overlayPlate = toolbar.GetOverlayPlate(this.Overlays[j], true);
                            overlayPlates.Add(overlayPlate);
                        }
                    }
                    if (toolbar != null)
                    {
                        toolbar.SetOverlayPlates(overlayPlates);
                    }
                    VwapPlate vwapPlate = null;
                    if (this.CrosshairRenderer.Visible)
                    {
                        if (toolbar == null)
                        {
                            toolbar = new PlateToolbar(this);
                            this.WindowsContainer.Windows2[i].Plates.Add(toolbar);
                        }
                        vwapPlate = toolbar.GetVwapPlate(this.CrosshairRenderer);
                        vwapPlate.ResetLayout();
                    }
                    toolbar?.SetVwapPlate(this.VwapPlate = vwapPlate);
                }
                List<global::IndicatorPlate> indicatorPlates = new List<global::IndicatorPlate>();
                for (int k = 0; k < this.WindowsContainer.Windows2[i].SeriesGroup.Indicators.Count; k++)
                {
                    try
                    {
                        if (toolbar == null)
                        {
                            toolbar = new PlateToolbar(this);
                            this.WindowsContainer.Windows2[i].Plates.Add(toolbar);
                        }
                        if (this.WindowsContainer.Windows2[i].SeriesGroup.Indicators[k].Indicator != null)
                        {
                            IndicatorPlate plate = this.WindowsContainer.Windows2[i].SeriesGroup.Indicators[k] as IndicatorPlate;
                            if (plate != null && !plate.HasValidIndicatorData)
                            {
                                continue;
                            }

                            global::IndicatorPlate indicatorPlate = toolbar.GetIndicatorPlate(this.WindowsContainer.Windows2[i].SeriesGroup.Indicators[k], true);
                            indicatorPlates.Add(indicatorPlate);
                        }
                    }
                    catch
                    {
                    }
                }
                if (toolbar != null)
                {
                    toolbar.RefreshPlates();
                    toolbar.SetIndicatorPlates(indicatorPlates);
                    toolbar.WindowIndex = i;
                }
            }
            this.IndicatorsOverlaysChanged?.Invoke();
        }

        /// <summary>
        /// Finds the renderer whose indicator is the given processor, compared by reference and
        /// searching the windows in order.
        /// </summary>
        private IndicatorPlate FindIndicatorRenderer(IScriptProcessor processor)
        {
            for (int i = 0; i < this.WindowsContainer.Windows2.Count; i++)
            {
                List<AdvancedChartBaseIndicatorRenderer> list = this.WindowsContainer.Windows2[i].SeriesGroup.Indicators;
                for (int j = 0; j < list.Count; j++)
                {
                    if ((object)list[j].Indicator == (object)processor)
                    {
                        return (IndicatorPlate)list[j];
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// The active drawing tools of every window of every container.
        /// </summary>
        public List<ChartDrawing> DrawingToolRenderers
        {
            get
            {
                List<ChartDrawing> list = new List<ChartDrawing>();
                if (this.Containers != null)
                {
                    foreach (ChartWindowManager manager in this.Containers)
                    {
                        if (manager.Windows2 != null)
                        {
                            foreach (ChartWindow window in manager.Windows2)
                            {
                                if (window.Tools != null)
                                {
                                    list.AddRange(window.Tools.GetActiveTools());
                                }
                            }
                        }
                    }
                }
                return list;
            }
        }

        /// <summary>
        /// The selected drawing tools of every window of every container.
        /// </summary>
        public List<ChartDrawing> SelectedDrawingTools
        {
            get
            {
                List<ChartDrawing> list = new List<ChartDrawing>();
                if (this.Containers != null)
                {
                    foreach (ChartWindowManager manager in this.Containers)
                    {
                        if (manager.Windows2 != null)
                        {
                            foreach (ChartWindow window in manager.Windows2)
                            {
                                if (window.Tools != null)
                                {
                                    list.AddRange(window.Tools.GetSelectedTools());
                                }
                            }
                        }
                    }
                }
                return list;
            }
        }

        /// <summary>
        /// Removes the active tools of every window; the Delete key uses this.
        /// </summary>
        public void RemoveSelectedTools()
        {
            if (this.Containers != null)
            {
                foreach (ChartWindowManager manager in this.Containers)
                {
                    if (manager.Windows2 != null)
                    {
                        foreach (ChartWindow window in manager.Windows2)
                        {
                            if (window.Tools != null)
                            {
                                window.Tools.RemoveActiveTools();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Factory handed to ToolCreator in the constructor. It creates a tool of the given type
        /// and tags it with the instrument, the chart ID and whether drawings are synchronized.
        /// </summary>
        private DrawingTool CreateTool(DataCacheToolToolType toolType)
        {
            DrawingTool tool = DrawingTool.CreateTool(toolType, false);
            tool.Instrument = this.CurrentInstrument?.InstrumentDescription;
            tool.ChartId = new long?(this.ChartID);
            tool.Synchronized = (this.SyncDrawingsMode == DrawingBehavior.Synchronized);
            return tool;
        }

        /// <summary>
        /// Tool changes arrive from the tool manager shared by all charts; only a tool on this
        /// chart's instrument triggers a redraw.
        /// </summary>
        private void OnToolChanged(DrawingTool tool)
        {
            if (tool != null && this.CurrentInstrument != null && this.CurrentInstrument.InstrumentDescription == tool.Instrument)
            {
                this.RenderTimer.Invalidated = true;
            }
        }

        /// <summary>
        /// A selection change in any window refreshes the action processor's state, so menu entries
        /// follow the selection.
        /// </summary>
        private void OnSelectedToolsChanged(List<ChartDrawing> obj)
        {
            this.ActionProcessorField.RaiseStateChanged();
        }

        /// <summary>
        /// True when there is no series, or when the last bar is the series end plus the 10 percent
        /// margin and the margin is 10 percent. Example: 500 bars with 100 visible give a last bar
        /// of 509.
        /// </summary>
        public bool IsScrolledToEnd
        {
            get
            {
                return this.CurrentSeries == null || (this.MainWindow2.LastBar == this.CurrentSeries.Count - 1 + this.BarsFromPercent(10.0) && this.BarsToRightPercent == 10.0);
            }
        }

        /// <summary>
        /// Resets the right margin to 10 percent, which also recomputes BarsToRightBars, then puts
        /// the last bar at the series end plus that margin.
        /// </summary>
        public void ScrollToEnd()
        {
            if (this.CurrentSeries == null)
            {
                return;
            }
            this.BarsToRightPercent = 10.0;
            this.CheckAndSeti1(this.CurrentSeries.Count - 1 + this.BarsToRightBars, false, null, null, false, false);
            this.MarkChartDirty();
        }

        /// <summary>
        /// Sets a window's last visible bar after clamping it, and returns whether it changed. The
        /// limit is the series end plus the right margin: with 500 bars and a margin of 10 it is
        /// 509. A move past the limit either widens the margin, when allowChangeBarsToRight is set,
        /// or is clamped. When there are more bars than fit, the position cannot go left of the
        /// first full window; with fewer bars than fit, it is pinned to the limit. On the main
        /// window the right offset is also recorded.
        /// </summary>
        public bool CheckAndSeti1(double newI1, bool allowChangeBarsToRight = false, ChartWindow window = null, ChartSeries series = null, bool allowAddNewBars = false, bool isScrolling = false)
        {
            ChartWindow targetWindow = window ?? this.MainWindow2;
            ChartSeries targetSeries = series ?? this.CurrentSeriesRenderer.Series;
            if (targetSeries == null) return false;

            // Scrolling before the first full window asks ChartActions for more bars when
            // allowAddNewBars is set.
            if (allowAddNewBars && newI1 < (int)targetWindow.VisibleBarCount && this.ChartActions != null)
            {
                this.ChartActions.RequestBars(newI1);
            }
            int num = targetSeries.Count - 1 + this.BarsToRightBars;
            if (newI1 > num & allowChangeBarsToRight)
            {
                // The margin becomes the distance past the last bar as a percent of the visible
                // bars: 530 with 500 bars and 100 visible gives 31 percent. Above 90 percent the
                // margin is capped at 90, and the position is set to the limit computed before the
                // change.
                double num2 = (newI1 - (double)(targetSeries.Count - 1)) / targetWindow.VisibleBarCount * 100.0;
                int num3 = 90;
                if (num2 > num3)
                {
                    this.BarsToRightPercent = num3;
                    newI1 = (double)num;
                }
                else
                {
                    this.BarsToRightPercent = num2;
                }
            }
            else if (newI1 > num)
            {
                newI1 = (double)num;
            }
            // Example: with 100 visible bars and a limit of 509, a request of 50 becomes 99.
            if (newI1 < targetWindow.VisibleBarCount - 1.0 && num > targetWindow.VisibleBarCount)
            {
                newI1 = (int)targetWindow.VisibleBarCount - 1;
            }
            if ((double)num < targetWindow.VisibleBarCount)
            {
                newI1 = (double)num;
            }
            // Only for the main window is the offset past the last bar stored as
            // BarsToRightOffset, with KeepRightOffset set while it is positive, so ClampWindowBars
            // keeps it.
            if (window == null)
            {
                double num2 = (newI1 - (double)(targetSeries.Count - 1)) / targetWindow.VisibleBarCount * 100.0;
                if (num2 > 0.0)
                {
                    this.BarsToRightOffset = num2;
                }
                targetWindow.KeepRightOffset = (num2 > 0.0);
            }
            else
            {
                targetWindow.KeepRightOffset = false;
            }
            // On a change, ChartScrolling is raised and StickToEnd is set when the position is at
            // the limit or beyond. A scroll stores the value as pending for DrawBitmap; any other
            // call sets it at once.
            if (targetWindow.LastBar != newI1)
            {
                this.ChartScrolling?.Invoke(this, EventArgs.Empty);
                targetWindow.StickToEnd = (newI1 >= num);
                if (isScrolling)
                {
                    targetWindow.PendingLastBar = new int?((int)newI1);
                }
                else
                {
                    targetWindow.LastBar = (int)newI1;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Zooms the view to a dragged rectangle. A rectangle narrower than one bar is ignored. The
        /// bar at its right edge, less one, becomes the last bar, and the zoom scale is set to the
        /// window width divided by the selected bars: 200 px at 8 px per bar is 25 bars, which on
        /// an 800 px window gives 32. The window where the drag started switches to manual scaling
        /// over the rectangle's prices, and other manually scaled windows autoscale.
        /// </summary>
        public void ZoomToRectangle(Rectangle r, Point startPoint)
        {
            if ((double)r.Width < this.MainWindow2.BarWidth)
            {
                return;
            }
            double ticks = (double)this.MainWindow2.Converter.PixelToTime(r.Right);

            double num = (double)this.CurrentSeries.TimeToIndex((decimal)ticks, null) - 1.0;
            double num2 = (double)r.Width / this.MainWindow2.BarWidth;
            double num3 = (double)this.MainWindow2.ClientRectangle.Width / num2;
            this.MainWindow2.SetZoomScale((int)Math.Round(num3));
            this.CheckAndSeti1((double)((int)Math.Round(num)), false, null, null, false, false);
            ChartWindow startWindow = this.FindWindowAtPoint3(startPoint);
            if (startWindow != null)
            {
                for (int i = 0; i < this.WindowsContainer.Windows2.Count; i++)
                {
                    ChartWindow window = this.WindowsContainer.Windows2[i];
                    if (window == startWindow)
                    {
                        startWindow.AutoScale = false;
                        startWindow.PriceMax = startWindow.Converter.PriceToPixel(r.Top);
                        startWindow.PriceMin = startWindow.Converter.PriceToPixel(r.Bottom);
                    }
                    else if (!window.AutoScale)
                    {
                        window.RequestAutoscale();
                    }
                }
            }
            this.MarkChartDirty();
        }

        /// <summary>
        /// Escape cancels the current action, Delete removes the active drawing tools, and Ctrl+A
        /// selects all tools; the base class still gets every key.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            Keys keys = e.KeyCode;
            if (keys == Keys.Escape)
            {
                this.CancelAction(ChartAction.Default);
                e.Handled = true;
                e.SuppressKeyPress = true;
            }
            else if (keys == Keys.Delete)
            {
                this.RemoveSelectedTools();
                this.MarkChartDirty();
                e.Handled = true;
                e.SuppressKeyPress = true;
            }
            else if (keys == Keys.A)
            {
                if (e.Modifiers == Keys.Control)
                {
                    this.SelectAllTools();
                    this.MarkChartDirty();
                    e.Handled = true;
                    e.SuppressKeyPress = true;
                }
            }
            base.OnKeyDown(e);
        }

        /// <summary>
        /// Selects every tool in every window of every container.
        /// </summary>
        private void SelectAllTools()
        {
            foreach (ChartWindowManager manager in this.Containers)
            {
                foreach (ChartWindow window in manager.Windows2)
                {
                    window.Tools?.SelectAllTools();
                }
            }
        }

        /// <summary>
        /// Processes keys inside a window.
        /// </summary>
        /// <param name="KeysPressed">Keys and modifiers pressed.</param>
        /// <param name="keyDown">true if key down false if key up.</param>
        public void OnControlKeyState(Keys KeysPressed, bool keyDown)
        {
            // Ctrl alone sets quick orders and ruler suppression to whether the key is down. Any
            // other key while the ruler is suppressed turns both off: pressing Ctrl turns them on,
            // and pressing Shift while holding Ctrl turns them off again. The cursor is then
            // refreshed from the last mouse event, if there is one.
            if (KeysPressed == Keys.Control || (KeysPressed != Keys.Control && this.Ruler.IsSuppressed))
            {
                keyDown = (KeysPressed == Keys.Control ? keyDown : false);
                this.OrdersRenderer.AllowQuickOrders = keyDown;
                this.Ruler.IsSuppressed = keyDown;
                if (this.LastMouseEvent != null)
                {
                    this.UpdateCursor(this.LastMouseEvent);
                }
                this.RenderTimer.Invalidated = true;
            }
        }

        /// <summary>
        /// Accepts a copy drop when the data holds an object array or a string and one entry is
        /// either a trading context with an instrument or a string; anything else shows no drop.
        /// </summary>
        private void HandleDragEnter(object sender, DragEventArgs e)
        {
            object[] dragObjects = null;
            if (e.Data.GetDataPresent(typeof(object[])))
            {
                dragObjects = (object[])e.Data.GetData(typeof(object[]));
            }
            else if (e.Data.GetDataPresent(typeof(string)))
            {
                dragObjects = new object[] { e.Data.GetData(typeof(string)) };
            }
            if (dragObjects != null)
            {
                foreach (object obj in dragObjects)
                {
                    if (obj is IInstrumentSource && ((IInstrumentSource)obj).GetCurrentInstrument() != null || obj is string)
                    {
                        e.Effect = DragDropEffects.Copy;
                        return;
                    }
                }
            }

            e.Effect = DragDropEffects.None;
        }

        /// <summary>
        /// Clears the drop label and opens the change-symbol screen with the dropped objects; a
        /// string takes precedence over an object array.
        /// </summary>
        private void HandleDragDrop(object sender, DragEventArgs e)
        {
            this.DropMessage = null;
            if (e.Data.GetDataPresent(typeof(string)))
            {
                object obj = e.Data.GetData(typeof(string));
                if (obj != null)
                {
                    this.ShowDropScreen(new object[] { obj });
                }
            }
            else if (e.Data.GetDataPresent(typeof(object[])))
            {
                object[] array = (object[])e.Data.GetData(typeof(object[]));
                if (array != null)
                {
                    this.ShowDropScreen(array);
                }
            }
            this.RenderTimer.Invalidated = true;
        }

        private void ShowDropScreen(object[] obj)
        {
            Hashtable hashtable = new Hashtable();
            hashtable["objectArray"] = obj;
            this.TerminalScreens.ShowScreen(ScreenType.ChangeSymbol, hashtable);
        }

        private void HandleDragLeave(object sender, EventArgs e)
        {
            this.DropMessage = null;
        }

        /// <summary>
        /// Keeps the cursor position for the drop label and builds the label from the first dragged
        /// instrument. A trading context gives its instrument, and a description is looked up in
        /// the instrument cache. When no instrument is found, the previous label stays.
        /// </summary>
        protected override void OnDragOver(DragEventArgs e)
        {
            this.DropPoint = this.PointToClient(new Point(e.X, e.Y));
            Trading.Orders.IInstrument dragInstrument = null;
            if (e.Data.GetDataPresent(typeof(object[])))
            {
                object[] array = (object[])e.Data.GetData(typeof(object[]));
                if (array != null && array.Length != 0)
                {
                    if (array[0] is IInstrumentSource)
                    {
                        dragInstrument = ((IInstrumentSource)array[0]).GetCurrentInstrument();
                    }
                    else if (array[0] is InstrumentDescription)
                    {
                        dragInstrument = UserSession.Current.GetInstrumentCache().FindInstrument((InstrumentDescription)array[0]);
                    }
                    this.RenderTimer.Invalidated = true;
                }
            }
            else if (e.Data.GetDataPresent(typeof(string)))
            {
                InstrumentDescription instrumentDescription = (InstrumentDescription)e.Data.GetData(typeof(InstrumentDescription));
                if (instrumentDescription != null)
                {
                    dragInstrument = UserSession.Current.GetInstrumentCache().FindInstrument(instrumentDescription);
                    this.RenderTimer.Invalidated = true;
                }
            }
            if (dragInstrument != null)
            {
                this.DropMessage = Localization2.Translate("chart.Change symbol") + " " + dragInstrument.DisplayName;
            }
            base.OnDragOver(e);
        }

        ChartWindow global::ChartControl.MainWindow
        {
            get
            {
                return this.MainWindow2;
            }
        }

        int global::ChartControl.BarsToRight
        {
            get
            {
                return this.BarsToRightBars;
            }
        }

        /// <summary>
        /// Scroll lock: ProcessMouseMove pans only while the navigator's ScrollEnabled is true.
        /// </summary>
        public void DisableScrollLock()
        {
            this.WindowsContainer.Navigator.ScrollEnabled = true;
        }

        public void EnableScrollLock()
        {
            this.WindowsContainer.Navigator.ScrollEnabled = false;
        }

        /// <summary>
        /// Sets the render timer's Invalidated flag; RequestRepaint below sets RepaintRequested
        /// instead.
        /// </summary>
        public void RequestRedraw()
        {
            this.RenderTimer.Invalidated = true;
        }

        /// <summary>
        /// Removes the indicator with specified indicator processor.
        /// </summary>
        /// <param name="processor"></param>
        /// <param name="dispose"></param>
        /// <returns></returns>
        public bool RemoveIndicator(IScriptProcessor processor, bool dispose)
        {
            // Looks the processor up among the indicator renderers and removes it with a window
            // rebuild; returns false when it is not found.
            IndicatorPlate plate = this.FindIndicatorRenderer(processor);
            if (plate != null)
            {
                this.RemoveIndicator(plate, true, dispose, false);
                return true;
            }
            return false;
        }

        public void RequestRepaint()
        {
            this.RenderTimer.RepaintRequested = true;
        }

        /// <summary>
        /// Shows a cash item as a preview: it is applied as an outside item with a LimitedSeries,
        /// and the view moves to the end. While the preview is on, AddIndicator registers built-in
        /// indicators with the preview's controller and OnPreviewQuote forwards quotes.
        /// </summary>
        public void ApplyCashPreview(CashItem cash)
        {
            this.CashPreviewActive = true;
            this.ApplyCashItem(cash, true, null, false, true);
            this.ScrollToEnd();
        }

        /// <summary>
        /// Ends a preview by reloading the chart's own data; without a preview, nothing happens.
        /// </summary>
        public void EndCashPreview()
        {
            if (this.CashPreviewActive)
            {
                this.CashPreviewActive = false;
                this.ReloadChart(false, false, false);
            }
        }

        /// <summary>
        /// Quotes reach newQuote from here only during a cash preview.
        /// </summary>
        public void OnPreviewQuote(QuoteMessage quote)
        {
            if (this.CashPreviewActive)
            {
                this.newQuote(quote);
            }
        }

        /// <summary>
        /// Gives the chart's data range as DateTimes: the request ticks from CreateHistoryParams,
        /// corrected once more with the session flag off. It needs a current series.
        /// </summary>
        public void GetVisibleTimeRange(out DateTime start, out DateTime end)
        {
            HistoryRequest request = this.CreateHistoryParams();
            Utils.CorrectChartDataPeriod(ref request.StartTicks, ref request.EndTicks, this.CurrentInstrument?.InstrumentDescription, this.CurrentSeries.CashItem, null, false, false);
            start = new DateTime(request.StartTicks);
            end = new DateTime(request.EndTicks);
        }

        /// <summary>
        /// Shows bar at specified time.
        /// </summary>
        public void EnsureTimeVisible(DateTime time, EnsureVisibleMode ensureVisibleType)
        {
            // Scrolls so that the bar at the given time shows. A bar index of 0 or less changes
            // nothing, and a bar already strictly inside the view changes nothing unless the mode
            // is Forced. Center puts the bar mid-view, Forced leaves 20 percent of the view after
            // it, and other modes put it at the right edge. With 100 visible bars and bar 300,
            // Center gives a last bar of 350, Forced gives 320, and other modes give 300.
            if (this.CurrentSeries == null)
            {
                return;
            }
            int num = (int)this.MainWindow2.Converter.TimeToBar((decimal)time.Ticks);
            if (num > 0)
            {
                if (num < this.MainWindow2.LastBar && num > this.MainWindow2.LastBar - this.MainWindow2.VisibleBarCount && ensureVisibleType != EnsureVisibleMode.Forced)
                {
                    return;
                }
                if (ensureVisibleType == EnsureVisibleMode.Center)
                {
                    num = (int)(num + this.MainWindow2.VisibleBarCount / 2.0);
                }
                if (ensureVisibleType == EnsureVisibleMode.Forced)
                {
                    num = (int)(num + this.MainWindow2.VisibleBarCount * 0.2);
                }
                int num2 = num;
                if (num2 != this.MainWindow2.LastBar)
                {
                    this.CheckAndSeti1((double)num2, false, null, null, false, false);
                }
            }
        }

        ChartScaleSettings ChartControl.priceScaleRendererSettings
        {
            get
            {
                return this.PriceScaleSettings;
            }
        }

        GridSettings ChartControl.timeScaleRendererSettings
        {
            get
            {
                return this.TimeScaleSettings;
            }
        }

        /// <summary>
        /// Gets the time scale rectangle.
        /// </summary>
        /// <value>The time scale rectangle.</value>
        Rectangle ChartControl.TimeScaleRect
        {
            get
            {
                return this.WindowsContainer.TimeScale.Bounds;
            }
        }

        /// <summary>
        /// Adds the statistics indicator to the main window's renderers and price renderers unless
        /// it is already there.
        /// </summary>
        private void AttachJumpRenderer()
        {
            if (this.CurrentSeriesRenderer == null || this.MainWindow2 == null)
            {
                return;
            }
            if (!this.MainWindow2.Renderers.Contains(this.JumpRenderer))
            {
                this.MainWindow2.Renderers.Add(this.JumpRenderer);
            }
            if (!this.MainWindow2.PriceRenderers.Contains(this.JumpRenderer))
            {
                this.MainWindow2.PriceRenderers.Add(this.JumpRenderer);
            }
        }

        /// <summary>
        /// Removes the statistics indicator from both lists again.
        /// </summary>
        private void DetachJumpRenderer()
        {
            if (this.CurrentSeriesRenderer == null || this.MainWindow2 == null || this.JumpRenderer == null)
            {
                return;
            }
            this.MainWindow2.Renderers.Remove(this.JumpRenderer);
            this.MainWindow2.PriceRenderers.Remove(this.JumpRenderer);
        }

        /// <summary>
        /// Refreshes the plates of every window's toolbar.
        /// </summary>
        public void RefreshWindowsDrawing()
        {
            if (this.WindowsContainer == null)
            {
                return;
            }
            foreach (ChartWindow window in this.WindowsContainer.Windows2)
            {
                PlateToolbar toolbar = window.FindPrimaryRenderer<PlateToolbar>();
                if (toolbar != null)
                {
                    toolbar.RefreshPlates();
                }
            }
        }

        /// <summary>
        /// True when a series exists and some setting needs trade data: tick-based volume while the
        /// volume renderer is visible, a visible statistics indicator, the profile, or coloring by
        /// volume, delta or bid/ask. callBack compares it before and after to stop or start
        /// calculations, and LoadIndicatorsDataWorker reloads volume data only while it is true.
        /// </summary>
        public bool HasTradingData
        {
            get
            {
                BarStatisticsIndicator statistics = this.MainWindow2.FindRendererOfType<BarStatisticsIndicator>();
                return this.CurrentSeries != null && ((this.VolumeRenderer != null && this.VolumeRenderer.Visible && this.ScaleSettings.UseTicksData) || (statistics != null && statistics.Visible) || (this.ScaleSettings.ShowProfile || (this.ScaleSettings.ShowColoring && (this.ScaleSettings.ColoringType == CashItemSettings.ProfileColoringType.Volume || this.ScaleSettings.ColoringType == CashItemSettings.ProfileColoringType.Delta || this.ScaleSettings.ColoringType == CashItemSettings.ProfileColoringType.BidAsk))));
            }
        }

        /// <summary>
        /// Sets the model's history mode from a number through HistoryMapper.FromInt, passing
        /// Trades as its first argument.
        /// </summary>
        public void SetHistoryType(int historyType)
        {
            this.ChartModel.HistoryMode = HistoryMapper.FromInt(ChartSeriesKind.Trades, historyType);
        }

        /// <summary>
        /// Reloads the chart when the session reports reloaded history for this instrument. The
        /// tradable id and quote route must match, the response's price type must be present and
        /// equal to the selection's history type, and both periods must resolve to the same value.
        /// It needs an instrument and a time frame.
        /// </summary>
        private void OnHistoryReloaded(HistoryReloadResponse historyReloadResponse)
        {
            int period = 0;
            int order = 0;
            PeriodHelper.ResolvePeriod(this.CurrentTimeFrame.Period, ref period, ref order, null);
            int responsePeriod = 0;
            int responseOrder = 0;
            PeriodHelper.ResolvePeriod((int)historyReloadResponse.GetPeriod(), ref responsePeriod, ref responseOrder, null);
            if (this.CurrentInstrument.TradableId == historyReloadResponse.GetTradableId().ToString() && this.CurrentInstrument.QuoteRouteId == historyReloadResponse.GetRouteId())
            {
                int priceType = this.CurrentTimeFrame.HistoryType;
                int? responsePriceType = historyReloadResponse.GetPriceType();
                if (priceType == responsePriceType.GetValueOrDefault() & responsePriceType.HasValue && period == responsePeriod)
                {
                    this.ReloadChart(false, false, false);
                }
            }
        }

        /// <summary>
        /// Releases the chart ID for reuse, then disposes the control.
        /// </summary>
        public void DisposeChart()
        {
            UsedChartIds.Remove(this.ChartID);
            base.Dispose();
        }

        /// <summary>
        /// Adds the indicator.
        /// </summary>
        /// <param name="newIndicator"></param>
        void ChartHost.addIndicator(ChartObject newIndicator)
        {
            this.AddIndicator(newIndicator, false, true, false, false);
        }

        void ChartHost.addIndicator(ChartIndicator newIndicator)
        {
            this.AddIndicator(newIndicator);
        }

        /// <summary>
        /// Gets data extender amount.
        /// </summary>
        int ChartHost.DataExtenderAmount
        {
            // The first entry of the series' bar indexes, or 0 when there is no series or no bars.
            get
            {
                ChartSeries2 series = this.CurrentSeries;
                if (series == null)
                {
                    return 0;
                }
                List<int> barIndexes = series.BarIndexes;
                if (barIndexes.Count <= 0)
                {
                    return 0;
                }
                return barIndexes[0];
            }
        }

        /// <summary>
        /// Occurrs when window repainting.
        /// </summary>
        public event ChartPaintHandler OnPaintChart
        {
            add
            {
            }
            remove
            {
            }
        }

        /// <summary>
        /// Gets the symbol.
        /// </summary>
        InstrumentDescription ChartHost.Symbol
        {
            // Null when the model or its instrument is missing.
            get
            {
                return this.ChartModel?.Instrument?.InstrumentDescription;
            }
        }

        /// <summary>
        /// Gets or sets the period.
        /// </summary>
        int ChartHost.Period
        {
            get
            {
                return this.ChartModel.CurrentSelection.Period;
            }
            // Replaces the selection with a copy carrying the new period rather than changing the
            // current selection.
            set
            {
                this.ChartModel.CurrentSelection = this.ChartModel.CurrentSelection.CopyWith(value);
            }
        }

        /// <summary>
        /// Gets the account.
        /// </summary>
        Account ChartHost.getAccount()
        {
            return this.ChartModel.Account;
        }

        /// <summary>
        /// Gets the collection of all indicators.
        /// </summary>
        ArrayList ChartHost.Indicators
        {
            // The indicator objects of all windows, in window order.
            get
            {
                List<AdvancedChartBaseIndicatorRenderer> list = this.IndicatorRenderers;
                ArrayList arrayList = new ArrayList(list.Count);
                foreach (AdvancedChartBaseIndicatorRenderer renderer in list)
                {
                    arrayList.Add(renderer.Indicator);
                }
                return arrayList;
            }
        }

        /// <summary>
        /// After disposal, these ChartHost members return 0, -1, false or empty values instead of
        /// touching the released parts.
        /// </summary>
        int ChartHost.WindowBarsPerChart()
        {
            if (this.IsDisposed)
            {
                return 0;
            }
            return (int)this.MainWindow2.VisibleBarCount;
        }

        /// <summary>
        /// The number of bars in the series, counted by its bar indexes; it needs a current series.
        /// </summary>
        int ChartHost.WindowBarsTotal()
        {
            if (this.IsDisposed)
            {
                return 0;
            }
            return this.CurrentSeries.BarIndexes.Count;
        }

        /// <summary>
        /// The window index from the first renderer that recognizes the sender and name, or -1.
        /// </summary>
        int ChartHost.WindowFind(ChartObject sender, string name)
        {
            if (this.IsDisposed)
            {
                return -1;
            }
            int result = -1;
            foreach (AdvancedChartBaseIndicatorRenderer renderer in this.IndicatorRenderers)
            {
                if (renderer.WindowFind(sender, name, ref result))
                {
                    return result;
                }
            }
            return result;
        }

        /// <summary>
        /// The window indices from every renderer that recognizes the name.
        /// </summary>
        int[] ChartHost.WindowsFind(string name)
        {
            List<int> list = new List<int>();
            foreach (AdvancedChartBaseIndicatorRenderer renderer in this.IndicatorRenderers)
            {
                int result = -1;
                if (renderer.WindowFindByName(name, ref result))
                {
                    list.Add(result);
                }
            }
            return list.ToArray();
        }

        /// <summary>
        /// The first visible bar plus the right margin. A last bar of 199 with 100 visible gives
        /// 100, floored at 0, and a margin of 10 makes it 110.
        /// </summary>
        int ChartHost.WindowFirstVisibleBar()
        {
            if (this.IsDisposed)
            {
                return 0;
            }
            int num = this.MainWindow2.LastBar - (int)this.MainWindow2.VisibleBarCount + 1;
            if (num < 0)
            {
                num = 0;
            }
            num += this.BarsToRightBars;
            return num;
        }

        /// <summary>
        /// True for an existing window that is not collapsed and holds at least one visible
        /// indicator renderer.
        /// </summary>
        bool ChartHost.WindowIsVisible(int index)
        {
            if (this.IsDisposed)
            {
                return false;
            }
            List<ChartWindow> windows = this.WindowsContainer.Windows2;
            if (index < 0 || index >= windows.Count)
            {
                return false;
            }
            if (windows[index].Collapsed)
            {
                return false;
            }
            foreach (AdvancedChartBaseIndicatorRenderer renderer in windows[index].SeriesGroup.Indicators)
            {
                if (renderer.Visible)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The index is not range-checked, so it must name an existing window; WindowPriceMin below
        /// has the same requirement.
        /// </summary>
        double ChartHost.WindowPriceMax(int index)
        {
            if (this.IsDisposed)
            {
                return 0.0;
            }
            return this.WindowsContainer.Windows2[index].PriceMax;
        }

        double ChartHost.WindowPriceMin(int index)
        {
            if (this.IsDisposed)
            {
                return 0.0;
            }
            return this.WindowsContainer.Windows2[index].PriceMin;
        }

        void ChartHost.WindowRedraw()
        {
            this.MarkChartDirty();
        }

        int ChartHost.WindowsTotal()
        {
            if (this.IsDisposed)
            {
                return 0;
            }
            return this.WindowsContainer.Windows2.Count;
        }

        int ChartHost.BarsToRight()
        {
            if (this.IsDisposed)
            {
                return 0;
            }
            return this.BarsToRightBars;
        }

        /// <summary>
        /// The empty bars right of the last bar, floored at 0: with 500 bars and a last bar of 509
        /// it is 10.
        /// </summary>
        int ChartHost.VisibleBarsOffset
        {
            get
            {
                if (this.IsDisposed)
                {
                    return 0;
                }
                ChartSeries2 series = this.CurrentSeries;
                if (series == null)
                {
                    return 0;
                }
                return Math.Max(this.WindowsContainer.PrimaryWindow.LastBar - series.BarIndexes.Count + 1, 0);
            }
        }

        /// <summary>
        /// The visible bars that hold data: the visible count less the empty bars on the right,
        /// capped at the bar count. Example: 100 visible and 10 empty give 90.
        /// </summary>
        int ChartHost.VisibleBarsCount
        {
            get
            {
                if (this.IsDisposed)
                {
                    return 0;
                }
                ChartSeries2 series = this.CurrentSeries;
                if (series == null)
                {
                    return 0;
                }
                ChartWindow window = this.WindowsContainer.PrimaryWindow;
                int count = series.BarIndexes.Count;
                return Math.Min((int)window.VisibleBarCount - Math.Max(window.LastBar - count + 1, 0), count);
            }
        }

        int ChartHost.ChartHistoryType
        {
            get
            {
                return (int)this.HistoryType;
            }
        }

        /// <summary>
        /// Turns a display index counted from the right into a bar index counted from the cash
        /// item's end. With empty bars on the right, index 0 is the newest bar; otherwise it is the
        /// bar at the right edge. Example: 500 bars and a last bar of 509 make index 0 bar 499. The
        /// series index must match exactly, or the result is -1; a negative display index also
        /// gives -1.
        /// </summary>
        int ChartHost.GetBarIndex(int displayIndex)
        {
            if (this.IsDisposed || displayIndex < 0)
            {
                return -1;
            }
            ChartSeries2 series = this.CurrentSeries;
            int count = series.BarIndexes.Count;
            int lastBar = this.WindowsContainer.PrimaryWindow.LastBar;
            int barNumber = (Math.Max(lastBar - count + 1, 0) > 0) ? (count - displayIndex - 1) : (lastBar - displayIndex);
            int index = series.GetIndex(barNumber, CompareMode.Exact);
            if (index < 0)
            {
                return -1;
            }
            return series.CashItem.Count - index - 1;
        }

        /// <summary>
        /// A new ArrayList copy of the window list.
        /// </summary>
        ArrayList ChartHost.Windows
        {
            get
            {
                return new ArrayList(this.WindowsContainer.Windows2);
            }
        }

        /// <summary>
        /// Converts time and price to pixels with the window's converter; a window number at or
        /// beyond the window count gives an empty point.
        /// </summary>
        PointF ChartHost.GetChartPoint(DateTime time, double price, int windowNumber, bool allowIntrabar)
        {
            if (this.IsDisposed || windowNumber >= this.WindowsContainer.Windows2.Count)
            {
                return PointF.Empty;
            }
            ChartScale converter = this.WindowsContainer.Windows2[windowNumber].Converter;
            return new PointF((float)converter.TimeToPixel((decimal)time.Ticks, null), (float)converter.PriceToValue(price));
        }

        /// <summary>
        /// The reverse conversion: pixels to time ticks and to the scale value, through the
        /// converter's PixelToTime and PriceToPixel.
        /// </summary>
        double[] ChartHost.GetAbsolutelyCoord(double x, double y, int wn)
        {
            if (this.IsDisposed)
            {
                return new double[2];
            }
            ChartScale converter = this.WindowsContainer.Windows2[wn].Converter;
            return new double[]
            {
                (double)converter.PixelToTime(x),
                converter.PriceToPixel(y)
            };
        }

        /// <summary>
        /// this.PointToClient here resolves to the control's own method, not to this explicit
        /// member, so there is no recursion. While the UI invoker is invoking, the call is passed
        /// through it.
        /// </summary>
        Point ChartHost.PointToClient(Point p)
        {
            if (this.IsDisposed)
            {
                return Point.Empty;
            }
            _ = Charting.AppContext.Instance;
            if (UiInvoker.Instance != null && UiInvoker.Instance.IsInvoking)
            {
                return (Point)UiInvoker.Instance.Invoke(new Func<Point, Point>(this.PointToClient), new object[] { p });
            }
            return this.PointToClient(p);
        }

        /// <summary>
        /// Marshals to the UI thread when called from another thread; as above, the call goes to
        /// the control's own PointToScreen.
        /// </summary>
        Point ChartHost.PointToScreen(Point p)
        {
            if (this.IsDisposed)
            {
                return Point.Empty;
            }
            if (!this.InvokeRequired)
            {
                return this.PointToScreen(p);
            }
            return (Point)this.Invoke(new Func<Point, Point>(this.PointToScreen), new object[] { p });
        }

        bool ChartHost.Disposed
        {
            get
            {
                return this.IsDisposed;
            }
        }

        /// <summary>
        /// The bar width rounded to whole pixels, or -1 when there is no main window.
        /// </summary>
        public int BarsWidth
        {
            get
            {
                if (this.MainWindow2 == null)
                {
                    return -1;
                }
                return (int)Math.Round(this.MainWindow2.BarWidth);
            }
        }

        /// <summary>
        /// Horizontal and vertical grid visibility map to the price and time scale settings, the
        /// same flags ToggleGrid switches.
        /// </summary>
        bool ChartHost.GridHorizontalLineVisible
        {
            get
            {
                return this.PriceScaleSettings.GridVisible;
            }
            set
            {
                this.PriceScaleSettings.GridVisible = value;
            }
        }

        bool ChartHost.GridVerticalLineVisible
        {
            get
            {
                return this.TimeScaleSettings.GridVisible;
            }
            set
            {
                this.TimeScaleSettings.GridVisible = value;
            }
        }

        public bool AllowSynchronizedDrawings
        {
            get
            {
                return this.SyncDrawingsMode == DrawingBehavior.Synchronized;
            }
        }

        /// <summary>
        /// Copies grid color, style and width between the time scale settings and a script's line
        /// settings, converting the style by numeric value in both directions; the horizontal pair
        /// below does the same through the price scale settings.
        /// </summary>
        void ChartHost.GetGridVerticalLineSettings(LineSettings timeLine)
        {
            timeLine.Color = this.TimeScaleSettings.GridColor;
            timeLine.Style = (Runtime.Script.LineStyle)this.TimeScaleSettings.GridLineStyle;
            timeLine.Width = this.TimeScaleSettings.GridWidth;
        }

        void ChartHost.SetGridVerticalLineSettings(LineSettings timeLine)
        {
            this.TimeScaleSettings.GridColor = timeLine.Color;
            this.TimeScaleSettings.GridLineStyle = (int)timeLine.Style;
            this.TimeScaleSettings.GridWidth = timeLine.Width;
        }

        void ChartHost.GetGridHorizontalLineSettings(LineSettings priceLine)
        {
            priceLine.Color = this.PriceScaleSettings.GridColor;
            priceLine.Style = (Runtime.Script.LineStyle)this.PriceScaleSettings.GridLineStyle;
            priceLine.Width = this.PriceScaleSettings.GridWidth;
        }

        void ChartHost.SetGridHorizontalLineSettings(LineSettings priceLine)
        {
            this.PriceScaleSettings.GridColor = priceLine.Color;
            this.PriceScaleSettings.GridLineStyle = (int)priceLine.Style;
            this.PriceScaleSettings.GridWidth = priceLine.Width;
        }

        /// <summary>
        /// Static state shared by every chart: the trading-limiting flag from the localizer, the
        /// list of used chart IDs and the random source for new IDs.
        /// </summary>
        static AdvancedChartControl()
        {
            TradingLimitingEnabled = !Localizer.IsHidden("panel.advancedChart.TradingLimiting");
            UsedChartIds = new List<long>();
            IdRandom = new Random();
        }

        /// <summary>
        /// The same test the model's predicate uses: an action is enabled unless it is a key of
        /// DisabledActions.
        /// </summary>
        private bool IsActionEnabled(MenuAction action)
        {
            return !this.DisabledActions.ContainsKey(action);
        }

        #region Fields

        /// <summary>
        /// Backing field of MainWindow2, MainWindow, ChartWindow and MainWindowRef, which all
        /// return the same window; Dispose sets it to null through MainWindow2.
        /// </summary>
        private ChartWindow mainWindow;
        /// <summary>
        /// Backing field of WindowsContainer and its aliases WindowManager, ChartContainer, Layout
        /// and PlotInfo; Dispose clears it.
        /// </summary>
        private ChartWindowManager windowsContainer;

        /// <summary>
        /// The chart's model: instrument, account, time frame, style and range (the other names
        /// the chart's parts give it are the same object).
        /// </summary>
        protected internal ChartSettings ChartModel;

        /// <summary>
        /// The main window: bars, volume, drawings, trading lines.
        /// </summary>
        public ChartWindow MainWindow2
        {
            get { return mainWindow; }
            set { mainWindow = value; }
        }

        public ChartWindow MainWindow { get { return mainWindow; } set { mainWindow = value; } }
        public ChartWindow ChartWindow => mainWindow;
        public ChartWindow MainWindowRef => mainWindow;

        /// <summary>
        /// The layout of the main window and the indicator windows under it (time scale, scroll bar).
        /// </summary>
        public ChartWindowManager WindowsContainer
        {
            get { return windowsContainer; }
            set { windowsContainer = value; }
        }

        public ChartWindowManager WindowManager => windowsContainer;
        public ChartWindowManager ChartContainer => windowsContainer;
        public ChartWindowManager Layout => windowsContainer;
        public ChartWindowManager PlotInfo => windowsContainer;

        /// <summary>
        /// All window managers of the chart (AdvancedChartBase.windowsContainers).
        /// </summary>
        public List<ChartWindowManager> Containers => windowsContainers;
        public List<ChartWindowManager> WindowManagers => windowsContainers;

        /// <summary>
        /// Both names return ChartModel.
        /// </summary>
        public ChartSettings eil => ChartModel;
        public ChartSettings ViewSettings => ChartModel;

        /// <summary>
        /// Renderers drawn by the control itself over the windows (crosshair, alerts, selection).
        /// </summary>
        public List<ChartIndicatorBase> Renderers;

        /// <summary>
        /// The indicator windows under the main one.
        /// </summary>
        public List<ChartWindow> IndicatorWindows => windowsContainer == null ? new List<ChartWindow>() : windowsContainer.Windows.Where(w => w != mainWindow).ToList();

        /// <summary>
        /// The context passed to the constructor and handed to renderers. Dispose takes its being
        /// set as the sign that the tool and history-reload handlers are still attached, then
        /// clears it.
        /// </summary>
        protected internal Charting.AppContext AppContext;
        /// <summary>
        /// The shared application context, used to resolve instrument descriptions for new
        /// indicators.
        /// </summary>
        protected internal Charting.AppContext CurrentAppContext;
        /// <summary>
        /// The user session that the chart reads users, accounts and indicators from; Dispose
        /// clears it, which stops UpdateOverlays2.
        /// </summary>
        protected internal global::Charting.UserSession DataCache;
        protected internal ChartStyles.ChartPanelContext TerminalScreens;
        /// <summary>
        /// Runs menu actions; Host returns the same object.
        /// </summary>
        protected internal ChartActionProcessor ActionProcessorField;
        protected internal ChartActionProcessor Host => ActionProcessorField;
        protected internal ChartCommandExecutor CommandExecutor;
        internal ChartToolController ToolCreator;
        /// <summary>
        /// Scale, volume and profile settings shared by the series, volume and profile renderers.
        /// </summary>
        protected internal CashItemSettings ScaleSettings;
        protected internal CustomMarkingsIndicator PriceScaleSettings;
        protected internal TimeScaleSeparators TimeScaleSettings;
        protected internal TimeScaleSeparators TimeScaler => TimeScaleSettings;
        /// <summary>
        /// Menu actions turned off for this chart; only the keys are consulted.
        /// </summary>
        protected internal Dictionary<MenuAction, object> DisabledActions;
        /// <summary>
        /// The overlaid instruments, in the order they were added, which is also the order they are
        /// saved.
        /// </summary>
        protected internal List<InstrumentChartController> Overlays;
        /// <summary>
        /// The overlay whose scale is shown; DrawBitmap replaces it when it loses its separate
        /// scale. SelectedOverlayWrapper and SelectedOverlay reach the same field.
        /// </summary>
        protected internal InstrumentChartController SelectedOverlayItem;
        protected internal InstrumentChartController SelectedOverlayWrapper { get { return SelectedOverlayItem; } set { SelectedOverlayItem = value; } }
        /// <summary>
        /// The cash item behind the chart's data; CashItemState says who owns it.
        /// </summary>
        protected internal CashItem CurrentCashItemRef;
        /// <summary>
        /// Own items are removed by this chart when replaced or disposed. External items arrive
        /// through ApplyCashItem and Strategy items through SetStrategyCashItem, and both stay with
        /// their supplier.
        /// </summary>
        protected internal CashItemSource CashItemState;
        /// <summary>
        /// Drives bar loading and dragging events; every use here checks it for null first.
        /// </summary>
        protected internal ChartWatch ChartActions;

        /// <summary>
        /// Draws the main price series; ApplyCashItem replaces its series.
        /// </summary>
        protected internal AdvancedChartRenderer CurrentSeriesRenderer;
        protected internal AdvancedChartRenderer Renderer => CurrentSeriesRenderer;

        // The names the chart panel and the client API give the same members.
        public AdvancedChartRenderer MainPriceRenderer => CurrentSeriesRenderer;
        /// <summary>The renderer of the chart's price series (the alert button reads the series under the cursor from it).</summary>
        public AdvancedChartRenderer priceItemSeries => CurrentSeriesRenderer;
        /// <summary>The price series renderer under the overlays' name for it (they follow its series).</summary>
        public AdvancedChartRenderer eiy => CurrentSeriesRenderer;
        /// <summary>The empty bars kept right of the last bar (the mini chart's preview keeps the same).</summary>
        public int downPos => BarsToRightBars;
        public List<AdvancedChartBaseIndicatorRenderer> GetIndicatorRenderers() { return IndicatorRenderers; }
        public CashItem GetCashItem() { return CurrentCashItem; }
        public static bool TradingDisabled => com.TalnoNor.Trading.util.Utils.IsReadOnlyMode;
        public static bool IsDemoMode => com.TalnoNor.Trading.util.Utils.IsDemoMode;
        public static bool IsEmbeddedMode { get; set; }
        public static bool ScaleLocked { get; set; }
        public static bool IsOrderEntryRestricted { get; set; }

        /// <summary>
        /// The main window's tool manager. OnTimerTick ticks its tools, and
        /// LoadIndicatorsDataWorker refreshes its tool handlers.
        /// </summary>
        protected internal ChartToolManager SignalRenderer;
        protected internal DrawingToolBar TrackCursorRenderer;
        protected internal BarSelectionTool BarSelection;
        protected internal SeasonalityRenderer ChangeSymbolRenderer;
        protected internal VolumeProfileRenderer LeftVolumeProfile;
        protected internal VolumeProfileRenderer RightVolumeProfile;
        protected internal VolumeProfileIndicator FillVolumeProfile;
        protected internal App.CumulativeCharts.BarPatternRenderer DragRenderer;
        protected internal TimelinePreview MiniChartRenderer;
        protected internal DataBoxWindow ChartSession;
        protected internal BrokerInfoWindow ProfileScaleRenderer;
        /// <summary>
        /// The VWAP renderer held under this name: its pending update shows the VWAP label, and its
        /// visibility decides the VWAP plate.
        /// </summary>
        protected internal VwapRenderer CrosshairRenderer;
        // The VWAP's plate on the main window while the VWAP is shown (UpdatePlates sets it).
        protected internal VwapPlate VwapPlate;
        protected internal VolumeDotsRenderer MarkerRenderer;
        internal DividendsInfoWindow TimeLabelRenderer;
        protected internal IndicatorsRenderer IndicatorsRenderer;
        protected internal VolumeIndicator VolumeRenderer;
        protected internal ZoomSelectionTool ZoomSelection;
        protected internal HighLowOverlay HighLowRenderer;
        protected internal VisualTradingChartTool OrdersRenderer;
        protected internal AdvancedCharts.ChartIconButton AlertRenderer;
        internal DataSourceInfoWindow DataSourceInfo;
        internal RulerTool Ruler;
        protected internal CrossHairRenderer GridRenderer;
        internal App.CumulativeCharts.NewAlertRenderer AlertsRenderer;
        protected internal App.CumulativeCharts.RectangleSelectTool ClickOverlay;
        protected internal App.CumulativeCharts.EraserTool InfoOverlay;
        /// <summary>
        /// The bar statistics indicator, attached by AttachJumpRenderer. Its visibility widens the
        /// price scale and counts toward HasTradingData.
        /// </summary>
        protected internal BarStatisticsIndicator JumpRenderer;

        /// <summary>
        /// Chart IDs in use by any chart in the process. GenerateChartId and callBack add to it,
        /// and the ChartID setter and DisposeChart remove from it.
        /// </summary>
        protected internal static List<long> UsedChartIds = new List<long>();
        protected internal static Random IdRandom = new Random();
        protected internal static bool TradingLimitingEnabled;
        protected internal long ChartIdValue;
        /// <summary>
        /// The right margin and the user offset in percent of the window width; the Bars fields
        /// below hold the same values converted to bars.
        /// </summary>
        protected internal double BarsToRightValue;
        protected internal double BarsToRightOffsetValue;
        protected internal int BarsToRightBars;
        protected internal int BarsToRightOffsetBars;
        /// <summary>
        /// Stored values behind SnapModeEnabled, ShowLevel2, Level2Visible, VolumeDotsVisible and
        /// VolumeProfileActive.
        /// </summary>
        protected internal bool SnapModeValue;
        protected internal bool ShowLevel2Value;
        protected internal bool Level2Flag;
        protected internal bool VolumeDotsFlag;
        protected internal bool VolumeProfileFlag;
        /// <summary>
        /// Saved with the settings; the combo offers right, left and fill.
        /// </summary>
        protected internal DockStyle VolumeProfileDocking;
        protected internal bool ShowHistoryStatusFlag;
        protected internal bool ShowExtendedHours;
        protected internal bool UseExtraDataSeries;
        /// <summary>
        /// While set, DrawBitmap returns at once. ThemeChanged and callBack set it while they
        /// change settings, and Dispose sets it for good.
        /// </summary>
        protected internal bool IsRendering;
        protected internal bool IsShown;
        protected internal bool IsLocked;
        protected internal bool IsMouseInside => isMouseInside;
        /// <summary>
        /// Set around non-quiet loads; HasCorrectData, DrawNoData and panning read it.
        /// </summary>
        protected internal bool LoadingFlag;
        protected internal bool InitialLoadDone;
        protected internal bool AutoscaleNeeded;
        protected internal bool CenterPending;
        protected internal bool CashPreviewActive;
        protected internal bool TradingMode;
        protected internal int PulseTick;
        // The control's size as the base class last took it (OnResize).
        protected internal int WidthBase => chartWidth;
        protected internal int HeightBase => chartHeight;
        protected internal DrawingBehavior SyncDrawingsMode;
        protected internal MouseMode MouseDragState;
        protected internal double DragStartBar;
        protected internal double DragStartMin;
        protected internal double DragStartMax;
        protected internal Point MouseDownPoint;
        protected internal Point DropPoint;
        protected internal string DropMessage;
        protected internal ChartHitMouseEventArgs LastMouseEvent;
        protected internal ChartHitMouseEventArgs LastMouseArgs { get { return LastMouseEvent; } set { LastMouseEvent = value; } }
        protected internal ChartTooltip LastTooltip;
        protected internal ContextMenuStrip ContextMenuOverride;
        protected internal Control ChartPanel => this;
        protected internal Rectangle ChartRect => ClientRectangle;
        protected internal Point MouseLocation => mouseLocation;
        protected internal Font SmallFont;
        protected internal new Font DefaultFont;
        protected internal Color LoadingForeColor;
        protected internal Color BackgroundColor;
        protected internal Brush OverlayBackBrush;
        protected internal Brush BackgroundBrush;
        protected internal TextureBrush BackgroundTexture;
        protected internal string BackgroundImagePathValue;
        protected internal Bitmap DragOverImage;
        protected internal string LoadingDataText;
        protected internal string VwapCalculatingText;
        protected internal string NoDataText;
        protected internal string ErrorText;
        protected internal DateTime LoadStartTime;
        protected internal System.Threading.Thread LoadThread;
        protected internal System.Threading.Thread IndicatorThread;
        protected internal System.Threading.Thread OverlayThread;
        protected internal System.Threading.CancellationTokenSource CancellationSource;

        #endregion
    }
}
