namespace Charting
{
    public partial class AllPriceGroup
    {
        /// <summary>What the all-price profile covers: the chosen period or the selected price range (the combo's positions).</summary>
        public enum CalculatingStyle
        {
            FromPeriod = 0,
            PriceRange = 1
        }

        protected internal CalculatingStyle calculatingStyle;
    }
}
