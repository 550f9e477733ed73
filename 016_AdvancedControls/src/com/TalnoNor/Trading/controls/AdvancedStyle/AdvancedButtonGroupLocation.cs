using System.Reflection;


namespace com.TalnoNor.Trading.controls.AdvancedStyle {
	/// <summary>
	/// Position of a button within a group; None means the button is not grouped.
	/// </summary>
	[Obfuscation(ApplyToMembers = true, Exclude = true)]
	public enum AdvancedButtonGroupLocation {
		None,
		First,
		Last,
		Middle,
		//Names the forms use for the positions above
		Left = First,
		Right = Last,
		Center = Middle,
		Single = None,
		Default = None,
		NONE = None,
		// An element on its own, framed on both sides.
		Both = None,
		// Above the control (where a numeric box shows its next allowed value).
		AtTop = 4,
		// The SL/TP box's names for its inputs and breakeven button: each is the left part of its
		// group, so only the left end is rounded (First).
		MainCenterLeft = First,
		MainBottomLeft = First,
		FirstBottomLeft = First,
		// A tool strip's button: on its own (no group framing).
		ToolStrip = None
	}
}
