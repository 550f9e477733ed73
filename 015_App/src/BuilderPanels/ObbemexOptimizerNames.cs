namespace BuilderPanels
{
    /// <summary>
    /// The optimizer panel's two gates on its results: in enterprise mode (the runner's IsEnterprise) viewing a
    /// result on the back tester needs back-testing authentication and results are not imported from files.
    /// Nothing in this program authenticates back-testing, so Utils.IsBacktestingAuthenticated stays closed (false).
    /// </summary>
    internal static class ObbemexOptimizerNames
    {
        extension(com.TalnoNor.Trading.util.Utils)
        {
            public static bool IsBacktestingAuthenticated
            {
                get { return false; }
            }
        }
    }
}
