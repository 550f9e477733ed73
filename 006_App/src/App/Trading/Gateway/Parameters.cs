/*
 * Holds the settings and login outcome for a gateway connection. ConnectionSettings extends the
 * server settings with a fixed default timeout and a verification-settings object exposed as
 * Options. LoginResponse extends a connection result with authentication state, an instrument
 * list, account settings, connection mode and an optional session id, each reached through plain
 * get/set properties.
 */
using System.Collections.Generic;
using LorbeVik;
using LorbeVik.Connection;
using ConnectionOptions = App.Messaging.VerificationSettings;
using ConnectionResult = Connections.ConnectionResult;
using SubscriptionEntry = TalnoNor.Messages.ClusterNodeGroup;

namespace App.Trading.Gateway
{
    public class ConnectionSettings : ServerSettings
    {
        /// <summary>
        /// Overrides the inherited timeout with 50000 and creates a fresh options object, so
        /// Options is non-null until a caller assigns null.
        /// </summary>
        public ConnectionSettings()
        {
            this.timeout = 50000;
            this.connectionOptions = new ConnectionOptions();
        }

        public ConnectionOptions Options
        {
            get
            {
                return this.connectionOptions;
            }
            set
            {
                this.connectionOptions = value;
            }
        }        
    }

    partial class LoginResponse : ConnectionResult
    {
        /// <summary>
        /// Both constructors create an empty instrument list and a new account object, so
        /// Instruments and Account can be used straight after construction whichever base
        /// constructor is chosen.
        /// </summary>
        public LoginResponse(bool connected)
            : base(connected)
        {
            this.instruments = new List<SubscriptionEntry>();
            this.account = new ConnectionOptions();
        }

        public LoginResponse(bool connected, string failReason)
            : base(connected, failReason)
        {
            this.instruments = new List<SubscriptionEntry>();
            this.account = new ConnectionOptions();            
        }

        /// <summary>
        /// Forwards to the inherited IsConnected, so the value given to the base constructor and
        /// later writes here share one piece of state.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                return base.IsConnected;
            }
            set
            {
                base.IsConnected = value;
            }
        }

        public bool IsAuthenticated
        {
            get
            {
                return isAuthenticated;
            }
            set
            {
                isAuthenticated = value;
            }
        }
        
        public List<SubscriptionEntry> Instruments 
        {
            get
            {
                return instruments;
            }
            set
            {
                instruments = value;
            }
        }
        public ConnectionOptions Account
        {
            get 
            {
                return account;
            }
            set
            {
                account = value;
            }

        }
        
        public ServerConnectionMode ConnectionMode
        {
            get
            {
                return connectionMode;
            }
            set
            {
                connectionMode = value;
            }
        }
        
        /// <summary>
        /// The nullable type lets a response carry no session id at all.
        /// </summary>
        public int? SessionId
        {
            get
            {
                return sessionId;
            }
            set
            {
                sessionId = value;
            }
        }
    }
}
