/*
 * Defines the "calendar" command, whose one subcommand is SetMenu from the Menus.Set namespace.
 */
using System.Collections.Generic;
using Model;
using Menus.Set;

namespace Menus.Calendar
{
    class CalendarMenu : Command
    {
        public override List<Command> SubCommands => subCommands;
        public override List<string> Aliases => new() { "calendar" };
        private readonly List<Command> subCommands = new() { new SetMenu() };
    }
}
