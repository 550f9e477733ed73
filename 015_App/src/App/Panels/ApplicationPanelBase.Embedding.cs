namespace App.Panels
{
    /// <summary>
    /// Switches a panel embedded in another panel (the trading system list's sub-panels) is given: split view, its
    /// own menu, saving its settings with the host, and the strategy it follows (held: the host fills the panel with
    /// its strategy's data).
    /// </summary>
    public abstract partial class ApplicationPanelBase
    {
        public bool IsSplitted { get; set; }

        public bool ShowMenu { get; set; } = true;

        public bool AllowSaveSettings { get; set; }

        public bool IsLinkedToStrategy { get; set; }

        /// <summary>The panel lists one strategy's data for the trading system list.</summary>
        public virtual bool IsStrategyMode { get; set; }
    }
}
