using Algorithm = Algorithms.Algorithm;
namespace Optimization
{
    internal partial class OptimizationRunner
    {
        /// <summary>The algorithm of the optimization started last (Algorithm; kept even when the start fails).</summary>
        private Algorithm algorithm;
    }
}
