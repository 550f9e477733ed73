namespace App.Panels
{
    /// <summary>
    /// Why a panel is closed (ApplicationPanelBase.ClosePanel): no particular reason, the user's close
    /// (header button, cross, hot key), a default/programmatic close, hiding, the application closing,
    /// or leaving full screen.
    /// </summary>
    public enum CloseReason
    {
        None,
        Close,
        Default,
        CloseHotKey,
        Hidden,
        app,
        cross,
        fullscreen
    }
}
