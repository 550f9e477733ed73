namespace ScriptAgent.Core {
    partial class MessageProcessor {
        /// <summary>
        /// The agent whose messages this processor handles.
        /// </summary>
        private EvoCodeScriptAgentApp at;
    }
}
