namespace QuickTableControls
{
    /// <summary>A column's filter list (the values the rows may be narrowed to); several may be ticked at once when multi-select.</summary>
    public class ColumnFilter : ColumnList
    {
        public ColumnFilter(bool multiSelect)
        {
            MultiSelect = multiSelect;
        }

        public bool MultiSelect { get; }
    }
}
