namespace Screens
{
    /// <summary>
    /// The session start's load of the account filter's data (MainForm.StartSession, when the filter is on): with its
    /// criteria set, the filter works out the accounts it shows - for a filter by account or group, and for all
    /// accounts (the "copy" load, after the groups were set to all).
    /// </summary>
    internal class FilterDataLoader
    {
        public FilterDataProvider filterDataProvider;

        public void LoadFilterData()
        {
            filterDataProvider?.Refresh();
        }

        public void LoadFilterDataCopy()
        {
            filterDataProvider?.Refresh();
        }
    }
}
