namespace Charting
{
	/// <summary>
	/// The performance charts' names of the rights notification: the user's functions (rights)
	/// changed, i.e. OnIsAllowedChanged.
	/// </summary>
	public partial class UserSession
	{
		public void AddFunctionsChangedHandler(AdvancedControls.RefreshHandler handler)
		{
			this.OnIsAllowedChanged += handler;
		}

		public void RemoveFunctionsChangedHandler(AdvancedControls.RefreshHandler handler)
		{
			this.OnIsAllowedChanged -= handler;
		}

		// The account details panel's names of the same notification (the values the user may see follow the rights).
		public void AddFeaturesChangedHandler(AdvancedControls.RefreshHandler handler)
		{
			this.OnIsAllowedChanged += handler;
		}

		public void RemoveFeaturesChangedHandler(AdvancedControls.RefreshHandler handler)
		{
			this.OnIsAllowedChanged -= handler;
		}
	}
}
