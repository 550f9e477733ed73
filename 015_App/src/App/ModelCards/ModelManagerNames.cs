using System;
using System.Collections.Generic;
using App.Portfolio;
using Charting;
using TradeHistory;

namespace App.ModelCards
{
    /// <summary>
    /// The models panel's names for the connection's portfolio manager (App.Portfolio.PortfolioCache:
    /// the models of the user's portfolio system), for sending its requests and for reading their answers.
    /// </summary>
    public static class ModelManagerNames
    {
        /// <summary>The session's portfolio manager (its data cache's; null without a connection).</summary>
        public static PortfolioCache GetModelManager(this UserSession session)
        {
            return session?.DCache?.DepthCache;
        }

        public static PortfolioCache GetModelManager(this DataCache2 cache)
        {
            return cache?.DepthCache;
        }

        /// <summary>
        /// A model removed: the cache raises ModelUpdated with the model a cancel message took out of
        /// the system (the only place it raises it).
        /// </summary>
        public static void SubscribeModelRemoved(this PortfolioCache manager, Action<PortfolioSnapshot> handler)
        {
            if (manager != null)
                manager.ModelUpdated += handler;
        }

        public static void UnsubscribeModelRemoved(this PortfolioCache manager, Action<PortfolioSnapshot> handler)
        {
            if (manager != null)
                manager.ModelUpdated -= handler;
        }

        /// <summary>A model added or changed: ModelSnapshot (a model message received).</summary>
        public static void SubscribeModelAddedOrUpdated(this PortfolioCache manager, Action<PortfolioSnapshot> handler)
        {
            if (manager != null)
                manager.ModelSnapshot += handler;
        }

        public static void UnsubscribeModelAddedOrUpdated(this PortfolioCache manager, Action<PortfolioSnapshot> handler)
        {
            if (manager != null)
                manager.ModelSnapshot -= handler;
        }

        /// <summary>The id of the portfolio system the user is assigned to (the current group); null while none is.</summary>
        public static int? GetPortfolioSystemId(this PortfolioCache manager)
        {
            return manager?.CurrentGroupId;
        }

        /// <summary>The models of the user's portfolio system.</summary>
        public static List<PortfolioSnapshot> GetModels(this PortfolioCache manager)
        {
            return manager?.CurrentModels ?? new List<PortfolioSnapshot>();
        }

        /// <summary>Sends a request to the server and returns once it is answered (SendToVendor).</summary>
        public static void SendToServer(this DataCache2 cache, global::Connections.TerminalMessage request)
        {
            cache?.SendToVendor(request);
        }

        /// <summary>The request was answered without an error.</summary>
        public static bool Succeeded(this Connection.IBrokerResponseCase response)
        {
            return response != null && response.IsSuccessful();
        }

        /// <summary>The error text the answer carried (empty when none).</summary>
        public static string GetErrorText(this Connection.IBrokerResponseCase response)
        {
            return (response as global::Connections.TerminalMessage)?.azpe ?? string.Empty;
        }

    }

    /// <summary>
    /// The cards list's names for the panel it sits in: the host the panel is placed in (HostPanel; null
    /// for a panel of its own) and whether that host shows the panel as its active one (the panel has the
    /// focus, or its window is the active one).
    /// </summary>
    public static class PanelHostNames
    {
        public static bool drp(this App.Panels.IPanelHost host, App.Panels.ApplicationPanelBase panel)
        {
            if (panel == null)
                return false;
            return panel.ContainsFocus || System.Windows.Forms.Form.ActiveForm == panel.FindForm();
        }
    }
}
