/*
 * Defines a command aliased "action" whose SubCommands are four leaf commands built with each
 * instance.
 */
using System;
using System.Collections.Generic;

namespace App.Routing.Action {
    class ActionRoute : Model.Command {
        // action
        public override List<Model.Command> SubCommands {
            get {
                return subCommands;
            }
        }
        /// <summary>
        /// A new one-item list is built on every read.
        /// </summary>
        public override List<String> Aliases {
            get {
                return new List<String>{
                    "action"
                };
            }
        }

        /// <summary>
        /// Built once per instance; SubCommands hands back this same list each time.
        /// </summary>
        private readonly List<Model.Command> subCommands = new List<Model.Command> {
            new ActionLeafOne(),
            new ActionLeafTwo(),
            new ActionLeafThree(),
            new ActionLeafFour(),
        };
    }
}
