/*
 * Routes requests whose first segment is "get" to its sub-commands: the inherited Execute strips
 * "get" and passes the remainder, such as "/item(x)", to GetItemCommand or GetAllItemsCommand in
 * list order.
 */
using Model;
using System.CodeDom;
using System.Collections.Generic;

namespace GetCommands2
{
    internal class GetCommand : Command
    {
        public override List<Command> SubCommands { get { return subCommands; } }

        /// <summary>
        /// Коды для запуска (исполняющие классы)
        /// </summary>
        public override List<string> Aliases
        {
            // Command.Execute compares aliases to the lowercased request segment, so this alias
            // must stay lowercase.
            get { return new List<string>() { "get" }; }
        }

        private List<Command> subCommands = new List<Command>()
        {
            new GetItemCommand(),
            new GetAllItemsCommand(),
        };
    }
}
