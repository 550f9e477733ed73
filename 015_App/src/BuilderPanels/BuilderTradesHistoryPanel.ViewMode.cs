namespace BuilderPanels
{
    partial class BuilderTradesHistoryPanel
    {
        /// <summary>How the panel is shown (inside the builder: internal).</summary>
        private App.Panels.ApplicationPanelBase.PanelViewMode CurVisible;
    }
}
