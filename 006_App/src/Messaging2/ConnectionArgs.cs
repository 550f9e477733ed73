/*
 * Carries connection settings and the details of a failed connection. Their constructors start
 * Limits, Subscriptions and Options as new, non-null objects, so readers need no null checks right
 * after construction.
 */
using System.Collections.Generic;
using LorbeVik.Connection;

namespace Messaging2
{
    internal class ConnectionOptions : __n112e61be51151b9c10de1d92.__n6f0c0e7bd60d910dab59ad1e
    {
        public VerificationInfo Limits { get; set; }

        public ConnectionOptions()
        {
            // Every new options object starts with the inherited yb set to 50000.
            yb = 50000;
            Limits = new VerificationInfo();
        }
    }

    internal class ConnectionFailedArgs : __n112e61be51151b9c10de1d92.__na1066e97e87de7ffb139654c
    {
        public bool IsReconnecting { get; set; }
        public bool IsLoggedIn { get; set; }
        public List<Aggregation.ct> Subscriptions { get; set; }
        public VerificationInfo Options { get; set; }
        public ServerConnectionMode Mode { get; set; }
        /// <summary>
        /// Stays null unless a caller sets it.
        /// </summary>
        public int? RetryCount { get; set; }

        public ConnectionFailedArgs()
        {
            Subscriptions = new List<Aggregation.ct>();
            Options = new VerificationInfo();
        }

        /// <summary>
        /// Passes the reason and error code to the base. When the code is left out, it is the
        /// enum's default value.
        /// </summary>
        public ConnectionFailedArgs(string failReason, __n112e61be51151b9c10de1d92.ConnectionErrorCode connectionErrorType = default(__n112e61be51151b9c10de1d92.ConnectionErrorCode)) : base(failReason, connectionErrorType)
        {
            Subscriptions = new List<Aggregation.ct>();
            Options = new VerificationInfo();
        }
    }
}
