namespace Strategies
{
    public partial class StrategyRunner
    {
        /// <summary>
        /// The back tester's chart panel the run is shown on; null (as in the script agent, which has no window) runs
        /// the test without any chart work.
        /// </summary>
        internal BuilderPanels.BuilderBackTesterPanel ena;
    }
}
