using System.Collections.Generic;

namespace App.Panels
{
    /// <summary>The scripts the session runs (the trading manager's strategies), as the script lookup checks before it deletes one.</summary>
    public static class RunningScriptNames
    {
        extension(global::Charting.UserSession session)
        {
            public List<RunningScript> GetRunningScripts()
            {
                var list = new List<RunningScript>();
                var manager = session?.Manager;
                if (manager != null)
                {
                    foreach (var strategy in manager.StrategyList)
                        list.Add(new RunningScript(strategy));
                }
                return list;
            }
        }
    }
}
