/*
 * Defines a command node under the alias "click" with one child, a ClickHandler, created with each
 * node instance.
 */
using Model;
using System.Collections.Generic;

namespace App.Events {
	class ClickNode : Command {
		public override List<Command> SubCommands {
			get {
				return subCommands;
			}
		}
		public override List<string> Aliases {
			get {
				return new List<string>() { "click" };
			}
		}
		private List<Command> subCommands = new List<Command>() {
			new ClickHandler(),
		};
	}

}
