using System.Drawing;

namespace ChartTools2
{
    /// <summary>
    /// The pattern drawing reads the tool's settings under these names.
    /// </summary>
    public partial class ButterflyGartleyTool
    {
        /// <summary>The fewest bars a pattern spans to be drawn (the "MinBarCount" setting).</summary>
        public int MinLength => minBarCount;

        /// <summary>The pen of the lines joining the pattern's legs (the Fibonacci line setting).</summary>
        public Pen pen2 => fibloColor;
    }
}
