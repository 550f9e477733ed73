using Resources;

namespace AccountLookup
{
    /// <summary>
    /// The lookup's members under the names the instrument details panel and the order entry call them by.
    /// </summary>
    public partial class AdvancedSymbolLookup
    {
        /// <summary>SymbolChanged: raised when the lookup's instrument changes.</summary>
        public event ScreenEventHandler SelectedInstrumentChanged
        {
            add { SymbolChanged += value; }
            remove { SymbolChanged -= value; }
        }

        /// <summary>ResetLookup: clears the typed text and shows the given instrument (or all).</summary>
        public void ResetInstrument(TradableInstrument lastSymbol, bool selectAll)
        {
            ResetLookup(lastSymbol, selectAll);
        }

        /// <summary>LoadThemeResources: reloads the theme's icons, pens and brushes and repaints.</summary>
        public void ApplyTheme()
        {
            LoadThemeResources();
        }
    }
}
