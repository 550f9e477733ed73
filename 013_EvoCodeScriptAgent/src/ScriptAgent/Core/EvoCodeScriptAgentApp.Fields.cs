namespace ScriptAgent.Core {
    partial class EvoCodeScriptAgentApp {
        /// <summary>
        /// Handles the agent's messages one after another on its own thread.
        /// </summary>
        internal MessageProcessor ae;

        /// <summary>
        /// The agent's message endpoint: takes the hidden form's handle as its address, listens on
        /// the agent channel and sends the replies.
        /// </summary>
        internal __n779c7b43a41884833fa1d763.ChannelEndpoint v;
    }
}
