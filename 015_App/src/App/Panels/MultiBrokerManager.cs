namespace App.Panels
{
    /// <summary>The terminal is connected to more than one broker (a data cache for each).</summary>
    public static class MultiBrokerManager
    {
        public static bool IsMultiBrokerModeOn()
        {
            var manager = global::Charting.UserSession.Current?.Manager;
            return manager != null && manager.DataCaches != null && manager.DataCaches.Count > 1;
        }
    }
}
