using System;
using System.Collections.Generic;

namespace App.Routing.Set {
    /// <summary>
    /// Route for "set"; it is also constructed inside ChartsRoute, making it reachable there too.
    /// </summary>
    class SetRoute : Model.Command {
        // set
        public override List<Model.Command> SubCommands {
            get {
                return subCommands;
            }
        }
        public override List<String> Aliases {
            get {
                return new List<String>{
                    "set"
                };
            }
        }

        /// <summary>
        /// Order here is the order of the list handed out by SubCommands.
        /// </summary>
        private readonly List<Model.Command> subCommands = new List<Model.Command> {
            new SetTimeFrameCommand(),
            new global::Menus.DrawingTools.DrawingToolsMenu(),
            new global::Menus.Templates.TemplatesMenu(),
        };
    }
}
