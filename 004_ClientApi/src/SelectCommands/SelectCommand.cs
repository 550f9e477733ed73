/*
 * Routes requests whose first segment is "select" to SelectItemCommand. Because SubCommands is
 * non-null, "select/help" passes "/help" down instead of showing help.
 */
using Model;
using System.Collections.Generic;

namespace SelectCommands
{
    internal class SelectCommand : Command
    {
        public override List<Command> SubCommands { get { return subCommands; } }

        /// <summary>
        /// Коды для запуска (исполняющие классы)
        /// </summary>
        public override List<string> Aliases
        {
            get { return new List<string>() { "select" }; }
        }

        private List<Command> subCommands = new List<Command>()
        {
            new SelectItemCommand()
        };
    }
}
