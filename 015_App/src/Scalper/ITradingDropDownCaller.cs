namespace Scalper
{
	/// <summary>
	/// Something that opens the trading drop-downs (order types, durations). Named only in the class list
	/// of ScalperControl (ScalperControl.SideOrderPanel.cs); nothing calls the control through it, so it declares no
	/// member.
	/// </summary>
	public interface ITradingDropDownCaller
	{
	}
}
