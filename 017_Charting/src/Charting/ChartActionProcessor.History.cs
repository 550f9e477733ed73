using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Trading.Orders;

namespace Charting
{
    public partial class ChartActionProcessor
    {
        /// <summary>
        /// Whether a chart of the period and instrument can be built from the queried kind of
        /// history (the server offers its history type for the period), with its menu text and
        /// whether it is the current one.
        /// </summary>
        public static ChartActionState GetActionState(AvailabilityQuery query, int periodMinutes, IInstrument instrument, ChartSeriesKind current)
        {
            ChartActionState state = new ChartActionState();
            state.MenuKey = "chart.historyType." + query.Kind;
            state.IsChecked = query.Kind == current;
            CachedInstrument cached = instrument as CachedInstrument;
            int[] types = cached?.DataCache != null ? cached.DataCache.GetHistoryTypes(periodMinutes) : new int[0];
            state.IsVisible = types.Contains(HistoryMapper.GetHistoryType(query.Kind, instrument));
            return state;
        }

        public static void BuildContextMenu(ContextMenuStrip menuStrip, List<Menus.MenuItem> items, object owner) { BuildContextMenu(menuStrip, items, owner as IActionProcessorOwner); }
    }
}
