/*
 * Text box states: Default (zero), then Error and OK.
 */
using System.Reflection;


namespace com.TalnoNor.Trading.controls.AdvancedStyle {
	[Obfuscation(ApplyToMembers = true, Exclude = true)]
	public enum AdvancedTextBoxState {
		Default,
		Error,
		OK
	}
}
