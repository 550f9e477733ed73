using Algorithm = Optimization.Algorithms.IDataSeriesSource;
namespace Optimization
{
    internal partial class OptimizationRunner
    {
        /// <summary>The algorithm of the optimization started last (Algorithm; kept even when the start fails).</summary>
        private Algorithm algorithm;

        /// <summary>The handlers of EpochCompleted (the best result of each epoch).</summary>
        private OptimizationEventHandler2 OneEpoch;
    }
}
