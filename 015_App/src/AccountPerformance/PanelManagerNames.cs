using System.Runtime.CompilerServices;

namespace AccountPerformance
{
    /// <summary>
    /// Names the panel factory calls on the panels: the events log's information notice (the program's message window,
    /// as the log sends a one-line event), the script explorer's filling and the kind of scripts it lists, and the
    /// watchlist's "no default layout" choice.
    /// </summary>
    internal static class PanelManagerNames
    {
        private sealed class LayoutChoice
        {
            public bool IgnoreDefaultLayout;
        }

        private static readonly ConditionalWeakTable<Positions.WatchlistPanel, LayoutChoice> layoutChoices = new ConditionalWeakTable<Positions.WatchlistPanel, LayoutChoice>();

        extension(Positions.EventLogPanel)
        {
            public static void ShowInfo(string text)
            {
                Screens.EventSender.ShowMessage(Charting.Localization2.Translate("Information"), text, App.ConnectionSetup.MessageFormType.Information, false);
            }
        }

        extension(App.Panels.ScriptsLookupScreen screen)
        {
        }

        extension(Resources.ScriptLookupMode)
        {
        }

        extension(Positions.WatchlistPanel panel)
        {
            /// <summary>
            /// The new watchlist does not take the saved default layout (the factory's choice for a copy); kept with the
            /// panel, which applies no default layout on its own in this build.
            /// </summary>
            public bool ignoreDefaultLayout
            {
                get { return layoutChoices.GetValue(panel, p => new LayoutChoice()).IgnoreDefaultLayout; }
                set { layoutChoices.GetValue(panel, p => new LayoutChoice()).IgnoreDefaultLayout = value; }
            }
        }
    }
}
