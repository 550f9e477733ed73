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
		All = Quote | Trade | Depth
	}
}
