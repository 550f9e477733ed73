namespace Common.Model
{
	/// <summary>
	/// Byte values from 0 to 5, plus Generic at 16.
	/// </summary>
	public enum Unit : byte
	{
		Default = 0,
		Cdecl = 1,
		StdCall = 2,
		ThisCall = 3,
		FastCall = 4,
		VarArg = 5,
		Generic = 16
	}
}
