namespace Charting
{
	/// <summary>
	/// Historical = 0 is the default value of an unset field.
	/// </summary>
	public enum DataKind
	{
		Historical,
		RealTime
	}
}
