/*
 * Defines the "drawingtools" command that GetMenu lists. Its single subcommand is a
 * DrawingToolEntry instance.
 */
using System.Collections.Generic;
using Model;
using l;

namespace Menus.DrawingToolsSection
{
    class DrawingToolsSection2 : Command
    {
        public override List<string> Aliases => new() { "drawingtools" };
        public override List<Command> SubCommands => subCommands;
        private readonly List<Command> subCommands = new() { new DrawingToolEntry() };
    }
}
