namespace App.MutualClosing;

public static partial class OffsetMode
{
	/// <summary>
	/// The kinds of risk-rule report the notices word on their own (the trades limit, the intraday loss limit and
	/// the loss limit per trade reached, a margin call), by the report's message type. The server's numbers for the
	/// first three are given by nothing in this program: they are numbered here in order; a margin call is the
	/// margin call message's code.
	/// </summary>
	public enum JnMessageType
	{
		TradesLimitHit = 1,
		MaxIntradayLossHit = 2,
		MaxPositionPerTradeHit = 3,
		margin_call = com.TalnoNor.Trading.message.Message.CODE_MARGINCALL,
	}
}
