namespace Charting
{
    public enum ItemKind
    {
        Frame0 = 0,
        Frame1 = 1,
        Frame2 = 2,
        Frame3 = 3,
    }

    /// <summary>
    /// These actions are what ItemChangedHandler reports, together with a ChangeType.
    /// </summary>
    public enum ItemAction
    {
        Action0 = 0,
        Action1 = 1,
        Action2 = 2,
        Action3 = 3,
        Action4 = 4,
        Action5 = 5,
        Action6 = 6,
        /// <summary>
        /// What happened to an item of a list (a strategy of the trade manager, a trading idea).
        /// </summary>
        Add = Action0,
        Remove = Action1,
        RemoveAll = Action2,
        Update = Action3,
        Clear = Action4,
        /// <summary>The strategy is about to run again: its views drop what they drew of its last run.</summary>
        Reload = Action5,
    }

    /// <summary>
    /// Both TooltipType and TooltipDrawType on ITooltipProvider use this enum.
    /// </summary>
    public enum TooltipKind
    {
        Kind0 = 0,
        Kind1 = 1,
        Kind2 = 2,
        Kind3 = 3,
        Kind4 = 4,
        Kind5 = 5,
        Kind6 = 6,
        Kind7 = 7,
        Kind8 = 8,
    }

    public enum ChangeType
    {
        Change0 = 0,
        Change1 = 1,
        Change2 = 2,
        Change3 = 3,
        Change4 = 4,
        /// <summary>
        /// Which part of a changed item changed (a strategy: everything, its instrument, its
        /// parameters, its running status, its trades).
        /// </summary>
        All = Change0,
        Instrument = Change1,
        Parameters = Change2,
        Status = Change3,
        Trades = Change4,
    }

    public enum PeriodKind
    {
        Mode0 = 0,
        Mode1 = 1,
        Mode2 = 2,
        Mode3 = 3,
        Mode4 = 4,
        Mode5 = 5,
        Mode6 = 6,
        /// <summary>
        /// Kind of a chart period (ChartPeriod.GetKind): tick chart, time period, range bars, then the
        /// chart types in the order of ChartDataType. Stored as its number in the period list.
        /// </summary>
        Default = Mode0,
        Period = Mode1,
        Range = Mode2,
        Renko = Mode3,
        Kagi = Mode4,
        ThreeLinesBreak = Mode5,
        PointAndFigure = Mode6,
    }

    /// <summary>
    /// The values are powers of two, and Flag31 combines all five. Without [Flags], ToString of a
    /// combination such as 3 prints the number, not member names.
    /// </summary>
    public enum ModuleMode
    {
        Flag1 = 1,
        Flag2 = 2,
        Flag4 = 4,
        Flag8 = 8,
        Flag16 = 16,
        Flag31 = 31,
        /// <summary>
        /// The kind of script module a change of the script folders concerns (in the order of
        /// ProjectType).
        /// </summary>
        Strategy = Flag1,
        Indicator = Flag2,
        Macros = Flag4,
        CustomColumn = Flag8,
    }

    public enum PanelMode
    {
        Mode0 = 0,
        Mode1 = 1,
        Mode2 = 2,
        Mode3 = 3,
        Mode4 = 4,
        Mode5 = 5,
        Mode6 = 6,
    }

    public enum PropertyKindA
    {
        Marker0 = 0,
        Marker1 = 1,
        Marker2 = 2,
        Marker3 = 3,
        /// <summary>
        /// The time-in-force a date property stands for: good till a time.
        /// </summary>
        GoodTillTime = Marker0,
    }

    public enum PropertyKindB
    {
        Shape0 = 0,
        Shape1 = 1,
        Shape2 = 2,
        Shape3 = 3,
        /// <summary>
        /// How a date property shows its value: date only, date and short time, date and long
        /// time; Coming picks the date from the days to come.
        /// </summary>
        ONLY_DATE = Shape0,
        DATE_TIME_SHORT = Shape1,
        DATE_TIME_LONG = Shape2,
        Coming = Shape3,
        /// <summary>The cell editors' and settings form's names: date only, date and short time,
        /// and time only (a kind of its own; GetDateTimeFormat gives it the short time pattern).</summary>
        Date = ONLY_DATE,
        DateTime = DATE_TIME_SHORT,
        Time = 4,
    }

    /// <summary>
    /// Passed to IAdvancedChartHost.ChartAlerts to select the alert action.
    /// </summary>
    public enum AlertOperation
    {
        Operation0 = 0,
        Operation1 = 1,
        Operation2 = 2,
    }

    /// <summary>
    /// Passed to IAdvancedChartHost.ChartVisualTrading to select the chart-trading action.
    /// </summary>
    public enum ChartTradingOperation
    {
        Operation0 = 0,
        Operation1 = 1,
        Operation2 = 2,
        Operation3 = 3,
        Operation4 = 4,
        Operation5 = 5,
        Operation6 = 6,
        Operation7 = 7,
        Operation8 = 8,
        Operation9 = 9,
        Operation10 = 10,
        Operation11 = 11,
        Operation12 = 12,
        Operation13 = 13,
        Operation14 = 14,
        Operation15 = 15,
        Operation16 = 16,
        Operation17 = 17,
        Operation18 = 18,
        Operation19 = 19,
        Operation20 = 20,
        Operation21 = 21,
        Operation22 = 22,
    }

    public enum SortDirection
    {
        Direction0 = 0,
        Direction1 = 1,
    }

    public enum WorkspaceState
    {
        Field0 = 0,
        Field1 = 1,
        Field2 = 2,
    }

    /// <summary>
    /// Selects the screen opened by IAdvancedChartHost.ShowScreen.
    /// </summary>
    public enum ScreenType
    {
        Screen0 = 0,
        Screen1 = 1,
        Screen2 = 2,
        Screen3 = 3,
        Screen4 = 4,
        Screen5 = 5,
        Screen6 = 6,
        Screen7 = 7,
        Screen8 = 8,
        Screen9 = 9,
        Screen10 = 10,
        Screen11 = 11,
        Screen12 = 12,
        Screen13 = 13,
        Screen14 = 14,
        Screen15 = 15,
        Screen16 = 16,
        Screen17 = 17,
        Screen18 = 18,
        // The chart's names of the screens above; those the
        // chart panel answers are its requests below that read the same parameters (the settings' default
        // page, the object manager's type, a panel's name, a script's file name, whether scripts may be
        // edited, an overlay, a message box's texts and action, mouse trading on or off, the cursor's time and price, a list of
        // instruments, an order's parameters, an order and its area).
        PanelSettings = ShowSettings,
        // The properties dialog of a study or drawing is the one the chart panel answers as
        // ShowChangeOptionsFormOnly (modal; the study's plate reads its OK as a bool).
        Properties = ShowChangeOptionsFormOnly,
        InstrumentLookup = GetSubscribedSymbols,
        ObjectManager = TogglePeriodOptions,
        Panel = SetOptionsVisibility,
        ScriptEditor = OpenScript,
        ScriptEditorAllowed = IsTradingFlag,
        Toolbar = Screen7,
        OverlayLookup = ShowNewOverlay,
        OverlaySettings = AddOverlayFromScript,
        Confirmation = ShowAdvancedMessageBox,
        TradingTool = SetTradingFlag,
        SyncCursor = ScrollTo,
        ChangeSymbol = OpenPanels,
        TimeFrameEditor = Screen14,
        OrderEntry = ShowCancelAllFastOrdersHandler,
        ChangeAmount = Screen16,
        HistoryPanel = Screen17,
        SL_TP_CHANGE = ShowEditOrderHandler,
        InfoPanelSettings = Screen0,
        // The requests the chart panel answers in its ShowScreen (distinct values of their own).
        ShowPanelSettings = 19,
        ShowSettings = 20,
        ShowChangeOptionsForm = 21,
        ShowChangeOptionsFormOnly = 22,
        GetSubscribedSymbols = 23,
        TogglePeriodOptions = 24,
        SetOptionsVisibility = 25,
        GetScriptLookup = 26,
        AddOverlayFromScript = 27,
        OpenScript = 28,
        ScrollTo = 29,
        ToolbarVisibility = 30,
        ShowNewOverlay = 31,
        OpenPanels = 32,
        ShowChartProperties = 33,
        ShowAdvancedMessageBox = 34,
        SetTradingFlag = 35,
        IsTradingFlag = 36,
        ShowEditOrderHandler = 37,
        ShowCancelAllFastOrdersHandler = 38,
        SCREENSHOT = 39,
        InstrumentSearch = 40,
        // The chart panel's study button (ShowHideOrders) opens the script picker and its object-manager
        // button (FundamentalsScreen) the object manager: the same screens as GetScriptLookup and
        // TogglePeriodOptions.
        ShowHideOrders = GetScriptLookup,
        FundamentalsScreen = TogglePeriodOptions,
        RelativeVolumeSymbols = 43,
        OpenOrderBook = 44,
        OpenTimeAndSales = 45,
        MESSAGE_BOX_SIMPLE = 46,
        Screen = 47,
    }
}
