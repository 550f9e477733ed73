namespace Scalper
{
	/// <summary>
	/// Something whose properties are set from the settings dialog. Named only in the class list of
	/// ScalperControl (ScalperControl.Designer.cs); nothing calls the control through it, so it declares no
	/// member.
	/// </summary>
	public interface ISetProperty
	{
	}
}
