namespace Charting
{
    public partial class LinearPointsConverter
    {
        /// <summary>The x value at a screen x (ScreenXToTimePoint).</summary>
        public decimal PixelToTime(double x) { return ScreenXToTimePoint(x); }
    }
}
