/*
 * Defines a command aliased "get" with two children, a leaf and a branch, listed in the order
 * SubCommands returns them.
 */
using System;
using System.Collections.Generic;

namespace App.Routing.Get {
    class GetRoute : Model.Command {
        // get
        public override List<Model.Command> SubCommands {
            get {
                return subCommands;
            }
        }
        /// <summary>
        /// Each read yields a new list holding only "get".
        /// </summary>
        public override List<String> Aliases {
            get {
                return new List<String>{
                    "get"
                };
            }
        }

        private readonly List<Model.Command> subCommands = new List<Model.Command> {
            new GetLeaf(),
            new GetBranch(),
        };
    }
}
