namespace Charting
{
    public partial class LineSeriesRenderer
    {
        /// <summary>The level whose colour the line is drawn in (its LineIndex).</summary>
        public int ColorIndex => lineIndex;
    }
}
