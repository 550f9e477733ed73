namespace Charting
{
	/// <summary>
	/// Independent = 0 is the default; Dependent is 1.
	/// </summary>
	public enum DependencyMode
	{
		Independent = 0,
		Dependent
	}

}
