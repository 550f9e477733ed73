/*
 * Defines a "drawingtools" command whose only subcommand is SetDrawingToolCommand, used through
 * the DrawingToolItem alias.
 */
using System.Collections.Generic;
using Model;
using DrawingToolItem = Menus.DrawingTools.SetDrawingToolCommand;

namespace Menus.DrawingTools
{
    class DrawingToolsMenu : Command
    {
        public override List<Command> SubCommands => subCommands;
        private readonly List<Command> subCommands = new() { new DrawingToolItem() };

        public override List<string> Aliases => new() { "drawingtools"};
        
    }
}
