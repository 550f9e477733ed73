using System.Drawing;

namespace Charting
{
    public class ChartRangeRenderer
    {
        public bool IsHovered { get; set; }
    }
}
