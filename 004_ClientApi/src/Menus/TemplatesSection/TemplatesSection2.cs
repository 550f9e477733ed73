/*
 * Defines the "templates" command that GetMenu lists. Its single subcommand is
 * GetTemplatesCommand, reached through the TemplateItemSecond alias.
 */
using System.Collections.Generic;
using Model;
using TemplateItemSecond = Menus.TemplatesSection.GetTemplatesCommand;

namespace Menus.TemplatesSection
{
    class TemplatesSection2 : Command
    {
        public override List<string> Aliases => new() { "templates"};
        public override List<Command> SubCommands => subCommands;
        private readonly List<Command> subCommands = new() { new TemplateItemSecond() };
        
    }
}
