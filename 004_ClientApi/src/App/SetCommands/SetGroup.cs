/*
 * Defines the "set" command group, whose only subcommand is SetPanelsCommand; the group supplies
 * just its alias and that list.
 */
namespace App.SetCommands
{
    #region Using directives
    using Model;
    using System.Collections.Generic;
    #endregion
    class SetGroup : Command
    {
        private readonly List<Command> subCommands = new List<Command> { new SetPanelsCommand() };

        public override List<Command> SubCommands { get { return subCommands; } }
        public override List<string> Aliases { get { return new List<string>() { "set" }; } }
    }

}
