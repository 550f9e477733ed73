namespace BuilderPanels
{
    internal partial class BuilderBackTesterPanel
    {
        /// <summary>
        /// Set when the panel's window was moved or resized, or the tester reported an update: its layout is to be
        /// refreshed.
        /// </summary>
        protected bool IsWindowChanged { get; set; }
    }
}
