namespace Charting
{
    /// <summary>
    /// The drawing toolbar reads the drawing's tool (its kind, line, font, lock) under these names.
    /// </summary>
    public partial class ChartDrawing
    {
    }
}
