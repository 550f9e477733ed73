namespace Optimization
{
    /// <summary>The search the strategy optimizer runs (the "OptAlgoType" property, stored as an int).</summary>
    public enum OptimizationAlgorithm
    {
        Genetic = 0,
        ParticleSwarm = 1,
        BruteForce = 2
    }
}
