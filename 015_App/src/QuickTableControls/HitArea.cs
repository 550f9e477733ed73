namespace QuickTableControls
{
    /// <summary>The part of a table under a point.</summary>
    public enum HitArea
    {
        None,
        Outside,
        Body,
        Cell,
        CellMargin,
        CheckBox,
        Expander,
        Header,
        HeaderButton,
        HeaderSplitter,
        TitleCheckBox,
        ColumnEdge,
        VerticalScrollTrack,
        VerticalScrollThumb,
        HorizontalScrollTrack,
        HorizontalScrollThumb,
        ScrollUpButton,
        ScrollDownButton,
        NEW_ROW
    }
}
