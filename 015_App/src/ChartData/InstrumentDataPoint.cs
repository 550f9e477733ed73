using System.Collections.Generic;
using System.Drawing;

namespace ChartData
{
    /// <summary>A series of the per-instrument trades chart (the trades of the selected slice).</summary>
    public class InstrumentDataPoint : Charting.Series
    {
        public InstrumentDataPoint()
        {
        }

        public InstrumentDataPoint(string name, Color color, List<double> values)
            : base(name, color, values)
        {
        }
    }
}
