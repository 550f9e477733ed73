/*
 * Defines the "set" command, listed under CalendarMenu, with SetItem as its one subcommand.
 */
using System.Collections.Generic;
using Model;

namespace Menus.Set
{
    class SetMenu : Command
    {
        public override List<Command> SubCommands => subCommands;
        public override List<string> Aliases => new() { "set" };
        private readonly List<Command> subCommands = new() { new SetItem() };
    }
}
