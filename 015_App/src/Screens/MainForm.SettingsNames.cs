using System.Collections;

namespace Screens
{
    public partial class MainForm
    {
        /// <summary>
        /// The order tickets' settings: once the trading keys of program.ini are read, the session's order entries
        /// are told that their settings changed (OrderEntry.OrderEntrySettings: each rebuilds its interface).
        /// </summary>
        private static class OrderTicketSettings
        {
            public static void Load(ArrayList properties)
            {
                global::TradeHistory.SessionSettings settings = Charting.AppContext.Instance.GetSettings();
                if (settings != null)
                {
                    OrderEntry.OrderEntryExtensions.GetOrderEntrySettings(settings).RaiseChanged();
                }
            }
        }

        /// <summary>The layout settings of program.ini, loaded last (after the time frames).</summary>
        private static class Layouts
        {
            public static class LayoutSettings
            {
                private static ArrayList loaded = new ArrayList();

                /// <summary>Keeps the list as last loaded.</summary>
                public static void Load(ArrayList properties)
                {
                    loaded = properties ?? new ArrayList();
                }
            }
        }
    }
}
