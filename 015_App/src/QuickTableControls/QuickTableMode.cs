namespace QuickTableControls
{
    /// <summary>
    /// How a table treats its rows: without a limit, or keeping at most MaxRowCount of them
    /// (dropping filtered-out rows first, or never adding them, or keeping hidden ones); and what
    /// becomes of rows that do not fit the filter (hidden or deleted).
    /// </summary>
    public enum QuickTableMode
    {
        None,
        Limited,
        LimitedFiltered,
        LimitedKeepHidden,
        hide_non_compatible,
        delete_non_compatible,
        ReadOnly,
        Simple = None,
        Log = Limited,
        RowLimit = Limited,
        RowLimited = Limited,
        LIMITED = Limited
    }
}
