/*
 * Internal choice of keyboard timer, mouse timer or none; None is 2, not zero.
 */
using System.Reflection;


namespace com.TalnoNor.Trading.controls.AdvancedStyle {
	[Obfuscation(ApplyToMembers = true, Exclude = true)]
	internal enum TimerMode {
		KeyboardTimer,
		MouseTimer,
		None
	}
}
