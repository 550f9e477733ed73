/*
 * Defines the "get" command, which has the most subcommands here. It starts with
 * GetChartBarsCommand, IsHistoryLoadedCommand and GetExtraItem, followed by the indicators,
 * drawing-tools, templates and analyse-tools menus.
 */
using System.Collections.Generic;
using Model;
using ChartTimeframes;
using GetItemFirst = Menus.Get.GetChartBarsCommand;
using GetItemSecond = Menus.Get.IsHistoryLoadedCommand;
using Menus.Indicators;
using Menus.DrawingToolsSection;
using Menus.TemplatesSection;
using Menus.AnalyseTools;

namespace Menus.Get
{
    class GetMenu : Command
    {
        public override List<string> Aliases => new() { "get"};
        private readonly List<Command> subCommands = new() { new GetItemFirst(), new GetItemSecond(), new GetExtraItem(), new IndicatorsMenu(), new DrawingToolsSection2(), new TemplatesSection2(), new AnalyseToolsMenu()};

        public override List<Command> SubCommands => subCommands;
    }
}
