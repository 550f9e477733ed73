using System.Collections.Generic;

namespace Positions
{
	/// <summary>
	/// The close of a group's positions as the positions panel sends it while close confirmation is on: each
	/// position with its whole amount, marked to go out when the program's close check allows it and the user
	/// confirms its close (the program's trade confirmation, which goes ahead by itself when confirmations are off).
	/// </summary>
	public static class QuoteUtils
	{
		public static List<TaskCloseAsset> IsReadyToClosePositions(List<OrderTypes.Position2> positions)
		{
			var tasks = new List<TaskCloseAsset>();
			if (positions == null)
				return tasks;
			foreach (OrderTypes.Position2 position in positions)
			{
				if (position == null)
					continue;
				tasks.Add(new TaskCloseAsset
				{
					Position = position,
					Amount = position.GetQuantity(),
					CommonFlag = TradeHistory.TradeAllowance.CheckPositionClose(position).IsAllowed
						&& OrderTypes.TradeActionConfirmer.Instance.ConfirmCancelPosition(position, position.GetQuantity(), Charting.ActiveTradeManager.PlacedFrom.POSITIONS_PANEL_DB_CLICK_OR_CONTEXT_MENU)
				});
			}
			return tasks;
		}
	}
}
