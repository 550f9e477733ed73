using System.Drawing;

namespace PositionInfo
{
    /// <summary>
    /// The area the position info draws in, as its host (the footer panel) sets it on resize; the items are
    /// laid out in it on the next paint.
    /// </summary>
    public partial class PositionInfoPanel
    {
        public Rectangle MarketAreaRectangle
        {
            get { return bounds; }
            set { bounds = value; }
        }
    }
}
