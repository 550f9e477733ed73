/*
 * Internal up or down part, or None, which is 2, not zero.
 */
using System.Reflection;


namespace com.TalnoNor.Trading.controls.AdvancedStyle {
	[Obfuscation(ApplyToMembers = true, Exclude = true)]
	internal enum UpDownRectangle {
		Up,
		Down,
		None
	}
}
