namespace Localization
{
	/// <summary>
	/// A component that translates its texts anew when the language changes (Localize), under the
	/// hashed name its implementers list among their bases.
	/// </summary>
	public interface ILocalizedComponent : Charting.ILocalizable
	{
	}
}
