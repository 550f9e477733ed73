namespace FormActivation
{
    /// <summary>
    /// The state of a panel: showing its data (allowed) or not allowed; its look (dash board, frameless);
    /// and whether its symbol lookup always takes the typed keys (AlwaysEdit).
    /// </summary>
    public enum PanelState
    {
        Normal,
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
        // text (Disabled). The panels' populate compares the panel's state with that one state
        // under many names (Normal, Ready, Active, Loaded, LOADING, dataArrived, Populated,
        // StaticData, Opened): the base's populate connects a Normal panel to the data cache.
        Ready = Normal,
        Active = Normal,
        LOADING = Normal,
        dataArrived = Normal,
        Populated = Normal,
        StaticData = Normal,
        Opened = Normal,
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
