/*
 * Defines the "analysetools" command under ActionMenu. Its one subcommand is
 * ClickAnalyseToolCommand, reached here through the ActionAnalyseToolItem alias.
 */
using System.Collections.Generic;
using Model;
using ActionAnalyseToolItem = Menus.ActionAnalyseTools.ClickAnalyseToolCommand;

namespace Menus.ActionAnalyseTools
{
    /// <summary>
    /// 操作分析工具
    /// </summary>
    class ActionAnalyseToolsMenu : Command
    {
        public override List<string> Aliases => new() { "analysetools"};
        public override List<Command> SubCommands => subCommands;
        private readonly List<Command> subCommands = new() { new ActionAnalyseToolItem() };
    }
}
