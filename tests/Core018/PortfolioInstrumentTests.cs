using System.Threading.Tasks;
using App.DataSource;
using Charting;
using SymbolOptions;
using Tests.Connect006;
using TradeHistory;
using Xunit;
using PortfolioInstrument = Trading.Orders.PortfolioInstrument;

namespace Tests.Core018
{
    public class PortfolioInstrumentTests : IClassFixture<StandInServer>
    {
        private readonly StandInServer server;

        public PortfolioInstrumentTests(StandInServer server)
        {
            this.server = server;
        }

        /// <summary>
        /// A portfolio (synthetic) instrument made in the user's portfolio list (as the portfolio panel makes,
        /// renames and removes one) is offered by the instrument lookup beside the server's instruments and
        /// found under its new name once renamed; a second one can't take that name; once removed it is found
        /// no more.
        /// </summary>
        [Fact]
        public async Task PortfolioIsCreatedRenamedFoundAndRemoved()
        {
            PositionTests.Connect(server.Address);
            try
            {
                InstrumentLookupAggregator lookup = TradeApplication.Instance.TradeManager.Instruments;
                IInstrumentRegistry portfolios = UserSession.Current.Portfolios();
                PortfolioInstrument portfolio = portfolios.CreateInstrument();
                PortfolioInstrument other = portfolios.CreateInstrument();
                Assert.Contains(portfolio, lookup.GetInstrumentsByType(SymbolOptions2.All | SymbolOptions2.Portfolio));

                Assert.Equal(string.Empty, await portfolios.RenameInstrument(portfolio, "MYPAIR"));
                Assert.Equal("MYPAIR", portfolio.DisplayName);
                Assert.Same(portfolio, await lookup.GetInstrumentAsync(portfolio.InstrumentDescription));
                Assert.NotEqual(string.Empty, await portfolios.RenameInstrument(other, "MYPAIR"));

                portfolios.Unregister(portfolio);
                portfolios.Unregister(other);
                Assert.Null(await lookup.GetInstrumentAsync(portfolio.InstrumentDescription));
                Assert.DoesNotContain(portfolio, lookup.GetInstrumentsByType(SymbolOptions2.All | SymbolOptions2.Portfolio));
            }
            finally
            {
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }
    }
}
