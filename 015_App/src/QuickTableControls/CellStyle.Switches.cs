namespace QuickTableControls
{
    public partial class CellStyle
    {
        /// <summary>The cell's text wraps (the orders panel's styles set it off); nothing of the table reads it.</summary>
        public bool Wrap { get; set; }
    }
}
