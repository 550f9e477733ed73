namespace Forms2
{
    /// <summary>
    /// A scrolling area of the dialogs (the parameter lists of the strategy properties): the
    /// program's scrollable panel with the theme's scroll bars (AdvancedControls.AdvancedScrollablePanel).
    /// </summary>
    public class ScrollablePanelControl : AdvancedControls.AdvancedScrollablePanel
    {
    }
}
