namespace App.DataSource
{
    /// <summary>
    /// Base of a connection's instrument store (App.DataSource.InstrumentCache).
    /// </summary>
    public abstract class InstrumentCacheBase
    {
    }
}
