using Model;
using System.Collections.Generic;

namespace App.Actions
{
    /// <summary>
    /// Command node for quick table actions.
    /// </summary>
    internal class ActionNode : Command
    {
        /// <summary>
        /// Sub-commands of this node.
        /// </summary>
        public override List<Command> SubCommands => subCommands;

        /// <summary>
        /// This alias selects the action branch under quicktables.
        /// </summary>
        public override List<string> Aliases => new List<string> { "action" };

        /// <summary>
        /// Every action request goes through the one item node.
        /// </summary>
        private readonly List<Command> subCommands = new List<Command>
        {
            new ActionItemNode()
        };
    }
}
