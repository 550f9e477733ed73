namespace QuickTableControls
{
    public partial class QuickTableColumn
    {
        /// <summary>A clickable icon drawn inside the column's cells (none for most columns).</summary>
        public RowActionButton AdditionalAction { get; set; }
    }
}
