using System.Reflection;


namespace com.TalnoNor.Trading.controls {
	/// <summary>
	/// Sent when a quick tree node is renamed.
	/// </summary>
	[Obfuscation(ApplyToMembers = true, Exclude = true)]
	public enum QuickTreeExecutorCommand {
		RenameNode,
		//Selects a node (node, bool, bool)
		COMMAND_ADD_NODE,
		//Clears the selection
		COMMAND_CLEAR_ALL
	}
}
