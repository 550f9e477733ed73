namespace PositionInfo
{
	/// <summary>
	/// The drawing logic of a strip a control hosts (the footer panel paints and hit-tests the position info
	/// through its own members). Named only in the class list of PositionInfoPanel; nothing calls the panel
	/// through it, so it declares no member.
	/// </summary>
	public interface IControlLogic
	{
	}
}
