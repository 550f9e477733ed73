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
    }
}
