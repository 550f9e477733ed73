namespace Scalper
{
	/// <summary>
	/// Something drawn with the theme's skin. Named only in the class list of ScalperControl
	/// (ScalperControl.MouseMoveAndHitTest.cs); nothing calls the control through it, so it declares no member.
	/// </summary>
	public interface ISkinnable
	{
	}
}
