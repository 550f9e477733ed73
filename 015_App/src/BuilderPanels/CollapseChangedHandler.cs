namespace BuilderPanels
{
    /// <summary>The errors list of an editor was emptied (true: nothing to show, the pane may fold away) or filled.</summary>
    public delegate void CollapseChangedHandler(bool collapsed);
}
