/*
 * Defines a command node answering to the alias "get" whose only child is a GetHandler, created
 * with each node instance.
 */
using Model;
using System.Collections.Generic;

namespace App.Accessors {
	class GetterNode : Command {
		public override List<Command> SubCommands {
			get {
				return this.subCommands;
			}
		}
		public override List<string> Aliases {
			get {
				return new List<string>() { "get" };
			}
		}
		private List<Command> subCommands = new List<Command>() {
			new GetHandler(),
		};
	}
}
