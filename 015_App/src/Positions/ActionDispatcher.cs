using System.Windows.Forms;
using Resources;

namespace Positions
{
	/// <summary>
	/// Opens the modify screen of a position for the panels (Screens.ModifyOrderScreen, which shows a
	/// position in its position panel): one screen a position - a second request brings the open one to the
	/// front - and none while disconnected, as the order's modify screen does. A close opens the close
	/// dialog of the position (Screens.ClosePositionsForm); a quick SL/TP goes through the order's modify
	/// screen path (ModifyOrderScreen.OpenModifyScreen), which sends its preset without showing the screen.
	/// </summary>
	public static class ActionDispatcher
	{
		public static void Dispatch(PositionActionArgs args)
		{
			if (args == null || args.Position == null)
				return;
			// A close asks its confirmation in the close dialog of the position.
			if (args.CloseMode)
			{
				Screens.ClosePositionsForm.ShowCloseAllPositions(false, new System.Collections.Generic.List<OrderTypes.PositionBase> { args.Position }, null, null);
				return;
			}
			// A quick SL/TP sends its preset as the orders' one does: the screen applies it unseen.
			if (args.SltpSelection != null && args.SltpSelection.IsQuickSlTp())
			{
				Screens.ModifyOrderScreen.OpenModifyScreen(args.Position, args.Offset, args.SltpSelection.IsSlSelected(), args.SltpSelection.IsTpSelected(), args.ByGroup, true, args.FocusControl, args.PlacedFrom);
				return;
			}
			string id = args.Position.GetOrderID();
			if (Screens.ModifyOrderScreen.ActivateExisting(id))
				return;
			if (!Charting.AppContext.Instance.GetConnection().IsConnected)
			{
				AdvancedMessageBox.ShowErrorDialog(Charting.Localization2.Translate("general.messageBox.Function is not allowed in disconnected mode!"), null);
				return;
			}
			var screen = new Screens.ModifyOrderScreen(args.Position, args.ByGroup);
			IWin32Window owner = args.Owner != null ? args.Owner.FindForm() : null;
			if (args.ShowDialog)
				screen.ShowDialog(owner);
			else if (owner != null)
				screen.Show(owner);
			else
				screen.Show();
		}
	}
}
