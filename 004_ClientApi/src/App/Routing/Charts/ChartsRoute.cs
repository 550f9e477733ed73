/*
 * Defines a command aliased "charts" whose children are two Menus commands plus a SetRoute.
 */
using System;
using System.Collections.Generic;

namespace App.Routing.Charts {
    class ChartsRoute : Model.Command {
        // charts
        public override List<Model.Command> SubCommands {
            get {
                return subCommands;
            }
        }
        public override List<String> Aliases {
            get {
                return new List<String>{
                    "charts"
                };
            }
        }

        /// <summary>
        /// Listed order is the order SubCommands returns; global:: makes Menus resolve from the
        /// root namespace, not from inside App.
        /// </summary>
        private readonly List<Model.Command> subCommands = new List<Model.Command> {
            new global::Menus.Get.GetMenu(),
            new App.Routing.Set.SetRoute(),
            new global::Menus.Action.ActionMenu(),
        };
    }
}
