using System.Collections.Generic;
using LorbeVik.Cache.Instruments;
using TradeHistory;

namespace App.DataSource
{
    /// <summary>
    /// The user's portfolio instruments as the trade manager sums them up (PortfolioSummary): an
    /// index is a portfolio instrument of the local store, traded as a basket of its legs; after the
    /// connections have loaded, the portfolio instruments are rebuilt from their legs.
    /// </summary>
    public class InstrumentPreferences
    {
        private readonly InstrumentLookupAggregator instruments;

        public InstrumentPreferences(InstrumentLookupAggregator instruments)
        {
            this.instruments = instruments;
        }

        public bool IsPortfolioInstrument(InstrumentDescription description)
        {
            return description != null && description.InstrumentType == InstrumentTypeEnum.PORTFOLIO
                && instruments.LocalInstruments != null && instruments.LocalInstruments.Contains(description);
        }

        /// <summary>
        /// The portfolio instrument (its legs in Instruments), or null.
        /// </summary>
        public global::Trading.Orders.PortfolioInstrument GetIndex(InstrumentDescription description)
        {
            return description == null ? null : instruments.LocalInstruments?.FindByDescription(description);
        }

        public void Recalculate()
        {
            List<global::Trading.Orders.PortfolioInstrument> list = instruments.LocalInstruments?.Instruments;
            if (list == null)
                return;
            foreach (global::Trading.Orders.PortfolioInstrument instrument in list)
            {
                instrument.Rebuild();
            }
        }

        /// <summary>
        /// The loading of the instrument's details (with its additional info) for a quote
        /// subscription; null for portfolio instruments, which are built locally.
        /// </summary>
        public InstrumentInfoRequest GetInstrumentAdditionalInfo(InstrumentDescription description)
        {
            if (description == null || description.InstrumentType == InstrumentTypeEnum.PORTFOLIO)
                return null;
            return new InstrumentInfoRequest(instruments, description);
        }

        public class InstrumentInfoRequest
        {
            private readonly InstrumentLookupAggregator instruments;
            private readonly InstrumentDescription description;

            internal InstrumentInfoRequest(InstrumentLookupAggregator instruments, InstrumentDescription description)
            {
                this.instruments = instruments;
                this.description = description;
            }

            /// <summary>
            /// Asks the server for the instrument when no cache holds it yet.
            /// </summary>
            public void LoadIfNeed()
            {
                if (instruments.GetInstrument(description) == null)
                {
                    instruments.GetInstrumentAsync(description);
                }
            }
        }
    }
}
