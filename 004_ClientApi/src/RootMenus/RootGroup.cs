using Model;
using System.Collections.Generic;

namespace RootMenus
{
    class RootGroup : Command
    {
        private List<Command> yb = new List<Command>() { new App.Routing.Get.GetRoute(), new App.Routing.Action.ActionRoute() };
        public override List<Command> SubCommands { get { return yb; } }
        /// <summary>
        /// The empty alias looks meant to match a request that carries no command word at this
        /// level.
        /// </summary>
        public override List<string> Aliases => new List<string>() { "" };
    }
}
