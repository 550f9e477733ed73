namespace __n0908984526987eec96e00687
{
    /// <summary>
    /// The owner a back test's statistic report is made for (BacktestContext creates one and
    /// hands it to the report; nothing is read from it).
    /// </summary>
    public class IAccountPerformItems
    {
    }
}
