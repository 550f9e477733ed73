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

        /// <summary>The item's place from the left (the panel keeps its items sorted by it).</summary>
        public int Order
        {
            get { return sortIndex; }
        }

    }
}
