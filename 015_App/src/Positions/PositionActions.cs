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

		/// <summary>
		/// The option exercise request of a position. Stand-in: no message or vendor call of this build's
		/// protocol carries an exercise request, so nothing is sent; the request is written to the log.
		/// </summary>
		public static void SendExerciseRequest(IPosition position, ExerciseRequestType requestType)
		{
			if (position == null)
				return;
			com.TalnoNor.Trading.util.Utils.Log("option exercise request (" + requestType + ") for " + position + " not sent: the protocol has no exercise message");
		}
	}
}
