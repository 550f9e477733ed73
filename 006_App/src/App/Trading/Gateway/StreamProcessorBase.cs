using System.Collections;
using System.Collections.Generic;

namespace App.Trading.Gateway
{
    /// <summary>
    /// The lot limits a trade stream announces to the terminal when its initial transfer ends, one
    /// setting a kind of limit, kept under its name. The stream resets them when it starts and
    /// publishes them with the defaults of the server's answer.
    /// </summary>
    internal abstract class StreamProcessorBase
    {
        protected readonly global::Connections.ConnectionEndpoint stream;

        protected readonly Dictionary<string, RiskSetting> loginStateInfo = new Dictionary<string, RiskSetting>();

        protected StreamProcessorBase(global::Connections.ConnectionEndpoint stream)
        {
            this.stream = stream;
            this.ResetState();
        }

        /// <summary>
        /// Brings every setting back to what the stream starts with.
        /// </summary>
        protected virtual void ResetState()
        {
        }

        public RiskSetting[] GetSettings()
        {
            RiskSetting[] settings = new RiskSetting[this.loginStateInfo.Count];
            this.loginStateInfo.Values.CopyTo(settings, 0);
            return settings;
        }

        /// <summary>
        /// The settings by name, as the vendor message the terminal receives.
        /// </summary>
        public Hashtable GetBlockTypeIndex()
        {
            Hashtable table = new Hashtable();
            foreach (KeyValuePair<string, RiskSetting> item in this.loginStateInfo)
            {
                table[item.Key] = item.Value;
            }
            return table;
        }

        /// <summary>
        /// The defaults every stream's answer carries: none beyond the settings themselves.
        /// </summary>
        public static Hashtable GetServerResponse()
        {
            return new Hashtable();
        }
    }
}
