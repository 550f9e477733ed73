using Model;
using System.Collections.Generic;

namespace Retrieval
{
    class GetGroup : Command
    {
        /// <summary>
        /// Both retrieval commands share the "get" prefix and are told apart by their own aliases.
        /// </summary>
        private readonly List<Command> yd = new List<Command>() { new GetItemCommand2(), new GetListCommand() };
        public override List<Command> SubCommands { get { return yd; } }
        public override List<string> Aliases => new List<string>() { "get" };
    }
}
