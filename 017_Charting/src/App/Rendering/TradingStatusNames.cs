using System.Drawing;
using com.TalnoNor.Trading.cache;

namespace App.Rendering
{
    /// <summary>
    /// The trading-status combo's names: its items are the instrument trading modes
    /// (com.TalnoNor.Trading.cache.TradingMode) as ints:
    /// Blocked is the fully closed market (no trading), HaltedOrderEntryAllowed the trading halt
    /// (orders may be entered, nothing trades). The combo tells the statuses apart by its line
    /// style (straight, dashed); AdjustPenColor keeps the pen's colour (the themes keep no colour
    /// per trading status).
    /// </summary>
    public static class TradingStatusNames
    {
        public static Pen AdjustPenColor(this Pen pen, int tradingStatus)
        {
            return pen;
        }
    }
}
