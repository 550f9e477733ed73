using System.Drawing;
using System.Drawing.Drawing2D;

namespace Indicators
{
    /// <summary>
    /// Bar stamps of a script indicator: the marks a script sets on its bars, kept in the chart's
    /// ChartGraphics by bar position (0 the oldest bar). Count is the number of bars of the
    /// indicator, so a position is valid while it is below the bars computed so far.
    /// </summary>
    public class IndicatorBarStamps
    {
        private readonly ScriptIndicator indicator;

        public IndicatorBarStamps(ScriptIndicator indicator)
        {
            this.indicator = indicator;
        }

        /// <summary>
        /// The marks, as the chart draws them.
        /// </summary>
        public ChartGraphics Graphics { get; } = new ChartGraphics();

        public int Count => indicator.BarCount;

        public void SetBarColor(Color barColor, Color wickColor, int index)
        {
            Graphics.AddBar(barColor, wickColor, index);
            Graphics.IncrementVersion();
        }

        public void SetPrimitiveFigure(RuntimeStage figure, Color color, double value, int index)
        {
            Graphics.AddFigure(figure, color, value, index);
            Graphics.IncrementVersion();
        }

        public void SetGraphicPath(GraphicsPath path, Color color, double value, int index)
        {
            Graphics.AddPath(path, color, value, index);
            Graphics.IncrementVersion();
        }

        public void SetImage(Image image, double value, int index)
        {
            Graphics.AddImage(image, value, index);
            Graphics.IncrementVersion();
        }

        public void SetText(string text, Font font, Color foreColor, Color backColor, double value, int index)
        {
            Graphics.AddText(text, font, foreColor, backColor, value, index);
            Graphics.IncrementVersion();
        }

        public void SetHorizontalLine(Color color, double value, int index)
        {
            Graphics.AddLine(color, value, index);
            Graphics.IncrementVersion();
        }

        public void Clear()
        {
            Graphics.ClearAll();
            Graphics.IncrementVersion();
        }

        /// <summary>
        /// Removes the marks between two positions, in either order.
        /// </summary>
        public void Remove(int from, int to)
        {
            Graphics.RemoveRange(System.Math.Min(from, to), System.Math.Max(from, to));
            Graphics.IncrementVersion();
        }
    }
}
