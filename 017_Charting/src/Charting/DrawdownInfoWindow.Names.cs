namespace Charting
{
    /// <summary>
    /// The drawdown chart sets and reads its info box's display by the box's own variants (in its box, following the
    /// cursor, hidden).
    /// </summary>
    public partial class DrawdownInfoWindow
    {
        public new DisplayVariant DisplayMode
        {
            get { return Variant; }
            set { Variant = value; }
        }
    }
}
