using System.Drawing;

namespace ChartContracts
{
    /// <summary>
    /// What a chart window tells the parts drawn in it: its area, its value range and whether it
    /// is the main (price) window.
    /// </summary>
    public interface IWindowInfo
    {
        Rectangle WindowRectangle { get; }
        double HighestPrice { get; }
        double LowestPrice { get; }
        bool IsMainWindow { get; }
    }
}
