/*
 * Defines an "analysetools" command listed by GetMenu, whose only subcommand is
 * GetAnalyseToolsCommand. ActionAnalyseToolsMenu uses the same alias under ActionMenu.
 */
using System.Collections.Generic;
using Model;
using AnalyseToolItem = Menus.AnalyseTools.GetAnalyseToolsCommand;

namespace Menus.AnalyseTools
{
    class AnalyseToolsMenu : Command
    {
        public override List<string> Aliases => new() { "analysetools" };
        public override List<Command> SubCommands => subCommands;
        private readonly List<Command> subCommands = new() { new AnalyseToolItem() };

    }
}
