using System.Collections.Generic;
using App.Messaging;
using LorbeVik.Connection;
using ConnectionOptions = App.Messaging.VerificationSettings;
using SubscriptionEntry = TalnoNor.Messages.ClusterNodeGroup;

namespace App.Trading.Gateway
{
    /// <summary>
    /// What a logon answered beyond connected or not: the cluster's access tokens and servers, the
    /// verification the server asks for, and the code of a refusal.
    /// </summary>
    internal partial class LoginResponse
    {
        private bool isAuthenticated;

        private List<SubscriptionEntry> instruments;

        private ConnectionOptions account;

        private ServerConnectionMode connectionMode;

        private int? sessionId;

        private bool canAccept;

        private ConnectResultCode? resultCode;

        /// <summary>
        /// The access and refresh tokens of a cluster logon; null after a logon to a single server.
        /// </summary>
        public AccessTokens TokenInfo { get; set; }

        /// <summary>
        /// Whether the server's answer can be taken up again with a verification code.
        /// </summary>
        public bool CanAccept()
        {
            return this.canAccept;
        }

        public void CanAccept(bool value)
        {
            this.canAccept = value;
        }

        public ConnectResultCode? GetResultCode()
        {
            return this.resultCode;
        }

        public void SetResultCode(ConnectResultCode? code)
        {
            this.resultCode = code;
        }
    }
}
