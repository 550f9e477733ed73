namespace Positions
{
	/// <summary>
	/// A toolbar button that opens a popup panel and stays drawn pressed while the popup is open.
	/// </summary>
	public class PopupToolbarButton
	{
		/// <summary>True while the popup the button opened is shown.</summary>
		public bool isPressed { get; set; }
	}
}
