namespace Forms2
{
    /// <summary>
    /// The scrolling area the settings form builds its editors in (PropertiesForm.BuildPropertyControls):
    /// the program's scrollable panel (AdvancedControls.AdvancedScrollablePanel).
    /// </summary>
    public class ScrollablePanel : AdvancedControls.AdvancedScrollablePanel
    {
    }
}
