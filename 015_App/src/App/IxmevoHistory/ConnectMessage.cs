using System.Collections;

namespace App.IxmevoHistory
{
    /// <summary>
    /// Starts a test run: the account's settings (balance, commission, leverage ... as the
    /// account's properties), the clock of the replay, what refreshes the tester's views, whether
    /// the run is an optimization pass and the tested script's cache.
    /// </summary>
    internal class ConnectMessage : EmulatorMessage
    {
        private readonly ArrayList userProperties;
        private readonly EmulationClock clock;
        private readonly RealTimeUpdater realTimeUpdater;
        private bool optimize;
        private ScriptEngine.ScriptContext scriptCache;

        public ConnectMessage(ArrayList userProperties, EmulationClock clock, RealTimeUpdater realTimeUpdater = null)
        {
            this.userProperties = userProperties;
            this.clock = clock;
            this.realTimeUpdater = realTimeUpdater;
        }

        public override MessageType GetMessageType() => MessageType.Connect;

        public ArrayList GetUserProperties() => userProperties;

        public EmulationClock GetClock() => clock;

        public RealTimeUpdater GetRealTimeUpdater() => realTimeUpdater;

        public void SetOptimize(bool optimize) => this.optimize = optimize;

        public void SetScriptCache(ScriptEngine.ScriptContext scriptCache) => this.scriptCache = scriptCache;
    }
}
