// Stand-in for the broker's trading server: one account of a user, its working orders and open
// positions. Market orders fill at once at the current quote (buy at the ask, sell at the bid); limit
// and stop orders fill when the walk crosses their price; stop-limit orders become limit orders when
// the stop is crossed. A working order keeps the stop loss and take profit it was sent with, and the order
// it is bound to: of two orders linked one-cancels-other, a fill or a cancel of one cancels the other; an OCO order
// is placed as two such orders, a limit at its price and a stop at its stop price. The stop loss and take
// profit of an opening order are placed as its position's stop and limit orders when it fills.
// Positions are netted first in, first out against the opposite side. A transfer moves money from its
// balance to another account of the user. The day's fills are sent again as trades at each logon, and each
// order event is kept for the order book report.
using System;
using System.Collections.Generic;
using FieldModel;
using TalnoNor.Messages;

namespace TradeServer
{
    internal class TradingAccount
    {
        // Codes the terminal uses for order types, sides and order states (OpenOrderDecoder).
        public const int Market = 10031;
        public const int Limit = 10030;
        public const int Stop = 10073;
        public const int StopLimit = 10033;
        public const int Oco = 10076;
        public const int Buy = 10000;
        public const int StatusNew = 10;
        public const int StatusReplaced = 11;
        public const int StatusFilled = 31;
        public const int StatusCancelled = 40;
        public const int StatusRejected = 41;
        // Execution types as the terminal reads them (LorbeVik.Cache.Orders.OrderExecutionType): its order reports
        // (the event log) and order history take 1 to 4 for pending states, which leave no report.
        public const byte ExecutionNew = 10;
        public const byte ExecutionReplaced = 20;
        public const byte ExecutionFilled = 31;
        public const byte ExecutionCancelled = 40;
        public const byte ExecutionRefused = 41;
        // The order book report (its id as announced): each order event with the names the terminal's report reader
        // takes for the event (OrderStatusMapper.ParseExecutionType) and the validity (ActiveTradeManager.TifNames).
        public const int OrderBookReportId = 151;
        private static readonly Dictionary<byte, string> EventNames = new Dictionary<byte, string>
        {
            { ExecutionNew, "Created" }, { ExecutionReplaced, "Modified" }, { ExecutionFilled, "Filled" }, { ExecutionCancelled, "Cancelled" }, { ExecutionRefused, "Rejected" }
        };
        private static readonly Dictionary<int, string> TifNames = new Dictionary<int, string>
        {
            { 10011, "Day" }, { 10008, "GTC" }, { 10010, "IOC" }, { 11000, "FOK" }, { 11003, "GTD" }
        };

        public readonly int AccountId;
        public readonly int UserId;
        public readonly string Name;
        public readonly string Login;
        public double Balance = 100000;
        // The close-account request's status, as the terminal reads it: 0 none sent, 1 cancelled, 2 created, 3 confirmed.
        public const int CloseRequestCanceled = 1;
        public const int CloseRequestCreated = 2;
        public const int CloseRequestConfirmed = 3;
        public int CloseAccountStatus;
        public readonly double BeginBalance = 100000;
        public readonly DateTime Opened = DateTime.UtcNow;

        /// <summary>
        /// Where the account's reports go; replaced on every logon of the user.
        /// </summary>
        public Action<FieldSet> Send;

        private readonly Market market;
        private readonly List<WorkingOrder> orders = new List<WorkingOrder>();
        private readonly List<OpenPosition> positions = new List<OpenPosition>();
        // The realized result of each fill, at its time: the balance's changes.
        private readonly List<KeyValuePair<DateTime, double>> results = new List<KeyValuePair<DateTime, double>>();
        // The fills, for the reports of the account's trades (149) and of its balance operations (150).
        private readonly List<FillRecord> fills = new List<FillRecord>();
        // The trade messages (50) of the fills, sent again at each logon.
        private readonly List<FieldSet> trades = new List<FieldSet>();
        // Each order event it reported, at its time, as a row of the order book report.
        private readonly List<KeyValuePair<DateTime, List<string>>> orderBook = new List<KeyValuePair<DateTime, List<string>>>();
        // Each account operation it took (a withdrawal, a transfer out or in), at its time, as a row of the balance operations report (150).
        private readonly List<KeyValuePair<DateTime, List<string>>> operations = new List<KeyValuePair<DateTime, List<string>>>();
        private static long nextId = 1;
        private readonly object sync = new object();

        public TradingAccount(int accountId, int userId, string name, string login, Market market)
        {
            AccountId = accountId;
            UserId = userId;
            Name = name;
            Login = login;
            this.market = market;
            market.Stepped += OnStepped;
        }

        public IEnumerable<FieldSet> Snapshot()
        {
            lock (sync)
            {
                List<FieldSet> result = new List<FieldSet> { AccountMessage() };
                foreach (OpenPosition position in positions)
                    result.Add(PositionMessage(position));
                // Working orders come as pending new (1): listed again at each logon, not reported again.
                foreach (WorkingOrder order in orders)
                    result.Add(OrderMessage(order, StatusNew, 1, 0, 0, DateTime.UtcNow));
                // The day's (UTC) fills come again as trades, for the terminal's trades while it loads (it takes them into no balance then).
                result.AddRange(trades.FindAll(x => x.GetDateTime(ProtocolFields.Instance.Date) >= DateTime.UtcNow.Date));
                return result;
            }
        }

        /// <summary>
        /// The account's value at a time: its balance then, and from now on also the open positions'
        /// result at the current quote (a buy closes at the bid, a sell at the ask).
        /// </summary>
        public double ValueAt(DateTime time)
        {
            lock (sync)
            {
                double value = BeginBalance;
                foreach (KeyValuePair<DateTime, double> result in results)
                    if (result.Key < time)
                        value += result.Value;
                if (time < DateTime.UtcNow)
                    return value;
                long step = market.StepAt(DateTime.UtcNow);
                foreach (OpenPosition position in positions)
                {
                    double close = position.Side == Buy ? market.Bid(position.Instrument, step) : market.Ask(position.Instrument, step);
                    double move = position.Side == Buy ? close - position.OpenPrice : position.OpenPrice - close;
                    value += move * position.Amount * position.Instrument.LotSize * ToUsd(position.Instrument, close);
                }
                return value;
            }
        }

        /// <summary>
        /// A new order (73), read in the fields the terminal's OnBehalfRequest writes.
        /// </summary>
        public void Place(FieldSet request, int requestId)
        {
            ProtocolFields f = ProtocolFields.Instance;
            StandInInstrument instrument = market.Find(request.GetLong(f.TradableInstrumentId));
            WorkingOrder order = new WorkingOrder
            {
                OrderId = NextId(),
                ClientOrderId = request.GetStringOrNull(f.ClientOrderId),
                Instrument = instrument,
                Side = OrderEntryMessage.ToSideCode(request.GetByte(f.OperationType)),
                Type = OrderEntryMessage.ToOrderTypeCode(request.GetByte(f.OrderType)),
                Amount = request.GetDouble(f.Amount),
                Price = request.GetDouble(f.Price),
                StopPrice = request.GetDouble(f.StopPrice),
                Validity = OrderEntryMessage.ToValidityCode(request.GetByte(f.Validity)),
                Comment = request.GetString(f.Comment),
                Created = DateTime.UtcNow,
                RequestId = requestId,
                BoundTo = request.HasField(f.BoundToOrderId) ? request.GetLong(f.BoundToOrderId) : 0
            };
            order.KeepProtection(request);
            lock (sync)
            {
                order.Closes = order.BoundTo > 0 && positions.Exists(x => x.PositionId == order.BoundTo);
                if (instrument == null || order.Amount <= 0 || (order.Type != Market && order.Type != Limit && order.Type != Stop && order.Type != StopLimit && order.Type != Oco))
                {
                    Send(OrderMessage(order, StatusRejected, ExecutionRefused, 0, 0, DateTime.UtcNow));
                    return;
                }
                // An OCO order works as two orders of its side, amount and validity: a limit at its price and a stop at
                // its stop price, bound to the limit, so that the fill or cancel of either cancels the other.
                WorkingOrder stop = null;
                if (order.Type == Oco)
                {
                    order.Type = Limit;
                    stop = order.Leg(NextId(), Stop, order.StopPrice);
                    order.StopPrice = 0;
                }
                orders.Add(order);
                Send(OrderMessage(order, StatusNew, ExecutionNew, 0, 0, DateTime.UtcNow));
                if (stop != null)
                {
                    orders.Add(stop);
                    Send(OrderMessage(stop, StatusNew, ExecutionNew, 0, 0, DateTime.UtcNow));
                }
                TryFill(order, market.StepAt(DateTime.UtcNow));
                if (stop != null && orders.Contains(stop))
                    TryFill(stop, market.StepAt(DateTime.UtcNow));
            }
        }

        /// <summary>
        /// An account operation (76, the terminal's reserved withdrawal) of the kind given: its amount (negative for a
        /// withdrawal) goes to the balance at once, and the account's message carries the new balance.
        /// </summary>
        public void Operate(FieldSet request, short kind)
        {
            double amount = request.GetDouble(ProtocolFields.Instance.Amount);
            lock (sync)
            {
                Balance += amount;
                KeepOperation(kind, amount, request.GetStringOrNull(ProtocolFields.Instance.Comment) ?? "");
                Send(AccountMessage());
            }
        }

        /// <summary>
        /// An account operation taken, as the row of the balance operations report (150): its kind as the terminal names
        /// it (AccountOperationType), the value it added to the balance, its comment and the balance after it.
        /// </summary>
        private void KeepOperation(short kind, double value, string comment)
        {
            DateTime time = DateTime.UtcNow;
            operations.Add(new KeyValuePair<DateTime, List<string>>(time, new List<string> { AccountId.ToString(), Login, Millis(time), NextId().ToString(), "N/A", "N/A", "N/A",
                ((com.TalnoNor.Trading.message.AccountOperationType)kind).ToString(), Number(value), "USD", comment, Number(Balance) }));
        }

        /// <summary>
        /// A transfer (76, an account operation of the transfer kind) to another account of the user: its amount
        /// (negative, the money leaving this account) goes from this balance to the other's, and each account's
        /// message carries its new balance; the answer is the account operation (78, done) naming both accounts.
        /// A transfer to no other account of the user, or beyond this balance, is rejected.
        /// </summary>
        public void Transfer(FieldSet request, int requestId, TradingAccount to)
        {
            ProtocolFields f = ProtocolFields.Instance;
            double amount = -request.GetDouble(f.Amount);
            lock (sync)
            {
                if (to == null || to == this || to.UserId != UserId || amount <= 0 || amount > Balance)
                {
                    Send(Reject(requestId, "The transfer of " + amount + " from account " + AccountId + " cannot be made"));
                    return;
                }
                Balance -= amount;
                KeepOperation(TransferKind, -amount, "Transfer to " + to.Name);
                Send(AccountMessage());
            }
            lock (to.sync)
            {
                to.Balance += amount;
                to.KeepOperation(TransferKind, amount, "Transfer from " + Name);
                to.Send(to.AccountMessage());
            }
            FieldSet operation = Message(78, requestId);
            operation.SetLong(f.OrderId, NextId());
            operation.SetInt(f.AccountId, AccountId);
            operation.SetLong(f.CounterId, to.AccountId);
            operation.SetDouble(f.Amount, -amount);
            // The operation's status (AccountOperationRecord): done (2).
            operation.SetInt(f.Mode, 2);
            operation.SetDateTime(f.Date, DateTime.UtcNow);
            operation.SetShort(f.FieldOperationType2, TransferKind);
            operation.SetInt(f.AssetId, 1);
            operation.SetString(f.Comment, "Transfer to " + to.Name);
            Send(operation);
        }

        /// <summary>
        /// The account operation kind of a transfer (AccountOperationType.Transfer).
        /// </summary>
        public const short TransferKind = 17;

        /// <summary>
        /// A close-account request (511): the status asked for (2 the request created, 1 cancelled) when the
        /// request's status allows it (created only when none is open, cancelled only when open), none to ask for
        /// the status only; the answer holds the request's status, a refusal is rejected. No broker confirms it here.
        /// </summary>
        public void CloseAccount(FieldSet request, int requestId)
        {
            ProtocolFields f = ProtocolFields.Instance;
            lock (sync)
            {
                if (request.HasField(f.FieldStatus))
                {
                    int wanted = request.GetInt(f.FieldStatus);
                    bool allowed = wanted == CloseRequestCreated
                        ? CloseAccountStatus == 0 || CloseAccountStatus == CloseRequestCanceled
                        : wanted == CloseRequestCanceled && CloseAccountStatus == CloseRequestCreated;
                    if (!allowed)
                    {
                        Send(Reject(requestId, "The close-account request cannot change from status " + CloseAccountStatus + " to " + wanted));
                        return;
                    }
                    CloseAccountStatus = wanted;
                }
                FieldSet answer = Message(511, requestId);
                answer.SetInt(f.FieldStatus, CloseAccountStatus);
                Send(answer);
            }
        }

        /// <summary>
        /// A cancel (46): the order leaves the book, or is rejected when it is no longer there.
        /// </summary>
        public void Cancel(long orderId, int requestId)
        {
            lock (sync)
            {
                WorkingOrder order = orders.Find(x => x.OrderId == orderId);
                if (order == null)
                {
                    Send(Reject(requestId, "Order " + orderId + " is not working"));
                    return;
                }
                orders.Remove(order);
                order.RequestId = requestId;
                Send(OrderMessage(order, StatusCancelled, ExecutionCancelled, 0, 0, DateTime.UtcNow));
                // The order linked to it one-cancels-other (bound either way) is cancelled with it.
                foreach (WorkingOrder linked in orders.FindAll(x => x.BoundTo == order.OrderId || x.OrderId == order.BoundTo))
                {
                    orders.Remove(linked);
                    Send(OrderMessage(linked, StatusCancelled, ExecutionCancelled, 0, 0, DateTime.UtcNow));
                }
            }
        }

        /// <summary>
        /// A replace (47, the terminal's OrderRequest2): new amount, prices and type for a working
        /// order, or new stop loss and take profit for a position (ProtectPosition).
        /// </summary>
        public void Replace(FieldSet request, int requestId)
        {
            ProtocolFields f = ProtocolFields.Instance;
            lock (sync)
            {
                long orderId = request.GetLong(f.OrderId);
                WorkingOrder order = orders.Find(x => x.OrderId == orderId);
                OpenPosition position = positions.Find(x => x.PositionId == orderId);
                if (order == null && position != null)
                {
                    ProtectPosition(position, request, requestId);
                    return;
                }
                if (order == null)
                {
                    Send(Reject(requestId, "Order " + orderId + " is not working"));
                    return;
                }
                if (request.HasField(f.Amount))
                    order.Amount = request.GetDouble(f.Amount);
                if (request.HasField(f.Price))
                    order.Price = request.GetDouble(f.Price);
                if (request.HasField(f.StopPrice))
                    order.StopPrice = request.GetDouble(f.StopPrice);
                if (request.HasField(f.OrderType))
                    order.Type = OrderEntryMessage.ToOrderTypeCode(request.GetByte(f.OrderType));
                if (request.HasField(f.BoundToOrderId))
                    order.BoundTo = request.GetLong(f.BoundToOrderId);
                order.KeepProtection(request);
                order.RequestId = requestId;
                Send(OrderMessage(order, StatusReplaced, ExecutionReplaced, 0, 0, DateTime.UtcNow));
                TryFill(order, market.StepAt(DateTime.UtcNow));
            }
        }

        /// <summary>
        /// An option position's exercise (478, status 0): the position (a long option) is exercised at the
        /// underlying's price, its bid for a call and its ask for a put: it is marked exercised (1) and closed
        /// at its intrinsic value, the difference from the strike (0 when the option is out of the money), as a
        /// fill of a market order of the other side bound to it, answering the request. A cancel of the
        /// exercise (status 1) is refused: an exercise is carried out at once, so none is left pending.
        /// </summary>
        public void Exercise(FieldSet request, int requestId)
        {
            ProtocolFields f = ProtocolFields.Instance;
            long positionId = request.GetLong(f.PositionId);
            lock (sync)
            {
                OpenPosition position = positions.Find(x => x.PositionId == positionId);
                StandInInstrument underlying = position == null ? null : market.Instruments.Find(x => x.InstrumentId == position.Instrument.UnderlyingId);
                if (underlying == null || position.Side != Buy)
                {
                    Send(Reject(requestId, "Position " + positionId + " is no long option position"));
                    return;
                }
                if (request.GetByte(f.FieldOptionExerciseStatus) != 0)
                {
                    Send(Reject(requestId, "No exercise of position " + positionId + " is pending"));
                    return;
                }
                long step = market.StepAt(DateTime.UtcNow);
                StandInInstrument option = position.Instrument;
                double price = option.Put ? market.Ask(underlying, step) : market.Bid(underlying, step);
                double intrinsic = option.Round(Math.Max(0, option.Put ? option.Strike - price : price - option.Strike));
                position.Exercised = true;
                Send(PositionMessage(position));
                WorkingOrder order = new WorkingOrder
                {
                    OrderId = NextId(),
                    Instrument = option,
                    Side = Buy + 1,
                    Type = Market,
                    Amount = position.Amount,
                    Validity = OrderEntryMessage.ToValidityCode(1),
                    Created = DateTime.UtcNow,
                    RequestId = requestId,
                    BoundTo = positionId,
                    Closes = true
                };
                Send(OrderMessage(order, StatusNew, ExecutionNew, 0, 0, DateTime.UtcNow));
                Fill(order, intrinsic, market.TimeOf(step));
            }
        }

        private void OnStepped(DateTime time)
        {
            if (Send == null)
                return;
            lock (sync)
            {
                long step = market.StepAt(time);
                foreach (WorkingOrder order in orders.ToArray())
                    if (orders.Contains(order))
                        TryFill(order, step);
            }
        }

        private void TryFill(WorkingOrder order, long step)
        {
            bool buy = order.Side == Buy;
            double bid = market.Bid(order.Instrument, step);
            double ask = market.Ask(order.Instrument, step);
            double price = buy ? ask : bid;
            if (order.Type == Stop || order.Type == StopLimit)
            {
                bool crossed = buy ? ask >= order.StopPrice : bid <= order.StopPrice;
                if (!crossed)
                    return;
                if (order.Type == StopLimit)
                {
                    order.Type = Limit;
                    Send(OrderMessage(order, StatusReplaced, ExecutionReplaced, 0, 0, DateTime.UtcNow));
                }
            }
            if (order.Type == Limit && !(buy ? ask <= order.Price : bid >= order.Price))
                return;
            orders.Remove(order);
            Fill(order, price, market.TimeOf(step));
            // The order linked to it one-cancels-other (bound either way) is cancelled.
            foreach (WorkingOrder linked in orders.FindAll(x => x.BoundTo == order.OrderId || x.OrderId == order.BoundTo))
            {
                orders.Remove(linked);
                Send(OrderMessage(linked, StatusCancelled, ExecutionCancelled, 0, 0, DateTime.UtcNow));
            }
        }

        private void Fill(WorkingOrder order, double price, DateTime time)
        {
            long tradeId = NextId();
            double left = order.Amount;
            double pnl = 0;
            long positionId = 0;
            string status = "OPEN";
            // An order bound to a position (its stop loss, take profit or close) closes that position; any other closes
            // opposite positions first in, first out. What is left opens a new position.
            foreach (OpenPosition position in positions.FindAll(x => x.Instrument == order.Instrument && x.Side != order.Side && (!order.Closes || x.PositionId == order.BoundTo)))
            {
                if (left <= 0)
                    break;
                double closed = Math.Min(left, position.Amount);
                double move = position.Side == Buy ? price - position.OpenPrice : position.OpenPrice - price;
                pnl += move * closed * order.Instrument.LotSize;
                position.Amount -= closed;
                left -= closed;
                positionId = position.PositionId;
                status = position.Amount <= 1e-9 ? "CLOSE" : "DECREASE";
                if (position.Amount <= 1e-9)
                {
                    positions.Remove(position);
                    Send(ClosePositionMessage(position, time));
                    // The closed position's stop loss and take profit orders go with it.
                    foreach (WorkingOrder bound in orders.FindAll(x => x.Closes && x.BoundTo == position.PositionId))
                    {
                        orders.Remove(bound);
                        Send(OrderMessage(bound, StatusCancelled, ExecutionCancelled, 0, 0, time));
                    }
                }
                else
                {
                    Send(PositionMessage(position));
                }
            }
            if (left > 1e-9)
            {
                OpenPosition opened = new OpenPosition { PositionId = NextId(), Instrument = order.Instrument, Side = order.Side, Amount = left, OpenPrice = price, OpenTime = time, OrderId = order.OrderId };
                positions.Add(opened);
                positionId = opened.PositionId;
                Send(PositionMessage(opened));
                PlaceProtection(order, opened);
            }
            // The result is in the quote currency: the account (USD) takes it at the fill's cross price.
            double result = Math.Round(pnl * ToUsd(order.Instrument, price), 2);
            Balance += result;
            results.Add(new KeyValuePair<DateTime, double>(time, result));
            fills.Add(new FillRecord { Time = time, TradeId = tradeId, OrderId = order.OrderId, PositionId = positionId, Instrument = order.Instrument.Name, Side = order.Side, Amount = order.Amount, Result = result, Balance = Balance, Status = status });
            // A fill's execution type (31, filled): the terminal makes the order's state message of it.
            Send(OrderMessage(order, StatusFilled, ExecutionFilled, order.Amount, price, time));
            FieldSet trade = TradeMessage(order, tradeId, positionId, price, pnl, time);
            trades.Add(trade);
            Send(trade);
            Send(AccountMessage());
        }

        /// <summary>
        /// The stop loss and take profit an opening order carried become its position's protection, as a broker
        /// places them: a stop (the stop loss) and a limit (the take profit) of the other side over the position's
        /// amount, bound to it, so that a fill of either closes it (and the other goes with it). A leg sent as a
        /// price (kind 0) is taken as it is, one sent as an offset (kind 1, in price steps) from the open price.
        /// </summary>
        private void PlaceProtection(WorkingOrder order, OpenPosition position)
        {
            ProtocolFields f = ProtocolFields.Instance;
            int away = position.Side == Buy ? 1 : -1;
            double sl = ProtectionPrice(order, f.SlPrice, f.SlPriceType, position.OpenPrice, -away);
            double tp = ProtectionPrice(order, f.TpPrice, f.TpPriceType, position.OpenPrice, away);
            foreach (bool stopLoss in new[] { true, false })
            {
                double price = stopLoss ? sl : tp;
                if (double.IsNaN(price))
                    continue;
                WorkingOrder protection = new WorkingOrder
                {
                    OrderId = NextId(),
                    Instrument = position.Instrument,
                    Side = position.Side == Buy ? Buy + 1 : Buy,
                    Type = stopLoss ? Stop : Limit,
                    Amount = position.Amount,
                    Price = price,
                    StopPrice = stopLoss ? price : 0,
                    Validity = order.Validity,
                    Created = DateTime.UtcNow,
                    RequestId = order.RequestId,
                    BoundTo = position.PositionId,
                    Closes = true
                };
                orders.Add(protection);
                Send(OrderMessage(protection, StatusNew, ExecutionNew, 0, 0, DateTime.UtcNow));
            }
        }

        /// <summary>
        /// A replace naming a position (the terminal's modify of a position's stop loss and take profit) states its
        /// whole protection, as the terminal sends the legs the position keeps: the position's stop (stop loss) or
        /// limit (take profit) order bound to it that the request does not carry is cancelled, one it carries at
        /// another price is replaced by a new order, good till cancelled, as the terminal places a position's
        /// protection, and one it carries at the order's own price stays (reported replaced).
        /// </summary>
        private void ProtectPosition(OpenPosition position, FieldSet request, int requestId)
        {
            ProtocolFields f = ProtocolFields.Instance;
            WorkingOrder change = new WorkingOrder { Instrument = position.Instrument, Validity = OrderEntryMessage.ToValidityCode(2), RequestId = requestId };
            change.KeepProtection(request);
            int away = position.Side == Buy ? 1 : -1;
            foreach (WorkingOrder leg in orders.FindAll(x => x.Closes && x.BoundTo == position.PositionId))
            {
                bool stopLoss = leg.Type == Stop;
                leg.RequestId = requestId;
                if (ProtectionPrice(change, stopLoss ? f.SlPrice : f.TpPrice, stopLoss ? f.SlPriceType : f.TpPriceType, position.OpenPrice, stopLoss ? -away : away) == leg.Price)
                {
                    change.Protection.Remove(stopLoss ? f.SlPrice : f.TpPrice);
                    Send(OrderMessage(leg, StatusReplaced, ExecutionReplaced, 0, 0, DateTime.UtcNow));
                    continue;
                }
                orders.Remove(leg);
                Send(OrderMessage(leg, StatusCancelled, ExecutionCancelled, 0, 0, DateTime.UtcNow));
            }
            PlaceProtection(change, position);
        }

        private static double ProtectionPrice(WorkingOrder order, int priceField, int kindField, double openPrice, int sign)
        {
            object value;
            if (!order.Protection.TryGetValue(priceField, out value) || double.IsNaN(Convert.ToDouble(value)))
                return double.NaN;
            object kind;
            int offsetKind = order.Protection.TryGetValue(kindField, out kind) ? Convert.ToInt32(kind) : 0;
            if (offsetKind == 0)
                return Convert.ToDouble(value);
            if (offsetKind == 1)
                return order.Instrument.Round(openPrice + sign * Convert.ToDouble(value) * order.Instrument.PointSize);
            return double.NaN;
        }

        /// <summary>
        /// The cross price from an instrument's quote currency into the account's (USD) at a price of it: 1 for
        /// .../USD, 1/price for USD/....
        /// </summary>
        public static double ToUsd(StandInInstrument instrument, double price)
        {
            return instrument.Exp2 == "USD" || price <= 0 ? 1 : 1 / price;
        }

        private FieldSet OrderMessage(WorkingOrder order, int status, byte executionType, double filled, double fillPrice, DateTime time)
        {
            ProtocolFields f = ProtocolFields.Instance;
            FieldSet m = Message(27, order.RequestId);
            m.SetInt(f.OrderStatus, status);
            m.SetByte(f.ExecutionType, executionType);
            m.SetLong(f.OrderId, order.OrderId);
            if (order.ClientOrderId != null)
                m.SetString(f.ClientOrderId, order.ClientOrderId);
            m.SetByte(f.OrderType, OrderEntryMessage.ToOrderTypeByte(order.Type));
            m.SetByte(f.OperationType, OrderEntryMessage.ToSideByte(order.Side));
            m.SetByte(f.Validity, OrderEntryMessage.ToValidityByte(order.Validity));
            m.SetDouble(f.Amount, order.Amount);
            m.SetDouble(f.FilledAmount, filled);
            m.SetDouble(f.AverageFilledPrice, fillPrice);
            m.SetDouble(f.Price, order.Price);
            m.SetDouble(f.StopPrice, order.StopPrice);
            m.SetInt(f.AccountId, AccountId);
            m.SetInt(f.RouteId, TradeServer.Market.RouteId);
            if (order.Instrument != null)
                m.SetLong(f.TradableInstrumentId, order.Instrument.TradableId);
            bool working = status == StatusNew || status == StatusReplaced;
            m.SetByte(f.ActiveFlag, (byte)(working ? 1 : 0));
            // IS_OPEN: the order opens a position; a close of a position (bound to it) does not.
            m.SetBool(f.IsOpen, !order.Closes);
            m.SetString(f.Comment, order.Comment ?? "");
            if (order.BoundTo > 0)
                m.SetLong(f.BoundToOrderId, order.BoundTo);
            // An order that closes a position (its stop loss, take profit or close) names it.
            if (order.Closes)
                m.SetLong(f.PositionId, order.BoundTo);
            m.SetString(f.Login, Login);
            m.SetDateTime(f.CreatedAt, order.Created);
            m.SetDateTime(f.Timestamp, time);
            foreach (KeyValuePair<int, object> field in order.Protection)
                m.SetValue(field.Key, field.Value);
            // A reported event (all but the pending new of the logon's working orders) is a row of the order book report, at
            // the order's creation time, as the terminal lists an order's events in its order history (OrderHistory.FromMessage).
            if (executionType != 1)
                orderBook.Add(new KeyValuePair<DateTime, List<string>>(time, new List<string> { AccountId.ToString(), order.Instrument?.Name ?? "", order.Instrument?.TradableId.ToString() ?? "",
                    TradeServer.Market.RouteName, order.OrderId.ToString(), EventNames[executionType], order.Side == Buy ? "Buy" : "Sell", order.Type.ToString(),
                    TifNames.ContainsKey(order.Validity) ? TifNames[order.Validity] : "", Number(order.Amount), Number(order.Price), Number(order.StopPrice), "0", Millis(order.Created), Login }));
            return m;
        }

        private FieldSet TradeMessage(WorkingOrder order, long tradeId, long positionId, double price, double pnl, DateTime time)
        {
            ProtocolFields f = ProtocolFields.Instance;
            FieldSet m = Message(50, order.RequestId);
            m.SetLong(f.TradeId, tradeId);
            m.SetLong(f.OrderId, order.OrderId);
            m.SetLong(f.TradableInstrumentId, order.Instrument.TradableId);
            m.SetInt(f.AccountId, AccountId);
            m.SetDouble(f.Amount, order.Amount);
            m.SetDouble(f.Price, price);
            m.SetDouble(f.Commision, 0);
            m.SetDouble(f.CrossPrice, ToUsd(order.Instrument, price));
            m.SetDouble(f.Pnl, Math.Round(pnl, 2));
            m.SetDateTime(f.Date, time);
            m.SetBool(f.IsBuy, order.Side == Buy);
            m.SetInt(f.RouteId, TradeServer.Market.RouteId);
            m.SetByte(f.OrderType, OrderEntryMessage.ToOrderTypeByte(order.Type));
            m.SetLong(f.PositionId, positionId);
            return m;
        }

        private FieldSet PositionMessage(OpenPosition position)
        {
            ProtocolFields f = ProtocolFields.Instance;
            FieldSet m = Message(17, -1);
            m.SetLong(f.PositionId, position.PositionId);
            m.SetLong(f.TradableInstrumentId, position.Instrument.TradableId);
            m.SetInt(f.RouteId, TradeServer.Market.RouteId);
            m.SetInt(f.AccountId, AccountId);
            m.SetByte(f.OperationType, OrderEntryMessage.ToSideByte(position.Side));
            m.SetDouble(f.Amount, position.Amount);
            m.SetLong(f.OrderId, position.OrderId);
            m.SetDouble(f.OpenPrice, position.OpenPrice);
            m.SetDateTime(f.Date, position.OpenTime);
            // An open position's last change is its opening; the cross price turns its quote
            // currency into the account's (USD) at the open: 1 for .../USD, 1/price for USD/....
            m.SetDateTime(f.CloseTime, position.OpenTime);
            m.SetDouble(f.OpenCrossPrice, ToUsd(position.Instrument, position.OpenPrice));
            m.SetDouble(f.Commision, 0);
            m.SetDouble(f.Swap, 0);
            // An option position's exercise status, a signed byte: none (-1) or exercised (1).
            if (position.Instrument.UnderlyingId >= 0)
                m.SetByte(f.FieldOptionExerciseStatus, position.Exercised ? (byte)1 : (byte)0xFF);
            return m;
        }

        private FieldSet ClosePositionMessage(OpenPosition position, DateTime time)
        {
            ProtocolFields f = ProtocolFields.Instance;
            FieldSet m = Message(18, -1);
            m.SetLong(f.PositionId, position.PositionId);
            m.SetDateTime(f.Date, time);
            return m;
        }

        public FieldSet AccountMessage()
        {
            ProtocolFields f = ProtocolFields.Instance;
            FieldSet m = Message(14, -1);
            m.SetInt(f.AccountId, AccountId);
            m.SetString(f.Name, Name);
            m.SetInt(f.UserId, UserId);
            m.SetString(f.Login, Login);
            m.SetString(f.Currency, "USD");
            m.SetInt(f.CommisionPlanId, 1);
            m.SetLong(f.RiskPlanId, 1);
            FieldSet asset = new FieldSet(37);
            asset.SetInt(f.AssetId, 1);
            asset.SetDouble(f.Balance, Balance);
            asset.SetDouble(f.BeginBalance, BeginBalance);
            asset.SetDouble(f.LockedForOrders, 0);
            asset.SetDouble(f.AvailableMargin, Balance);
            asset.SetDouble(f.UsedMargin, 0);
            // The day's (UTC) fills: their count and their volume in lots.
            List<FillRecord> todays = fills.FindAll(x => x.Time >= DateTime.UtcNow.Date);
            double volume = 0;
            foreach (FillRecord fill in todays)
                volume += fill.Amount;
            asset.SetInt(f.TradeCount, todays.Count);
            asset.SetDouble(f.Amount, volume);
            m.AddGroup(asset);
            // The account's risk rules (its extended field "Risk rule table", as the risk calculator reads them): per
            // stop-loss offset range, in percent of the price, the most of the balance, in percent, one trade may risk,
            // rising with the offset, as the calculator's max-risk mode reads them (the first rule's risk its least, the
            // last's its most, and a risk the first range whose own risk covers it).
            FieldSet rules = new FieldSet(71);
            rules.SetString(f.Name, "Risk rule table");
            rules.SetString(f.Value, "0-1,0.5;1-2,1;2,2");
            m.AddGroup(rules);
            // The equities' shares it has traded (named in 596, a group 58 each): the quantity held at the
            // start of the day (UTC), also as the quantity margin may use, and the quantity traded today.
            List<string> shares = new List<string>();
            foreach (StandInInstrument instrument in market.Instruments.FindAll(x => x.Type == 2))
            {
                List<FillRecord> traded = fills.FindAll(x => x.Instrument == instrument.Name);
                if (traded.Count == 0)
                    continue;
                double startOfDay = 0, today = 0;
                foreach (FillRecord fill in traded)
                {
                    double quantity = (fill.Side == Buy ? fill.Amount : -fill.Amount) * instrument.LotSize;
                    if (fill.Time < DateTime.UtcNow.Date)
                        startOfDay += quantity;
                    else
                        today += quantity;
                }
                shares.Add(instrument.Name);
                FieldSet share = new FieldSet(58);
                share.SetString(f.Name, instrument.Name);
                share.SetDouble(f.TotalQuantity, startOfDay);
                share.SetDouble(f.TotalQuantityForMarginAvailable, startOfDay);
                share.SetDouble(f.TodayTradedQty, today);
                share.SetByte(f.CalculationMethod, 0);
                // Trades of every product type count (ViewMode.All).
                share.SetByte(f.AssetTradingMode, 2);
                m.AddGroup(share);
            }
            if (shares.Count > 0)
                m.SetString(f.AssetSharesNames, string.Join(",", shares));
            return m;
        }

        private static FieldSet Reject(int requestId, string text)
        {
            ProtocolFields f = ProtocolFields.Instance;
            FieldSet m = Message(49, requestId);
            m.SetLong(f.Id, requestId);
            m.SetString(f.Comment, text);
            return m;
        }

        /// <summary>
        /// A message of the code; a request id of 0 or more is echoed so that the terminal can match
        /// the answer to its request.
        /// </summary>
        /// <summary>
        /// The answer to a report request (472): one part (473) that ends the answer, holding one table. The
        /// report it names (its id): 149 the account's trades of the period (time, instrument, the position's
        /// status after the trade, side, amount, result), 150 its balance operations of the period (the
        /// opening deposit, the result of each trade that closed a position, and each withdrawal and transfer, with the
        /// balance after it),
        /// 151 its order book of the period (each order event it reported: account, instrument, order, event, side,
        /// type, validity, amount, prices, time); any other, the account's open positions (account, instrument, side,
        /// amount, open price).
        /// </summary>
        public FieldSet Report(FieldSet request, int requestId)
        {
            ProtocolFields f = ProtocolFields.Instance;
            int reportId = request.HasField(f.FieldReportId) ? request.GetInt(f.FieldReportId) : 0;
            DateTime from = DateTime.MinValue, to = DateTime.MaxValue;
            foreach (FieldSet parameter in request.GetGroups(11))
            {
                string key = parameter.GetString(f.Key);
                if (key == "fromDate" || key == "toDate")
                {
                    DateTime time = new DateTime(long.Parse(parameter.GetString(f.Value)) * 10000 + Epoch.Ticks, DateTimeKind.Utc);
                    if (key == "fromDate") from = time; else to = time;
                }
            }
            FieldSet answer = Message(473, requestId);
            answer.SetBool(f.ResponceEnd, true);
            List<List<string>> rows = new List<List<string>>();
            string[] names;
            // Column types as the terminal's report columns take them: 0 text, 1 number, 3 a time (in milliseconds).
            byte[] types;
            lock (sync)
            {
                if (reportId == 149)
                {
                    names = new[] { "time", "instrumentname", "positionstatus", "positionid", "operation", "tradeqty", "profit", "executionfee", "instrument_type", "routename" };
                    types = new byte[] { 3, 0, 0, 0, 0, 1, 1, 1, 0, 0 };
                    foreach (FillRecord fill in fills.FindAll(x => x.Time >= from && x.Time <= to))
                        rows.Add(new List<string> { Millis(fill.Time), fill.Instrument, fill.Status, fill.PositionId.ToString(), fill.Side == Buy ? "Buy" : "Sell", Number(fill.Amount), Number(fill.Result), "0", "", "" });
                }
                else if (reportId == OrderBookReportId)
                {
                    names = new[] { "order_book_account", "order_book_symbol", "tradableinstrumentid", "order_book_route", "order_book_orderid", "order_book_event", "order_book_side", "order_book_type",
                        "order_book_tif", "order_book_quantity", "order_book_price", "order_book_stop_price", "order_book_disclosed_qty", "order_book_datetime", "order_book_modified_by" };
                    types = new byte[] { 0, 0, 0, 0, 0, 0, 0, 0, 0, 1, 1, 1, 1, 3, 0 };
                    foreach (KeyValuePair<DateTime, List<string>> row in orderBook.FindAll(x => x.Key >= from && x.Key <= to))
                        rows.Add(row.Value);
                }
                else if (reportId == 150)
                {
                    names = new[] { "account", "login", "createdat", "accountoperationid", "orderid", "positionid", "tradeid", "operationtype", "value", "currency", "comments", "balance" };
                    types = new byte[] { 0, 0, 3, 0, 0, 0, 0, 0, 1, 0, 0, 1 };
                    if (Opened >= from && Opened <= to)
                        rows.Add(new List<string> { AccountId.ToString(), Login, Millis(Opened), "0", "N/A", "N/A", "N/A", "Deposit", Number(BeginBalance), "USD", "", Number(BeginBalance) });
                    foreach (FillRecord fill in fills.FindAll(x => x.Status != "OPEN" && x.Time >= from && x.Time <= to))
                        rows.Add(new List<string> { AccountId.ToString(), Login, Millis(fill.Time), fill.TradeId.ToString(), fill.OrderId.ToString(), fill.PositionId.ToString(), fill.TradeId.ToString(), "Trading", Number(fill.Result), "USD",
                            "side=" + (fill.Side == Buy ? "buy" : "sell") + " amt=" + Number(fill.Amount) + " smb=" + fill.Instrument, Number(fill.Balance) });
                    foreach (KeyValuePair<DateTime, List<string>> row in operations.FindAll(x => x.Key >= from && x.Key <= to))
                        rows.Add(row.Value);
                }
                else
                {
                    names = new[] { "account", "instrument", "side", "amount", "price" };
                    types = new byte[] { 0, 0, 0, 1, 1 };
                    foreach (OpenPosition position in positions)
                        rows.Add(new List<string> { Login, position.Instrument.Name, position.Side == Buy ? "buy" : "sell", Number(position.Amount), Number(position.OpenPrice) });
                }
            }
            FieldSet table = new FieldSet(75);
            table.SetString(f.Name, reportId == 149 ? "trades" : reportId == 150 ? "operations" : reportId == OrderBookReportId ? "orders" : "positions");
            FieldSet columns = new FieldSet(76);
            for (int i = 0; i < names.Length; i++)
            {
                FieldSet column = new FieldSet(77);
                column.SetByte(f.Type, types[i]);
                column.SetString(f.Name, names[i]);
                columns.AddGroup(column);
            }
            table.AddGroup(columns);
            foreach (List<string> content in rows)
            {
                FieldSet row = new FieldSet(78);
                row.SetValue(f.Content, content);
                table.AddGroup(row);
            }
            answer.AddGroup(table);
            return answer;
        }

        private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        private static string Millis(DateTime time)
        {
            return ((time.Ticks - Epoch.Ticks) / 10000).ToString();
        }

        private static string Number(double value)
        {
            return value.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        public static FieldSet Message(int code, int requestId)
        {
            ProtocolFields f = ProtocolFields.Instance;
            FieldSet m = new FieldSet();
            m.SetShort(f.MsgType, (short)code);
            if (requestId >= 0)
                m.SetInt(f.RequestId, requestId);
            return m;
        }

        private static long NextId()
        {
            return System.Threading.Interlocked.Increment(ref nextId);
        }

        private class WorkingOrder
        {
            public long OrderId;
            public string ClientOrderId;
            public StandInInstrument Instrument;
            public int Side;
            public int Type;
            public double Amount;
            public double Price;
            public double StopPrice;
            public int Validity;
            public string Comment;
            public DateTime Created;
            public int RequestId;
            // The order (OCO link) or position it is bound to; 0 or less for none.
            public long BoundTo;
            // Bound to a position: the order closes it (a close-position request).
            public bool Closes;
            // The stop loss (and its limit) and take profit the order carries, with their kinds, and
            // its product type, as the request sent them.
            public readonly Dictionary<int, object> Protection = new Dictionary<int, object>();

            /// <summary>
            /// The other leg of an OCO order: an order of the type at the price given, with this order's instrument, side,
            /// amount, validity, comment, request and protection, bound to this order.
            /// </summary>
            public WorkingOrder Leg(long orderId, int type, double price)
            {
                WorkingOrder leg = new WorkingOrder { OrderId = orderId, Instrument = Instrument, Side = Side, Type = type, Amount = Amount, Price = price, StopPrice = price,
                    Validity = Validity, Comment = Comment, Created = Created, RequestId = RequestId, BoundTo = OrderId };
                foreach (KeyValuePair<int, object> field in Protection)
                    leg.Protection[field.Key] = field.Value;
                return leg;
            }

            public void KeepProtection(FieldSet request)
            {
                ProtocolFields f = ProtocolFields.Instance;
                foreach (int field in new[] { f.SlPrice, f.SlLimitPrice, f.SlPriceType, f.TpPrice, f.TpPriceType, f.ProductType })
                    if (request.HasField(field))
                        Protection[field] = request.GetValue(field);
            }
        }

        private class FillRecord
        {
            public DateTime Time;
            public long TradeId;
            public long OrderId;
            public long PositionId;
            public string Instrument;
            public int Side;
            public double Amount;
            public double Result;
            public double Balance;
            public string Status;
        }

        private class OpenPosition
        {
            public long PositionId;
            public StandInInstrument Instrument;
            public int Side;
            public double Amount;
            public double OpenPrice;
            public DateTime OpenTime;
            public long OrderId;
            public bool Exercised;
        }
    }
}
