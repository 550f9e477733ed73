namespace Charting
{
    /// <summary>The growth chart sets and reads its balance box's display by the box's own variants.</summary>
    internal partial class BalanceInfoWindow
    {
        public DisplayVariant StateInfoWindow
        {
            get { return Variant; }
            set { Variant = value; }
        }
    }
}
