namespace GeneralSettings
{
    /// <summary>
    /// Where the deal tickets (the notices of executed orders) and the margin tickets open: in a panel of
    /// the workspace or in a window of their own (program.ini property.dealTickets.*).
    /// </summary>
    public static class DealTickets
    {
        public static bool openOnWorkspace;

        public static bool openMarginOnWorkspace;
    }
}
