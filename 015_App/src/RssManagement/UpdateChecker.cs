namespace RssManagement
{
    /// <summary>
    /// Stand-in for the broker's software-update service, which is not rebuilt here: it keeps the
    /// interval (1 to 100, the console's "Set update check interval") at which the terminal would
    /// ask that service for a new version. No update is ever looked for.
    /// </summary>
    public static class UpdateChecker
    {
        /// <summary>The update check interval the console shows and sets (its box starts at 1).</summary>
        public static int CheckInterval = 1;
    }
}
