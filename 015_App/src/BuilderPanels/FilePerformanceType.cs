namespace BuilderPanels
{
    /// <summary>
    /// What a stored back-test result file holds: an optimization (grid search) pass, a walk-forward step, or a
    /// Pro back-test. Saved as an int in the result's "FilePerfomanceType" attribute.
    /// </summary>
    public enum FilePerformanceType
    {
        Optimization = 0,
        WalkForward = 1,
        Pro = 2,
        GridSearch = Optimization
    }
}
