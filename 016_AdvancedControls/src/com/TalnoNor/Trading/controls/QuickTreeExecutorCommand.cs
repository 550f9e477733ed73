using System.Reflection;


namespace com.TalnoNor.Trading.controls {
	/// <summary>
	/// Sent when a quick tree node is renamed.
	/// </summary>
	[Obfuscation(ApplyToMembers = true, Exclude = true)]
	public enum QuickTreeExecutorCommand {
		RenameNode
	}
}
