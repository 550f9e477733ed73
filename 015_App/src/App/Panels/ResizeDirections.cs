namespace App.Panels
{
    /// <summary>The directions a docked panel may be resized in (its DockContainer; also named PanelDockMode).</summary>
    [System.Flags]
    public enum ResizeDirections
    {
        None = 0,
        Vertical = 1,
        Horizontal = 2,
        Both = Vertical | Horizontal,
        // A panel placed as a document can be resized both ways.
        Document = Both
    }
}
