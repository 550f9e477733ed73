namespace OrderEntry2
{
	public partial class DrawingToolbar
	{
		/// <summary>
		/// Set when a press-and-hold opened the drawings popup, so the mouse-up that follows does
		/// not also click the button; the popup clears it when it closes.
		/// </summary>
		internal bool PopupOpenedByHold { get; set; }

		/// <summary>
		/// The drawing button held down, whose popup a long enough hold opens.
		/// </summary>
		private System.Windows.Forms.ToolStripButton pressedButton;

		/// <summary>
		/// The drawing button under the pointer, whose popup a long enough hover opens.
		/// </summary>
		private System.Windows.Forms.ToolStripButton currentButtonInHover;
	}
}
