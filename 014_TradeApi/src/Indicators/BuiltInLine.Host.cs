using DataCachingManager = ScriptEngine.ScriptContext;
using DataVector = TradeHistory.IDoubleVector;
using IScriptItem = global::Indicators.IScriptItem;

namespace TradeApi.Indicators
{
	/// <summary>
	/// One line of a built-in indicator: a vector of the indicator, read once the indicator has
	/// been moved on to the script's current bar.
	/// </summary>
	public sealed partial class BuiltInLine
	{
		private DataVector vector;
		private DataCachingManager cache;
		private IScriptItem item;

		private IScriptItem indicator
		{
			get { return BuiltInIndicator.Advance(cache, item); }
			set { item = value; }
		}
	}
}
