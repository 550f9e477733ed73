namespace App.Panels
{
    /// <summary>
    /// The session's script projects under the names the script lookup and the chart panel call them: the manager
    /// over the session's module store (GetChartStorage is the chart panel's name for the same store).
    /// </summary>
    public static class ScriptManagerNames
    {
        extension(global::Charting.UserSession session)
        {
            public ScriptManager GetScriptManager() => ScriptManager.For(session?.Manager?.ModuleStore);

            public ScriptManager GetChartStorage() => ScriptManager.For(session?.Manager?.ModuleStore);
        }
    }
}
