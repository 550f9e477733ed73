/*
 * Defines the "templates" command under ActionMenu. It holds CreateTemplateCommand and then
 * DeleteTemplateCommand, both named through the using aliases above.
 */
using System.Collections.Generic;
using Model;
using ActionTemplateItemFirst = Menus.ActionTemplates.CreateTemplateCommand;
using ActionTemplateItemSecond = Menus.ActionTemplates.DeleteTemplateCommand;

namespace Menus.ActionTemplates
{
    class ActionTemplatesMenu : Command
    {
        public override List<string> Aliases => new() { "templates" };
        public override List<Command> SubCommands => subCommands;
        private readonly List<Command> subCommands = new() { new ActionTemplateItemFirst(), new ActionTemplateItemSecond() };
    }
}
