/*
 * Groups the screen-settings verbs under "generalsettings". For example, "generalsettings/set/x"
 * splits at its first '/', so "/set/x" is passed on and dispatched to SetCommand, GetCommand or
 * SelectCommand in list order.
 */
using Model;
using System.Collections.Generic;

namespace ScreenSettings
{
    internal class GeneralSettingsCommand : Command
    {
        public override List<Command> SubCommands { get { return subCommands; } }

        /// <summary>
        /// Коды для запуска (исполняющие классы)
        /// </summary>
        public override List<string> Aliases
        {
            get { return new List<string>() { "generalsettings" }; }
        }

        private List<Command> subCommands = new List<Command>()
        {
            new SetCommands2.SetCommand(),
            new GetCommands2.GetCommand(),
            new SelectCommands.SelectCommand(),
        };
    }
}
