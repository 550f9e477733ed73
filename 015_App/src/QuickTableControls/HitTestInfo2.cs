namespace QuickTableControls
{
    /// <summary>What a point of a table hits: the area, and the row and column (-1 when none).</summary>
    public partial class HitTestInfo2
    {
        public HitTestInfo2()
        {
            Area = HitArea.Body;
            RowIndex = -1;
            ColumnIndex = -1;
        }

        public HitArea Area { get; set; }

        public int RowIndex { get; set; }

        public int ColumnIndex { get; set; }

        public bool IsGroupRow { get; set; }
    }
}
