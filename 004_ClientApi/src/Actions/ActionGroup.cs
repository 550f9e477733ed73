using Model;
using Menus;
using System.Collections.Generic;

namespace Actions
{
    class ActionGroup : Command
    {
        /// <summary>
        /// Sub-commands are built once per group instance, so the same command objects serve every
        /// request routed through "action".
        /// </summary>
        private readonly List<Command> xs = new List<Command>() { new CheckPanelsCommand(), new MenuGroup() };
        public override List<Command> SubCommands { get { return xs; } }
        public override List<string> Aliases => new List<string>() { "action" };
    }
}
