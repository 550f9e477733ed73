namespace App.Panels
{
    /// <summary>The order entry panel's host as its subclasses lay it out again.</summary>
    public static class AdvancedOrderEntryPanelLayout
    {
        /// <summary>Lays the host's content out again and repaints it (after the window was resized).</summary>
        public static void RecalculateLayout(this AdvancedControls.AdvancedScrollablePanel host)
        {
            host.PerformLayout();
            host.UpdateScrollBars();
            host.Invalidate(true);
        }
    }
}
