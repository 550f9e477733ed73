/*
 * Prepares the shared TradeApplication for tests. One method makes sure the application is
 * initialized and registers a single named VendorConnection. The other feeds a stub route and a
 * stub instrument message into the TradeManager and reads back the instrument it resolves. Both
 * dereference TradeApplication.Instance without a null check, so something must have made Instance
 * available before BuildTestInstrument runs.
 */
using App.Alerts;
using com.TalnoNor.Trading.message;
using Connections;
using OrderTypes;
using System.Collections.Generic;
using TradeHistory;

namespace Core.Json
{
    internal static class ConnectionTestHelper
    {
        public static void RunConnectionTest()
        {
            // Initializes only when needed: it builds a fresh instance when none exists, or
            // initializes the existing one when its Session is still null. The calls below assume
            // Instance is set afterwards.
            if (TradeApplication.Instance == null)
            {
                new TradeApplication().Initialize();
            }
            else if (TradeApplication.Instance.Session == null)
            {
                TradeApplication.Instance.Initialize();
            }

            TradeApplication.Instance.TradeManager.vpb();
            TradeApplication.Instance.Connections.afla();

            List<VendorConnection> connections = new List<VendorConnection>();
            connections.Add(new VendorConnection());
            connections[0].Name = "Test connection";

            TradeApplication.Instance.Connections.afkx(connections[0]);
            TradeApplication.Instance.TradeManager.vot(connections);
        }

        public static IInstrument BuildTestInstrument()
        {
            var instrumentd1 = new InstrumentMessage()
            {
                Id = "1",
                TradableId = "1",
                RoutesSupported = new List<int>() { 1 },
                TradableRoutes = new List<int>() { 1},
                InstrType = LorbeVik.Cache.Instruments.InstrumentTypeEnum.FOREX,
                Name = "Fake Instrument",
            };

            var routeInf = new RouteMessage()
            {
                RouteId = 1,
                RouteName = "FakeRoute",
                aicu = 3,
                IsActive = true,
                IsReadOnly = true,
                IsHidden = true,
                IsLocked = true,
                IsDefault = true,
                IsVisible = true
            };

            // The lookup below uses the same TradableId "1" and RouteId 1 as these two stub
            // messages.
            TradeApplication.Instance.TradeManager.vpp(null, routeInf);
            TradeApplication.Instance.TradeManager.vpp(null, instrumentd1);

            return TradeApplication.Instance.TradeManager.axmr.__n6f43aa4e9e98a042f5aa9a11(instrumentd1.TradableId, routeInf.RouteId);
        }
    }
}
