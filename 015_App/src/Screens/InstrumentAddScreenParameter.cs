using System.Collections;
using System.Drawing;

namespace Screens
{
    /// <summary>
    /// What a panel hands the symbol-adding popup (InstrumentAddScreen) when the user starts typing a
    /// symbol in it: the typed character, the panel's screen rectangle the popup is centred over,
    /// what to do with the chosen symbols and what to do when the popup closes, and the symbols to
    /// search (filled by the popup).
    /// </summary>
    public class InstrumentAddScreenParameter
    {
        public InstrumentAddScreenParameter(char pressedSymbol, Rectangle mainScreenLocation, RefreshHandler cancelCallback, RefreshHandler symbolAddAction)
        {
            symbolText = pressedSymbol;
            MainScreenLocation = mainScreenLocation;
            SymbolAddAction = symbolAddAction;
            CancelCallback = cancelCallback;
        }

        public char symbolText { get; private set; }

        public Rectangle MainScreenLocation { get; private set; }

        public RefreshHandler SymbolAddAction { get; private set; }

        public RefreshHandler CancelCallback { get; private set; }

        public IList PoolSymbols { get; set; }
    }
}
