/*
 * Defines the "indicators" command that GetMenu lists. It holds GetIndicatorsCommand followed by
 * GetIndicatorDataCommand, both brought in under the IndicatorItem aliases.
 */
using System.Collections.Generic;
using Model;
using IndicatorItemFirst = Menus.Indicators.GetIndicatorsCommand;
using IndicatorItemSecond = Menus.Indicators.GetIndicatorDataCommand;

namespace Menus.Indicators
{
    /// <summary>
    /// 获取指标
    /// </summary>
    class IndicatorsMenu : Command
    {
        /// <summary>
        /// Each read returns a new alias list.
        /// </summary>
        public override List<string> Aliases => new() { "indicators"};
        public override List<Command> SubCommands => subCommands;
        private readonly List<Command> subCommands = new() { new IndicatorItemFirst(), new IndicatorItemSecond() };

    }
}
