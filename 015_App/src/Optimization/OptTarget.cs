using com.TalnoNor.Trading.controls.builder.cache;

namespace Optimization
{
    /// <summary>
    /// One target of the strategy optimizer: which statistic of a back-test it reads, whether it is used, and its
    /// weight among the used targets. BackTestSettings keeps the list in its "OptTargetList" setting as
    /// "show;target;position" entries (show = used, position = weight); the optimizer panel's target table
    /// edits show and position (its Use and Weight columns).
    /// </summary>
    public class OptTarget
    {
        public Target target;

        public bool show;

        public int position;

        public OptTarget()
        {
        }

        public OptTarget(Target target, bool isUsed, int weight)
        {
            this.target = target;
            this.show = isUsed;
            this.position = weight;
        }

        /// <summary>The default target: net profit, used, weight 1 (the first entry of BackTestSettings' default list).</summary>
        public static OptTarget Profit
        {
            get { return new OptTarget(Target.Profit, true, 1); }
        }
    }
}
