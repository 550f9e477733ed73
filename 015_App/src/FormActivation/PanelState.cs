namespace FormActivation
{
    /// <summary>
    /// The state of a panel: loading, ready, showing data; its look (normal, dash board, frameless);
    /// and whether its symbol lookup always takes the typed keys (AlwaysEdit).
    /// </summary>
    public enum PanelState
    {
        Normal,
        LOADING,
        Loaded,
        Ready,
        dataArrived,
        Populated,
        StaticData,
        Opened,
        Active,
        Enabled,
        Disabled,
        Minimized,
        Expanded,
        DashBoard,
        DashBoardMini,
        DockablePanel,
        FramelessDark,
        FramelessLight,
        AlwaysEdit,
        // More panels of a type are open than the server allows: the panel shows no data.
        Throttled,
        ACTIVATED = Active,
        ready = Ready
    }
}
