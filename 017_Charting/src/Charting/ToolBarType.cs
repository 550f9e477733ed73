namespace Charting
{
    /// <summary>
    /// The chart panel's toolbars and toolbar slots, as the chart's ToolBars/ShowHideToolbar actions and the
    /// panel's toolbar switch name them (the details of those actions; SET_SL takes STOP_LOSS or TAKE_PROFIT).
    /// </summary>
    public enum ToolBarType
    {
        Zoom = 0,
        Scroll = 1,
        Crosshair = 2,
        Pointer = 3,
        Period = 4,
        Scale = 5,
        Settings = 6,
        Main = 7,
        MainToolBar = 8,
        RefreshBar = 9,
        OrderEntry = 10,
        AllPriceAnalysis = 11,
        TimeSalesAnalysis = 12,
        STOP_LOSS = 13,
        TAKE_PROFIT = 14,
        Symbol = 15,
        TimeFrame = 16,
        Trade = 17,
        Alerts = 18,
        News = 19,
        Timeframes = 20,
        Symbols = 21,
        Layouts = 22,
        Navigation = 23,
        Drawing = 24,
        Tools = 25,
        Indicators = 26,
        Trading = 27,
        Orders = 28,
        Status = 29,
        Advanced = 30,
    }
}
