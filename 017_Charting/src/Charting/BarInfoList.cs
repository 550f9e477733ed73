using System.Collections.Generic;

namespace Charting
{
    /// <summary>
    /// The screen bars of a series with the lowest and highest price among the bars that hold
    /// data (MaxValue and MinValue while there is none).
    /// </summary>
    public class BarInfoList : List<BarInfo>
    {
        public double MinPrice { get; set; } = double.MaxValue;
        public double MaxPrice { get; set; } = double.MinValue;
    }
}
