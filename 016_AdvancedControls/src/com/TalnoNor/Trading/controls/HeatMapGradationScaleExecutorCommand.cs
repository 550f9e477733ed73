/*
 * Heat map gradation scale command set with one member, ApplySelection.
 */
using System.Reflection;


namespace com.TalnoNor.Trading.controls {
	[Obfuscation(ApplyToMembers = true, Exclude = true)]
	public enum HeatMapGradationScaleExecutorCommand {
		ApplySelection
	}
}
