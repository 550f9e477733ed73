using Model;
using System.Collections.Generic;

namespace App.Menus
{
    /// <summary>
    /// Command node that sets a filter on a quick table column.
    /// </summary>
    internal class SetFilterNode : Command
    {
        /// <summary>
        /// Sub-commands of this node.
        /// </summary>
        public override List<Command> SubCommands => subCommands;

        /// <summary>
        /// Names this command answers to.
        /// </summary>
        public override List<string> Aliases => new List<string> { "set" };

        /// <summary>
        /// The order of this list is the order the sub-commands are offered in; each handles one
        /// kind of filter value.
        /// </summary>
        private readonly List<Command> subCommands = new List<Command>
        {
            new ExactFilterNode(),
            new NotEmptyFilterNode(),
            new NullFilterNode()
        };
    }
}
