using System.Windows.Forms;

namespace Positions
{
	/// <summary>
	/// The positions context menu's "details" of a position: the position's own screen (the modify / close
	/// screen, which shows the position's figures), opened beside the panel.
	/// </summary>
	public static class PositionActions
	{
		public static void ShowDetails(Control owner, IPosition position)
		{
			if (position == null)
				return;
			ActionDispatcher.Dispatch(new PositionActionArgs
			{
				Position = position,
				Owner = owner,
				CanModify = TradeHistory.TradeAllowance.CheckPositionModify(position).IsAllowed,
				CanClose = PositionsPanel.CanClosePosition(position)
			});
		}
	}
}
