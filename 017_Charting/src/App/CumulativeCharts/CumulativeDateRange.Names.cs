namespace App.CumulativeCharts
{
    public partial class CumulativeDateRange
    {
        /// <summary>
        /// The range's priority among the chart's date ranges (the left volume profile's range is
        /// given 12, the others keep 0); kept with the range.
        /// </summary>
        public int Priority { get; set; }
    }
}
