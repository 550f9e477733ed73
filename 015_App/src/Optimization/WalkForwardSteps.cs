using System;

namespace Optimization
{
    /// <summary>
    /// The walk-forward side of the script runner: each step of a walk-forward run is announced when
    /// its result is added, and again when the result is updated (its out-of-sample pass finished).
    /// </summary>
    internal class WalkForwardSteps
    {
        internal event Action<Indicators.IScriptRuntime> StepAdded;
        internal event Action<Indicators.IScriptRuntime> StepUpdated;
    }
}
