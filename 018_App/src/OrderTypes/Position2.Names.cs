using com.TalnoNor.Trading.cache;
using TradeHistory;

namespace OrderTypes
{
	/// <summary>
	/// The names the position rows and the order panels read a position by.
	/// </summary>
	public partial class Position2
	{
		/// <summary>The units one lot of the instrument holds (its LotSize), as the position size calculator takes it.</summary>
		public static double GetContractSize(Trading.Orders.IInstrument instrument) => instrument.LotSize;

		/// <summary>The instrument's lot size; 1 without an instrument or a lot size.</summary>
		public static int GetLotSize(Trading.Orders.IInstrument instrument) => instrument == null || instrument.LotSize <= 0 ? 1 : instrument.LotSize;


		/// <summary>The order that opened the position (OpenOrderId) while the book still holds it; null once it is gone.</summary>
		public ProtectiveOrder GetOrder() => string.IsNullOrEmpty(OpenOrderId) ? null : DataCache?.OpenOrdersCache?.GetOrderById(OpenOrderId);

		/// <summary>The type of the order that opened the position (its open order still held); a market order (10031) once it is gone.</summary>
		public override int GetOrderType() => GetOrder()?.OrderType ?? 10031;

		/// <summary>The position is closed by an opposite position rather than by a market order (no such close here: false).</summary>
		public bool IsCloseByPosition() => false;

		/// <summary>The modify panel's names: the position's instrument as a cached instrument (its lot size and price format), and its connection's data cache.</summary>
		public global::Trading.Orders.CachedInstrument GetTrader() => Instrument as global::Trading.Orders.CachedInstrument;

		/// <summary>
		/// A leg of a net position whose net (super) position the book no longer holds; false for a position
		/// that is not a leg.
		/// </summary>
		public bool IsOrphan() => HasSuperPosition && DataCache?.OpenOrdersCache?.FindPosition(SuperPositionId) == null;
	}
}
