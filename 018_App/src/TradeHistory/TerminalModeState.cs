/*
 * Stores one process-wide TerminalMode, which only this assembly can change through SetMode, and
 * offers read-only checks for three of its members. Before any SetMode call, Mode holds the enum's
 * default value.
 */
using com.TalnoNor.Trading;

namespace TradeHistory
{
    static public class TerminalModeState
    {
        static private TerminalMode _mode;

        static public TerminalMode Mode
        {
            get { return _mode; }
        }

        static public bool IsDealer
        {
            get { return _mode == TerminalMode.Dealer; }
        }

        static public bool IsTrade
        {
            get { return _mode == TerminalMode.Trade; }
        }

        static public bool IsPortfolioManagement
        {
            get { return _mode == TerminalMode.PortfolioManagement; }
        }

        static internal void SetMode(TerminalMode mode)
        {
            _mode = mode;
        }
    }
}
