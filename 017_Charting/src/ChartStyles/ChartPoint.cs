namespace ChartStyles
{
    /// <summary>
    /// A point of a pattern found in the bars: its bar position and its price.
    /// </summary>
    public class ChartPoint
    {
        private int position;
        private double value;

        public ChartPoint()
        {
        }

        public ChartPoint(int position, double value)
        {
            this.position = position;
            this.value = value;
        }

        public int getPosition()
        {
            return position;
        }

        public double getVal()
        {
            return value;
        }

        public void setPoint(int position, double value)
        {
            this.position = position;
            this.value = value;
        }

        public ChartPoint clone()
        {
            return new ChartPoint(position, value);
        }

        private double ratio;

        /// <summary>
        /// The number a pattern stores at the point: the leg ending here divided by the leg before
        /// it, printed beside the pattern.
        /// </summary>
        public void setPoint(double ratio)
        {
            this.ratio = ratio;
        }

        public double getPoint()
        {
            return ratio;
        }

        #region A swing point (pattern and zone drawings)

        private double time;
        private bool isTop;
        private bool hasPriceAction;

        /// <summary>
        /// A swing point: its bar, its price, the bar's time, and whether it is a top (a high
        /// among its neighbours) or a bottom.
        /// </summary>
        public ChartPoint(int position, double value, double time, bool isTop) : this(position, value)
        {
            this.time = time;
            this.isTop = isTop;
        }

        public double GetTime() { return time; }
        public bool IsTop() { return isTop; }
        public void SetIsTop(bool top) { isTop = top; }

        /// <summary>Price moved far enough away from the point (the zone's price-action test).</summary>
        public bool HasPriceAction() { return hasPriceAction; }
        public void SetHasPriceAction(bool value) { hasPriceAction = value; }

        public ChartPoint Clone()
        {
            return new ChartPoint(position, value, time, isTop) { hasPriceAction = hasPriceAction };
        }

        #endregion
    }
}
