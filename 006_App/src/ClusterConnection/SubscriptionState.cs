/*
 * Holds one subscription's owner tokens, topic node groups, tags and optional symbol, with an
 * active flag that the symbol can override.
 */
using System.Collections.Generic;
using Common;
using App.Messaging;
using TalnoNor.Messages;
using Messages3;
using ReferenceModels;
using Messages2;
using SelviFen.Messages;
using InstrumentModels;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.connection;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.message.controller;
using LorbeVik.Connection;
using LorbeVik.Connection.Protocols;

namespace ClusterConnection
{
    internal class SubscriptionState
    {
        public AccessTokens Owner;

        public List<ClusterNodeGroup> Topics;

        public string Symbol;

        private bool isActive;

        public List<string> Tags;

        public bool HasSymbol;

        public bool IsActive
        {
            get
            {
                // A symbol accepted by SymbolFilter.IsAny makes the state active whatever the
                // stored flag says, so setting IsActive to false then has no effect; without
                // HasSymbol the symbol is ignored.
                if (HasSymbol && SymbolFilter.IsAny(Symbol))
                    return true;

                return isActive;
            }
            set
            {
                this.isActive = value;
            }
        }
    }
}
