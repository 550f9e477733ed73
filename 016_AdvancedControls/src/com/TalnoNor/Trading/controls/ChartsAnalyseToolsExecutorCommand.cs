/*
 * Commands for chart analysis tools: clicking a tool, its settings or additional button.
 */
using System.Reflection;


namespace com.TalnoNor.Trading.controls {
	[Obfuscation(ApplyToMembers = true, Exclude = true)]
	public enum ChartsAnalyseToolsExecutorCommand {

		ClickOnTool,
		ClickOnToolSettings,
		ClickOnToolAdditionalButton
	}
}
