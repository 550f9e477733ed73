/*
 * Sets the trading application up for the tester. Instruments are rerouted to the tester, quote
 * subscribe and unsubscribe reach the base only when not offline, and the config file is
 * builder.ini. Helpers connect a named connection from command-line arguments, push settings into
 * each active connection's data cache, and disconnect every active connection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using com.TalnoNor.Trading.util;
using App.Alerts;
using App.Messages;
using Connections;
using LorbeVik.Cache.Instruments;

namespace TradeHistory
{
    public class TesterConfigurator : TradeApplication
    {
        public static readonly string OfflineUserName = "OFFLINE-USER";

        public override String ConfigFileName => "builder.ini";

        public override InstrumentDescription TransformInstrument(InstrumentDescription insDescription)
        {
            return insDescription.ChangeRouteToTESTER();
        }

        protected override void OnSubscribeQuote(QuoteController sender, SubscriptionList subscribeVendorMessage)
        {
            if (!TradeManager.IsOfflineMode)
            {
                base.OnSubscribeQuote(sender, subscribeVendorMessage);
            }
        }

        protected override void OnUnsubscribeQuote(QuoteController sender, SubscriptionList subscribeVendorMessage)
        {
            if (!TradeManager.IsOfflineMode)
            {
                base.OnUnsubscribeQuote(sender, subscribeVendorMessage);
            }
        }
        public override void Dispose()
        {
            // skipRemoveConfirm is set before the vendors go and before the base call, so both see
            // the new value.
            TradeManager.skipRemoveConfirm = true;
            TradeManager.DisposeVendors();
            base.Dispose();
        }

        public bool TryConnectFromArgs(string[] args)
        {
            // Expects the \c switch followed by a connection name, with <SPC> standing for a
            // space; e.g. \c My<SPC>Feed selects the connection named "My Feed", and the switch is
            // matched case-insensitively.
            if (args.Length >= 2)
            {
                if (args[0].ToLower() == "\\c")
                {
                    string connectionName = args[1].Replace("<SPC>", " ");

                    for (int i = 0; i < Connections.Connections.Count; i++)
                    {
                        // Every entry is treated as a VendorConnection. The first name match is
                        // added to the active list once, connected tasks start and the search
                        // stops.
                        VendorConnection entryPoint = Connections.Connections[i] as VendorConnection;

                        if (entryPoint.Name == connectionName)
                        {
                            if (!Connections.activeConnections.Contains(entryPoint))
                                Connections.activeConnections.Add(entryPoint);

                            Connections.StartConnectedTasks();

                            return true;
                        }
                    }

                    // Reached when no entry matched; the failure is logged and false returned, as
                    // for a wrong switch or fewer than two arguments.
                    Utils.Log("Connecting by command line failed: connection "
                        + connectionName + " not found!");
                }

            }

            return false;
        }

        /// <summary>
        /// Hands connection settings (as a connection's server sends them) to the data cache of
        /// each active connection of the test application, as a message of that connection would.
        /// </summary>
        public void ApplyConnectionSettings(Hashtable settings)
        {
            if (settings == null || TradeManager == null)
                return;

            // Each active connection's cache, found by connection name, receives the same table.
            foreach (VendorConnection connection in Connections.ActiveConnections)
                TradeManager.GetDataCache(connection.Name).ApplyHashtableSettings(settings);
        }

        public void DisconnectAll()
        {
            if (Connections == null || Connections.activeConnections == null)
                return;

            // This is the live list rather than a copy, so clearing it also empties
            // Connections.activeConnections.
            List<VendorConnection> tmp = Connections.activeConnections;
            // Each connection is disconnected with a null argument before the list is emptied.
            for (int i = 0; i < tmp.Count; i++)
                tmp[i].Disconnect(null);
            tmp.Clear();
        }
    }
}
