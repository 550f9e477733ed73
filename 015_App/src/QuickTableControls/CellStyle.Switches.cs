namespace QuickTableControls
{
    public partial class CellStyle
    {
        /// <summary>The cell's text wraps (the orders panel's styles set it off); nothing of the table reads it.</summary>
        public bool Wrap { get; set; }

        /// <summary>Space left of the cell's content (the IPO calendar's exchange check boxes set 4); held.</summary>
        public int LeftPadding { get; set; }

        /// <summary>The width the cell asks for (the news table's link cells set 51); held.</summary>
        public int Width { get; set; }
    }
}
