/*
 * Defines the "action" command, whose two subcommands are ActionTemplatesMenu and
 * ActionAnalyseToolsMenu. Its child list is built once per instance.
 */
using System.Collections.Generic;
using Model;
using Menus.ActionTemplates;
using Menus.ActionAnalyseTools;

namespace Menus.Action
{
    class ActionMenu : Command
    {
        /// <summary>
        /// Each read returns a new alias list.
        /// </summary>
        public override List<string> Aliases => new() { "action" };
        public override List<Command> SubCommands => subCommands;
        private readonly List<Command> subCommands = new() { new ActionTemplatesMenu(), new ActionAnalyseToolsMenu() };
    }
}
