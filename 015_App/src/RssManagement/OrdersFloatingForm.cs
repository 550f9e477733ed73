namespace RssManagement
{
	using System.Windows.Forms;

	/// <summary>
	/// The floating window of the orders' panels (a window of its own beside the main window): the main
	/// window's timer refreshes it with its own workspaces - the state on the slow tick, the lists every
	/// third tick, the graphics on every tick - and re-applies its maximized state when the screen changes.
	/// </summary>
	public class OrdersFloatingForm : Form
	{
		/// <summary>The panels the window shows.</summary>
		public TalnoNor.Workspaces.Workspace Workspace { get; set; }

		public void UpdateState()
		{
			Workspace?.RecalculateTotals();
		}

		public void UpdateLists()
		{
			Workspace?.UpdateItems();
		}

		public void UpdateGraphics()
		{
			Workspace?.UpdateGraphics();
		}
	}
}
