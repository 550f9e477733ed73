namespace AccountSelection
{
    /// <summary>
    /// What the grouped grid keeps about a data row (the row's Tag): the item's id and its parent's id
    /// (rows of one parent group under it), whether the row passes the column filters, and where
    /// grouping put it (a top-level or ungrouped row, a row of the special group).
    /// </summary>
    public class RowState
    {
        public string Id { get; set; }
        public string ParentId { get; set; }
        public bool PassesFilter { get; set; } = true;
        public bool IsTopLevel { get; set; }
        public bool IsUngrouped { get; set; }
        public bool IsInSpecialGroup { get; set; }
    }
}
