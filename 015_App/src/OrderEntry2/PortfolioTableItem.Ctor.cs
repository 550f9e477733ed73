using System.Collections.Generic;

namespace OrderEntry2
{
    /// <summary>
    /// A row of the portfolio editor's portfolio table: one portfolio (a synthetic instrument built
    /// from the instruments it holds), its prices and the listeners of its row.
    /// </summary>
    public partial class PortfolioTableItem
    {
        private Trading.Orders.PortfolioInstrument section;
        private readonly List<IItemListener> listeners = new List<IItemListener>();

        public PortfolioTableItem(Trading.Orders.PortfolioInstrument portfolio)
            : base(Charting.AppContext.Instance.GetSettings())
        {
            section = portfolio;
            id = (counterId++).ToString();
        }

        public Trading.Orders.PortfolioInstrument Portfolio => section;
    }
}
