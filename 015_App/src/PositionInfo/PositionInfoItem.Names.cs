using PositionInfoControl = com.TalnoNor.Trading.controls.element.PositionInfoControl;

namespace PositionInfo
{
    /// <summary>
    /// What the position info panel reads of an item: which value it shows and whether it is shown (the
    /// panel swaps the paired items, e.g. P/L in ticks and in currency, by switching this).
    /// </summary>
    public partial class PositionInfoItem
    {
        public bool Visible
        {
            get { return isVisible; }
            set { isVisible = value; }
        }

        public PositionInfoControl.PositionInfoTypeEnum InfoType
        {
            get { return infoType; }
        }

        /// <summary>Where the item was laid out, and whether the mouse is over its P/L (the panel sets both).</summary>
        public System.Drawing.Rectangle Bounds
        {
            get { return bounds; }
            set { bounds = value; }
        }

        /// <summary>The item's place from the left (the panel keeps its items sorted by it).</summary>
        public int Order
        {
            get { return sortIndex; }
        }

        public bool IsHovered
        {
            get { return isHovered; }
            set { isHovered = value; }
        }
    }
}
