using com.TalnoNor.Trading.cache;

namespace Accounts
{
	/// <summary>
	/// The key of a position balance row: the positions of one instrument (its tradable id), one route unless
	/// the panel aggregates by symbol (then all routes share a row and RouteId is -1), and one product type
	/// (PositionKeyField, the row's product type column). Its text is the id of the row in the table, so equal
	/// keys give equal texts and different keys different ones.
	/// </summary>
	public class BalanceKey
	{
		public BalanceKey(OrderTypes.Position2 position, bool aggregateBySymbol)
		{
			TradableId = position.TradableId ?? string.Empty;
			RouteId = aggregateBySymbol ? -1 : position.RouteId;
			PositionKeyField = position.ProductCategory;
		}

		public string TradableId { get; }

		public int RouteId { get; }

		public ProductType PositionKeyField { get; }

		public override bool Equals(object obj)
		{
			BalanceKey other = obj as BalanceKey;
			return other != null && other.TradableId == TradableId && other.RouteId == RouteId && other.PositionKeyField == PositionKeyField;
		}

		public override int GetHashCode()
		{
			return TradableId.GetHashCode() ^ (RouteId * 397) ^ ((int)PositionKeyField << 16);
		}

		public override string ToString()
		{
			return TradableId + "_" + RouteId + "_" + (int)PositionKeyField;
		}
	}
}
