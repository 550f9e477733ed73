/*
 * Defines the "localization" command node with two children: a GetPathNode and a SetterNode.
 */
using Model;
using System.Collections.Generic;

namespace App.Localization {
	class LocalizationNode : Command {
		public override List<Command> SubCommands {
			get {
				return this.subCommands;
			}
		}
		public override List<string> Aliases {
			get {
				return new List<string>() { "localization" };
			}
		}
		private List<Command> subCommands = new List<Command>() {
			new global::Paths.GetPathNode(),
			new Mutators.SetterNode(),
		};

	}
}
