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
        public static PortfolioCache __n107683b3f1dcc97a8d824810(this UserSession session)
        {
            return session?.DCache?.DepthCache;
        }

        public static PortfolioCache __n107683b3f1dcc97a8d824810(this DataCache2 cache)
        {
            return cache?.DepthCache;
        }

        /// <summary>
        /// A model removed: the cache raises ModelUpdated with the model a cancel message took out of
        /// the system (the only place it raises it).
        /// </summary>
        public static void __ned3808d3b4579f9134904df3(this PortfolioCache manager, Action<PortfolioSnapshot> handler)
        {
            if (manager != null)
                manager.ModelUpdated += handler;
        }

        public static void __nad271863b0b65b6fc888cd20(this PortfolioCache manager, Action<PortfolioSnapshot> handler)
        {
            if (manager != null)
                manager.ModelUpdated -= handler;
        }

        /// <summary>A model added or changed: ModelSnapshot (a model message received).</summary>
        public static void __n93847a626f94f2c209cb058b(this PortfolioCache manager, Action<PortfolioSnapshot> handler)
        {
            if (manager != null)
                manager.ModelSnapshot += handler;
        }

        public static void __n8f8a211f80986938d211263e(this PortfolioCache manager, Action<PortfolioSnapshot> handler)
        {
            if (manager != null)
                manager.ModelSnapshot -= handler;
        }

        /// <summary>The id of the portfolio system the user is assigned to (the current group); null while none is.</summary>
        public static int? __n90233044a0bd76b370cfea8f(this PortfolioCache manager)
        {
            return manager?.CurrentGroupId;
        }

        /// <summary>The models of the user's portfolio system.</summary>
        public static List<PortfolioSnapshot> __n12ed2cf7214a7ed04dec4923(this PortfolioCache manager)
        {
            return manager?.CurrentModels ?? new List<PortfolioSnapshot>();
        }

        /// <summary>Sends a request to the server and returns once it is answered (SendToVendor).</summary>
        public static void __n8cbe0d8a635fd93d84e78380(this DataCache2 cache, global::Connections.TerminalMessage request)
        {
            cache?.SendToVendor(request);
        }

        /// <summary>The request was answered without an error.</summary>
        public static bool __n7a594db07c72151fd93b0730(this Connection.IBrokerResponseCase response)
        {
            return response != null && response.IsSuccessful();
        }

        /// <summary>The error text the answer carried (empty when none).</summary>
        public static string __n9ee64e21eb28a151398d9e56(this Connection.IBrokerResponseCase response)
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
