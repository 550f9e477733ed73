using System.Reflection;


namespace com.TalnoNor.Trading.controls.AdvancedStyle {
	/// <summary>
	/// With Fit, the tab width follows its content; Default uses the standard width.
	/// </summary>
	[Obfuscation(ApplyToMembers = true, Exclude = true)]
	public enum AdvancedTabWidthStyle {
		Default,
		Fit,

		// AdvancedTabStrip's name for the standard, text-based width.
		Fixed = Default,
		// The width that follows the tab's content.
		Auto = Fit
	}
}
