using System.Collections.Generic;
using Trading.Orders;
using TradeHistory;

namespace OrderEntry2
{
    /// <summary>
    /// The margin figures the option trader's info panel shows for the papers under analysis: the
    /// papers' margin requirements summed over the portfolio as held (the papers that are open
    /// positions) and over the whole analysis (those plus the papers marked for analysis). Each
    /// paper's requirement is the one the connection's margin request gives for it as an order on
    /// its account (the instrument's real contract, its amount, side, effective price, order type
    /// and product type). Aggregate gives null when there is nothing to sum or no account or
    /// connection to ask, and the panel then shows no analysed figures.
    /// </summary>
    public sealed class OptionPaperAggregator
    {
        private readonly PaperMargins portfolio;
        private readonly PaperMargins total;

        private OptionPaperAggregator(PaperMargins portfolio, PaperMargins total)
        {
            this.portfolio = portfolio;
            this.total = total;
        }

        /// <summary>The summed requirements of the papers that are open positions.</summary>
        public PaperMargins GetPortfolioMargins() => portfolio;

        /// <summary>The summed requirements of the open positions and the papers marked for analysis.</summary>
        public PaperMargins GetTotalMargins() => total;

        /// <summary>
        /// Sums the papers' requirements. The mode is the caller's aggregation mode (1, paper by
        /// paper, the only one asked for): every paper is summed on its own.
        /// </summary>
        public static OptionPaperAggregator Aggregate(IList<PaperOrder> papers, byte mode)
        {
            if (papers == null || papers.Count == 0)
            {
                return null;
            }
            double portfolioInitial = 0, portfolioMaintenance = 0, totalInitial = 0, totalMaintenance = 0;
            bool any = false;
            foreach (PaperOrder paper in papers)
            {
                bool held = paper?.Position != null;
                if (paper == null || (!held && !paper.Analyze))
                {
                    continue;
                }
                MarginRequirement? requirement = GetRequirement(paper);
                if (requirement == null)
                {
                    continue;
                }
                any = true;
                totalInitial += requirement.Value.Initial;
                totalMaintenance += requirement.Value.Maintenance;
                if (held)
                {
                    portfolioInitial += requirement.Value.Initial;
                    portfolioMaintenance += requirement.Value.Maintenance;
                }
            }
            if (!any)
            {
                return null;
            }
            return new OptionPaperAggregator(new PaperMargins(portfolioInitial, portfolioMaintenance), new PaperMargins(totalInitial, totalMaintenance));
        }

        private static MarginRequirement? GetRequirement(PaperOrder paper)
        {
            var account = paper.Account;
            var instrument = paper.RealInstrument ?? paper.Instrument;
            DataCache2 cache = instrument?.DataCache ?? account?.DataCache;
            if (account == null || instrument == null || cache == null)
            {
                return null;
            }
            PriceRange range = cache.GetTotalMargin(account, instrument, paper.Amount, paper.BuySell, paper.EffectivePrice, paper.OrderType, null, paper.ProductType);
            if (range == null)
            {
                return null;
            }
            return range.SelectQuote(paper.BuySell);
        }
    }

    /// <summary>An initial and a maintenance margin requirement.</summary>
    public sealed class PaperMargins
    {
        public PaperMargins(double initialMargin, double maintenanceMargin)
        {
            InitialMargin = initialMargin;
            MaintenanceMargin = maintenanceMargin;
        }

        public double InitialMargin { get; }

        public double MaintenanceMargin { get; }
    }
}
