using com.TalnoNor.Trading.cache;

namespace ChartTools2
{
    /// <summary>
    /// The order behind the long/short position drawing's place-order button: the drawing's side,
    /// its entry price, the quantity its calculator sizes, and its stop-loss and take-profit prices,
    /// handed to the order entry to confirm.
    /// </summary>
    public class PositionRenderer
    {
        private const int SideBuy = 10000;
        private const int SideSell = 10001;

        private readonly PositionCalculator calculator;

        public PositionRenderer(PositionCalculator calculator)
        {
            this.calculator = calculator;
        }

        /// <summary>An order needs both the account and the instrument of the chart.</summary>
        public bool CanPlaceOrder(Account account, IInstrument instrument)
        {
            return account != null && instrument != null;
        }

        /// <summary>
        /// The order parameters (Instruments2.OrderParameters): buy for a long position, sell for a
        /// short one, at the entry price, with the calculated quantity (left unset when the
        /// calculator gives none) and the stop loss and take profit at the drawing's levels.
        /// </summary>
        public object CreateOrderParameters(Account account, IInstrument instrument, bool isLong)
        {
            Instruments2.OrderParameters parameters = new Instruments2.OrderParameters();
            parameters.SetAccount(account);
            if (instrument != null)
                parameters.SetInstrument(instrument.InstrumentDescription);
            parameters.SetSide(isLong ? SideBuy : SideSell);
            double quantity = calculator.CalculateQuantity();
            if (quantity > 0 && !double.IsNaN(quantity))
                parameters.SetQuantity(quantity);
            parameters.SetPrice(calculator.GetOpenPrice());
            HistoryRequests2.OrderTriggerState slTp = new HistoryRequests2.OrderTriggerState();
            slTp.StopPrice = calculator.GetStopLossPrice();
            slTp.TrailingPrice = calculator.GetTakeProfitPrice();
            parameters.SetSlTp(slTp);
            return parameters;
        }
    }
}
