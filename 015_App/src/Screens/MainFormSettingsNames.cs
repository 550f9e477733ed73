using System.Collections;
using System.Collections.Generic;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;

namespace Screens
{
    /// <summary>
    /// Names the main window's settings callBack (MainForm.SettingsCallBack) uses on the lower layers: the settings' load state,
    /// the log's message filter and the custom settings kept on Utils, the program's folders handed to the session,
    /// the margin / spot product kinds, the session's multi-symbol list and its own settings.
    /// </summary>
    internal static class MainFormSettingsNames
    {
        private static readonly HashSet<Connection.MessageType> logMessageFilter = new HashSet<Connection.MessageType>();
        private static readonly List<NamedValue> customProperties = new List<NamedValue>();
        private static readonly System.Runtime.CompilerServices.ConditionalWeakTable<Charting.UserSession, SessionMultiSymbols> multiSymbolsOfSession =
            new System.Runtime.CompilerServices.ConditionalWeakTable<Charting.UserSession, SessionMultiSymbols>();
        private static int settingsState;
        private static Resources.ProjectPaths projectPaths;

        extension(TradeHistory.ClientSettings settings)
        {
            /// <summary>The state of the settings' load (1 while program.ini is being read).</summary>
            public void SetSettingsState(int state)
            {
                settingsState = state;
            }
        }

        extension(Utils)
        {
            /// <summary>The kinds of message the log leaves out (program.ini's "LogMessageFilter").</summary>
            public static HashSet<Connection.MessageType> logMessageFilter => MainFormSettingsNames.logMessageFilter;

            /// <summary>program.ini's custom settings (items of type code 29), name and value as text.</summary>
            public static List<NamedValue> customProperties => MainFormSettingsNames.customProperties;
        }

        extension(Resources.ProjectPaths)
        {
            /// <summary>The program's folders (one object for the run).</summary>
            public static Resources.ProjectPaths Current()
            {
                return projectPaths ?? (projectPaths = new CurrentProjectPaths());
            }
        }

        extension(Charting.AppContext context)
        {
            /// <summary>The session takes the program's folders it works in.</summary>
            public void SetProjectPaths(Resources.ProjectPaths paths)
            {
                projectPaths = paths;
            }
        }

        extension(ProductType)
        {

        }

        extension(Charting.UserSession session)
        {
            public SessionMultiSymbols MultiSymbols()
            {
                return multiSymbolsOfSession.GetValue(session, s => new SessionMultiSymbols());
            }

            /// <summary>
            /// The session's own settings in program.ini: the per-instrument-type steps and SL/TP defaults of its data
            /// caches (TradingDataManager.ApplyInstrumentTypeSettings, which reads them by their names).
            /// </summary>
            public void LoadSettings(ArrayList properties)
            {
                session.Manager?.ApplyInstrumentTypeSettings(properties);
            }
        }

        private sealed class CurrentProjectPaths : Resources.ProjectPaths
        {
        }
    }
}
