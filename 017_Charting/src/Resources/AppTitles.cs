namespace Resources
{
    /// <summary>
    /// Names of the program's kinds of things: Primary and Secondary are the two kinds of a
    /// panel's saved default settings (the panel's own and its second table's), the last part of
    /// the file name "default.&lt;panel&gt;.&lt;kind&gt;".
    /// </summary>
    public static class AppTitles
    {
        public const string Primary = "primary";

        public const string Secondary = "secondary";

        /// <summary>
        /// The printed pages' texts: the branding's company description (footer) and company name
        /// (header); empty when the branding has no such rule.
        /// </summary>
        public static string GetFooterText() { return TradeHistory.BrandingManager.FindRuleText("BRANDING_COMPANY_DESC"); }
        public static string GetHeaderText() { return TradeHistory.BrandingManager.FindRuleText("BRANDING_COMPANY_NAME"); }

        /// <summary>The day of the month of the date (a printed date is day, month name, year).</summary>
        public static int FormatDate(int year, int month, int day) { return new System.DateTime(year, month, day).Day; }

        /// <summary>
        /// The times in force (ActiveTradeManager's tables): the codes in the order the order
        /// entries list them, their names at the same positions, and the name of one code.
        /// </summary>
        /// <summary>
        /// The default time in force for the user's TIF settings and its expiry kind: the first TIF the order entries list
        /// (the callers set the value again on every branch right after), expiry kind 0.
        /// </summary>
        public static System.Tuple<int, int> GetDefaultTifs(object tifSettings)
        {
            int[] tifs = global::Charting.ActiveTradeManager.TifCodes;
            return System.Tuple.Create(tifs != null && tifs.Length > 0 ? tifs[0] : 0, 0);
        }

        /// <summary>Objects dropped on a panel (the depth panel passes what was dropped on it to its drop listeners).</summary>
        public delegate void DropHandler(object[] objects);

        /// <summary>The order types that rest at a price (limit, stop, stop-limit, trailing stop): the ladder draws tools for them.</summary>
        public static readonly System.Collections.Generic.HashSet<int> ActiveOrderStatuses = new System.Collections.Generic.HashSet<int> { 10030, 10073, 10033, 10034 };


        /// <summary>
        /// The localization key's last part for a side (10000 buy, 10001 sell): "Buy" or "Sell",
        /// after "general.trading." or "general.trading.position.".
        /// </summary>
        public static string GetSideKey(int side) { return side == 10001 ? "Sell" : "Buy"; }

        /// <summary>
        /// The XML namespace the back-test result files are written under: a fixed name of the
        /// program's own (readers find the header element by its name).
        /// </summary>
        public static string GetReportNamespace() { return "urn:backtest-report"; }

        /// <summary>
        /// The kinds of client program a user logs in with (the int code of User.ClientType).
        /// </summary>
        public enum ClientKind
        {
            Html,
            Java,
            Api,
            SoapRest,
            Csv,
            InstrumentManager,
            Ext,
            Web,
            DotNet,
            Mac,
            EvoCode,
            Ios,
            Mobile,
            TvWeb,
            ServerAlerts,
            ClientApi
        }
    }
}
