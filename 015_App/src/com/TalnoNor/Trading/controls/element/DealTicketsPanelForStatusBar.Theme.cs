namespace com.TalnoNor.Trading.controls.element
{
    public partial class DealTicketsPanelForStatusBar
    {
        /// <summary>The panel's icons are taken from the new theme (the bar's theme change; LoadImages, which the
        /// trading ideas panel overrides with its own).</summary>
        public void ApplyTheme()
        {
            LoadImages();
        }
    }
}
