namespace QuickTableControls
{
    public partial class CellStyle
    {
        /// <summary>The value the cell's editor holds (the defaults screens set it with the editor).</summary>
        public object Value { get; set; }

        /// <summary>The value before editing, to tell whether the edit changed it.</summary>
        public object OriginalValue { get; set; }
    }
}
