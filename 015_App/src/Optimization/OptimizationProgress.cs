namespace Optimization
{
    /// <summary>
    /// How far a strategy optimization has got: the generation under way (from 1), the individuals of it already tested,
    /// and the individuals a generation has; the percent is that of the current generation.
    /// </summary>
    internal class OptimizationProgress : com.TalnoNor.Trading.BackTestingProgressInfo
    {
        internal OptimizationProgress(int generation, int tested, int generationSize)
            : base(generationSize > 0 ? tested * 100 / generationSize : 0)
        {
            current = tested;
            total = generationSize;
            OptimizationCurrentIteration = generation.ToString();
        }
    }
}
