using System.Drawing;

namespace Charting
{
    /// <summary>
    /// The pens of the statistics table's cell borders and of its header cells (made in the
    /// constructor, coloured by the grid colours).
    /// </summary>
    public partial class BarStatisticsIndicator
    {
        protected internal Pen gridPen;
        protected internal Pen headerPen;
    }
}
