namespace Charting
{
	/// <summary>
	/// How a boolean property governs its dependent properties: Independent = 0 (the default) makes
	/// them enabled or disabled with it; Dependent = 1 (Visibility, Hide_If_False) shows or hides
	/// them instead (hidden while the property is false).
	/// </summary>
	public enum DependencyMode
	{
		Independent = 0,
		Dependent,
		Visibility = Dependent,
		Hide_If_False = Dependent
	}

}
