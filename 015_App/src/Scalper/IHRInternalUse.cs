namespace Scalper
{
	/// <summary>
	/// A host of the scalper's ladder renderer, its internal side. Named only in the class list of
	/// ScalperControl (ScalperControl.LadderCells.cs); nothing calls the control through it, so it declares no
	/// member.
	/// </summary>
	public interface IHRInternalUse
	{
	}
}
