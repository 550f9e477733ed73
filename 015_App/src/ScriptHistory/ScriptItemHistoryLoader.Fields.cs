using Optimization;

namespace ScriptHistory
{
    internal partial class ScriptItemHistoryLoader
    {
        /// <summary>The strategy item whose instruments' history is loaded (given to the constructor).</summary>
        private StrategyItem scriptItem;
    }
}
