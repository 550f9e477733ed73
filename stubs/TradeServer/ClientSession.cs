// Stand-in for the broker's trading server: one terminal connection. It answers hello (75), logon
// (42, or the reject 56), ping (57), subscribe (71), history (403), new order (73), cancel (46),
// replace (47), an account operation (76: a withdrawal, or a transfer between the user's accounts), the
// close-account request (511), the change of the password (64) and of the trading password (440), logout (56), the history reload subscription (433, no notice follows), the history's
// last change (437), the dividends of a date range (497), the user's price alerts (484-486), the models of the user's
// portfolio management system (465 create, 466 list, 468 remove) and its metadata (482) and an account's portfolio statistics (479, also on a
// connection without logon) and the market algorithms (453: MarketAlgorithms), and streams quotes of the subscribed
// instruments and the cross rates into USD.
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using FieldModel;

namespace TradeServer
{
    internal class ClientSession
    {
        // The accounts of each user (by login), its main account first.
        private static readonly Dictionary<string, List<TradingAccount>> accounts = new Dictionary<string, List<TradingAccount>>();
        private static int accountCount;

        private readonly TcpClient client;
        private readonly Market market;
        private readonly ServerOptions options;
        private readonly FrameChannel channel;
        private readonly ProtocolFields f = ProtocolFields.Instance;
        /// <summary>
        /// The subscribed services (quotes, depth, trades ...) of each instrument: an unsubscribe ends one service.
        /// </summary>
        private readonly Dictionary<long, HashSet<int>> subscriptions = new Dictionary<long, HashSet<int>>();
        private TradingAccount account;
        private List<TradingAccount> userAccounts;
        private bool closed;
        private readonly MarketAlgorithms algorithms;

        public ClientSession(TcpClient client, Market market, ServerOptions options)
        {
            this.client = client;
            this.market = market;
            this.options = options;
            client.NoDelay = true;
            channel = new FrameChannel(client.GetStream());
            algorithms = new MarketAlgorithms(market);
        }

        public void Run()
        {
            market.Stepped += OnStepped;
            try
            {
                FieldSet request;
                while (!closed && (request = channel.Read()) != null)
                    Handle(request);
            }
            catch (Exception ex)
            {
                if (!closed)
                    Console.WriteLine("connection ended: " + ex.Message);
            }
            finally
            {
                closed = true;
                market.Stepped -= OnStepped;
                foreach (TradingAccount owned in userAccounts ?? new List<TradingAccount>())
                    if (owned.Send == (Action<FieldSet>)Send)
                        owned.Send = null;
                client.Close();
            }
        }

        private void Handle(FieldSet request)
        {
            short code = request.GetShort(f.MsgType);
            // The terminal matches an answer to its request by the request's sequence id, echoed in
            // the request id field.
            int requestId = request.HasField(f.SequenceId) ? (int)request.GetLong(f.SequenceId) : -1;
            switch (code)
            {
                case 75:
                    Hello();
                    break;
                case 42:
                    Logon(request, requestId);
                    break;
                case 57:
                    Send(TradingAccount.Message(57, requestId));
                    break;
                case 71:
                    Subscribe(request, requestId);
                    break;
                case 403:
                    History(request, requestId);
                    break;
                case 73:
                    AccountOf(request)?.Place(request, requestId);
                    break;
                case 46:
                    AccountOf(request)?.Cancel(request.GetLong(f.OrderId), requestId);
                    break;
                case 478:
                    AccountOf(request)?.Exercise(request, requestId);
                    break;
                case 76:
                    // A transfer goes to the user's account the request names as its counter account.
                    short kind = request.HasField(f.FieldOperationType2) ? request.GetShort(f.FieldOperationType2) : request.GetByte(f.OperationType);
                    if (kind == TradingAccount.TransferKind)
                        AccountOf(request)?.Transfer(request, requestId, userAccounts.Find(x => x.AccountId == request.GetLong(f.CounterId)));
                    else
                        AccountOf(request)?.Operate(request, kind);
                    break;
                case 64:
                    if (account != null)
                    {
                        ChangePassword(request, requestId);
                        break;
                    }
                    goto default;
                case 440:
                    if (account != null)
                    {
                        ChangeTradingPassword(request, requestId);
                        break;
                    }
                    goto default;
                case 511:
                    if (account != null)
                    {
                        account.CloseAccount(request, requestId);
                        break;
                    }
                    goto default;
                case 47:
                    AccountOf(request)?.Replace(request, requestId);
                    break;
                case 56:
                    closed = true;
                    break;
                case 437:
                    // The id of the last change of an instrument's history: the walk's history never
                    // changes, so none (0), since the walk's start.
                    FieldSet change = TradingAccount.Message(437, requestId);
                    change.SetLong(f.LastHistoryChangeSequenceNum, 0);
                    change.SetDateTime(f.LastHistoryChangeDate, market.Origin);
                    Send(change);
                    break;
                case 472:
                    // A report: the user's account its login parameter names answers it (the trading stream's account
                    // when it names none of them).
                    if (account != null)
                    {
                        Send(ReportAccountOf(request).Report(request, requestId));
                        break;
                    }
                    goto default;
                case 484:
                case 485:
                case 486:
                    // The user's price alerts: the change comes back as the alert's message.
                    FieldSet alert = account == null ? null : UserAlerts.Of(account.Login).Handle(request);
                    if (alert != null)
                    {
                        Send(alert);
                        break;
                    }
                    goto default;
                case 479:
                    // An account's portfolio statistics, asked on a connection of its own (no logon).
                    TradingAccount statisticsAccount;
                    lock (accounts)
                        statisticsAccount = new List<List<TradingAccount>>(accounts.Values).ConvertAll(x => x.Find(y => y.AccountId == request.GetInt(f.AccountId))).Find(x => x != null);
                    FieldSet statistics = statisticsAccount == null ? null : PortfolioStatistics.Answer(request, statisticsAccount, requestId);
                    if (statistics != null)
                    {
                        Send(statistics);
                        break;
                    }
                    goto default;
                case 465:
                    // A new model of the user's portfolio management system.
                    if (account != null)
                    {
                        Send(PortfolioModels.Of(request.GetInt(f.FieldPortfolioSystemId)).Create(request, requestId));
                        break;
                    }
                    goto default;
                case 466:
                    // The models of the user's portfolio management system.
                    if (account != null)
                    {
                        foreach (FieldSet model in PortfolioModels.Of(account.UserId).Snapshot(requestId))
                            Send(model);
                        break;
                    }
                    goto default;
                case 468:
                    // A model of the user's portfolio management system removed.
                    FieldSet removed = account == null ? null : PortfolioModels.Of(request.GetInt(f.FieldPortfolioSystemId)).Remove(request.GetInt(f.FieldPortfolioModelId));
                    if (removed != null)
                    {
                        Send(removed);
                        break;
                    }
                    goto default;
                case 482:
                    // The metadata of the user's portfolio management system (its account groups).
                    if (account != null)
                    {
                        PortfolioModels.Of((int)request.GetLong(f.Id)).Save(request);
                        break;
                    }
                    goto default;
                case 497:
                    Dividends(request, requestId);
                    break;
                case 453:
                    // A market algorithm's subscription (or its end).
                    foreach (FieldSet figures in algorithms.Subscribe(request))
                        Send(figures);
                    break;
                case 433:
                    // The subscription to history reload notices: the walk's history never changes
                    // afterwards, so none follows.
                    break;
                default:
                    Console.WriteLine("not handled: message " + code);
                    FieldSet reject = TradingAccount.Message(49, requestId);
                    // The reject names the rejected request (its id), as the terminal logs it.
                    reject.SetLong(f.Id, requestId);
                    reject.SetString(f.Comment, "The stand-in server does not handle message " + code);
                    Send(reject);
                    break;
            }
        }

        /// <summary>
        /// The user's account a request names (its AccountId), or its main account when it names none of them.
        /// </summary>
        private TradingAccount AccountOf(FieldSet request)
        {
            TradingAccount named = request.HasField(f.AccountId) ? userAccounts?.Find(x => x.AccountId == request.GetInt(f.AccountId)) : null;
            return named ?? account;
        }

        /// <summary>
        /// The user's account a report request's login parameter (a key/value group 11, as the terminal's ReportService
        /// sends its filter) names by the account's name, or its main account when it names none of them.
        /// </summary>
        private TradingAccount ReportAccountOf(FieldSet request)
        {
            foreach (FieldSet parameter in request.GetGroups(11))
                if (parameter.GetString(f.Key) == "login")
                    return userAccounts.Find(x => x.Name == parameter.GetString(f.Value)) ?? account;
            return account;
        }

        // The status of a password change (CHANGE_PWD_STATUS) as the terminal reads it (Connections.RequestRoute).
        private const byte PasswordChanged = 0;
        private const byte WrongOldOrNewPassword = 7;

        /// <summary>
        /// A change of the user's password (64): the old password (Password) must be the user's, and the new one
        /// (NewPassword) is its password from then on (the next logon needs it). The answer (64) holds the change's
        /// status: changed, or wrong old or new password.
        /// </summary>
        private void ChangePassword(FieldSet request, int requestId)
        {
            bool changed = UserPasswords.Change(options, account.Login, request.GetStringOrNull(f.Password), request.GetStringOrNull(f.NewPassword));
            FieldSet answer = TradingAccount.Message(64, requestId);
            answer.SetByte(f.ChangePwdStatus, changed ? PasswordChanged : WrongOldOrNewPassword);
            Send(answer);
            Console.WriteLine((changed ? "password changed: " : "password change refused: ") + account.Login);
        }

        /// <summary>
        /// A change of the user's trading password (440): the old one (Password) must be its trading password, and
        /// the new one (NewPassword) is kept as it. The answer is the request's message (440, changed), or its
        /// reject (49, the password invalid).
        /// </summary>
        private void ChangeTradingPassword(FieldSet request, int requestId)
        {
            if (!UserPasswords.ChangeTrading(options, account.Login, request.GetStringOrNull(f.Password), request.GetStringOrNull(f.NewPassword)))
            {
                FieldSet reject = TradingAccount.Message(49, requestId);
                reject.SetLong(f.Id, requestId);
                reject.SetString(f.Comment, "The old trading password is wrong");
                // Its reason: the password is invalid (BusinessReject.RejectReason.PasswordInvalid).
                reject.SetShort(f.ErrorCode, 339);
                Send(reject);
                Console.WriteLine("trading password change refused: " + account.Login);
                return;
            }
            FieldSet answer = TradingAccount.Message(440, requestId);
            answer.SetByte(f.ChangePwdStatus, PasswordChanged);
            Send(answer);
            Console.WriteLine("trading password changed: " + account.Login);
        }

        private void Hello()
        {
            // No encryption key: the terminal then sends the password as it is.
            FieldSet answer = TradingAccount.Message(75, -1);
            answer.SetString(f.ProtocolId, ProtocolFields.ProtocolVersion);
            answer.SetInt(f.MaxSelvifenFieldIndex, f.LastFieldIndex);
            Send(answer);
        }

        private void Logon(FieldSet request, int requestId)
        {
            string login = request.GetString(f.Login);
            string password = request.GetString(f.Password);
            string token = request.GetStringOrNull(f.AccessToken);
            bool tokenValid = token != null && token == Token(login);
            if (!tokenValid && !UserPasswords.Accepts(options, login, password))
            {
                FieldSet reject = TradingAccount.Message(56, requestId);
                reject.SetString(f.Text, "Login/password combination is not valid.");
                reject.SetShort(f.ErrorCode, 1);
                Send(reject);
                Console.WriteLine("logon rejected: " + login);
                return;
            }

            // A cluster login (connection mode 0, also one that logs in again with its access token after
            // a lost connection) gets the access tokens and the servers that serve trades, quotes and
            // history, which are all this one.
            if (request.GetInt(f.ConnectionMode) == 0)
            {
                FieldSet tokens = TradingAccount.Message(42, requestId);
                tokens.SetString(f.AccessToken, Token(login));
                tokens.SetLong(f.FieldAccessTokenLifeTime, 3600);
                tokens.SetString(f.FieldRefreshToken, Token(login) + ".refresh");
                tokens.SetLong(f.FieldRefreshTokenLifeTime, 86400);
                int node = 1;
                foreach (int mode in new[] { 2, 1, 4 })
                {
                    FieldSet group = new FieldSet(30);
                    group.SetInt(f.NodeId, node++);
                    group.SetBool(f.NodeReportable, true);
                    group.SetInt(f.ConnectionMode, mode);
                    FieldSet address = new FieldSet(12);
                    address.SetByte(f.AddressProtocol, 0);
                    address.SetString(f.Value, "127.0.0.1:" + options.Port);
                    group.AddGroup(address);
                    tokens.AddGroup(group);
                }
                Send(tokens);
                Console.WriteLine("cluster logon: " + login);
                return;
            }

            // A user's accounts: its main account, named by its login, and the further ones named by the login
            // and their number; all of the user (the main account's id).
            lock (accounts)
            {
                if (!accounts.TryGetValue(login, out userAccounts))
                {
                    accounts[login] = userAccounts = new List<TradingAccount>();
                    for (int n = 1; n <= options.Accounts; n++)
                        userAccounts.Add(new TradingAccount(++accountCount, n == 1 ? accountCount : userAccounts[0].UserId, n == 1 ? login : login + "-" + n, login, market));
                }
                account = userAccounts[0];
            }
            FieldSet answer = TradingAccount.Message(42, requestId);
            answer.SetString(f.SessionId, Guid.NewGuid().ToString("N"));
            answer.SetInt(f.UserId, account.UserId);
            answer.SetString(f.Login, login);
            answer.SetInt(f.TimeZoneOffset, 0);
            answer.SetString(f.TimeZoneId, "UTC");
            Send(answer);
            Console.WriteLine("logon: " + login);

            // The account's order reports go to the stream that trades: the quote and history streams
            // of a cluster login (modes 1 and 4) log on as the same user but take none.
            // A history stream (mode 4) only needs the logon's answer: its requests go over sockets of
            // their own, and an initial transfer on it would end in a second transfer end for the login.
            int streamMode = request.GetInt(f.ConnectionMode);
            if (streamMode == 4)
                return;
            bool trades = (streamMode & 2) != 0 || (streamMode & (1 | 4)) == 0;
            if (trades)
                foreach (TradingAccount owned in userAccounts)
                    owned.Send = Send;
            SendInitialData(trades);
        }

        /// <summary>
        /// What the server sends after a logon: the route, the trading-session status and calendar, the instrument type and the
        /// instruments, on the stream that trades the account's risk and commission plans and the account with its
        /// balance, its positions and working orders, the user's rights and market data products,
        /// and the property that ends the initial transfer.
        /// </summary>
        private void SendInitialData(bool trades)
        {
            FieldSet route = TradingAccount.Message(105, -1);
            route.SetInt(f.RouteId, Market.RouteId);
            route.SetString(f.Name, Market.RouteName);
            // The route's state: running (5), as the terminal's trading checks read it.
            route.SetByte(f.ActiveFlag, 5);
            route.SetByte(f.TradeMode, 1);
            route.SetInt(f.QuoteRouteId, Market.RouteId);
            // The order types the route takes and their validities, in wire bytes (order type:
            // validity,...): market and limit for day, GTC, IOC and FOK; stop and stop-limit for day and GTC.
            route.SetString(f.TifsForOrderTypes, "1:1,2,3,4;3:1,2,3,4;2:1,2;4:1,2");
            Send(route);
            // The route's brokers (91: one source, 55, each; its name and external id), which its trades name.
            FieldSet brokers = TradingAccount.Message(91, -1);
            brokers.SetInt(f.RouteId, Market.RouteId);
            for (short broker = 1; broker < Market.Brokers.Length; broker++)
            {
                FieldSet source = new FieldSet(55);
                source.SetShort(f.SourceId, broker);
                source.SetString(f.Source, Market.Brokers[broker]);
                source.SetString(f.SourceExtId, Market.Brokers[broker]);
                brokers.AddGroup(source);
            }
            Send(brokers);

            // The trading-session status its instruments are in (119, id 1), as the terminal's trading
            // checks read it: opening, modifying and cancelling orders are allowed (its operations: open;
            // modify; cancel), of the order types the route takes (by wire byte, from 1: market, stop,
            // limit, stop-limit), and positions are not limited to decreasing.
            FieldSet session = TradingAccount.Message(119, -1);
            session.SetLong(f.Id, SessionStatusId);
            session.SetString(f.Name, "Open");
            session.SetBool(f.IsDecreaseOnlyPositionCount, false);
            session.SetString(f.SessionAllowedOperations, "1;1;1");
            session.SetString(f.SessionAllowedOrderTypes, "0;1;1;1;1");
            Send(session);
            SendCalendar(DateTime.UtcNow);

            FieldSet type = TradingAccount.Message(31, -1);
            type.SetString(f.Name, "Forex");
            type.SetInt(f.FieldInstrumentTypeId, 1);
            type.SetInt(f.SuperId, -1);
            Send(type);

            foreach (StandInInstrument instrument in market.Instruments)
            {
                // An option goes out in its underlying's option class (SendOptions).
                if (instrument.UnderlyingId >= 0)
                    continue;
                FieldSet m = TradingAccount.Message(2, -1);
                m.SetInt(f.InstrumentId, instrument.InstrumentId);
                m.SetLong(f.TradableInstrumentId, instrument.TradableId);
                m.SetString(f.Name, instrument.Name);
                m.SetString(f.NameExp1, instrument.Exp1);
                m.SetString(f.NameExp2, instrument.Exp2);
                m.SetString(f.Description, instrument.Description);
                m.SetString(f.FieldTradingExchange, Market.RouteName);
                m.SetDouble(f.PointSize, instrument.PointSize);
                m.SetLong(f.LotSize, instrument.LotSize);
                m.SetDouble(f.LotStep, 0.01);
                m.SetDouble(f.MinimalLot, 0.01);
                m.SetDouble(f.TickCoast, instrument.PointSize * instrument.LotSize);
                m.SetByte(f.Type, instrument.Type);
                m.SetInt(f.FieldInstrumentTypeId, 1);
                m.SetByte(f.TradeMode, 1);
                m.SetInt(f.BaseInstrumentId, -1);
                m.SetInt(f.TradeSessionStatusId, SessionStatusId);
                m.SetInt(f.TradeSessionId, CalendarId);
                m.SetValue(f.RouteIds, new[] { Market.RouteId });
                m.SetValue(f.TradeRouteIds, new[] { Market.RouteId });
                // A stock's market capitalization: its shares at the previous day's close.
                if (instrument.Shares > 0)
                    m.SetDouble(f.FieldMarketCap, instrument.Shares * market.Day(instrument, market.StepAt(DateTime.UtcNow)).PreviousClose);
                Send(m);
                SendOptions(instrument);
            }

            if (trades)
            {
                // The account's currency as an asset (414), which its balance group (asset id 1) names.
                FieldSet asset = TradingAccount.Message(414, -1);
                asset.SetLong(f.Id, 1);
                asset.SetByte(f.Type, 0);
                asset.SetString(f.Name, "USD");
                asset.SetString(f.Description, "US Dollar");
                asset.SetDouble(f.MinChange, 0.01);
                Send(asset);
                // Each equity's shares as an asset (type 1), traded by the equity.
                foreach (StandInInstrument equity in market.Instruments.FindAll(x => x.Type == 2))
                {
                    FieldSet share = TradingAccount.Message(414, -1);
                    share.SetLong(f.Id, 1 + equity.InstrumentId);
                    share.SetByte(f.Type, 1);
                    share.SetString(f.Name, equity.Name);
                    share.SetString(f.Description, equity.Description);
                    share.SetDouble(f.MinChange, 0.01);
                    share.SetLong(f.TradableInstrumentId, equity.TradableId);
                    share.SetInt(f.RouteId, Market.RouteId);
                    Send(share);
                }
                // The account's risk plan (417, id 1, which the account names): one row for every instrument
                // (product type general) that converts a position's result into the account's currency at one
                // cross price for its open and its close, as the server books a close, and counts its open
                // profit and loss toward the margin.
                FieldSet risk = TradingAccount.Message(417, -1);
                risk.SetLong(f.RiskPlanId, 1);
                risk.SetString(f.Name, "Standard");
                FieldSet row = new FieldSet(44);
                row.SetByte(f.ProductType, 0);
                row.SetBool(f.UseSameCrossPriceForOpenClose, true);
                row.SetByte(f.MarginMode, 1);
                risk.AddGroup(row);
                Send(risk);
                // The account's commission plan (409, id 1, which the account names): no fees.
                FieldSet plan = TradingAccount.Message(409, -1);
                plan.SetInt(f.CommisionPlanId, 1);
                plan.SetString(f.Name, "Standard");
                Send(plan);

                foreach (TradingAccount owned in userAccounts)
                    foreach (FieldSet m in owned.Snapshot())
                        Send(m);
                SendCrossRates(market.StepAt(DateTime.UtcNow));
                SendUserAccounts();
                SendPortfolioSystem();
                SendRights();
                foreach (FieldSet product in UserProducts.Of(account.Login).Snapshot())
                    Send(product);
                foreach (FieldSet alert in UserAlerts.Of(account.Login).Snapshot())
                    Send(alert);
                foreach (FieldSet announcement in algorithms.Announcements())
                    Send(announcement);
            }

            FieldSet finish = TradingAccount.Message(68, -1);
            finish.SetString(f.Name, "finishblocktransfer");
            finish.SetString(f.Value, "true");
            Send(finish);
        }

        /// <summary>
        /// The options of an underlying as the server sends them: one option instrument (type 4) based on the
        /// underlying, holding a group (26) for each expiration with its strikes (39), and the contract (57) of
        /// each put and call with its ticker, strike, side and tradable id.
        /// </summary>
        private void SendOptions(StandInInstrument underlying)
        {
            List<StandInInstrument> options = market.Instruments.FindAll(x => x.UnderlyingId == underlying.InstrumentId);
            if (options.Count == 0)
                return;
            FieldSet m = TradingAccount.Message(2, -1);
            m.SetInt(f.InstrumentId, underlying.InstrumentId + 100);
            m.SetLong(f.TradableInstrumentId, underlying.TradableId + 1000);
            m.SetString(f.Name, underlying.Name);
            m.SetString(f.NameExp2, underlying.Exp2);
            m.SetString(f.Description, underlying.Description + " options");
            m.SetString(f.FieldTradingExchange, Market.RouteName);
            m.SetDouble(f.PointSize, options[0].PointSize);
            m.SetLong(f.LotSize, options[0].LotSize);
            m.SetDouble(f.LotStep, 1);
            m.SetDouble(f.MinimalLot, 1);
            m.SetDouble(f.TickCoast, options[0].PointSize * options[0].LotSize);
            m.SetByte(f.Type, 4);
            m.SetInt(f.FieldInstrumentTypeId, 1);
            m.SetByte(f.TradeMode, 1);
            m.SetInt(f.BaseInstrumentId, underlying.InstrumentId);
            // Its options may be exercised on any day up to the expiration (American, 1).
            m.SetByte(f.ExerciseStyle, 1);
            m.SetInt(f.TradeSessionId, CalendarId);
            m.SetValue(f.RouteIds, new[] { Market.RouteId });
            m.SetValue(f.TradeRouteIds, new[] { Market.RouteId });
            long contractId = 0;
            foreach (DateTime expiry in new SortedSet<DateTime>(options.ConvertAll(x => x.Expiry)))
            {
                contractId++;
                List<StandInInstrument> series = options.FindAll(x => x.Expiry == expiry);
                FieldSet date = new FieldSet(26);
                date.SetLong(f.ContractId, contractId);
                date.SetDateTime(f.ContractMonthDate, expiry);
                date.SetDateTime(f.LastTradeDate, expiry);
                // The terminal takes the first series whose first-trade date has not passed as the option
                // root's current one, and resolves the root's underlying through it: the expiration here.
                date.SetDateTime(f.FirstTradeDate, expiry);
                date.SetInt(f.TradeSessionStatusId, SessionStatusId);
                foreach (double strike in new SortedSet<double>(series.ConvertAll(x => x.Strike)))
                {
                    FieldSet row = new FieldSet(39);
                    row.SetDouble(f.StrikePrice, strike);
                    row.SetBool(f.EnableCall, series.Exists(x => x.Strike == strike && !x.Put));
                    row.SetBool(f.EnablePut, series.Exists(x => x.Strike == strike && x.Put));
                    date.AddGroup(row);
                }
                m.AddGroup(date);
                foreach (StandInInstrument option in series)
                {
                    FieldSet contract = new FieldSet(57);
                    contract.SetLong(f.ContractId, contractId);
                    contract.SetLong(f.OptionContractId, option.InstrumentId);
                    contract.SetString(f.Name, option.Name);
                    contract.SetDouble(f.StrikePrice, option.Strike);
                    contract.SetByte(f.OptionType, (byte)(option.Put ? 1 : 0));
                    contract.SetLong(f.TradableInstrumentId, option.TradableId);
                    contract.SetString(f.Description, option.Description);
                    m.AddGroup(contract);
                }
            }
            Send(m);
        }

        /// <summary>
        /// The accounts of the user (416, keyed by the user id): each account it holds, with no management fee.
        /// </summary>
        private void SendUserAccounts()
        {
            FieldSet m = TradingAccount.Message(416, -1);
            m.SetLong(f.Id, account.UserId);
            m.SetInt(f.UserId, account.UserId);
            m.SetInt(f.AssetId, 1);
            m.SetInt(f.CounterAccountId, account.AccountId);
            m.SetBool(f.ActivateMamFee, false);
            foreach (TradingAccount owned in userAccounts)
            {
                FieldSet allocation = new FieldSet(42);
                allocation.SetInt(f.AccountId, owned.AccountId);
                allocation.SetByte(f.MamAccountManagementFeeType, 0);
                allocation.SetDouble(f.MamAccountManagementFee, 0);
                allocation.SetDouble(f.MamAccountPerformanceFee, 0);
                m.AddGroup(allocation);
            }
            Send(m);
        }

        /// <summary>
        /// The user's portfolio management system (463, created; named by the user's login, as the terminal
        /// looks it up), each of the user's accounts in it, in no model yet (464, model -1), the system's models (467) and its
        /// metadata (482: the account groups the terminal saved).
        /// </summary>
        private void SendPortfolioSystem()
        {
            FieldSet system = TradingAccount.Message(463, -1);
            system.SetInt(f.FieldPortfolioSystemId, account.UserId);
            system.SetInt(f.FieldStatus, 0);
            system.SetString(f.Login, account.Login);
            system.SetString(f.Name, account.Login);
            system.SetInt(f.OrderLinkType, 0);
            Send(system);
            foreach (TradingAccount owned in userAccounts)
            {
                FieldSet investor = TradingAccount.Message(464, -1);
                investor.SetInt(f.FieldPortfolioSystemId, account.UserId);
                investor.SetInt(f.FieldPortfolioModelId, -1);
                investor.SetInt(f.AccountId, owned.AccountId);
                // The account's state in the system: out of any model (1).
                investor.SetInt(f.FieldStatus, 1);
                Send(investor);
            }
            foreach (FieldSet model in PortfolioModels.Of(account.UserId).Snapshot(-1))
                Send(model);
            foreach (FieldSet item in PortfolioModels.Of(account.UserId).Metadata())
                Send(item);
        }

        /// <summary>
        /// The user's rights, as server properties: a rule (owner type 1, the user, by user id; name=1,
        /// or name=value) for each function this server serves (trading, on the user's own accounts too, and the views of
        /// its quotes, orders, positions, account and reports), the feature flag (owner type 3) of
        /// orders with stop loss/take profit, and the report it serves.
        /// </summary>
        private void SendRights()
        {
            foreach (string rule in UserRules)
            {
                FieldSet m = TradingAccount.Message(68, -1);
                m.SetString(f.Name, "RULE");
                m.SetString(f.Value, rule.Contains("=") ? rule : rule + "=1");
                m.SetInt(f.OwnerType, 1);
                m.SetLong(f.Id, account.UserId);
                Send(m);
            }
            FieldSet flag = TradingAccount.Message(68, -1);
            flag.SetString(f.Name, "PROTECTIVE_ORDERS");
            flag.SetString(f.Value, "true");
            flag.SetInt(f.OwnerType, 3);
            flag.SetLong(f.Id, account.UserId);
            Send(flag);
            // The reports this server answers (472), by key and id: the open positions, the account
            // performance's trades (149) and balance operations (150), and the order history's order book.
            string[][] reports = { new[] { "_REPORTKEY_Positions Report", "1" }, new[] { "_TECHNICALREPORTKEY_Trades history", "149" }, new[] { "_TECHNICALREPORTKEY_Account operations", "150" },
                new[] { "_TECHNICALREPORTKEY_Order Book Report", TradingAccount.OrderBookReportId.ToString() } };
            foreach (string[] key in reports)
            {
                FieldSet report = TradingAccount.Message(68, -1);
                report.SetString(f.Name, key[0]);
                report.SetString(f.Value, key[1]);
                Send(report);
            }
        }

        /// <summary>
        /// The dividends (498) that have a date (declared, ex-dividend, on record or paid) in the request's
        /// range, of one instrument (level 0) or of all: each equity pays its dividend every quarter,
        /// ex-dividend on the 15th of March, June, September and December, declared 30 days before, on
        /// record the next day, paid 15 days after.
        /// </summary>
        private void Dividends(FieldSet request, int requestId)
        {
            DateTime from = request.GetDateTime(f.BeginDayDate), to = request.GetDateTime(f.EndDayDate);
            bool one = request.HasField(f.Type) && request.GetByte(f.Type) == 0;
            FieldSet answer = TradingAccount.Message(498, requestId);
            foreach (StandInInstrument instrument in market.Instruments)
            {
                if (instrument.Dividend <= 0 || one && instrument.TradableId != request.GetLong(f.TradableInstrumentId))
                    continue;
                for (DateTime ex = new DateTime(from.Year - 1, 3, 15); ex <= to.AddDays(30); ex = ex.AddMonths(3))
                {
                    DateTime declared = ex.AddDays(-30), record = ex.AddDays(1), paid = ex.AddDays(15);
                    if (!Array.Exists(new[] { declared, ex, record, paid }, date => date >= from && date <= to))
                        continue;
                    FieldSet dividend = new FieldSet(102);
                    dividend.SetDateTime(f.FieldAnnouncementDate, declared);
                    dividend.SetDateTime(f.FieldDeclarationDate, declared);
                    dividend.SetDateTime(f.FieldRecordDate, record);
                    dividend.SetDateTime(f.FieldExDate, ex);
                    dividend.SetDateTime(f.FieldPaymentDate, paid);
                    dividend.SetDouble(f.Amount, instrument.Dividend);
                    dividend.SetString(f.FieldUnit, instrument.Name);
                    dividend.SetString(f.Name, instrument.Description);
                    dividend.SetString(f.Description, instrument.Exp2);
                    dividend.SetLong(f.TradableInstrumentId, instrument.TradableId);
                    dividend.SetString(f.FieldTradingExchange, Market.RouteName);
                    answer.AddGroup(dividend);
                }
            }
            Send(answer);
        }

        // The id of the trading-session status its instruments are in.
        private const int SessionStatusId = 1;

        // The id of the trading calendar its instruments trade by, and of the calendar's one period.
        private const int CalendarId = 1;
        private const int MainPeriodId = 1;

        // The day (UTC) the last calendar sent begins.
        private DateTime calendarDay;

        /// <summary>
        /// The trading calendar (85) its instruments trade by (their TradeSessionId): the walk trades round the
        /// clock, so its day is the market's UTC day, begun at midnight, and every day of the week (31, by day
        /// index) is one main continuous period (20) from midnight to midnight, the current one, in which opening,
        /// modifying and cancelling orders of the route's types are allowed as in its trading-session status.
        /// </summary>
        private void SendCalendar(DateTime now)
        {
            calendarDay = now.Date;
            FieldSet calendar = TradingAccount.Message(85, -1);
            calendar.SetLong(f.Id, CalendarId);
            calendar.SetString(f.Name, Market.RouteName);
            calendar.SetString(f.TimeZoneId, "UTC");
            calendar.SetDateTime(f.BeginDayDate, calendarDay);
            calendar.SetBool(f.BlockTrading, false);
            calendar.SetInt(f.TradeSessionCurrentPeriodId, MainPeriodId);
            FieldSet period = new FieldSet(20);
            period.SetLong(f.Id, MainPeriodId);
            period.SetString(f.Name, "Main");
            // Day period 1 (main), period type 1 (main continuous), sub-period type 2 (continuous).
            period.SetByte(f.SessionDayPeriod, 1);
            period.SetByte(f.SessionPeriodType, 1);
            period.SetByte(f.SessionSubPeriodType, 2);
            period.SetBool(f.IsDecreaseOnlyPositionCount, false);
            period.SetString(f.SessionAllowedOperations, "1;1;1");
            period.SetString(f.SessionAllowedOrderTypes, "0;1;1;1;1");
            // Its times as offsets from 1970-01-01: 00:00 to 24:00.
            DateTime midnight = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            for (int day = 0; day < 7; day++)
            {
                FieldSet times = new FieldSet(31);
                times.SetInt(f.DayIndex, day);
                times.SetDateTime(f.SessionBegin, midnight);
                times.SetDateTime(f.SessionEnd, midnight.AddDays(1));
                period.AddGroup(times);
            }
            calendar.AddGroup(period);
            Send(calendar);
        }

        private static readonly string[] UserRules =
        {
            "FUNCTION_TRADING", "SELF_TRADING", "FUNCTION_CHART", "FUNCTION_WATCHLIST", "FUNCTION_LEVEL2", "FUNCTION_ORDER_BOOK",
            "FUNCTION_SHOW_ORDERS", "FUNCTION_SHOW_POSITIONS", "FUNCTION_TRADES", "FUNCTION_ACCOUNTS", "FUNCTION_ASSETS",
            "FUNCTION_EVENT_LOG", "FUNCTION_SYMBOL_INFO", "FUNCTION_POSITION_BALANCE", "FUNCTION_REPORT",
            // The account performance, taken from the trades it sends.
            "FUNCTION_ACC_PERF",
            // The chart's cluster and market profile styles, built from the trades it streams and its trade history.
            "FUNCTION_CHART_CLUSTER", "FUNCTION_CHART_MARKET_PROFILE",
            // The chart's volume profile, VWAP and volume dots, worked out by the chart from the same bars and trades.
            "FUNCTION_CHART_VOLUME_PROFILE", "FUNCTION_CHART_VWAP", "FUNCTION_CHART_VOLUME_DOTS",
            // Price alerts, kept by the server.
            "FUNCTION_ALERTS",
            // The portfolio manager's accounts and models, with the statistics worked out from the account.
            "FUNCTION_PORTFOLIO_MANAGER",
            // The time & sales, matrix, ladder, scalper and grid views of the quotes, trades and depth it streams,
            // and the basket, risk calculator and currency exposure of the orders and positions it keeps.
            "FUNCTION_LEVEL3", "FUNCTION_MATRIX", "FUNCTION_SUPER_DOM", "FUNCTION_SCALPER", "FUNCTION_GRID",
            "FUNCTION_BASKET", "FUNCTION_RISK_CALCULATOR", "FUNCTION_CUR_EXP",
            // The walk trades round the clock: no trading session times apply.
            "FUNCTION_IGNORE_TRADE_SESSION_TIME",
            // The option trader over the option chain it serves, with its analyzer, volatility smile and trading tabs.
            "FUNCTION_OPTION_TRADER", "FUNCTION_OPTION_TRADER_ANALYZER", "FUNCTION_OPTION_TRADER_VOLATILITY_LAB",
            "FUNCTION_OPTION_TRADER_POSITIONS", "FUNCTION_OPTION_TRADER_WORKING_ORDERS", "FUNCTION_OPTION_TRADER_TEST_ON_PAPER",
            // The script builder: the user writes, compiles and edits his own indicators and strategies.
            "FUNCTION_SCRIPT_BUILDER", "FUNCTION_BUILDER",
            // Its one route and instrument types are the user's to see, and his working orders his
            // to modify (type, amount, price, validity).
            "VISIBILITY_ROUTE=$ALL$", "VISIBILITY_INSTRUMENT_TYPE=$ALL$",
            "FUNCTION_MODIFY_ORDERTYPE", "FUNCTION_MODIFY_AMOUNT", "FUNCTION_MODIFY_PRICE", "FUNCTION_MODIFY_TIF",
            // The market panels over what it serves: the aggressor balance of the trades it answers (each names its
            // buyer's and seller's broker), the trading ideas and portfolio instruments it sends (none), the high/low
            // and gainers/losers lists of the algorithms it announces.
            "FUNCTION_AGGRESSOR_BALANCE", "FUNCTION_MARKET_SIGNALS", "FUNCTION_INSTRUMENT_PORTFOLIO",
            "FUNCTION_HIGH_LOW_ALGORITHM", "FUNCTION_GAINERS_LOSERS_ALGORITHM",
            // Stop loss and take profit of orders and positions, kept with the order (and as orders bound to a position).
            "FUNCTION_SLTP",
            // The heatmap of its stocks' list, each stock with its market capitalization.
            "FUNCTION_HEATMAP",
            // The dividends calendar of the equities it sends.
            "FUNCTION_DIVIDENDS",
            // The account's operations (its deposit and withdrawal requests) and the products it offers (UserProducts);
            // a reserved withdrawal, taken from the balance at once.
            "FUNCTION_FUNDING", "FUNCTION_PRODUCTS", "FUNCTION_RESERVER_WITHDRAWAL",
            // Transfers between the user's accounts, and the change of its password and trading password.
            "FUNCTION_PART_IN_TRANSFER", "ALLOW_CHANGE_PASSWORD"
        };

        /// <summary>
        /// Subscribe or unsubscribe (action 1) the instruments of the request's groups; the answer
        /// (84) lists them back, and a newly subscribed instrument gets its quote at once.
        /// </summary>
        private void Subscribe(FieldSet request, int requestId)
        {
            bool unsubscribe = request.GetByte(f.SubscriptionAction) == 1;
            HashSet<long> added = new HashSet<long>();
            FieldSet answer = TradingAccount.Message(84, requestId);
            answer.SetInt(f.DelayPeriod, 0);
            foreach (FieldSet item in request.GetGroups(2))
            {
                long tradableId = item.GetLong(f.TradableInstrumentId);
                lock (subscriptions)
                {
                    if (!subscriptions.TryGetValue(tradableId, out HashSet<int> services))
                        subscriptions[tradableId] = services = new HashSet<int>();
                    if (unsubscribe)
                        services.Remove(item.GetInt(f.SubscriptionType));
                    else if (services.Add(item.GetInt(f.SubscriptionType)))
                        added.Add(tradableId);
                    if (services.Count == 0)
                        subscriptions.Remove(tradableId);
                }
                FieldSet echo = new FieldSet(2);
                echo.SetLong(f.TradableInstrumentId, tradableId);
                echo.SetInt(f.RouteId, item.GetInt(f.RouteId));
                echo.SetInt(f.SubscriptionType, item.GetInt(f.SubscriptionType));
                if (item.HasField(f.GroupId))
                    echo.SetInt(f.GroupId, item.GetInt(f.GroupId));
                answer.AddGroup(echo);
            }
            Send(answer);
            if (!unsubscribe)
                SendStep(DateTime.UtcNow, added);
        }

        private void OnStepped(DateTime time)
        {
            SendStep(time, null);
        }

        /// <summary>
        /// The market's step to the subscribed instruments: each one's quote, trade (every fourth step) and depth, and the
        /// algorithms' figures; or, to a new subscription, only the current quote and depth of the instruments it added
        /// (the step's trade and figures went out with the step).
        /// </summary>
        private void SendStep(DateTime time, HashSet<long> added)
        {
            if (closed)
                return;
            KeyValuePair<long, HashSet<int>>[] subscribed;
            lock (subscriptions)
                subscribed = new List<KeyValuePair<long, HashSet<int>>>(subscriptions).FindAll(x => added == null || added.Contains(x.Key)).ToArray();
            long step = market.StepAt(time);
            try
            {
                // The calendar again at the change of the UTC day, begun at the new day's midnight.
                if (added == null && calendarDay != default(DateTime) && time.Date != calendarDay)
                    SendCalendar(time);
                if (added == null && account != null && step % 10 == 0)
                    SendCrossRates(step);
                foreach (KeyValuePair<long, HashSet<int>> item in subscribed)
                {
                    StandInInstrument instrument = market.Find(item.Key);
                    if (instrument == null)
                        continue;
                    double bid = market.Bid(instrument, step);
                    double ask = market.Ask(instrument, step);

                    FieldSet quote = TradingAccount.Message(1, -1);
                    quote.SetLong(f.TradableInstrumentId, instrument.TradableId);
                    quote.SetInt(f.RouteId, Market.RouteId);
                    quote.SetDouble(f.Bid, bid);
                    quote.SetDouble(f.Ask, ask);
                    quote.SetDouble(f.BidVolume, 1000000);
                    quote.SetDouble(f.AskVolume, 1000000);
                    quote.SetDateTime(f.Date, time);
                    Send(quote);

                    // Every fourth step also trades, at the mid, bought or sold as the mid moved, between two of the
                    // route's brokers.
                    if (added == null && step % 4 == 0)
                    {
                        FieldSet trade = TradingAccount.Message(103, -1);
                        trade.SetLong(f.TradableInstrumentId, instrument.TradableId);
                        trade.SetInt(f.RouteId, Market.RouteId);
                        trade.SetDouble(f.Price, instrument.Round((bid + ask) / 2));
                        trade.SetDouble(f.Volume, Market.TradeVolume);
                        trade.SetByte(f.Type, market.TradeSide(instrument, step));
                        trade.SetInt(f.SourceBuyerSellerId, market.TradeBrokers(instrument, step));
                        trade.SetDateTime(f.Date, time);
                        Send(trade);
                    }

                    // Level 2: five levels a side around the quote.
                    FieldSet depth = TradingAccount.Message(111, -1);
                    depth.SetLong(f.TradableInstrumentId, instrument.TradableId);
                    depth.SetInt(f.RouteId, Market.RouteId);
                    depth.SetByte(f.Type, 1);
                    for (int level = 0; level < 5; level++)
                    {
                        // Sides as the terminal's depth reads them: 1 bid, 2 ask.
                        foreach (byte side in new byte[] { 1, 2 })
                        {
                            FieldSet row = new FieldSet(7);
                            row.SetByte(f.Side, side);
                            // The terminal keeps one quote per quote id (market maker): one a level.
                            row.SetString(f.QuoteId, Market.RouteName + (level + 1));
                            row.SetDouble(f.Price, instrument.Round(side == 1 ? bid - level * instrument.PointSize : ask + level * instrument.PointSize));
                            row.SetDouble(f.Volume, 1000000 * (level + 1));
                            row.SetInt(f.NumbersOfOrders, level + 1);
                            row.SetDateTime(f.Date, time);
                            depth.AddGroup(row);
                        }
                    }
                    Send(depth);
                }
                if (added == null)
                    foreach (FieldSet figures in algorithms.Step(step))
                        Send(figures);
            }
            catch (Exception)
            {
                closed = true;
            }
        }

        /// <summary>
        /// The cross rates (87) of the instruments' currencies into the account's (USD), one group (34) each
        /// (currency, USD, rate at the mid): the terminal converts the results of instruments quoted in another
        /// currency by them. Sent after the logon and every tenth step.
        /// </summary>
        private void SendCrossRates(long step)
        {
            FieldSet rates = TradingAccount.Message(87, -1);
            foreach (StandInInstrument instrument in market.Instruments)
            {
                string currency = instrument.Exp1 == "USD" ? instrument.Exp2 : instrument.Exp1;
                if (instrument.Type != 1 || currency == null || currency == "USD")
                    continue;
                double mid = (market.Bid(instrument, step) + market.Ask(instrument, step)) / 2;
                FieldSet rate = new FieldSet(34);
                rate.SetString(f.NameExp1, currency);
                rate.SetString(f.NameExp2, "USD");
                rate.SetDouble(f.Price, instrument.Exp1 == "USD" ? 1 / mid : mid);
                rates.AddGroup(rate);
            }
            Send(rates);
        }

        /// <summary>
        /// Bars of the walk for the asked instrument and range (404), one tick group each. The
        /// period is in minutes; 0 asks the ticks.
        /// </summary>
        private void History(FieldSet request, int requestId)
        {
            // The terminal's request (InstrumentUpdateRequest) names the instrument by its tradable id,
            // or a continuous one by its instrument id under the portfolio id tag.
            StandInInstrument instrument = null;
            if (request.HasField(f.TradableInstrumentId))
                instrument = market.Find(request.GetLong(f.TradableInstrumentId));
            else if (request.HasField(f.PortfolioId))
                instrument = market.Instruments.Find(x => x.InstrumentId == request.GetInt(f.PortfolioId));
            FieldSet answer = TradingAccount.Message(404, requestId);
            if (instrument != null)
            {
                DateTime to = request.HasField(f.EndTime) ? request.GetDateTime(f.EndTime) : DateTime.UtcNow;
                DateTime from = request.HasField(f.StartTime) ? request.GetDateTime(f.StartTime) : to.AddDays(-1);
                int minutes = request.HasField(f.HistoryPerionType) ? request.GetShort(f.HistoryPerionType) : 1;
                int count = 0;
                if (minutes == 0)
                    Ticks(answer, instrument, from, to, request.HasField(f.BarsType) && request.GetByte(f.BarsType) == ServerTradesType);
                else foreach (Market.Bar bar in market.Bars(instrument, from, to, TimeSpan.FromMinutes(Math.Max(1, minutes))))
                {
                    // The whole asked range, in answers of at most 5000 bars each.
                    if (++count > 5000 && count % 5000 == 1)
                    {
                        Send(answer);
                        answer = TradingAccount.Message(404, requestId);
                    }
                    FieldSet tick = new FieldSet(23);
                    tick.SetDateTime(f.Timestamp, bar.Time);
                    tick.SetDouble(f.Open, bar.Open);
                    tick.SetDouble(f.High, bar.High);
                    tick.SetDouble(f.Low, bar.Low);
                    tick.SetDouble(f.ClosePrice, bar.Close);
                    tick.SetLong(f.Ticks, bar.Ticks);
                    answer.AddGroup(tick);
                }
            }
            // The last answer ends the request.
            answer.SetBool(f.ResponceEnd, true);
            Send(answer);
        }

        /// <summary>
        /// The server's history type of trades (0 bid, 1 trades, 2 ask).
        /// </summary>
        private const byte ServerTradesType = 1;

        /// <summary>
        /// The ticks of the walk in a range (period 0), at most the latest 5000: every step's quote
        /// (bid, ask and their sizes), or for the trades history every fourth step's trade at the
        /// mid with its brokers, as the quotes and trades are streamed.
        /// </summary>
        private void Ticks(FieldSet answer, StandInInstrument instrument, DateTime from, DateTime to, bool trades)
        {
            long last = market.StepAt(to < DateTime.UtcNow ? to : DateTime.UtcNow);
            long first = Math.Max(market.StepAt(from), last - (trades ? 4 : 1) * 5000 + 1);
            for (long step = first; step <= last; step++)
            {
                if (trades && step % 4 != 0)
                    continue;
                double bid = market.Bid(instrument, step);
                double ask = market.Ask(instrument, step);
                FieldSet tick = new FieldSet(23);
                tick.SetDateTime(f.Timestamp, market.TimeOf(step));
                if (trades)
                {
                    tick.SetDouble(f.Price, instrument.Round((bid + ask) / 2));
                    tick.SetDouble(f.Volume, Market.TradeVolume);
                    tick.SetByte(f.Type, market.TradeSide(instrument, step));
                    tick.SetInt(f.SourceBuyerSellerId, market.TradeBrokers(instrument, step));
                }
                else
                {
                    tick.SetDouble(f.Bid, bid);
                    tick.SetDouble(f.Ask, ask);
                    tick.SetDouble(f.BidVolume, 1000000);
                    tick.SetDouble(f.AskVolume, 1000000);
                }
                answer.AddGroup(tick);
            }
        }

        private void Send(FieldSet message)
        {
            if (!closed)
                channel.Write(message);
        }

        private static string Token(string login)
        {
            return "standin-" + login;
        }
    }
}
