using DataCachingManager = ScriptEngine.ScriptContext;
using IScriptItem = global::Indicators.IScriptItem;

namespace TradeApi.Indicators
{
	/// <summary>
	/// The program's side of a built-in indicator: the indicator runs on the bars of its series and
	/// is moved on to the script's current bar whenever it is read, so that during a
	/// recalculation it has exactly the bars the script has, and live it has the last quote.
	/// </summary>
	public sealed partial class BuiltInIndicator
	{
		private IScriptItem item;
		private DataCachingManager cache;

		internal IScriptItem indicator
		{
			get { return Advance(cache, item); }
			set { item = value; }
		}

		/// <summary>
		/// Adds the bars the script has and the built-in indicator does not yet have, one bar at a
		/// time as the chart does (NextBar, then OnQuote), then applies the last quote again.
		/// </summary>
		internal static IScriptItem Advance(DataCachingManager cache, IScriptItem item)
		{
			var source = item?.Parent;
			// The script's own indicator (the harness reads a script through this wrapper) is moved
			// on by its host, not by reading it.
			if (source == null || (cache != null && ReferenceEquals(item, cache.Indicator)))
				return item;
			int target = cache != null && cache.Indicator != null ? cache.GetCount(source) : source.Count;
			while (item.Count < target)
			{
				item.NextBar(true, true);
				item.OnQuote(source, true, true);
			}
			if (item.Count > 0 && item.Count == target)
				item.OnQuote(source, true, false);
			return item;
		}
	}
}
