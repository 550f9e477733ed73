/*
 * Defines a "templates" command whose only subcommand is SetActiveTemplateCommand, used through
 * the TemplateItem alias.
 */
using System.Collections.Generic;
using Model;
using TemplateItem = Menus.Templates.SetActiveTemplateCommand;

namespace Menus.Templates
{
    class TemplatesMenu : Command
    {
        public override List<string> Aliases => new() { "templates" };
        public override List<Command> SubCommands => subCommands;
        private readonly List<Command> subCommands = new() { new TemplateItem() };
    }
}
