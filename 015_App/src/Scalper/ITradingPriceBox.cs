namespace Scalper
{
	/// <summary>
	/// Something that shows a trading price box. Named only in the class list of ScalperControl
	/// (ScalperControl.SideOrderPanel.cs); nothing calls the control through it, so it declares no member.
	/// </summary>
	public interface ITradingPriceBox
	{
	}
}
