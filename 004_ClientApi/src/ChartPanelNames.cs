/// <summary>
/// The chart panel's name (the user's name for the panel when set, else its header: what the panel's header shows
/// before the instrument) and its analyse tools menu as the chart commands read them.
/// </summary>
internal static class ChartPanelNames
{
    extension(App.Panels.AdvancedChartPanel2 panel)
    {
        /// <summary>
        /// The panel's analyse tools menu as its chart hands it out (the chart's custom tool strip item, which the
        /// panel sets to its analyse tools menu's item); null while the chart has none.
        /// </summary>
        public AnalyseToolsMenuItem AnalyseToolsMenu
        {
            get
            {
                System.Func<System.Windows.Forms.ToolStripItem> item = panel.Chart?.GetCustomToolstripItem;
                return item == null ? null : new AnalyseToolsMenuItem(item);
            }
        }

        public string GetPanelName()
        {
            return string.IsNullOrEmpty(panel.PanelName2) ? panel.PanelHeader : panel.PanelName2;
        }
    }
}

/// <summary>The chart panel's analyse tools menu, reached through the chart's custom tool strip item.</summary>
internal sealed class AnalyseToolsMenuItem
{
    private readonly System.Func<System.Windows.Forms.ToolStripItem> item;

    internal AnalyseToolsMenuItem(System.Func<System.Windows.Forms.ToolStripItem> item)
    {
        this.item = item;
    }

    public System.Windows.Forms.ToolStripItem GetToolstripItem()
    {
        return item();
    }
}
