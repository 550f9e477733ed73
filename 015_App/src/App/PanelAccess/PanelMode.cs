namespace App.PanelAccess
{
	/// <summary>
	/// Whether the user may open a panel type (PanelDescriptor.ResolvePanelAccess).
	/// </summary>
	public enum PanelMode
	{
		Allowed,
		Denied
	}
}
