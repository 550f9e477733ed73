/*
 * Handles requests whose first segment is "quicktree" and passes the remainder to SetFilterNode or
 * GetFilterNode, chosen by the remainder's own first segment.
 */
using System.Collections.Generic;
using Model;

namespace QuickTreeCommands
{
    internal class QuickTreeCommand : Command
    {
        public override List<Command> SubCommands { get { return subCommands; } }

        /// <summary>
        /// Коды для запуска (исполняющие классы)
        /// </summary>
        public override List<string> Aliases
        {
            get { return new List<string>() { "quicktree" }; }
        }

        /// <summary>
        /// The list is built once per QuickTreeCommand instance and reused for every request.
        /// </summary>
        private List<Command> subCommands = new List<Command>()
        {
            new App.Menus.SetFilterNode(),
            new App.Accessors2.GetFilterNode(),
        };
    }
}
