using ConnectionOptions = App.Messaging.VerificationSettings;

namespace App.Trading.Gateway
{
    /// <summary>
    /// What one stream connects with: the terminal's connection parameters (address, SSL, login,
    /// password and customer number, copied from them by CopyTo) and what the cluster processor
    /// adds for each node: how long to wait for the logon answer, the cluster's access token and
    /// the answer to an additional verification.
    /// </summary>
    public class ServerSettings : global::Connections.ConnectionParams
    {
        /// <summary>
        /// How long the session waits for the logon answer, in milliseconds.
        /// </summary>
        protected int timeout;

        protected ConnectionOptions connectionOptions;

        private string token;

        private string additionalVerificationPassword;

        /// <summary>
        /// How long the session may stay silent before the heartbeat pings the server, in
        /// milliseconds (the session keeps it as its time-out).
        /// </summary>
        internal int wh = 10000;

        public int Timeout
        {
            get { return this.timeout; }
            set { this.timeout = value; }
        }

        public string Token
        {
            get { return this.token; }
            set { this.token = value; }
        }

        public string AdditionalVerificationPassword
        {
            get { return this.additionalVerificationPassword; }
            set { this.additionalVerificationPassword = value; }
        }

        public string GetAddress()
        {
            return this.Url;
        }

        public void SetAddress(string address)
        {
            this.Url = address;
        }

        public bool IsUseSsl()
        {
            return this.IsSsl;
        }

        public void SetUseSsl(bool useSsl)
        {
            this.IsSsl = useSsl;
        }
    }
}
