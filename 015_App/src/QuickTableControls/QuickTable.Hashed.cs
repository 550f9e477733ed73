namespace QuickTableControls
{
    /// <summary>
    /// Table members under the hashed (and other) names the panels use.
    /// </summary>
    public partial class QuickTable
    {
        /// <summary>The scroll bars are hidden (saved as the panel's "HideScrollBar" property).</summary>
        public bool qiw
        {
            get { return hideScrollBars; }
            set { hideScrollBars = value; }
        }

        /// <summary>
        /// The table is drawn again with its items' current values, after the panel recalculated them
        /// (the vertical panel's RecalculateTotal; its older rendering calls the table's Redraw(false) there).
        /// </summary>
        public void qtm(bool fullUpdate)
        {
            UpdateAllItems(fullUpdate);
            RequestRepaint();
        }

        /// <summary>Turns a group's key into the text its group row shows (the details panels localize their group keys).</summary>
        public System.Func<string, string> GroupTextProvider
        {
            get { return groupKeyFormatter; }
            set { groupKeyFormatter = value; }
        }

        /// <summary>The rows changed since the panel last wrote its count label (= isDirty), under the calendars' names.</summary>
        public bool IsDirty
        {
            get { return isDirty; }
            set { isDirty = value; }
        }

        /// <summary>What the mouse is over now (the last hit test): the IPO calendar draws its row tooltip for it.</summary>
        public HitTestInfo2 currentCell
        {
            get { return hitInfo; }
        }

        /// <summary>
        /// The table is drawn with plain colours only (the portfolio accounts grid sets it); kept as set, as the
        /// table's colouring comes from its columns' alerts and the theme.
        /// </summary>
        public bool simpleColoring { get; set; }


        /// <summary>
        /// Which columns the user may resize by dragging: all (None), or only the inner ones
        /// (QuickTableMode.ONLY_INNERS_WIDTH: the last column is not dragged, it fills the rest).
        /// </summary>
        public QuickTableMode ColumnResizeAvailableMode { get; set; }

        /// <summary>How a column is picked for resizing (by its header splitter only, or by its border too).</summary>
        public ColumnSelectMode ColumnSelectMode
        {
            get { return columnSelectMode; }
            set { columnSelectMode = value; }
        }

        // Switches the panels set right after creating a table and that nothing of the table is known
        // to read under another name; kept as set.
        public bool qdt { get; set; }
        public bool qdv { get; set; }
        public bool qdz { get; set; }
        public bool qhw { get; set; }
        public int qiq { get; set; }
        public bool qjs { get; set; }
        public bool qjw { get; set; }
        public bool qkx { get; set; }

        /// <summary>
        /// The header-row setting the vertical details panels give the table after a refill (their
        /// older rendering sets the table's headerRow to 2); held as the table's value.
        /// </summary>
        public int avvv { get; set; }
    }
}
