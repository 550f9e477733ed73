namespace PositionPanels
{
    /// <summary>The portfolio group whose accounts' positions the embedded panel shows when no account is selected.</summary>
    partial class PositionsPanel
    {
        private PortfolioGroups.AccountGroup selectedGroup;
    }
}
