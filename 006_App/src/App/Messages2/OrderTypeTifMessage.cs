using System.Collections.Generic;

namespace App.Messages2
{
    /// <summary>
    /// The route message (protocol code 105) as the decoder fills it: the terminal's route message
    /// with the route's order-modification, market-depth and day-bar switches kept in its flag
    /// bits (App.Alerts.RouteMessage / com.TalnoNor.Trading.cache.Route read them), and the
    /// cluster nodes that serve the route.
    /// </summary>
    internal class OrderTypeTifMessage : App.Alerts.RouteMessage
    {
        public string ServerIds;

        public List<TalnoNor.Messages.ClusterNodeGroup> NodeGroups;

        public bool? IsNewsRoute
        {
            get { return HasFlag(com.TalnoNor.Trading.cache.Route.FlagInfoOnly); }
            set { SetFlag(com.TalnoNor.Trading.cache.Route.FlagInfoOnly, value == true); }
        }

        public int ClientShowMode;

        public bool UpdateDayBar
        {
            get { return HasFlag(com.TalnoNor.Trading.cache.Route.FlagDayBarUpdates); }
            set { SetFlag(com.TalnoNor.Trading.cache.Route.FlagDayBarUpdates, value); }
        }

        /// <summary>
        /// Any trade mode but 0 lets the route trade.
        /// </summary>
        public int? TradeMode
        {
            get { return IsAllowed.HasValue ? (IsAllowed.Value ? 1 : 0) : (int?)null; }
            set { IsAllowed = value.HasValue ? value.Value != 0 : (bool?)null; }
        }

        public Dictionary<int, List<int>> TifsForOrderTypes
        {
            get { return RouteLinks; }
            set { RouteLinks = value; }
        }

        public int QuoteRouteId
        {
            get { return RouteOrder ?? RouteId; }
            set { RouteOrder = value; }
        }

        public void SetActiveFlag(int? value) { RouteState = value; }

        public void SetName(string value) { RouteName = value; }

        public string GetName() { return RouteName; }

        public void SetHolidays(string value) { RouteCode = value; }

        public List<string> GetTexts() { return RouteTags; }

        // A modification the server forbids (false) sets the route's "no modify" bit.
        public void SetTypeModification(bool? value) { SetFlag(com.TalnoNor.Trading.cache.Route.FlagTypeModify, value == false); }

        public void SetAmountModification(bool? value) { SetFlag(com.TalnoNor.Trading.cache.Route.FlagAmountModify, value == false); }

        public void SetTifModification(bool? value) { SetFlag(com.TalnoNor.Trading.cache.Route.FlagTifModify, value == false); }

        public void SetPriceModification(bool? value) { SetFlag(com.TalnoNor.Trading.cache.Route.FlagPriceModify, value == false); }

        public bool? OperationTypeModification;

        public void SetOperationTypeModification(bool? value) { OperationTypeModification = value; }

        public bool? ExpirationDateModification;

        public void SetExpirationDateModification(bool? value) { ExpirationDateModification = value; }

        public void SetSortedMd(bool? value)
        {
            SetFlag(com.TalnoNor.Trading.cache.Route.FlagSortedMarketDepth, value == true);
            SetFlag(com.TalnoNor.Trading.cache.Route.FlagUnsortedMarketDepth, value == false);
        }

        private bool HasFlag(int flag)
        {
            return ((RouteFlags ?? 0) & flag) != 0;
        }

        private void SetFlag(int flag, bool on)
        {
            int flags = RouteFlags ?? 0;
            RouteFlags = on ? flags | flag : flags & ~flag;
        }
    }
}
