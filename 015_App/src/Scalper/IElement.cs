namespace Scalper
{
	/// <summary>
	/// An element of the trading screen the scalper is hosted in. Named only in the class list of
	/// ScalperControl (ScalperControl.Designer.cs); nothing calls the control through it, so it declares no
	/// member.
	/// </summary>
	public interface IElement
	{
	}
}
