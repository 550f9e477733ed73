/*
 * Routes requests whose first segment is "set" to SetItemCommand. For example, in "set/item(a/b)"
 * the first '/' is at index 3, before '(' at 8, so "/item(a/b)" is passed on.
 */
using System.CodeDom;
using System.Collections.Generic;
using ClientApi.api.ResponseModel;
using ClientApi.executors.propertySetupScreen.model;
using ClientApi.helper.CommonContainers;
using System.Windows.Forms;
using Newtonsoft.Json;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using Model;

namespace SetCommands2
{
    internal class SetCommand : Command
    {
        public override List<Command> SubCommands { get { return subCommands; } }

        /// <summary>
        /// Коды для запуска (исполняющие классы)
        /// </summary>
        public override List<string> Aliases
        {
            get { return new List<string>() { "set" }; }
        }

        /// <summary>
        /// This single-entry list is created once per SetCommand instance and reused for every
        /// request.
        /// </summary>
        private List<Command> subCommands = new List<Command>()
        {
            new SetItemCommand()
        };
    }
}
