using com.TalnoNor.Trading.cache;

namespace Actions
{
    /// <summary>
    /// A portfolio (synthetic) instrument's destination panel as the symbol lookup reads it: a hidden portfolio
    /// (made hidden, not registered as a symbol) reports Hidden, which is no panel of the stored list (a local key,
    /// never stored); any other reports the panel it was given.
    /// </summary>
    public static class DestinationInstrumentNames
    {
        extension(DestinationPanel)
        {
            public static DestinationPanel Hidden => (DestinationPanel)(-1);
        }

        extension(Trading.Orders.PortfolioInstrument instrument)
        {
            public DestinationPanel GetDestinationPanel()
            {
                return instrument.SkipSymbolRegistration ? DestinationPanel.Hidden : instrument.DestinationPanelValueProperty;
            }
        }
    }
}
