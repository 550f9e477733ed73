namespace Charting
{
    public partial class LegendRenderer
    {
        private LegendOrientation orientation;
    }
}
