namespace Charting
{
    /// <summary>
    /// The bar-pattern study's name of KeepRange: the range stays where it is set.
    /// </summary>
    public partial class DateRangeSettings
    {
        public bool IsFixed
        {
            get { return keepRange; }
            set { keepRange = value; }
        }
    }
}
