namespace App.AutoTrading
{
    /// <summary>What of a strategy changed (with ModelAction.Update): its running state, its statistics, its instrument or its time frame.</summary>
    public enum ModelChangeType
    {
        State,
        Statistics,
        Instrument,
        TimeFrame
    }
}
