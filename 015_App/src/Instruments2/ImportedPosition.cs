using System;
using System.Collections.Generic;
using System.Linq;
using com.TalnoNor.Trading.cache;

namespace Instruments2
{
    /// <summary>
    /// One row of a positions import (a position entered by hand from a file): the cells the import screen
    /// (AccountImport.ImportPositionsScreen) checks one by one before it submits the row as an order, in
    /// the order of the import columns: account, symbol, route, price, open time, side, amount, power of
    /// attorney, order algorithm, on behalf of, received by, commission, spread, counterparty, exchange,
    /// cross rate, comment.
    /// </summary>
    public partial class ImportedPosition
    {
        private readonly Guid id = Guid.NewGuid();

        /// <summary>The row's own id (the import table's item id).</summary>
        public Guid Id
        {
            get { return id; }
        }

        /// <summary>The account the position is opened on; null while the login was not found.</summary>
        public Account TradingAccount { get; set; }

        /// <summary>The symbol as given in the file.</summary>
        public string InstrumentName { get; set; }

        public string RouteName { get; set; }

        public string ExchangeName { get; set; }

        public double OpenPrice { get; set; }

        /// <summary>DateTime.MinValue while no open time was given.</summary>
        public DateTime OpenTime { get; set; } = DateTime.MinValue;

        /// <summary>The side: 10000 buy, 10001 sell.</summary>
        public int PositionType { get; set; }

        /// <summary>The amount, without sign (the side gives the direction).</summary>
        public double Amount { get; set; }

        /// <summary>The power-of-attorney code of the user who acts for the account, "-1" for an unknown user.</summary>
        public string PowerOfAttorney { get; set; }

        /// <summary>The order algorithm of the manual execution; null when none was given.</summary>
        public ExecutionForManualAlgorithm? ManualAlgo { get; set; }

        /// <summary>The id of the user the order is placed on behalf of; null when none.</summary>
        public int? ManualUserId { get; set; }

        /// <summary>How the order was received (voice, e-mail, a messenger ...).</summary>
        public Trading.Orders.MessengerType? ExecutionAlgorithm { get; set; }

        /// <summary>0: the user's commission plan; 1: without commission.</summary>
        public int ManualCommissionPlanType { get; set; }

        public ManualSpread ManualSpreadPlan { get; set; }

        /// <summary>The counterparty of the route the position is booked with.</summary>
        public string CounterpartyName { get; set; }

        /// <summary>The cross rate of the open price; null when none was given.</summary>
        public double? OpenCrossRatePrice { get; set; }

        public string Comment { get; set; }

        /// <summary>
        /// The manual order's properties the row sends with its order (the advanced parameters of the manual
        /// order type, as its order entry sends them): the execution algorithm and the user the position is
        /// booked on behalf of (the pair the execution control builds), the commission plan and, when given,
        /// the open cross rate.
        /// </summary>
        public System.Collections.ArrayList ExtraParameters
        {
            get
            {
                System.Collections.ArrayList parameters = OrderTypes.OrderExecutionHelper.CreateOrderProperties(ManualAlgo, ManualUserId);
                parameters.AddRange(OrderTypes.CommissionOptions.CreateManualCommissionArgs(ManualCommissionPlanType));
                if (OpenCrossRatePrice.HasValue)
                {
                    parameters.Add(new Charting.DynProperty(OrderTypes.ManualOrderType.CrossRateKey, OpenCrossRatePrice.Value, 223, "property.Order Entry", ""));
                }
                return parameters;
            }
        }

        /// <summary>
        /// The instrument the row names: the session's instruments of that symbol, narrowed to the route and
        /// the exchange where they are given; null when none is left.
        /// </summary>
        public Trading.Orders.IInstrument GetInstrument()
        {
            if (string.IsNullOrEmpty(InstrumentName))
            {
                return null;
            }
            IEnumerable<Trading.Orders.IInstrument> instruments = AccountImport.ColumnLookup.FindInstruments(InstrumentName);
            if (!string.IsNullOrEmpty(RouteName))
            {
                instruments = instruments.Where(instrument => instrument.RouteName == RouteName);
            }
            if (!string.IsNullOrEmpty(ExchangeName))
            {
                instruments = instruments.Where(instrument => instrument.TradingExchange == ExchangeName);
            }
            return instruments.FirstOrDefault();
        }
    }
}
