using System;
using System.Linq;
using App.Alerts;
using App.Messages2;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.message;
using OrderTypes;
using Tests.Connect006;
using TradeHistory;
using Xunit;

namespace Tests.Core018
{
    public class MarginTests : IClassFixture<StandInServer>
    {
        private readonly StandInServer server;

        public MarginTests(StandInServer server)
        {
            this.server = server;
        }

        /// <summary>
        /// A risk plan the server sends (one default row), as the connection delivers it.
        /// </summary>
        private static RiskPlanMessage Plan(long id, MarginTypes? type, MarginModes? mode)
        {
            RiskPlanMessage plan = new RiskPlanMessage { PlanId = id, PlanName = "plan " + id };
            RiskPlanData row = new RiskPlanData { RiskPlanDataKey = new OrderTypes.RouteKey(null) };
            row.Item.ProductType = ProductType.General;
            row.Item.CalculateMarginType = type;
            row.Item.MarginMode = mode;
            plan.PlanItems.Add(row);
            return plan;
        }

        /// <summary>
        /// The open profit or loss of the account's positions that counts toward its margin follows
        /// the account's risk plan: under full margin a bought position's result counts neither way;
        /// once the server moves the account to a plan that uses profit and loss, all of it counts
        /// (the gains in OnlyProfit, the losses in OnlyLoss), as the data cache's periodic
        /// recalculation (the main window's tick) writes them.
        /// </summary>
        [Fact]
        public void OpenProfitCountsTowardMarginAsTheAccountsRiskPlanSays()
        {
            DataCache2 cache = PositionTests.Connect(server.Address);
            try
            {
                PositionOrderCache positions = (PositionOrderCache)cache.OpenOrdersCache;
                Account account = cache.AccountCache.FindUserByLogin("demo").Accounts.Single();
                cache.newMessage(this, Plan(71, MarginTypes.MARGIN_FULL, MarginModes.USE_PROFIT_LOSS));
                cache.newMessage(this, Plan(72, null, MarginModes.USE_PROFIT_LOSS));
                cache.newMessage(this, new PropertyMessage { name = "RULE", propertyKind = ErrorCodeB.Account, index = int.Parse(account.AccountId), value = "VALUE_RISK_ID=71" });
                Assert.True(PositionTests.WaitFor(() => account.RiskPlan != null && account.RiskPlan.Id == 71), "the account did not take its risk plan");

                Trading.Orders.IInstrument eurUsd = cache.Instruments.GetInstrumentByTradableRoute("1001", 1);
                Assert.True(cache.ConnectionManager.PlaceOrder(PositionTests.MarketOrder(cache, eurUsd, PositionTests.Buy, account)).Success);
                Assert.True(PositionTests.WaitFor(() => positions.Positions2.Count == 1 && positions.Positions2[0].HasQuote), "the fill made no position with a quote");
                Position2 position = positions.Positions2[0];

                double profit = Recalculate(cache, position);
                Assert.Equal(0, account.OnlyProfit);
                Assert.Equal(0, account.OnlyLoss);
                Assert.Equal(profit, account.Profit, 6);

                cache.newMessage(this, new PropertyMessage { name = "RULE", propertyKind = ErrorCodeB.Account, index = int.Parse(account.AccountId), value = "VALUE_RISK_ID=72" });
                Assert.True(PositionTests.WaitFor(() => account.RiskPlan.Id == 72), "the account did not change its risk plan");
                profit = Recalculate(cache, position);
                Assert.Equal(Math.Max(profit, 0), account.OnlyProfit, 6);
                Assert.Equal(Math.Min(profit, 0), account.OnlyLoss, 6);

                Assert.True(cache.ConnectionManager.PlaceOrder(PositionTests.MarketOrder(cache, eurUsd, PositionTests.Sell, account)).Success);
                Assert.True(PositionTests.WaitFor(() => positions.Positions2.Count == 0), "the opposite fill did not close the position");
            }
            finally
            {
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// The margin text of an instrument under the price-limit margin in percent mode (the instrument details' margin
        /// row): every level is the limit band (upper plus lower limit) times the level's rate of the previous close, the
        /// warning level as the maintenance level.
        /// </summary>
        [Fact]
        public void PriceLimitMarginScalesEveryLevelByTheLimitBand()
        {
            DataCache2 cache = PositionTests.Connect(server.Address);
            try
            {
                Trading.Orders.IInstrument eurUsd = cache.Instruments.GetInstrumentByTradableRoute("1001", 1);
                eurUsd.InstrumentDayInfo.Update(new com.TalnoNor.Trading.message.InstrumentDayBarMessage { InstrumentBarType = eurUsd.HistoryType, PreviousClosePrice = 1.1, TodayClosePrice = 1.2 });
                eurUsd.Limits.LimitMeasure = Trading.PriceLimits.ResultCode.Percent;
                eurUsd.Limits.UpperLimit = 2;
                eurUsd.Limits.LowerLimit = 1;
                double price = eurUsd.LotSize * eurUsd.InstrumentDayInfo.GetPrevClosePrice(null) * 0.01;
                Assert.False(double.IsNaN(price), "the instrument has no previous close");
                string text = new MarginRequirement(1, 0.5, 0.25).FormatMargin(eurUsd, MarginTypes.MARGIN_PRICE_LIMIT, Charting.LocalizationProvider.Instance, false, 0, 0);
                Assert.Equal(string.Format("{0} {1} / {2} {1} / {3} {1}", 3 * price, eurUsd.Exp2, 3 * 0.25 * price, 3 * 0.5 * price), text);
            }
            finally
            {
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// A portfolio's maximal lot under the account's risk plan is the smallest of its legs'.
        /// </summary>
        [Fact]
        public void PortfolioTakesTheMaximalLotOfItsLegs()
        {
            DataCache2 cache = PositionTests.Connect(server.Address);
            try
            {
                Account account = cache.AccountCache.FindUserByLogin("demo").Accounts.Single();
                RiskPlanMessage plan = Plan(73, null, null);
                plan.PlanItems[0].Item.MaxLot = 5;
                cache.newMessage(this, plan);
                cache.newMessage(this, new PropertyMessage { name = "RULE", propertyKind = ErrorCodeB.Account, index = int.Parse(account.AccountId), value = "VALUE_RISK_ID=73" });
                Assert.True(PositionTests.WaitFor(() => account.RiskPlan != null && account.RiskPlan.Id == 73), "the account did not take its risk plan");

                Trading.Orders.PortfolioInstrument portfolio = Charting.UserSession.Current.Portfolios().CreateInstrument();
                portfolio.instruments.Add(cache.Instruments.GetInstrumentByTradableRoute("1001", 1));
                Assert.Equal(5, RiskPlan.GetMaxLot(account, portfolio, ProductType.General));
                Charting.UserSession.Current.Portfolios().Unregister(portfolio);
            }
            finally
            {
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// The data cache's periodic recalculation, until the position shows a result (it opens at
        /// the ask and is valued at the bid, so it does at once); the position's profit it used.
        /// </summary>
        private static double Recalculate(DataCache2 cache, Position2 position)
        {
            Assert.True(PositionTests.WaitFor(() =>
            {
                cache.Syncronizer();
                return position.GetOpenValue(true) != 0;
            }), "the position shows no result");
            return position.GetOpenValue(true);
        }
    }
}
