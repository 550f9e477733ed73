namespace QuickTableControls
{
    public partial class QuickTableColumn
    {
        /// <summary>The icon shown beside the column's caption (the trading system list's info icon; held).</summary>
        public object Icon { get; set; }
    }
}
