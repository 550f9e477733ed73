using com.TalnoNor.Trading.util;

namespace Positions
{
	/// <summary>
	/// The positions administrator's close screen for a selected position (the panel opens one a position when
	/// the user holds FUNCTION_POSITIONSADMIN): the position's close dialog, as the panel's own close command
	/// shows it.
	/// </summary>
	public static class PositionsAdminForm
	{
		public static void Open(OrderTypes.Position2 position, PlacedFrom placedFrom)
		{
			if (position == null)
				return;
			PositionsPanel.ShowClosePositionDialog(position, placedFrom);
		}
	}
}
