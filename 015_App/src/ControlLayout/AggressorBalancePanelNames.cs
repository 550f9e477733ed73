namespace ControlLayout
{
    /// <summary>
    /// The UI helper tells an open aggressor balance panel that the price source of its instrument changed: the panel
    /// reloads its data past the cached history (its ForceReload).
    /// </summary>
    internal static class AggressorBalancePanelNames
    {
        extension(Positions.AggressorBalancePanel panel)
        {
            public void eventPriceSourceConnectionChanged()
            {
                panel.ForceReload();
            }
        }
    }
}
