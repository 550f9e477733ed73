namespace BuilderPanels
{
    internal partial class BacktesterPanel
    {
        /// <summary>What the panel's three-state header sorting sorts by.</summary>
        public TriStateSorting TriStateSortingUsing { get; set; }
    }
}
