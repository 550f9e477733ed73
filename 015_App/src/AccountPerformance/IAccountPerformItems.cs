namespace AccountPerformance
{
    /// <summary>
    /// The strategies' performance items of the session as a whole: at the program's close they are let go (each
    /// disposed) and the session's list emptied.
    /// </summary>
    public static class IAccountPerformItems
    {
        public static void Flush()
        {
            System.Collections.Generic.List<Performance.IAccountPerformItems> items = Screens.MainFormPerformNames.GetPerformItems(global::Charting.UserSession.Current);
            foreach (Performance.IAccountPerformItems item in items.ToArray())
            {
                item?.Dispose();
            }
            items.Clear();
        }
    }
}
