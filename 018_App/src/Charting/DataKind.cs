namespace Charting
{
	/// <summary>
	/// Historical = 0 is the default value of an unset field.
	/// </summary>
	public enum DataKind
	{
		Historical,
		RealTime,
		/// <summary>
		/// The marker a script puts last in an input parameter's Items: the parameter is not shown.
		/// </summary>
		Hidden
	}
}
