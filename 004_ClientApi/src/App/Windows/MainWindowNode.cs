/*
 * Defines the "mainwindow" command node with two children, a ClickNode and a GetterNode, so the
 * "click" and "get" nodes sit beneath it.
 */
using Model;
using System.Collections.Generic;

namespace App.Windows {
    class MainWindowNode : Command {
        public override List<Command> SubCommands {
            get {
                return this.subCommands;
            }
        }
        public override List<string> Aliases {
            get {
                return new List<string>() { "mainwindow" };
            }
        }
		private List<Command> subCommands = new List<Command>() {
			new Events.ClickNode(),
			new Accessors.GetterNode(),
		};
	
	}
}
