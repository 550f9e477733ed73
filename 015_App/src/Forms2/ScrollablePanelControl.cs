namespace Forms2
{
    /// <summary>
    /// A scrolling area of the dialogs (the parameter lists of the strategy properties): the
    /// settings form's scrolling area (ScrollablePanel), which PropertiesForm.BuildPropertyControls fills.
    /// </summary>
    public class ScrollablePanelControl : ScrollablePanel
    {
    }
}
