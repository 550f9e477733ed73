namespace QuickTableControls
{
    /// <summary>
    /// How a table treats its rows: without a limit, or keeping at most MaxRowCount of them
    /// (dropping filtered-out rows first, or never adding them, or keeping hidden ones); and what
    /// becomes of rows that do not fit the filter (hidden or deleted); and which columns the user
    /// may resize (ONLY_INNERS_WIDTH: all but the last).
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
        /// <summary>Column resizing: only the columns inside the table are resized (the last column keeps filling the rest).</summary>
        ONLY_INNERS_WIDTH,
        /// <summary>Row order: the newest row first (new rows go to the top).</summary>
        Descending,
        Simple = None,
        Log = Limited,
        RowLimit = Limited,
        RowLimited = Limited,
        LIMITED = Limited
    }
}
