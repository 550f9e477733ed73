namespace App.Panels
{
    /// <summary>The session's instrument lookups under the chart panel's name: the instrument cache (its lookup by description).</summary>
    public static class LookupsClientNames
    {
        extension(global::Charting.UserSession session)
        {
            public App.DataSource.InstrumentCache GetLookupsClient() => session.GetInstrumentCache();
        }
    }
}
