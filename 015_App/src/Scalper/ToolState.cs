namespace Scalper
{
	/// <summary>
	/// The state of a mouse-trading tool of the ladder: Normal (drawn plain), Hover (under the mouse: highlighted,
	/// linked twins too) or Active (pressed or dragged). The visual-trading overlay names the first two Idle and
	/// MouseOver. The renderer marks the tool under the mouse Active_ButtonEnable or Active_ButtonDisable, as trading
	/// is enabled or not (its button then places an order or does nothing).
	/// </summary>
	public enum ToolState
	{
		Normal,
		Hover,
		Active,
		Active_ButtonEnable,
		Active_ButtonDisable,
		Idle = Normal,
		MouseOver = Hover,
		// The SL / TP cells call the tool's active (clicked) state Selected.
		Selected = Active
	}
}
