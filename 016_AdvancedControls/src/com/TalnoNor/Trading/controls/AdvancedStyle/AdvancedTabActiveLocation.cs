/*
 * Left or right location for a tab strip's active element.
 */
using System.Reflection;


namespace com.TalnoNor.Trading.controls.AdvancedStyle {
	[Obfuscation(ApplyToMembers = true, Exclude = true)]
	public enum AdvancedTabActiveLocation {
		Left,
		Right
	}
}
