using System;

namespace com.TalnoNor.Trading.cache
{
    /// <summary>
    /// One price tier of an instrument's tick table: prices from LeftBorder up to RightBorder move
    /// in steps of PointSize, and one step is worth TickCost. The tiers of one instrument tile the
    /// price axis, so exactly one tier holds a given price.
    /// </summary>
    [Serializable]
    public class VariableTick
    {
        public double LeftBorder;
        public double RightBorder;
        public bool IncludeLeftBorder;
        public double PointSize;
        public double TickCost;

        public VariableTick(double leftBorder, double rightBorder, bool includeLeftBorder, double pointSize, double tickCost)
        {
            LeftBorder = leftBorder;
            RightBorder = rightBorder;
            IncludeLeftBorder = includeLeftBorder;
            PointSize = pointSize;
            TickCost = tickCost;
        }

        /// <summary>
        /// True when the price lies in this tier. The left border counts only with
        /// IncludeLeftBorder, and the right border then belongs to the next tier; without it the
        /// left border belongs to the tier below and the right border to this one.
        /// </summary>
        public bool CheckPrice(double price)
        {
            if (IncludeLeftBorder)
                return price >= LeftBorder && price < RightBorder;
            return price > LeftBorder && price <= RightBorder;
        }
    }
}
