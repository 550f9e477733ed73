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

        /// <summary>The prefix of the range's setting names (its KeepRange setting is "<prefix>.KeepRange").</summary>
        public string Directory => namePrefix;

        /// <summary>The colour the range is drawn in (the volume profiles set theirs from the theme).</summary>
        public System.Drawing.Color RangeColor
        {
            get { return Color; }
            set { Color = value; }
        }
    }
}
