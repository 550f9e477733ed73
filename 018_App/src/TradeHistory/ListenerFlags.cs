using System;

namespace TradeHistory
{
	/// <summary>
	/// Byte-sized flags. All equals 7.
	/// </summary>
	[Flags]
	public enum ListenerFlags : byte
	{
		Quote = 0x1, Trade = 0x2, Depth = 0x4,
		All = Quote | Trade | Depth,
		/// <summary>
		/// A margin calculation request (not a quote subscription).
		/// </summary>
		Margin = 0x8
	}
}
