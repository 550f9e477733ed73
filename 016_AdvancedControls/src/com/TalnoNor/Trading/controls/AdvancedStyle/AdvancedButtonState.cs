using System.Reflection;


namespace com.TalnoNor.Trading.controls.AdvancedStyle {
	/// <summary>
	/// Checked states equal the plain states plus 4, so adding or removing 4 toggles the checked
	/// variant.
	/// </summary>
	[Obfuscation(ApplyToMembers = true, Exclude = true)]
	public enum AdvancedButtonState {
		Normal = 0,
		Hover = 1,
		Pressed = 2,
		Disabled = 3,
		Checked = 4,
		CheckedHover = 5,
		CheckedPressed = 6,
		CheckedDisabled = 7,
		// The product card's name of the held-down state.
		DOWN = Pressed
	}
}
