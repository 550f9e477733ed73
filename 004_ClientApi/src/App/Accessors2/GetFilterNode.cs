using Model;
using System.Collections.Generic;

namespace App.Accessors2
{
    /// <summary>
    /// Command node that reads the filter of a quick table column.
    /// </summary>
    internal class GetFilterNode : Command
    {
        /// <summary>
        /// Sub-commands of this node.
        /// </summary>
        public override List<Command> SubCommands => subCommands;

        /// <summary>
        /// Names this command answers to.
        /// </summary>
        public override List<string> Aliases => new List<string> { "get" };

        /// <summary>
        /// Reading a filter has a single sub-command, so every get request goes through the value
        /// node.
        /// </summary>
        private readonly List<Command> subCommands = new List<Command>
        {
            new GetValueNode()
        };
    }
}
