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
        Ready,
        dataArrived,
        Populated,
        StaticData,
        Opened,
        Active,
        Disabled,
        Minimized,
        Expanded,
        DockablePanel,
        FramelessDark,
        FramelessLight,
        AlwaysEdit,
        // More panels of a type are open than the server allows: the panel shows no data.
        Throttled,
        // The option pricing's paper-trading panel showing its net view (the option table styled by its net column).
        Net,
        // A panel the user may open shows its content (Ready); one he may not, the not-allowed
        // text (Disabled).
        Enabled = Ready,
        DashBoard = Ready,
        DashBoardMini = Disabled,
        NORMAL = Normal,
        ACTIVATED = Active,
        ready = Ready,
        // The state the panels' populate waits for: the one an allowed panel is put in.
        Loaded = Ready
    }
}
