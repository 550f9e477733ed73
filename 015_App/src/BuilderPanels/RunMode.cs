namespace BuilderPanels
{
    /// <summary>
    /// The kind of a walk-forward step's result (the wfResultType column): the test of a step's
    /// parameters on the data after its window, or the optimization on the window itself.
    /// </summary>
    public enum RunMode
    {
        cycle_test = 0,
        cycle_opt = 1
    }
}
