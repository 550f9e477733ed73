using Model;
using Actions;
using System.Collections.Generic;

namespace Menus
{
    class MenuGroup : Command
    {
        /// <summary>
        /// The single menu command is reached through the alias "menu".
        /// </summary>
        private readonly List<Command> ya = new List<Command>() { new MenuCommand() };
        public override List<Command> SubCommands { get { return ya; } }
        public override List<string> Aliases => new List<string>() { "menu" };
    }
}
