using Optimization.Representation;

namespace Optimization
{
    /// <summary>
    /// What the strategy optimizer (FinanceOptimizer) does with a chromosome of the genetic search: reads the value of
    /// one gene (the value of one optimized input), gives it the score of its back-test once that has finished (the
    /// search compares chromosomes by Fitness, lower better), and keeps the finished result with it (Tag, the chromosome's own slot
    /// for what the optimization adds to it).
    /// </summary>
    internal static class ChromosomeResults
    {
        internal static double GetValue(this Chromosome chromosome, int gene)
        {
            return chromosome[gene];
        }

        /// <summary>
        /// The search keeps the chromosome of the lowest fitness (Chromosome.IsBetterThan), while the optimizer's scores
        /// are the targets' weighted sum (a broken limit scores below zero): the score is kept as the problem's Evaluate
        /// gives it in its mode, negated to maximize it (ServiceMode.Maximize), as it is to minimize it.
        /// </summary>
        internal static void GenerationFitness(this Chromosome chromosome, double fitness, Trading.Extras.ServiceMode mode)
        {
            chromosome.Fitness = mode != default(Trading.Extras.ServiceMode) ? -fitness : fitness;
        }
    }
}
