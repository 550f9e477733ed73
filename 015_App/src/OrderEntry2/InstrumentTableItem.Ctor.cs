namespace OrderEntry2
{
    /// <summary>
    /// A row of the portfolio editor's instrument table: it is made for the portfolio (a synthetic
    /// basket) whose member it shows, and keeps that member's weight in the basket in step with the
    /// instrument it is bound to (SetInstrument); the editor reads the bound instrument back.
    /// </summary>
    public partial class InstrumentTableItem
    {
        private Trading.Orders.PortfolioInstrument synchronizer;

        public InstrumentTableItem(Trading.Orders.PortfolioInstrument portfolio)
            : base(Charting.AppContext.Instance.GetSettings())
        {
            synchronizer = portfolio;
            id = (counterId++).ToString();
        }

        /// <summary>The portfolio (basket) the row's instrument is a member of.</summary>
        public Trading.Orders.PortfolioInstrument Portfolio => synchronizer;
    }
}
