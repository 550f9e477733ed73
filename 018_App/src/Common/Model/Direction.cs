namespace Common.Model
{
	/// <summary>
	/// Forward is 1 and Backward 2; zero, the default value, has no name.
	/// </summary>
	public enum Direction : int
	{
		Forward = 1,
		Backward
	}
}
