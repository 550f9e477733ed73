namespace OptimizerChartData
{
    /// <summary>A point of the optimizer's results chart: the value of the X column and of the Y column of one result row.</summary>
    public class ChartPoint
    {
        private readonly double x;
        private readonly double y;

        public ChartPoint(double x, double y)
        {
            this.x = x;
            this.y = y;
        }

        public double X
        {
            get { return x; }
        }

        public double Y
        {
            get { return y; }
        }
    }
}
