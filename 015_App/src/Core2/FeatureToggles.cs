namespace Core2
{
	/// <summary>
	/// global::FeatureToggles under the name these files use.
	/// </summary>
	public class FeatureToggles : global::FeatureToggles
	{
		protected FeatureToggles()
		{
		}
	}
}
