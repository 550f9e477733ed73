using Charting;

/// <summary>
/// The same answers as FeatureFlags under the other name the panels use; FeatureToggles.FeatureFlags
/// is the current UserSession.
/// </summary>
public class FeatureToggles : global::FeatureFlags
{
	protected FeatureToggles()
	{
	}

	public static UserSession FeatureFlags { get { return UserSession.Current; } }
}
