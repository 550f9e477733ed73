using System.Drawing;

namespace QuickTableControls
{
    public partial class CellStyle
    {
        /// <summary>A button cell's images while the button is disabled (the watchlist's order-entry button); kept as set.</summary>
        public Image CellDecoratorDisabledImageDefault { get; set; }

        public Image CellDecoratorDisabledImageHover { get; set; }

        /// <summary>The symbol lookup's sort/filter kind a lookup cell opens with (the portfolio list's); kept as set.</summary>
        public Data2.InstrumentSortType SortType { get; set; }
    }
}
