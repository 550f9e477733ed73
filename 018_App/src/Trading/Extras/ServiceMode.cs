namespace Trading.Extras;

/// <summary>
/// The direction an optimization problem is solved in (its "Optimize" property). The search keeps
/// the chromosome with the lower score, so Minimize, the default, takes the score as it is and
/// Maximize makes Evaluate negate it.
/// </summary>
public enum ServiceMode
{
    Minimize = 0,
    Maximize = 1
}
