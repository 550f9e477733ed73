namespace App.Panels
{
    /// <summary>A lower pane shown under a chart (its chart's id tells which chart it belongs to).</summary>
    internal class BottomContainer
    {
        private readonly long parentDisplayerId;

        public BottomContainer(long parentDisplayerId)
        {
            this.parentDisplayerId = parentDisplayerId;
        }

        public long GetParentDisplayerId() => parentDisplayerId;

        /// <summary>The same pane for another chart (a copied chart panel gets its lower panes so).</summary>
        public virtual BottomContainer CloneAs(long chartId) => new BottomContainer(chartId);
    }
}
