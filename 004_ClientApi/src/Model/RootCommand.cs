/*
 * Sits at the top of the command tree. Its only alias is the empty string, so Command.Execute
 * hands it the whole request unchanged, and its inherited Execute then passes the request to the
 * first child whose alias matches the leading segment.
 */
using System.Collections.Generic;

namespace Model
{
    internal class RootCommand : Command
    {
        public override List<Command> SubCommands { get { return subCommands; } }

        /// <summary>
        /// Коды для запуска (исполняющие классы)
        /// </summary>
        public override List<string> Aliases
        {
            // In any list this command is part of, an empty alias matches every request, so
            // entries after it in that list are never reached.
            get { return new List<string>() { string.Empty }; }
        }

        /// <summary>
        /// Command.Execute checks these children in this order and returns on the first match.
        /// </summary>
        private List<Command> subCommands = new List<Command>()
        {
            new App.Routing.Charts.ChartsRoute(),
            new Interop.AutomationNode(),
            new Menus.Calendar.CalendarMenu(),
            new ScreenSettings.GeneralSettingsCommand(),
            new App.Windows.MainWindowNode(),
            new App.Localization.LocalizationNode(),
            new MarketDepthMenus.MarketDepthGroup(),
            new Heatmaps.HeatmapNode(),
            new App.PanelGroups.PanelsGroup(),
            new App.QuickTables.QuickTablesNode(),
            new QuickTreeCommands.QuickTreeCommand(),
            new RootMenus.RootGroup(),
        };


    }
}
