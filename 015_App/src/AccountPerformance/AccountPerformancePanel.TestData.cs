namespace AccountPerformance
{
    using System.Threading;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Forms;
    using com.TalnoNor.Trading;
    using com.TalnoNor.Trading.cache;
    using com.TalnoNor.Trading.message;
    using com.TalnoNor.Trading.util;
    using AppPaths;
    using BrokerModels;
    using __nace610bb5dc23c8bbc321a66;
    using __n0a9e1d419ab53b55c7fd7cf2;
    using ApplicationContext = __nace610bb5dc23c8bbc321a66.ApplicationContext;
    using AdvancedControls;
    using PerformanceReportType = PerformanceData.PerformanceReportType;
    using OnReloadDataFinishHandler = AdvancedControls.RefreshHandler;
    using PerformanceData = App.Panels.BacktestContext;
    using TradeInfo = Trading.Orders.TradeExecution;
    using AccountInfo = OrderTypes.AccountOperationRecord;

    public partial class AccountPerformancePanel
    {
        /// <summary>
        /// Fills the panel with random test data.
        /// </summary>
        partial void GenerateTestData()
        {
            var trades = new List<ReportElement2>();
            for (int i = 0; i < 100; i++)
            {
                trades.Add(new ReportElement2
                {
                    Time = DateTime.Now.AddDays((-random.Next(4))),
                    Volume = random.Next(15),
                    Profit = random.Next(15),
                    Balance = random.Next(25),
                });
            }
            (Item as PerformanceData).asdu.AddRange(trades);

            double balance = 0;
            // The test cumulative profit starts at 10,000,000 and moves by a random step between
            // -10000 and 9999 on each row.
            double profit = 10000000;
            for (int i = 0; i < 1000; i++)
            {
                balance = random.Next(-10000, 10000);
                profit += balance;
                Item.Report.ReportHistory.Add(new StatisticItem(10000, balance, 0, profit, true, 0, DateTime.Now, AccountPerformanceRowsType.Buy, 0, string.Empty, string.Empty));
            }

            for (int i = 0; i < 1000; i++)
            {
                Item.TradeMessages.Add(CreateTestTrade());
            }

            Item.Report.NetProfit[StatisticRowType.Total] = random.Next(1, 500);
            // Open is a random fraction of total and closed is the remainder, so open plus closed
            // always equals total. For example, a total of 100 and a fraction of 0.3 give 30 and
            // 70.
            Item.Report.NetProfit[StatisticRowType.Open] = Item.Report.NetProfit[StatisticRowType.Total] * random.NextDouble();
            Item.Report.NetProfit[StatisticRowType.Closed] = Item.Report.NetProfit[StatisticRowType.Total] - Item.Report.NetProfit[StatisticRowType.Open];

            Item.Report.GrossProfit[StatisticRowType.Total] = random.Next(1, 350);

            Item.Report.Commission[StatisticRowType.Total] = random.Next(1, 15);
            Item.Report.Commission[StatisticRowType.Open] = random.Next(1, 7);
            Item.Report.Commission[StatisticRowType.Closed] = random.Next(1, 8);

            Item.Report.ProfitFactor[StatisticRowType.Total] = random.NextDouble();
            Item.Report.ProfitFactor[StatisticRowType.Open] = random.NextDouble();
            Item.Report.ProfitFactor[StatisticRowType.Closed] = random.NextDouble();

            Item.Report.ExpectedPayoff[StatisticRowType.Total] = random.NextDouble();
            Item.Report.ExpectedPayoff[StatisticRowType.Open] = random.NextDouble();
            Item.Report.ExpectedPayoff[StatisticRowType.Closed] = random.NextDouble();

            Item.Report.MaxDrawdown = random.Next(1, 5);

            Item.Report.SharpeRatio[StatisticRowType.Total] = random.NextDouble();
            Item.Report.SharpeRatio[StatisticRowType.Open] = random.NextDouble();
            Item.Report.SharpeRatio[StatisticRowType.Closed] = random.NextDouble();

            Item.Report.WinLossRatio[StatisticRowType.Total] = random.NextDouble();
            Item.Report.WinLossRatio[StatisticRowType.Open] = random.NextDouble();
            Item.Report.WinLossRatio[StatisticRowType.Closed] = random.NextDouble();

            Item.Report.LossesPnl[StatisticRowType.Total] = random.Next(100);
            Item.Report.LossesPnl[StatisticRowType.Open] = random.Next(100);
            Item.Report.LossesPnl[StatisticRowType.Closed] = random.Next(100);

            Item.Report.WinsPnl[StatisticRowType.Total] = random.Next(100);
            Item.Report.WinsPnl[StatisticRowType.Open] = random.Next(100);
            Item.Report.WinsPnl[StatisticRowType.Closed] = random.Next(100);

            Item.Report.LossesCount[StatisticRowType.Total] = random.Next(100);
            Item.Report.LossesCount[StatisticRowType.Open] = random.Next(100);
            Item.Report.LossesCount[StatisticRowType.Closed] = random.Next(100);

            Item.Report.WinsCount[StatisticRowType.Total] = random.Next(100);
            Item.Report.WinsCount[StatisticRowType.Open] = random.Next(100);
            Item.Report.WinsCount[StatisticRowType.Closed] = random.Next(100);

            Item.Report.NumberOfTrades[StatisticRowType.Total] = random.Next(100);
            Item.Report.NumberOfTrades[StatisticRowType.Open] = random.Next(100);
            Item.Report.NumberOfTrades[StatisticRowType.Closed] = random.Next(100);

            Item.Report.AverageLossProfit[StatisticRowType.Total] = random.Next(100);
            Item.Report.AverageLossProfit[StatisticRowType.Open] = random.Next(100);
            Item.Report.AverageLossProfit[StatisticRowType.Closed] = random.Next(100);

            Item.Report.AverageWinProfit[StatisticRowType.Total] = random.Next(100);
            Item.Report.AverageWinProfit[StatisticRowType.Open] = random.Next(100);
            Item.Report.AverageWinProfit[StatisticRowType.Closed] = random.Next(100);

            Item.Report.AverageProfit[StatisticRowType.Total] = random.Next(100);
            Item.Report.AverageProfit[StatisticRowType.Open] = random.Next(100);
            Item.Report.AverageProfit[StatisticRowType.Closed] = random.Next(100);

            Item.Report.ConsecLossesCount[StatisticRowType.Total] = random.Next(100);
            Item.Report.ConsecLossesCount[StatisticRowType.Open] = random.Next(100);
            Item.Report.ConsecLossesCount[StatisticRowType.Closed] = random.Next(100);

            Item.Report.ConsecWinsCount[StatisticRowType.Total] = random.Next(100);
            Item.Report.ConsecWinsCount[StatisticRowType.Open] = random.Next(100);
            Item.Report.ConsecWinsCount[StatisticRowType.Closed] = random.Next(100);

            Item.Report.ConsecLossesMoney[StatisticRowType.Total] = random.Next(100);
            Item.Report.ConsecLossesMoney[StatisticRowType.Open] = random.Next(100);
            Item.Report.ConsecLossesMoney[StatisticRowType.Closed] = random.Next(100);

            Item.Report.ConsecWinMoney[StatisticRowType.Total] = random.Next(100);
            Item.Report.ConsecWinMoney[StatisticRowType.Open] = random.Next(100);
            Item.Report.ConsecWinMoney[StatisticRowType.Closed] = random.Next(100);

            Item.Report.LargestLoss[StatisticRowType.Total] = random.Next(100);
            Item.Report.LargestLoss[StatisticRowType.Open] = random.Next(100);
            Item.Report.LargestLoss[StatisticRowType.Closed] = random.Next(100);

            Item.Report.LargestWin[StatisticRowType.Total] = random.Next(100);
            Item.Report.LargestWin[StatisticRowType.Open] = random.Next(100);
            Item.Report.LargestWin[StatisticRowType.Closed] = random.Next(100);
        }

        public TradeMessage CreateTestTrade()
        {
            var tmsg = new TradeMessage();
            tmsg.BuySell = random.Next(1, 2) % 2 == 0 ? 10001 : 10000;
            tmsg.Amount = random.Next(1, 100);
            var symbols = new string[] { "EUR/USD", "AUD/CAD", "EUR/JPY", "USD/GBP", "USD/CAD", "EUR/CAD", "USD/JPY", "USD/AUD" };
            tmsg.TradeId = symbols[random.Next(0, 7)];
            // Test trade times are spread over the last 100000 minutes before now, in UTC.
            tmsg.Time = DateTime.UtcNow.AddMinutes(-random.Next(0, 100000));
            tmsg.OpenCrossPrise = random.Next(1, 300);
            tmsg.PnL = random.NextDouble();
            tmsg.Comission = random.NextDouble();
            return tmsg;
        }
    }
}
