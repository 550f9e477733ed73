namespace App.Panels
{
    public partial class HighLowListPanel
    {
        /// <summary>
        /// How a row click links the row's instrument to the linked panels: 0 links nothing, any other value links it
        /// (when it differs from the last one sent). Nothing of the panel sets it, so the rows link (1), as the other
        /// list panels' rows do.
        /// </summary>
        private int clickType = 1;
    }
}
