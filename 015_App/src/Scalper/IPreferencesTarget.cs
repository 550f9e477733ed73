namespace Scalper
{
	/// <summary>
	/// Something the preferences are applied to. Named only in the class list of ScalperControl
	/// (ScalperControl.SettingsCallBack.cs); nothing calls the control through it, so it declares no member.
	/// </summary>
	public interface IPreferencesTarget
	{
	}
}
