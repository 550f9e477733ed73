namespace App.Panels
{
    partial class InstrumentDetailsPanel2
    {
        // The provider's row the limit and warning rows follow (BuildPanelItems): the daily limits
        // row, the first row of that group, whose saved sort index places the group.
        private static string limitTypesKey => dailyLimitsKey;
    }
}
