namespace Positions
{
	/// <summary>
	/// The orders grid's column snap, which the panel runs on every selection change: the grid is laid out and
	/// redrawn at its columns' current widths (what else the snap would adjust is told nowhere).
	/// </summary>
	public partial class OrdersPanel
	{
		private void SnapToColumns()
		{
			if (PositionStore == null)
				return;
			PositionStore.PerformLayout();
			PositionStore.Invalidate();
		}
	}
}
