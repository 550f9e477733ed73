/*
 * Defines the "set" command node with two children, SetNameHandler and SetValueHandler; the
 * readonly field keeps the list reference from being replaced.
 */
using Model;
using System.Collections.Generic;

namespace App.Mutators {
	class SetterNode : Command {
		public override List<Command> SubCommands {
			get {
				return this.subCommands;
			}
		}
		public override List<string> Aliases {
			get {
				return new List<string>() { "set" };
			}
		}
		private readonly List<Command> subCommands = new List<Command>() {
			new SetNameHandler(),
			new SetValueHandler(),
		};

	}
}
