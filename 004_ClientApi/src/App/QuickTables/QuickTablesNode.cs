using Model;
using System.Collections.Generic;

namespace App.QuickTables
{
    /// <summary>
    /// Root node of the quick tables commands.
    /// </summary>
    internal class QuickTablesNode : Command
    {
        /// <summary>
        /// Sub-commands of this node.
        /// </summary>
        public override List<Command> SubCommands => subCommands;

        /// <summary>
        /// This alias is the root word of every quick table command path.
        /// </summary>
        public override List<string> Aliases => new List<string> { "quicktables" };

        /// <summary>
        /// Rows, columns and actions are the three branches reachable under the root alias.
        /// </summary>
        List<Command> subCommands = new List<Command>
        {
            new TableRowsNode(),
            new TableColumnsNode(),
            new App.Actions.ActionNode()
        };
    }
}
