using Model;
using Retrieval;
using System.Collections.Generic;

namespace MarketDepthMenus
{
    class MarketDepthGroup : Command
    {
        /// <summary>
        /// Depth requests go through "marketdepth" and then the nested "get" group.
        /// </summary>
        private List<Command> yc = new List<Command>() { new GetGroup() };
        public override List<Command> SubCommands { get { return yc; } }
        public override List<string> Aliases => new List<string>() { "marketdepth" };
    }
}
