namespace Positions
{
	/// <summary>
	/// What the positions panel asks of a position before it closes it: whether its account may close it now
	/// (then it can go into the close-all confirmation with the others) and whether it is restricted (its
	/// close is refused, so the close dialog does not check the quantity against it). Both rest on the
	/// program's close check (TradeAllowance.CheckPositionClose). It also paints the position for the position
	/// screens (PaintActionsPanel).
	/// </summary>
	public static class OrderEligibility
	{
		public static bool ReadyToMultipleClose(OrderTypes.Position2 position)
		{
			return position != null && TradeHistory.TradeAllowance.CheckPositionClose(position).IsAllowed;
		}

		public static bool IsRestricted(OrderTypes.Position2 position)
		{
			return position == null || !TradeHistory.TradeAllowance.CheckPositionClose(position).IsAllowed;
		}

		/// <summary>
		/// Paints the position of a position screen's actions panel, a line a figure (its account, symbol, side,
		/// quantity and open price: caption on the left, value on the right) from the panel's top left, and
		/// returns the height the lines take with a margin of 15 above and below them.
		/// </summary>
		public static int PaintActionsPanel(System.Drawing.Graphics graphics, System.Drawing.Font font, ActionsPanelData data)
		{
			const int margin = 15;
			OrderTypes.Position2 position = data?.Position;
			if (position == null)
				return 2 * margin;
			string[,] lines =
			{
				{ "panel.positions.Account", position.Account?.ToString() },
				{ "panel.positions.Symbol", position.FormattedShortName() },
				{ "panel.positions.Operation", Charting.ActiveTradeManager.GetOrderSideName(position.GetSide()) },
				{ "panel.positions.Qunatity", position.GetPosAmount().ToString() },
				{ "panel.positions.OpenPrice", position.GetOpenPrice().ToString() }
			};
			int lineHeight = font.Height + 6;
			using (System.Drawing.SolidBrush brush = new System.Drawing.SolidBrush(AppContext2.Instance.ThemeColors.Colors.Window_ActiveHeaderTextColor))
			{
				for (int i = 0; i < lines.GetLength(0); i++)
				{
					int y = margin + i * lineHeight;
					graphics.DrawString(Charting.Localization2.Translate(lines[i, 0]), font, brush, margin, y);
					graphics.DrawString(lines[i, 1] ?? string.Empty, font, brush, 200, y);
				}
			}
			return 2 * margin + lines.GetLength(0) * lineHeight;
		}
	}
}
