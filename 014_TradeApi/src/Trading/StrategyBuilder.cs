using System;
using Runtime.Script;
using TradeApi.ToolBelt;

namespace TradeApi.Trading
{
    /// <summary>
    /// Base of the TradeApi strategies (the builder's strategy type, as IndicatorBuilder is its indicator type): a
    /// script the program runs as a trading strategy on an account, in the auto trader and in the back tester. It
    /// reads the accounts, working orders and positions of the data cache it runs on and the statistics of its run,
    /// and sends, replaces and cancels orders through the strategy that runs it (its orders are the strategy's own).
    /// </summary>
    public class StrategyBuilder : BaseScript
    {
        private Statistic statistic;

        public StrategyBuilder()
        {
            SetProjectType(Runtime.Shared.ProjectType.Strategy);
            // Made before the host attaches the script: they start listening when it does (ScriptCache.Updated). A
            // constructor run again on the same script (the host's reset of its fields) keeps them.
            Orders = Orders ?? new OrdersViewer(this);
            Positions = Positions ?? new PositionsViewer(this);
        }

        /// <summary>
        /// The accounts of the data cache the strategy runs on; Current is the strategy's own.
        /// </summary>
        public AccountManager Accounts => new AccountManager(this, ScriptCache?.GetAccount());

        /// <summary>
        /// The working orders of the data cache the strategy runs on, and their events.
        /// </summary>
        public OrdersViewer Orders { get; private set; }

        /// <summary>
        /// The positions of the data cache the strategy runs on, and their events.
        /// </summary>
        public PositionsViewer Positions { get; private set; }

        /// <summary>
        /// The statistics of the strategy's run.
        /// </summary>
        public Statistic Statistic => statistic ?? (statistic = new Statistic(this));

        /// <summary>
        /// Sends the order; the result holds the new order's id, or the reason it was not sent.
        /// </summary>
        public TradeResult PlaceOrder(OrderRequest request)
        {
            var strategy = ScriptCache?.DataFeed;
            var account = request.Account?.InternalAccount ?? ScriptCache?.GetAccount();
            if (strategy == null || account == null)
                return new TradeResult { Message = "The script does not run as a strategy" };
            if (!request.CheckParameters(this))
                return new TradeResult { Message = strategy.ErrorDescription };
            var instrument = request.Instrument?.InternalInstrument ?? currentInternalInstrument ?? ScriptCache.basicInstrSpecial;
            // The order goes through the connection of the account's data cache (the tester's in a back test).
            string id = account.DataCache.ConnectionManager.PlaceStrategyOrder(strategy, instrument, (int)request.Side, request.Quantity, request.Price,
                request.StopPrice, (int)request.TIF, (int)request.Type, account.AccountId, instrument?.RouteId ?? -1,
                request.ExpirationTimeUtc.Ticks, request.Comment, request.BoundTo?.ID ?? "-1", request.StopLossPrice, request.StopLossLimitPrice,
                request.TakeProfitPrice, request.TrailingStopOffset, request.Name, null, ScriptCache.PlacedFrom, request.ProductType,
                TradingUtils.ConvertFromAPI(request.SLTPPriceType));
            return Result(id, strategy);
        }

        /// <summary>
        /// Changes the working order as the request says (what it leaves empty stays as the order has it).
        /// </summary>
        public TradeResult ReplaceOrder(ReplaceOrderRequest request)
        {
            var strategy = ScriptCache?.DataFeed;
            var order = request.Order?.InternalOrder;
            if (strategy == null || order == null)
                return new TradeResult { Message = "The script does not run as a strategy" };
            var message = global::Indicators.OrderExecutor.CreateModifyOrderMessage(order.PositionId, order.Instrument, request.Quantity ?? order.Amount,
                order.OrderType, (int?)request.TIF ?? order.TimeInForce, request.Price ?? order.Price, request.StopPrice ?? order.StopLimit,
                request.BoundTo?.ID ?? order.GetBindToId(), order.Account, order.Operation, null, request.ExpirationTime ?? order.ExpireTime,
                order.IsProtective, ScriptCache.PlacedFrom);
            var answer = order.DataCache.ConnectionManager.ReplaceOrder(message);
            return answer.Success ? new TradeResult { Id = order.PositionId } : new TradeResult { Message = answer.Message ?? "Cannot replace the order" };
        }

        /// <summary>
        /// Cancels the working order.
        /// </summary>
        public TradeResult CancelOrder(Order order)
        {
            var strategy = ScriptCache?.DataFeed;
            if (strategy == null || order == null)
                return new TradeResult { Message = "The script does not run as a strategy" };
            return order.InternalOrder.DataCache.ConnectionManager.CancelStrategyOrder(strategy, order.InternalOrder, null, ScriptCache.PlacedFrom)
                ? new TradeResult { Id = order.ID }
                : new TradeResult { Message = strategy.ErrorDescription };
        }

        private static TradeResult Result(string id, global::Indicators.CustomColumnFactory strategy)
        {
            var result = new TradeResult { Id = id };
            if (string.IsNullOrEmpty(result.Id))
                result.Message = string.IsNullOrEmpty(strategy.ErrorDescription) ? "Cannot place the order" : strategy.ErrorDescription;
            return result;
        }

        public override void Dispose()
        {
            Orders?.Dispose();
            ((IDisposable)Positions)?.Dispose();
            base.Dispose();
        }
    }
}
