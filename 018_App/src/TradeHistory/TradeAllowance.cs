/*
 * Decides whether the current user may take trading actions in the terminal: place, modify, cancel
 * or execute orders, close or modify positions, and attach stop-loss or take-profit. Each public
 * Check method runs an ordered chain of private predicates and returns a TradeAccessResult. That
 * result carries the first failing IsAllowedResponceReason, or is an allowed result when every
 * step passes. The predicates read rules and feature flags through
 * TradeApplication.Instance.TradeManager, routes from route caches, and session data from
 * CachedInstrument. The batch Check methods run one single-item check on each array element and
 * fold the results into a TradeAccessResultSet. The static LastCheckKind records which kind of
 * check ran most recently, and LogReason stores a timestamped line under that kind.
 */
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using OrderTypes;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using LorbeVik.Cache.Instruments;
using LorbeVik.Cache.Orders;
using LorbeVik.Cache.Routes;

namespace TradeHistory
{
    using Rules = com.TalnoNor.Trading.cache.Rules;
    using ContactMethod = Trading.Orders.MessengerType;

    /// <summary>
    /// Контроллер, управляющий доступом пользователя к основным действиям в терминале.
    /// </summary>
    public partial class TradeAllowance
    {
        /// <summary>
        /// Numeric order-type codes. They are compared with the order type passed in, with
        /// order.OrderType and with the lists that routes and sessions return. OrderTypePosition
        /// makes CheckNewOrder return allowed early, and OrderTypeBind and OrderTypeTrailingStop
        /// select extra permission checks.
        /// </summary>
        private const int OrderTypeLimit = 10030;
        private const int OrderTypeMarket = 10031;
        private const int OrderTypeTrailingStop = 10034;
        private const int OrderTypePosition = 10070;
        private const int OrderTypeStop = 10073;
        private const int OrderTypeBind = 10076;

        /// <summary>
        /// Time-in-force codes. The first four are probed in CheckPositionModify and
        /// CheckPositionCloseAdvanced, which require at least one of them to be usable for market
        /// orders. TifGtc and TifGtcExtended are the only durations IsDurationAllowed can accept.
        /// </summary>
        private const int TifDay = 10008;
        private const int TifIoc = 10010;
        private const int TifGtc = 10011;
        private const int TifFok = 11003;
        private const int TifGtcExtended = 11009;

        /// <summary>
        /// Route.RouteStatus value that IsRouteRunning treats as running; any other status counts
        /// as stopped.
        /// </summary>
        private const int RouteStatusRunning = 5;

        /// <summary>
        /// DeliveryMethod values checked by IsDeliveryMethodAllowed. The first is accepted only for
        /// MultiAsset accounts, the second only for accounts of any other type. Other values impose
        /// no restriction.
        /// </summary>
        private const int DeliveryPhysicalSystem = 0;
        private const int DeliveryPhysicalNonSystem = 1;

        /// <summary>
        /// Вид последней выполненной проверки.
        /// </summary>
        public static StatusCode LastCheckKind;
        /// <summary>
        /// Raised by LogReason after each write, with a null sender and empty arguments, so
        /// subscribers must re-read ReasonLog themselves to see what changed.
        /// </summary>
        public static event EventHandler LogChanged;

        /// <summary>
        /// Holds one entry per check kind, keyed by the StatusCode name. A new reason for the same
        /// kind replaces the earlier one rather than accumulating.
        /// </summary>
        public static ConcurrentDictionary<string, string> ReasonLog = new ConcurrentDictionary<string, string>();

        /// <summary>
        /// Records a reason under the kind of the check that ran last. LastCheckKind is a single
        /// static field shared by all callers, so the key is whatever check assigned it most
        /// recently. Call this right after the check it describes.
        /// </summary>
        public static void LogReason(string reason)
        {
            string type = LastCheckKind.ToString();
            // Entry format is server time with milliseconds, then the kind, then the reason, for
            // example "14:03:07.125 : NewOrder : route stopped". The kind appears both as the
            // dictionary key and inside the text.
            ReasonLog[type] = Utils.ServerTime.ToString("HH:mm:ss.fff") + " : " + type + " : " + reason;
            if (LogChanged != null)
                LogChanged(null, EventArgs.Empty);
        }

        /// <summary>
        /// Определяет можно ли отправить заявку по данному инструменту с заданным типом заявки.
        /// </summary>
        public static TradeAccessResult CheckNewOrder(List<Account> accs, IInstrument ins, int orderType, ProductType productType, int orderTIF = -1, bool ignoreLockTrading = false, bool isValidateTrading = true, bool CheckSession = true, bool ignoreCheckLastQuote = false, bool ignorePositionCloseOnly = false, bool ignoreAccount = false)
        {
            // Fetched once so the route and session checks below use the same manager. Without it,
            // IsRouteRunning and IsSessionOperationAllowed fall back to
            // TradeApplication.Instance.TradeManager on their own.
            TradingDataManager MDC = TradeApplication.Instance.TradeManager;
            // Set before any early return, so a reason logged afterwards lands under NewOrder even
            // when the password lock rejects the order.
            LastCheckKind = StatusCode.NewOrder;

            // ignoreLockTrading skips both the password lock here and the override lock below.
            // isValidateTrading gates only the override lock.
            if (!ignoreLockTrading && Utils.IsEnabled)
                return TradeAccessResult.Create(IsAllowedResponceReason.LockTradingByPassword);

            if (isValidateTrading && !ignoreLockTrading && !IsTradingUnlocked())
                return TradeAccessResult.Create(IsAllowedResponceReason.LockTrading);

            // Position orders bypass every later step once the two lock checks have passed,
            // including account presence, instrument rules and sessions.
            if (orderType == OrderTypePosition)
                return TradeAccessResult.CreateAllowed();

            // Both operands are plain bools, so the non-short-circuit & gives the same result as
            // &&. The list must be non-empty with a non-null first element. Later elements may be
            // null; the list predicates skip them.
            if (!ignoreAccount & isValidateTrading)
            {
                if (accs == null || accs.Count == 0 || accs[0] == null)
                    return TradeAccessResult.Create(IsAllowedResponceReason.WrongAccount);
            }

            // The instrument rule is read from the instrument's own DataCache. A null instrument
            // passes this step and most later instrument steps.
            if (isValidateTrading && orderType != OrderTypePosition && !IsInstrumentTradingAllowed(ins))
                return TradeAccessResult.Create(IsAllowedResponceReason.RuleFunctionTrading);

            // List overload: null entries are skipped, and ReadonlyBlocked accounts are still
            // accepted here, unlike the single-account overload.
            if (isValidateTrading && !IsAccountTradingAllowed(accs))
                return TradeAccessResult.Create(IsAllowedResponceReason.RuleFunctionTrading);

            // Fails when any listed account belongs to the current user, or to the user of the
            // first active connection, and lacks SELF_TRADING.
            if (isValidateTrading && !IsSelfTradingAllowed(accs))
                return TradeAccessResult.Create(IsAllowedResponceReason.RuleFunctionSelfTrading);

            // Placement requires a FullyOpen instrument; the TradingHalt exception applies only to
            // cancellation.
            if (isValidateTrading && orderType != OrderTypePosition && !IsTradingModeAllowed(ins, false))
                return TradeAccessResult.Create(IsAllowedResponceReason.InstrumentTradingMode);

            // Not gated by isValidateTrading, so delivery compatibility is enforced even when
            // trading validation is off. A null list and null accounts pass.
            if (!AreDeliveryMethodsAllowed(ins, accs))
                return TradeAccessResult.Create(IsAllowedResponceReason.InstrumentForAccountDelivery);

            // A stopped route is tolerated only when every account in accs may trade out of
            // session. A null list makes IsTradableOutOfSession false, so in that case the route
            // must be running.
            if (isValidateTrading && !IsRouteRunning(ins, MDC) && !IsTradableOutOfSession(accs))
                return TradeAccessResult.Create(IsAllowedResponceReason.RouteNotRunning);

            // With a non-null instrument, an empty but non-null account list fails here, because
            // IsAnyAccountInstrumentVisible starts from false. An empty list can only reach this
            // step when ignoreAccount is set.
            if (isValidateTrading && !IsAnyAccountInstrumentVisible(accs, ins))
                return TradeAccessResult.Create(IsAllowedResponceReason.NotVisibleInstrumentRoute);

            // Only trailing-stop orders need a last quote, so ignoreCheckLastQuote changes the
            // outcome only for OrderTypeTrailingStop.
            if (isValidateTrading && !ignoreCheckLastQuote && !IsLastQuoteAvailable(ins, orderType))
                return TradeAccessResult.Create(IsAllowedResponceReason.NoLastQuote);

            // Asks whether opening is allowed in the instrument's current session. The accounts
            // are passed so that out-of-session permission on all of them can lift the
            // restriction.
            if (isValidateTrading && orderType != OrderTypePosition && !IsSessionOperationAllowed(ins, SessionOpeartions.Open, MDC, accs))
                return TradeAccessResult.Create(IsAllowedResponceReason.OperationNotAllowedBySession);
            // Checked regardless of isValidateTrading, so a session with BlockTrading rejects new
            // orders even when validation is off.
            if (ins != null && ins.Session.BlockTrading)
                return TradeAccessResult.Create(IsAllowedResponceReason.OperationNotAllowedBySession);

            // Bound orders need the bind function on every account, plus a route entry for the
            // lookup key with at least one TIF. Trailing stops need the trailing-stop function
            // instead.
            if (orderType == OrderTypeBind)
            {
                if (!IsBinpriviTecllowed(accs))
                    return TradeAccessResult.Create(IsAllowedResponceReason.RuleOCO);

                if (ins != null)
                {
                    // When Utils.IsHeartbeatOk is true, the route is looked up under the literal
                    // key -99999 rather than OrderTypeBind. The order then passes only if the
                    // route maps that key to a non-empty TIF list. A route that is not found skips
                    // the test.
                    int odrType = Utils.IsHeartbeatOk ? -99999 : OrderTypeBind;
                    var route = ins.DataCache.RouteCache.FindRouteByName(ins.RouteName);
                    if (route != null && (!route.DictOrderTypeTifs.ContainsKey(odrType) || route.DictOrderTypeTifs[odrType].Count == 0))
                        return TradeAccessResult.Create(IsAllowedResponceReason.NotAllowedRouteOrderType);
                }
            } else if (orderType == OrderTypeTrailingStop)
            {
                if (!IsTrailingStopAllowed(accs))
                    return TradeAccessResult.Create(IsAllowedResponceReason.RuleTrStop);
            }
            // CheckSession lets callers skip only this session order-type test; the Open-operation
            // session test above still runs under isValidateTrading.
            if (CheckSession && orderType != OrderTypePosition && !IsOrderTypeAllowedBySession(ins, orderType))
                return TradeAccessResult.Create(IsAllowedResponceReason.OrderTypeNotAllowedBySession);

            // A TIF rejection is waived only for trailing stops when
            // FUNCTION_DONT_USE_ROUTE_SETTING_FOR_CLOSE_TS_ORDER is allowed.
            // IsOrderTypeAllowedBySession applies the same exemption to session order types.
            if (isValidateTrading && !IsTifAllowedByRoute(ins, orderType, orderTIF))
            {

                if (!(orderType == OrderTypeTrailingStop && MDC.IsFunctionAllowed("FUNCTION_DONT_USE_ROUTE_SETTING_FOR_CLOSE_TS_ORDER", null)))
                {
                    return TradeAccessResult.Create(IsAllowedResponceReason.NotAllowedRouteOrderType);
                }
            }

            // Last step. New orders are refused when the instrument is close-only for this product
            // type, or when any account is ReadOnly, unless ignorePositionCloseOnly is set.
            if(isValidateTrading && !ignorePositionCloseOnly && IsPositionCloseOnlyBlocked(ins, productType, accs))
                return TradeAccessResult.Create(IsAllowedResponceReason.NotAllowedPositionCloseOnly);
            return TradeAccessResult.CreateAllowed();
        }

        /// <summary>
        /// Returns false as soon as one non-null account lacks FUNCTION_TRAILING_STOP or has a
        /// trade status other than AllowedTrading or ReadOnly. A missing manager, a null list, an
        /// empty list or a list of only nulls returns true.
        /// </summary>
        private static bool IsTrailingStopAllowed(List<Account> accs)
        {
            if (TradeApplication.Instance.TradeManager == null || accs == null)
                return true;

            foreach (var acc in accs)
            {
                if (acc == null)
                    continue;

                if (!TradeApplication.Instance.TradeManager.IsFunctionAllowed("FUNCTION_TRAILING_STOP", acc) ||
                          acc.AccountTradeStatus != TradingStatus.AllowedTrading && acc.AccountTradeStatus != TradingStatus.ReadOnly)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Same shape as IsTrailingStopAllowed but for FUNCTION_BINDEDORDERS. Each non-null account
        /// needs the function and a status of AllowedTrading or ReadOnly; a null manager or list
        /// passes.
        /// </summary>
        private static bool IsBinpriviTecllowed(List<Account> accs)
        {
            if (TradeApplication.Instance.TradeManager == null || accs == null)
                return true;

            foreach (var acc in accs)
            {
                if (acc == null)
                    continue;

                if (!TradeApplication.Instance.TradeManager.IsFunctionAllowed("FUNCTION_BINDEDORDERS", acc) ||
                          acc.AccountTradeStatus != TradingStatus.AllowedTrading && acc.AccountTradeStatus != TradingStatus.ReadOnly)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Определяет можно ли отправить ордер по данному инструменту без привязки к типу заявки.
        /// </summary>
        public static TradeAccessResult CheckInstrumentAccess(IInstrument instrument, Account account)
        {
            // A null instrument is rejected as Unknown here, whereas the private predicates treat
            // a null instrument as allowed.
            LastCheckKind = StatusCode.InstrumentAccess;
            if (instrument == null)
                return TradeAccessResult.Create(IsAllowedResponceReason.Unknown);

            if (Utils.IsEnabled)
                return TradeAccessResult.Create(IsAllowedResponceReason.LockTradingByPassword);

            if (!IsTradingUnlocked())
                return TradeAccessResult.Create(IsAllowedResponceReason.LockTrading);

            // Unlike CheckNewOrder, this checks FUNCTION_TRADING for the current user directly, in
            // addition to the instrument's own rule below.
            if (!TradeApplication.Instance.TradeManager.IsAllowedForCurrentUser("FUNCTION_TRADING"))
                return TradeAccessResult.Create(IsAllowedResponceReason.RuleFunctionTrading);

            if (!IsInstrumentTradingAllowed(instrument))
                return TradeAccessResult.Create(IsAllowedResponceReason.RuleFunctionTrading);

            if (account != null)
            {
                // Stricter than IsAccountTradingAllowed alone: the status must be exactly
                // AllowedTrading. A ReadOnly account passes that helper but fails here.
                if (!IsAccountTradingAllowed(account) || account.AccountTradeStatus != TradingStatus.AllowedTrading)
                    return TradeAccessResult.Create(IsAllowedResponceReason.RuleFunctionTrading);
            }

            if (account != null && !IsSelfTradingAllowed(account))
                return TradeAccessResult.Create(IsAllowedResponceReason.RuleFunctionSelfTrading);

            if (!IsTradingModeAllowed(instrument, false))
                return TradeAccessResult.Create(IsAllowedResponceReason.InstrumentTradingMode);

            // OrderTypeMarket stands in for an unspecified order type. The last-quote test
            // therefore always passes, and the session test asks whether market orders are
            // accepted.
            if (!IsLastQuoteAvailable(instrument, OrderTypeMarket))
                return TradeAccessResult.Create(IsAllowedResponceReason.NoLastQuote);

            if (!IsOrderTypeAllowedBySession(instrument, OrderTypeMarket))
                return TradeAccessResult.Create(IsAllowedResponceReason.OrderTypeNotAllowedBySession);

            // There is no out-of-session exception and no visibility check here, so a stopped
            // route always rejects. Passing a null manager makes IsRouteRunning use the
            // application's TradeManager.
            if (!IsRouteRunning(instrument, null))
                return TradeAccessResult.Create(IsAllowedResponceReason.RouteNotRunning);

            return TradeAccessResult.CreateAllowed();
        }

        /// <summary>
        /// Определяет можно ли закрыть позицию.
        /// </summary>
        public static TradeAccessResult CheckPositionClose(Position2 pos, bool ignoreLockTrading = false, bool ignorepositionAdmin = false, bool ignoreLockTradingByPassword = false)
        {
            // The three flags skip, in order, the override lock, the positions-admin shortcut and
            // the password lock.
            LastCheckKind = StatusCode.ClosePosition;
            if (pos == null)
                return TradeAccessResult.Create(IsAllowedResponceReason.Unknown);

            if(!ignoreLockTradingByPassword && Utils.IsEnabled)
                return TradeAccessResult.Create(IsAllowedResponceReason.LockTradingByPassword);

            if (!ignoreLockTrading && !IsTradingUnlocked())
                return TradeAccessResult.Create(IsAllowedResponceReason.LockTrading);

            // Holders of FUNCTION_POSITIONSADMIN are allowed straight after the lock checks,
            // skipping every instrument, account, session, closability and exercise step below.
            // Pass ignorepositionAdmin to run those steps anyway.
            if (!ignorepositionAdmin && TradeApplication.Instance.TradeManager.IsFunctionAllowed("FUNCTION_POSITIONSADMIN", null))
            {
                return TradeAccessResult.CreateAllowed();
            }

            // From here the chain mirrors CheckNewOrder for the position's instrument and account,
            // using OrderTypeMarket as the closing order type.
            if (!IsInstrumentTradingAllowed(pos.Symbol))
                return TradeAccessResult.Create(IsAllowedResponceReason.RuleFunctionTrading);

            if (!IsAccountTradingAllowed(pos.Account))
                return TradeAccessResult.Create(IsAllowedResponceReason.RuleFunctionTrading);

            if (!IsSelfTradingAllowed(pos.Account))
                return TradeAccessResult.Create(IsAllowedResponceReason.RuleFunctionSelfTrading);

            if (!IsTradingModeAllowed(pos.Symbol, false))
                return TradeAccessResult.Create(IsAllowedResponceReason.InstrumentTradingMode);

            if (!IsLastQuoteAvailable(pos.Symbol, OrderTypeMarket))
                return TradeAccessResult.Create(IsAllowedResponceReason.NoLastQuote);

            if (!IsOrderTypeAllowedBySession(pos.Symbol, OrderTypeMarket))
                return TradeAccessResult.Create(IsAllowedResponceReason.OrderTypeNotAllowedBySession);

            // A stopped route is accepted only when the position's account may trade out of
            // session.
            if (!IsRouteRunning(pos.Symbol, null) && !IsTradableOutOfSession(pos.Account))
                return TradeAccessResult.Create(IsAllowedResponceReason.RouteNotRunning);

            // Visibility is tested for the single owning account, so an invisible route or
            // instrument group blocks the close.
            if (!IsAnyAccountInstrumentVisible(new List<Account>() { pos.Account }, pos.Symbol))
                return TradeAccessResult.Create(IsAllowedResponceReason.NotVisibleInstrumentRoute);

            if (!pos.IsClosable)
                return TradeAccessResult.Create(IsAllowedResponceReason.NotClosablePosition);

            // The rule works as a prohibition: when FUNCTION_CLOSE_POSITIONS_DISABLE is allowed
            // for the account, closing is refused.
            if (TradeApplication.Instance.TradeManager.IsFunctionAllowed("FUNCTION_CLOSE_POSITIONS_DISABLE", pos.Account))
                return TradeAccessResult.Create(IsAllowedResponceReason.RuleClosePositionDisable);

            // For a sub-position, the exercise status is read from its parent, found in the
            // open-orders cache by SuperPositionId. Otherwise the position's own status is used.
            var optionExerciseS = (pos.HasSuperPosition ? pos.DataCache.OpenOrdersCache.FindPositionByKey(pos.SuperPositionId) : pos).ExerciseStatus;
            if (optionExerciseS == com.TalnoNor.Trading.cache.Positions.OptionExerciseStatus.PendingExercise)
                return TradeAccessResult.Create(IsAllowedResponceReason.NotAllowedPendingForExercise);

            // Corporate-action positions cannot be closed through this path.
            if (pos.ProductCategory == ProductType.CorporateAction)
                return TradeAccessResult.Create(IsAllowedResponceReason.NotAllowedCorporateActionPositions);
       
            return TradeAccessResult.CreateAllowed();
        }

        /// <summary>
        /// Unlike the per-item checks, this does not set LastCheckKind and wraps every step in a
        /// try block. Any exception is logged and reported as Unknown rather than propagated.
        /// </summary>
        public static TradeAccessResult CheckGeneralTrading(bool isPosition, bool isUseLockTrading = true)
        {
            try
            {
                // A manager that has not finished loading yields NotLoadCache before any lock is
                // checked. A null manager throws a NullReferenceException here, which the catch
                // turns into Unknown.
                if (!TradeApplication.Instance.TradeManager.IsReady)
                    return TradeAccessResult.Create(IsAllowedResponceReason.NotLoadCache);

                // With isUseLockTrading false, the override lock is ignored; the password lock
                // below is always enforced.
                bool isLockTradingAllowed = isUseLockTrading ? !Utils.IsOverrideActive : true;
                if (Utils.IsEnabled)
                    return TradeAccessResult.Create(IsAllowedResponceReason.LockTradingByPassword);

                if (!isLockTradingAllowed)
                    return TradeAccessResult.Create(IsAllowedResponceReason.LockTrading);

                if (!TradeApplication.Instance.TradeManager.IsAllowedForCurrentUser("FUNCTION_TRADING"))
                    return TradeAccessResult.Create(IsAllowedResponceReason.RuleFunctionTrading);

                // When notifications are off, users with TERMINAL_HTML get RuleAdministration,
                // then positions admins get PositionsAdmin, both before the position-specific
                // step.
                if (!Utils.IsNotificationsOn && TradeApplication.Instance.TradeManager.IsAllowedForCurrentUser("TERMINAL_HTML"))
                    return TradeAccessResult.Create(IsAllowedResponceReason.RuleAdministration);

                if (!Utils.IsNotificationsOn && TradeApplication.Instance.TradeManager.IsFunctionAllowed("FUNCTION_POSITIONSADMIN", null))
                    return TradeAccessResult.Create(IsAllowedResponceReason.PositionsAdmin);

                // For position actions, the close-disable rule is read for the current user's
                // account, or with a null account when there is no user or account.
                // isClosePositionsDisable starts true, so with an account but zero DataCaches the
                // loop never runs and closing is reported as disabled.
                if (isPosition)
                {
                    Account acc = TradeApplication.Instance.TradeManager.CurrentUser == null ? null : TradeApplication.Instance.TradeManager.CurrentUser.Account;
                    bool isClosePositionsDisable = true;
                    if (acc != null)
                    {
                        for (int i = 0; i < TradeApplication.Instance.TradeManager.DataCaches.Count; i++)
                            isClosePositionsDisable = TradeApplication.Instance.TradeManager.IsFunctionAllowed("FUNCTION_CLOSE_POSITIONS_DISABLE", acc);
                    }
                    else
                        isClosePositionsDisable = TradeApplication.Instance.TradeManager.IsFunctionAllowed("FUNCTION_CLOSE_POSITIONS_DISABLE", null);

                    if (isClosePositionsDisable)
                        return TradeAccessResult.Create(IsAllowedResponceReason.RuleClosePositionDisable);
                }
            }
            catch (Exception exp)
            {
                Utils.LogException(exp);
                return TradeAccessResult.Create(IsAllowedResponceReason.Unknown);
            }
            return TradeAccessResult.CreateAllowed();

        }
        /// <summary>
        /// Определяет можно ли изменять позицию по данному инструменту.
        /// </summary>
        public static TradeAccessResult CheckPositionModify(Position2 pos, bool ignoreCheckByAccount = false)
        {
            // ignoreCheckByAccount skips the account trading, self-trading, visibility and
            // close-disable steps. It does not skip the instrument, TIF, session, route, admin or
            // position-type steps.
            LastCheckKind = StatusCode.PositionModify;
            if (pos == null)
                return TradeAccessResult.Create(IsAllowedResponceReason.Unknown);

            if (Utils.IsEnabled)
                return TradeAccessResult.Create(IsAllowedResponceReason.LockTradingByPassword);

            if (!IsTradingUnlocked())
                return TradeAccessResult.Create(IsAllowedResponceReason.LockTrading);

            if (!TradeApplication.Instance.TradeManager.IsAllowedForCurrentUser("FUNCTION_TRADING"))
                return TradeAccessResult.Create(IsAllowedResponceReason.RuleFunctionTrading);

            if (!IsInstrumentTradingAllowed(pos.Symbol))
                return TradeAccessResult.Create(IsAllowedResponceReason.RuleFunctionTrading);

            // At least one of GTC, Day, IOC or FOK must be allowed for market orders on the
            // instrument. If OrderTicket.IsTifAllowed rejects all four, the position cannot be
            // modified.
            if (!OrderTicket.IsTifAllowed(pos.Instrument, TifGtc, OrderTypeMarket) && !OrderTicket.IsTifAllowed(pos.Instrument, TifDay, OrderTypeMarket) && !OrderTicket.IsTifAllowed(pos.Instrument, TifIoc, OrderTypeMarket) && !OrderTicket.IsTifAllowed(pos.Instrument, TifFok, OrderTypeMarket))
                return TradeAccessResult.Create(IsAllowedResponceReason.NotSupportedTIF);

            if (!ignoreCheckByAccount && !IsAccountTradingAllowed(pos.Account))
                return TradeAccessResult.Create(IsAllowedResponceReason.RuleFunctionTrading);

            if (!ignoreCheckByAccount && !IsSelfTradingAllowed(pos.Account))
                return TradeAccessResult.Create(IsAllowedResponceReason.RuleFunctionSelfTrading);

            if (!IsTradingModeAllowed(pos.Symbol, false))
                return TradeAccessResult.Create(IsAllowedResponceReason.InstrumentTradingMode);

            if (!IsOrderTypeAllowedBySession(pos.Symbol, OrderTypeMarket))
                return TradeAccessResult.Create(IsAllowedResponceReason.OrderTypeNotAllowedBySession);

            if (!IsRouteRunning(pos.Symbol, null))
                return TradeAccessResult.Create(IsAllowedResponceReason.RouteNotRunning);

            if (!ignoreCheckByAccount && !IsAnyAccountInstrumentVisible(new List<Account>() { pos.Account }, pos.Symbol))
                return TradeAccessResult.Create(IsAllowedResponceReason.NotVisibleInstrumentRoute);

            if (!pos.IsClosable)
                return TradeAccessResult.Create(IsAllowedResponceReason.NotClosablePosition);

            if (!ignoreCheckByAccount && TradeApplication.Instance.TradeManager.IsFunctionAllowed("FUNCTION_CLOSE_POSITIONS_DISABLE", pos.Account))
                return TradeAccessResult.Create(IsAllowedResponceReason.RuleClosePositionDisable);

            // The positions-admin function is required here, the reverse of CheckGeneralTrading,
            // which refuses admins when notifications are off.
            if (!TradeApplication.Instance.TradeManager.IsFunctionAllowed("FUNCTION_POSITIONSADMIN", null))
                return TradeAccessResult.Create(IsAllowedResponceReason.PositionsAdmin);

            // Modification is limited to instruments that keep a single position per instrument
            // (OnePosition).
            if (pos.Symbol.TradingPositionType != TradingPositionType.OnePosition)
                return TradeAccessResult.Create(IsAllowedResponceReason.WrongTraidingPositionType);

            return TradeAccessResult.CreateAllowed();
        }

        /// <summary>
        /// Определяет можно ли добавить SL/TP к позиции.
        /// </summary>
        public static bool CanAddSlTp(Position2 pos)
        {
            // When IsProtectiveOrderAllowed is true, SL/TP cannot be added. Otherwise an existing
            // stop-loss or take-profit is enough, and only a position with neither is run through
            // CheckSlTpPosition. pos must not be null, because it is dereferenced before
            // CheckSlTpPosition's null test.
            if (IsProtectiveOrderAllowed(pos.Instrument, pos.Account))
                return false;

            return pos.StopLoss != null || pos.TakeProfit != null || CheckSlTpPosition(pos).IsAllowed;
        }

        /// <summary>
        /// Определяет можно ли изменять SL/TP позиции.
        /// </summary>
        public static TradeAccessResult CheckSlTpPosition(Position2 pos)
        {
            LastCheckKind = StatusCode.SlTpPosition;
            if (pos == null)
                return TradeAccessResult.Create(IsAllowedResponceReason.Unknown);

            // Sub-positions are refused before the lock checks, so they report NotAllowedForTrades
            // even when trading is locked.
            if (pos.HasSuperPosition)
                return TradeAccessResult.Create(IsAllowedResponceReason.NotAllowedForTrades);

            if (Utils.IsEnabled)
                return TradeAccessResult.Create(IsAllowedResponceReason.LockTradingByPassword);

            if (!IsTradingUnlocked())
                return TradeAccessResult.Create(IsAllowedResponceReason.LockTrading);

            if (!IsInstrumentTradingAllowed(pos.Symbol))
                return TradeAccessResult.Create(IsAllowedResponceReason.RuleFunctionTrading);

            if (!IsAccountTradingAllowed(pos.Account))
                return TradeAccessResult.Create(IsAllowedResponceReason.RuleFunctionTrading);

            if (!IsSelfTradingAllowed(pos.Account))
                return TradeAccessResult.Create(IsAllowedResponceReason.RuleFunctionSelfTrading);

            if (!IsTradingModeAllowed(pos.Symbol, false))
                return TradeAccessResult.Create(IsAllowedResponceReason.InstrumentTradingMode);

            if (!IsLastQuoteAvailable(pos.Symbol, OrderTypeMarket))
                return TradeAccessResult.Create(IsAllowedResponceReason.NoLastQuote);

            // Modify must be allowed in the session, unless the position's account may trade out
            // of session; IsSessionOperationAllowed checks that from the one-element list.
            if (!IsSessionOperationAllowed(pos.Symbol, SessionOpeartions.Modify, null, new List<Account>() { pos.Account }))
                return TradeAccessResult.Create(IsAllowedResponceReason.OperationNotAllowedBySession);

            if (!IsRouteRunning(pos.Symbol, null) && !IsTradableOutOfSession(pos.Account))
                return TradeAccessResult.Create(IsAllowedResponceReason.RouteNotRunning);

            if (!IsAnyAccountInstrumentVisible(new List<Account>() { pos.Account }, pos.Symbol))
                return TradeAccessResult.Create(IsAllowedResponceReason.NotVisibleInstrumentRoute);

            // FUNCTION_SLTP for the position's account gates all SL/TP changes, independently of
            // the route-level stop-loss and take-profit rules tested next.
            if (!TradeApplication.Instance.TradeManager.IsFunctionAllowed("FUNCTION_SLTP", pos.Account))
                return TradeAccessResult.Create(IsAllowedResponceReason.RuleSlTpNotAllowed);

            // Fails only when both stop-loss and take-profit are disallowed; either one being
            // allowed lets the check continue.
            if (!Utils.IsStopLossAllowed(pos.Symbol, pos.Account) && !Utils.IsTakeProfitAllowed(pos.Instrument, pos.Account))
                return TradeAccessResult.Create(IsAllowedResponceReason.NotAllowedRouteOrderType);

            // Unlike CheckPositionClose, the exercise status is read from the position itself.
            // Sub-positions never reach this step because they were refused above.
            var optionExerciseS = pos.ExerciseStatus;
            if (optionExerciseS == com.TalnoNor.Trading.cache.Positions.OptionExerciseStatus.PendingExercise)
                return TradeAccessResult.Create(IsAllowedResponceReason.NotAllowedPendingForExercise);

            if (pos.ProductCategory == ProductType.CorporateAction)
                return TradeAccessResult.Create(IsAllowedResponceReason.NotAllowedCorporateActionPositions);

            // Blocks SL/TP once the position amount exceeds the maximum order lots, and only while
            // the VALIDATE_MAX_LOT_CLOSE_ORDER feature flag is on.
            if (IsAboveMaxLot(pos))
                return TradeAccessResult.Create(IsAllowedResponceReason.NotAllowedMaxLotHasBeenReached);

            return TradeAccessResult.CreateAllowed();
        }

        /// <summary>
        /// Allowed only when three things hold: the risk plan offers at least two product types for
        /// the account and instrument, the connection grants FUNCTION_TRADING_MODE_MODIFICATION,
        /// and the instrument keeps one position. Every failure is reported as Unknown, and
        /// LastCheckKind is left untouched.
        /// </summary>
        public static TradeAccessResult CanSwitchTradingMode(Position2 position)
        {
            if(RiskPlan.GetAvailableProductTypes(position.Account, position.Instrument).Count >= 2 &&
                position.DataCache.TradeConnection.IsAllowedForCurrentUser("FUNCTION_TRADING_MODE_MODIFICATION") && position.Instrument.TradingPositionType == TradingPositionType.OnePosition)
                return TradeAccessResult.CreateAllowed();

           return TradeAccessResult.Create(IsAllowedResponceReason.Unknown);
        }

        /// <summary>
        /// Определяет можно ли закрыть позицию с проверкой прав на счет и админа.
        /// </summary>
        public static TradeAccessResult CheckPositionCloseAdvanced(Position2 pos, bool ignoreCheckByAccount = false, bool checAccountByAdmin = false)
        {
            // Records its kind as StatusCode.PositionModify, the same value CheckPositionModify
            // uses, so reasons logged by either share one ReasonLog entry.
            LastCheckKind = StatusCode.PositionModify;
            if (pos == null)
                return TradeAccessResult.Create(IsAllowedResponceReason.Unknown);

            if (pos.HasSuperPosition)
                return TradeAccessResult.Create(IsAllowedResponceReason.NotAllowedForTrades);

            if (Utils.IsEnabled)
                return TradeAccessResult.Create(IsAllowedResponceReason.LockTradingByPassword);

            // With checAccountByAdmin set, a positions admin working with notifications off is
            // refused with PositionsAdmin before the override lock is even checked.
            if (checAccountByAdmin && !Utils.IsNotificationsOn && TradeApplication.Instance.TradeManager.IsFunctionAllowed("FUNCTION_POSITIONSADMIN", null))
                return TradeAccessResult.Create(IsAllowedResponceReason.PositionsAdmin);

            if (!IsTradingUnlocked())
                return TradeAccessResult.Create(IsAllowedResponceReason.LockTrading);

            if (!TradeApplication.Instance.TradeManager.IsAllowedForCurrentUser("FUNCTION_TRADING"))
                return TradeAccessResult.Create(IsAllowedResponceReason.RuleFunctionTrading);

            if (!IsInstrumentTradingAllowed(pos.Symbol))
                return TradeAccessResult.Create(IsAllowedResponceReason.RuleFunctionTrading);

            // Same four-duration probe as CheckPositionModify: at least one of GTC, Day, IOC or
            // FOK must be allowed for market orders.
            if (!OrderTicket.IsTifAllowed(pos.Instrument, TifGtc, OrderTypeMarket) && !OrderTicket.IsTifAllowed(pos.Instrument, TifDay, OrderTypeMarket) && !OrderTicket.IsTifAllowed(pos.Instrument, TifIoc, OrderTypeMarket) && !OrderTicket.IsTifAllowed(pos.Instrument, TifFok, OrderTypeMarket))
                return TradeAccessResult.Create(IsAllowedResponceReason.NotSupportedTIF);

            if (!ignoreCheckByAccount && !IsAccountTradingAllowed(pos.Account))
                return TradeAccessResult.Create(IsAllowedResponceReason.RuleFunctionTrading);

            if (!ignoreCheckByAccount && !IsSelfTradingAllowed(pos.Account))
                return TradeAccessResult.Create(IsAllowedResponceReason.RuleFunctionSelfTrading);

            if (!IsTradingModeAllowed(pos.Symbol, false))
                return TradeAccessResult.Create(IsAllowedResponceReason.InstrumentTradingMode);

            if (!IsLastQuoteAvailable(pos.Symbol, OrderTypeMarket))
                return TradeAccessResult.Create(IsAllowedResponceReason.NoLastQuote);

            if (!IsOrderTypeAllowedBySession(pos.Symbol, OrderTypeMarket))
                return TradeAccessResult.Create(IsAllowedResponceReason.OrderTypeNotAllowedBySession);

            if (!IsRouteRunning(pos.Symbol, null))
                return TradeAccessResult.Create(IsAllowedResponceReason.RouteNotRunning);

            if (!ignoreCheckByAccount && !IsAnyAccountInstrumentVisible(new List<Account>() { pos.Account }, pos.Symbol))
                return TradeAccessResult.Create(IsAllowedResponceReason.NotVisibleInstrumentRoute);

            if (!pos.IsClosable)
                return TradeAccessResult.Create(IsAllowedResponceReason.NotClosablePosition);


            if (!ignoreCheckByAccount && TradeApplication.Instance.TradeManager.IsFunctionAllowed("FUNCTION_CLOSE_POSITIONS_DISABLE", pos.Account))
                return TradeAccessResult.Create(IsAllowedResponceReason.RuleClosePositionDisable);

            // Only MultyPositionPerSide instruments are refused; unlike CheckPositionModify, every
            // other position type is accepted.
            if (pos.Symbol.TradingPositionType == TradingPositionType.MultyPositionPerSide)
                return TradeAccessResult.Create(IsAllowedResponceReason.WrongTraidingPositionType);

            // Close-only instruments and ReadOnly accounts block here too, evaluated with the
            // position's own product category.
            if (IsPositionCloseOnlyBlocked(pos.Instrument, pos.ProductCategory, new List<Account>() { pos.Account }))
                return TradeAccessResult.Create(IsAllowedResponceReason.NotAllowedPositionCloseOnly);

            var optionExerciseS = pos.ExerciseStatus;
            if (optionExerciseS == com.TalnoNor.Trading.cache.Positions.OptionExerciseStatus.PendingExercise)
                return TradeAccessResult.Create(IsAllowedResponceReason.NotAllowedPendingForExercise);

            if (pos.ProductCategory == ProductType.CorporateAction)
                return TradeAccessResult.Create(IsAllowedResponceReason.NotAllowedCorporateActionPositions);

            return TradeAccessResult.CreateAllowed();
        }

        /// <summary>
        /// Определяет можно ли изменять заявку.
        /// </summary>
        public static TradeAccessResult CheckOrderModify(ProtectiveOrder order)
        {
            LastCheckKind = StatusCode.ModifyOrder;
            if (order == null)
                return TradeAccessResult.Create(IsAllowedResponceReason.Unknown);

            if (Utils.IsEnabled)
                return TradeAccessResult.Create(IsAllowedResponceReason.LockTradingByPassword);

            if (!IsTradingUnlocked())
                return TradeAccessResult.Create(IsAllowedResponceReason.LockTrading);

            // A session with BlockTrading stops modification right after the locks, before any
            // rule is consulted. An order without an instrument skips this step.
            if (order?.Instrument != null && order.Instrument.Session.BlockTrading)
                return TradeAccessResult.Create(IsAllowedResponceReason.OperationNotAllowedBySession);

            if (!IsInstrumentTradingAllowed(order.Symbol))
                return TradeAccessResult.Create(IsAllowedResponceReason.RuleFunctionTrading);

            if (!IsAccountTradingAllowed(order.Account))
                return TradeAccessResult.Create(IsAllowedResponceReason.RuleFunctionTrading);

            // The forbidden rule is read from the instrument's DataCache without an account. When
            // it is allowed, the result carries a literal message string instead of an
            // IsAllowedResponceReason.
            if (order.Symbol.DataCache.Rules.IsAllowed("FUNCTION_MODIFY_ORDER_FORBIDDEN", null))
                return TradeAccessResult.Create("Modifying orders not supported");

            if (!IsSelfTradingAllowed(order.Account))
                return TradeAccessResult.Create(IsAllowedResponceReason.RuleFunctionSelfTrading);

            if (!IsTradingModeAllowed(order.Symbol, false))
                return TradeAccessResult.Create(IsAllowedResponceReason.InstrumentTradingMode);

            // Uses the single-account delivery test, so a null account or instrument passes.
            if (!IsDeliveryMethodAllowed(order.Symbol, order.Account))
                return TradeAccessResult.Create(IsAllowedResponceReason.InstrumentForAccountDelivery);

            // Orders in STATUS_OFF_MARKET skip both the session-modify test and the running-route
            // test, so they can be edited while the session or route is closed.
            if (!IsSessionOperationAllowed(order.Symbol, SessionOpeartions.Modify, null, null) && order.Status != OrderStatus.STATUS_OFF_MARKET)
                return TradeAccessResult.Create(IsAllowedResponceReason.OperationNotAllowedBySession);

            if (!IsRouteRunning(order.Symbol, null) && order.Status != OrderStatus.STATUS_OFF_MARKET)
                return TradeAccessResult.Create(IsAllowedResponceReason.RouteNotRunning);

            if (!IsAnyAccountInstrumentVisible(new List<Account>() { order.Account }, order.Symbol))
                return TradeAccessResult.Create(IsAllowedResponceReason.NotVisibleInstrumentRoute);

            // A market order can be modified only while it is NEW, PARTIALLY_FILLED,
            // WAITING_MARKET, OFF_MARKET or UNPLACED; any other status yields
            // OperationNotAllowedByOrderType.
            if (order.OrderType == OrderTypeMarket && order.Status != OrderStatus.STATUS_NEW && order.Status != OrderStatus.STATUS_PARTIALLY_FILLED && order.Status != OrderStatus.STATUS_WAITING_MARKET && order.Status != OrderStatus.STATUS_OFF_MARKET && order.Status != OrderStatus.STATUS_UNPLACED)
                return TradeAccessResult.Create(IsAllowedResponceReason.OperationNotAllowedByOrderType);

            // && binds tighter than ||. The branch is taken for any OrderTypeBind order, or for
            // any other order whose BoundOrderId is set (not empty and not "-1") and that is
            // neither SL nor TP. Such orders need the bind function on their account.
            if (order.OrderType == OrderTypeBind || order.BoundOrderId != "-1" && !string.IsNullOrEmpty(order.BoundOrderId) && !order.IsSLOrder && !order.IsTPOrder)
            {
                if (!IsBinpriviTecllowed(new List<Account>() { order.Account }))
                    return TradeAccessResult.Create(IsAllowedResponceReason.RuleOCO);
            } else if (order.OrderType == OrderTypeTrailingStop && order.IsSLOrder)
            {
                // Only a trailing stop that serves as a stop-loss needs the trailing-stop
                // function; other trailing stops skip this step.
                if (!IsTrailingStopAllowed(new List<Account>() { order.Account }))
                    return TradeAccessResult.Create(IsAllowedResponceReason.RuleTrStop);
            }

            // An order the open-orders cache does not treat as SL or TP must have IsModified set;
            // otherwise the result is Unknown.
            if (!order.DataCache.OpenOrdersCache.IsSlOrTpOrder(order) && !order.IsModified)
                return TradeAccessResult.Create(IsAllowedResponceReason.Unknown);

            // Pending new, cancel or replace states, and the external status codes listed in
            // IsStatusModifiable, rule out modification.
            if (!IsStatusModifiable(order))
                return TradeAccessResult.Create(IsAllowedResponceReason.NotAllowedByOrderStaus);

            // Close-only also blocks modification, evaluated with the order's own product category
            // and account.
            if(IsPositionCloseOnlyBlocked(order.Instrument, order.ProductCategory, new List<Account>() { order.Account }))
                return TradeAccessResult.Create(IsAllowedResponceReason.NotAllowedPositionCloseOnly);
            
            return TradeAccessResult.CreateAllowed();
        }

        /// <summary>
        /// Определяет можно ли добавить или изменить SL для заявки.
        /// </summary>
        public static TradeAccessResult CheckOrderSl(PositionBase ordOrPos)
        {
            // isSL true selects the stop-loss rule inside CheckSlTpUpdate; every other step is
            // shared with CheckOrderTp.
            return CheckSlTpUpdate(ordOrPos, true);
        }
        /// <summary>
        /// Определяет можно ли добавить или изменить TP для заявки.
        /// </summary>
        public static TradeAccessResult CheckOrderTp(PositionBase ordOrPos)
        {
            return CheckSlTpUpdate(ordOrPos, false);
        }
        /// <summary>
        /// Shared by CheckOrderSl, CheckOrderTp, CheckOrdersSl and CheckOrdersTp. It accepts either
        /// a position or a protective order and switches a few steps on the runtime type.
        /// </summary>
        private static TradeAccessResult CheckSlTpUpdate(PositionBase ordOrPos, bool isSL)
        {
            LastCheckKind = StatusCode.OrderSlTp;
            if (ordOrPos == null)
                return TradeAccessResult.Create(IsAllowedResponceReason.Unknown);

            if (Utils.IsEnabled)
                return TradeAccessResult.Create(IsAllowedResponceReason.LockTradingByPassword);

            if (!IsTradingUnlocked())
                return TradeAccessResult.Create(IsAllowedResponceReason.LockTrading);

            if (!IsInstrumentTradingAllowed(ordOrPos.Symbol))
                return TradeAccessResult.Create(IsAllowedResponceReason.RuleFunctionTrading);

            if (!IsAccountTradingAllowed(ordOrPos.Account))
                return TradeAccessResult.Create(IsAllowedResponceReason.RuleFunctionTrading);

            if (!IsSelfTradingAllowed(ordOrPos.Account))
                return TradeAccessResult.Create(IsAllowedResponceReason.RuleFunctionSelfTrading);

            if (!IsTradingModeAllowed(ordOrPos.Symbol, false))
                return TradeAccessResult.Create(IsAllowedResponceReason.InstrumentTradingMode);

            if (!IsDeliveryMethodAllowed(ordOrPos.Symbol, ordOrPos.Account))
                return TradeAccessResult.Create(IsAllowedResponceReason.InstrumentForAccountDelivery);

            // The session-modify restriction is lifted when the item's account may trade out of
            // session. No account list is passed down to IsSessionOperationAllowed, so that
            // exception is tested here instead.
            if (!IsSessionOperationAllowed(ordOrPos.Symbol, SessionOpeartions.Modify, null, null) && !IsTradableOutOfSession(ordOrPos.Account))
                return TradeAccessResult.Create(IsAllowedResponceReason.OperationNotAllowedBySession);

            // A stopped route blocks every Position2 and every ProtectiveOrder not in
            // STATUS_OFF_MARKET. Any other PositionBase subtype passes this step.
            if (!IsRouteRunning(ordOrPos.Symbol, null) && (ordOrPos is Position2 || ordOrPos is ProtectiveOrder ord && ord.Status != OrderStatus.STATUS_OFF_MARKET))
                return TradeAccessResult.Create(IsAllowedResponceReason.RouteNotRunning);

            if (!IsAnyAccountInstrumentVisible(new List<Account>() { ordOrPos.Account }, ordOrPos.Symbol))
                return TradeAccessResult.Create(IsAllowedResponceReason.NotVisibleInstrumentRoute);

            if (!TradeApplication.Instance.TradeManager.IsFunctionAllowed("FUNCTION_SLTP", ordOrPos.Account))
                return TradeAccessResult.Create(IsAllowedResponceReason.RuleSlTpNotAllowed);

            // Only protective orders are tested for a modifiable status; positions skip this step.
            if (ordOrPos is ProtectiveOrder order && !IsStatusModifiable(order))
                return TradeAccessResult.Create(IsAllowedResponceReason.NotAllowedByOrderStaus);

            // isSL picks the single route rule that must hold: stop-loss for the SL path,
            // take-profit for the TP path.
            if (isSL ? !Utils.IsStopLossAllowed(ordOrPos.Symbol, ordOrPos.Account) : !Utils.IsTakeProfitAllowed(ordOrPos.Symbol, ordOrPos.Account))
                return TradeAccessResult.Create(IsAllowedResponceReason.NotAllowedRouteOrderType);

            // The max-lot limit applies only to positions; protective orders are never checked
            // against it.
            if (ordOrPos is Position2 position)
            {
                if (IsAboveMaxLot(position))
                    return TradeAccessResult.Create(IsAllowedResponceReason.NotAllowedMaxLotHasBeenReached);
            }
            return TradeAccessResult.CreateAllowed();
        }

        /// <summary>
        /// Определяет можно ли выполнить операцию "выполнить по рынку" для заявки.
        /// </summary>
        public static TradeAccessResult CheckExecuteAtMarket(ProtectiveOrder pos)
        {
            // Reuses the modify chain, then adds route, order-kind and binding restrictions that
            // apply to converting an order to market.
            LastCheckKind = StatusCode.ExecuteAtMarket;
            if (pos == null)
                return TradeAccessResult.Create(IsAllowedResponceReason.Unknown);

            if (Utils.IsEnabled)
                return TradeAccessResult.Create(IsAllowedResponceReason.LockTradingByPassword);

            if (!IsTradingUnlocked())
                return TradeAccessResult.Create(IsAllowedResponceReason.LockTrading);

            if (!IsInstrumentTradingAllowed(pos.Symbol))
                return TradeAccessResult.Create(IsAllowedResponceReason.RuleFunctionTrading);

            if (!IsAccountTradingAllowed(pos.Account))
                return TradeAccessResult.Create(IsAllowedResponceReason.RuleFunctionTrading);

            if (!IsSelfTradingAllowed(pos.Account))
                return TradeAccessResult.Create(IsAllowedResponceReason.RuleFunctionSelfTrading);

            if (!IsTradingModeAllowed(pos.Symbol, false))
                return TradeAccessResult.Create(IsAllowedResponceReason.InstrumentTradingMode);

            if (!IsDeliveryMethodAllowed(pos.Symbol, pos.Account))
                return TradeAccessResult.Create(IsAllowedResponceReason.InstrumentForAccountDelivery);
            
            // As in CheckOrderModify, STATUS_OFF_MARKET orders skip the session-modify and
            // running-route tests. The session must still accept market orders for every status.
            if (!IsSessionOperationAllowed(pos.Symbol, SessionOpeartions.Modify, null, null) && pos.Status != OrderStatus.STATUS_OFF_MARKET)
                return TradeAccessResult.Create(IsAllowedResponceReason.OperationNotAllowedBySession);

            if (!IsOrderTypeAllowedBySession(pos.Symbol, OrderTypeMarket))
                return TradeAccessResult.Create(IsAllowedResponceReason.OrderTypeNotAllowedBySession);

            if (!IsRouteRunning(pos.Symbol, null) && pos.Status != OrderStatus.STATUS_OFF_MARKET)
                return TradeAccessResult.Create(IsAllowedResponceReason.RouteNotRunning);

            if (!IsAnyAccountInstrumentVisible(new List<Account>() { pos.Account }, pos.Symbol))
                return TradeAccessResult.Create(IsAllowedResponceReason.NotVisibleInstrumentRoute);

            // An order that is already a market order has nothing to convert, so it is refused as
            // Unknown.
            if (pos.OrderType == OrderTypeMarket)
                return TradeAccessResult.Create(IsAllowedResponceReason.Unknown);

            // The route comes from OrdersStore and must allow both market orders and order-type
            // modification. When no route is found, this test is skipped.
            Route route = TradeApplication.Instance.TradeManager.OrdersStore.FindRouteByName(pos.RouteName);
            if (route != null)
            {
                if(!route.IsAllowableOrderType(OrderTypeMarket) || !route.AllowTypeModify)
                    return TradeAccessResult.Create(IsAllowedResponceReason.ExecuteAtMarketNotAllowedOrderType);
            }

            // SL/TP orders, and orders bound to another order (BoundOrderId set and not "-1"),
            // cannot be executed at market.
            if(pos.DataCache.OpenOrdersCache.IsSlOrTpOrder(pos))
                return TradeAccessResult.Create(IsAllowedResponceReason.ExecuteAtMarketNotAllowedForSlTp);

            if (!string.IsNullOrEmpty(pos.BoundOrderId) && pos.BoundOrderId != "-1")
                return TradeAccessResult.Create(IsAllowedResponceReason.ExecuteAtMarketNotAllowedForBindOrders);

            if (!IsStatusModifiable(pos))
                return TradeAccessResult.Create(IsAllowedResponceReason.NotAllowedByOrderStaus);

            if(IsPositionCloseOnlyBlocked(pos.Instrument, pos.ProductCategory, new List<Account>() { pos.Account }))
                return TradeAccessResult.Create(IsAllowedResponceReason.NotAllowedPositionCloseOnly);
            
            // BlockTrading is checked last here, so every earlier failure takes precedence over
            // it, whereas CheckOrderModify tests it right after the locks.
            if (pos?.Instrument != null && pos.Instrument.Session.BlockTrading)
                return TradeAccessResult.Create(IsAllowedResponceReason.OperationNotAllowedBySession);
            return TradeAccessResult.CreateAllowed();
        }

        /// <summary>
        /// Определяет можно ли выполнить операцию по данному инструменту в текущей сессии.
        /// </summary>
        public static TradeAccessResult CheckSessionOperation(IInstrument instrument, SessionOpeartions operationType, Account account)
        {
            // operationType is passed to the session test and also decides the trading-mode test:
            // only Cancel lets a TradingHalt instrument through.
            LastCheckKind = StatusCode.Session;
            if (instrument == null)
                return TradeAccessResult.Create(IsAllowedResponceReason.Unknown);
            if (Utils.IsEnabled)
                return TradeAccessResult.Create(IsAllowedResponceReason.LockTradingByPassword);

            if (!IsTradingUnlocked())
                return TradeAccessResult.Create(IsAllowedResponceReason.LockTrading);

            if (!IsInstrumentTradingAllowed(instrument))
                return TradeAccessResult.Create(IsAllowedResponceReason.RuleFunctionTrading);

            // A null account skips the account and self-trading steps, and IsDeliveryMethodAllowed
            // treats a null account as compatible.
            if (account != null && !IsAccountTradingAllowed(account))
                return TradeAccessResult.Create(IsAllowedResponceReason.RuleFunctionTrading);

            if (account != null && !IsSelfTradingAllowed(account))
                return TradeAccessResult.Create(IsAllowedResponceReason.RuleFunctionSelfTrading);

            if (!IsTradingModeAllowed(instrument, operationType == SessionOpeartions.Cancel))
                return TradeAccessResult.Create(IsAllowedResponceReason.InstrumentTradingMode);

            if (!IsDeliveryMethodAllowed(instrument, account))
                return TradeAccessResult.Create(IsAllowedResponceReason.InstrumentForAccountDelivery);

            // The account is always wrapped in a one-element list, even when null, so the
            // out-of-session exception is evaluated for that single entry.
            if (!IsSessionOperationAllowed(instrument, operationType, null, new List<Account>() { account }))
                return TradeAccessResult.Create(IsAllowedResponceReason.OperationNotAllowedBySession);

            if (!IsRouteRunning(instrument, null) && !IsTradableOutOfSession(account))
                return TradeAccessResult.Create(IsAllowedResponceReason.RouteNotRunning);
            
            return TradeAccessResult.CreateAllowed();
        }

        /// <summary>
        /// Определяет можно ли отменить заявку.
        /// </summary>
        public static TradeAccessResult CheckOrderCancel(ProtectiveOrder order, bool ignoreLockTrading = false, bool ignoreCheckByAccount = false, bool ignoreCheckBySymbol = false)
        {
            // ignoreLockTrading skips only the override lock; the password lock always applies.
            // ignoreCheckByAccount skips account-based steps and ignoreCheckBySymbol skips
            // instrument-based steps. Steps that need both account and instrument are skipped when
            // either flag is set.
            LastCheckKind = StatusCode.CancelOrder;
            if (order == null)
                return TradeAccessResult.Create(IsAllowedResponceReason.Unknown);

            if (Utils.IsEnabled)
                return TradeAccessResult.Create(IsAllowedResponceReason.LockTradingByPassword);

            if (!ignoreLockTrading && !IsTradingUnlocked())
                return TradeAccessResult.Create(IsAllowedResponceReason.LockTrading);

            if (!ignoreCheckBySymbol && !IsInstrumentTradingAllowed(order.Symbol))
                return TradeAccessResult.Create(IsAllowedResponceReason.RuleFunctionTrading);

            if (!ignoreCheckByAccount && !IsAccountTradingAllowed(order.Account))
                return TradeAccessResult.Create(IsAllowedResponceReason.RuleFunctionTrading);

            if (!ignoreCheckByAccount && !IsSelfTradingAllowed(order.Account))
                return TradeAccessResult.Create(IsAllowedResponceReason.RuleFunctionSelfTrading);

            // Passing true marks this as a cancellation, so an instrument in TradingHalt still
            // permits it.
            if (!ignoreCheckBySymbol && !IsTradingModeAllowed(order.Symbol, true))
                return TradeAccessResult.Create(IsAllowedResponceReason.InstrumentTradingMode);

            if (!ignoreCheckBySymbol && !ignoreCheckByAccount && !IsDeliveryMethodAllowed(order.Symbol, order.Account))
                return TradeAccessResult.Create(IsAllowedResponceReason.InstrumentForAccountDelivery);

            if (!ignoreCheckBySymbol && !IsSessionOperationAllowed(order.Symbol, SessionOpeartions.Cancel, null, null) && order.Status != OrderStatus.STATUS_OFF_MARKET)
                return TradeAccessResult.Create(IsAllowedResponceReason.OperationNotAllowedBySession);

            if (!ignoreCheckBySymbol && !IsRouteRunning(order.Symbol, null) && order.Status != OrderStatus.STATUS_OFF_MARKET)
                return TradeAccessResult.Create(IsAllowedResponceReason.RouteNotRunning);

            if (!ignoreCheckBySymbol && !ignoreCheckByAccount && !IsAnyAccountInstrumentVisible(new List<Account>() { order.Account }, order.Symbol))
                return TradeAccessResult.Create(IsAllowedResponceReason.NotVisibleInstrumentRoute);

            // The status test runs regardless of every ignore flag.
            if (!IsStatusModifiable(order))
                return TradeAccessResult.Create(IsAllowedResponceReason.NotAllowedByOrderStaus);

            // When protective orders are in effect for the account, a stop order that carries a
            // StopOrder cannot be canceled directly.
            if (IsProtectiveOrderAllowed(order.Instrument, order.Account) && order.OrderType == OrderTypeStop && order.StopOrder != null)
                return TradeAccessResult.Create(IsAllowedResponceReason.NotAllowedProtectedStopLimit);
            return TradeAccessResult.CreateAllowed();
        }

        /// <summary>
        /// Определяет можно ли передавать заданное значение receive by.
        /// </summary>
        public static TradeAccessResult CheckReceivedBy(ContactMethod receivedBy)
        {
            // Only the Unspecified value is refused; every other contact method is accepted.
            if (receivedBy == ContactMethod.Unspecified)
                return TradeAccessResult.Create(IsAllowedResponceReason.NotAllowedReceivedBy);

            return TradeAccessResult.CreateAllowed();
        }

        /// <summary>
        /// Определяет можно ли отправлять counter party для заявки.
        /// </summary>
        public static TradeAccessResult CheckCounterparty(string counterParty, bool enable)
        {
            // A counterparty is required only when enable is true; then a null or empty string is
            // refused. With enable false, any value, including null, passes.
            if (enable)
            {
                if (!string.IsNullOrEmpty(counterParty))
                    return TradeAccessResult.CreateAllowed();
                else
                    return TradeAccessResult.Create(IsAllowedResponceReason.NotAllowedCounterparty);
            }
            return TradeAccessResult.CreateAllowed();
        }

        /// <summary>
        /// Определяет можно ли отменить exercise для позиции.
        /// </summary>
        public static TradeAccessResult CheckPositionExercise(Position2 position, bool isCancelExercise)
        {
            // Cancelling an exercise needs only a non-null position, both locks and a session that
            // allows Open. No accounts are passed, so out-of-session permission does not lift the
            // session restriction. With isCancelExercise false, the full CheckPositionClose chain
            // decides, with none of its ignore flags set.
            if (isCancelExercise)
            {
                if (position == null)
                    return TradeAccessResult.Create(IsAllowedResponceReason.Unknown);

                if (Utils.IsEnabled)
                    return TradeAccessResult.Create(IsAllowedResponceReason.LockTradingByPassword);

                if (!IsTradingUnlocked())
                    return TradeAccessResult.Create(IsAllowedResponceReason.LockTrading);

                if (!IsSessionOperationAllowed(position.Instrument, SessionOpeartions.Open, null, null))
                    return TradeAccessResult.Create(IsAllowedResponceReason.OperationNotAllowedBySession);

                return TradeAccessResult.CreateAllowed();
            }

            return CheckPositionClose(position, false, false, false);
        }

        /// <summary>
        /// Определяет можно ли передать на сервер массив позиций для закрытия.
        /// </summary>
        public static TradeAccessResultSet CheckPositionsClose(Position2[] arr)
        {
            // Results are collected for every element in array order, whether or not it passes;
            // arr must not be null.
            var allResponcesArr = new List<TradeAccessResult>();
            // Set by the first position that passes, so IsBlocked reports whether at least one
            // passed. An empty array yields false.
            bool result = false;

            for (int i = 0; i < arr.Length; i++)
            {
                // All ignore flags are off, so each position gets the full close check, including
                // the positions-admin shortcut.
                var resp = CheckPositionClose(arr[i], false, false, false);
                allResponcesArr.Add(resp);

                if (resp.IsAllowed)
                {
                    result = true;
                }
            }

            return new TradeAccessResultSet { IsBlocked = result, Reasons = allResponcesArr };
        }


        /// <summary>
        /// Определяет можно ли передать на сервер массив позиций для изменения SL/TP.
        /// </summary>
        public static TradeAccessResultSet CheckPositionsSlTp(Position2[] arr)
        {
            var allResponcesArr = new List<TradeAccessResult>();
            bool hasSuccess = false;
            // IsBlocked is true only when every position passes and there is at least one. For
            // example, results allowed then denied give false, and an empty array also gives
            // false.
            bool hasUnSuccess = false;

            for (int i = 0; i < arr.Length; i++)
            {
                var resp = CheckSlTpPosition(arr[i]);
                allResponcesArr.Add(resp);

                if (resp.IsAllowed)
                {
                    hasSuccess = true;
                }
                if (!resp.IsAllowed)
                {
                    hasUnSuccess = true;
                }
            }

            return new TradeAccessResultSet { IsBlocked = hasSuccess && !hasUnSuccess, Reasons = allResponcesArr };
        }
        /// <summary>
        /// Определяет можно ли передать на сервер массив позиций с проверкой прав на счет и админа.
        /// </summary>
        public static TradeAccessResultSet CheckPositionsCloseAdvanced(Position2[] arr, bool checkAccountByAdmin = false)
        {
            var allResponcesArr = new List<TradeAccessResult>();
            // Starts true, so an empty array yields IsBlocked true. The loop stops at the first
            // failing position, so Reasons holds results only up to and including that one.
            bool allowRuleAdmin = true;

            for (int i = 0; i < arr.Length; i++)
            {
                // Account checks stay on; only checkAccountByAdmin is forwarded to the
                // single-position check.
                var resp = CheckPositionCloseAdvanced(arr[i], false, checkAccountByAdmin);
                allResponcesArr.Add(resp);

                if (!resp.IsAllowed)
                {
                    allowRuleAdmin = false;
                    break;
                }
            }

            return new TradeAccessResultSet { IsBlocked = allowRuleAdmin, Reasons = allResponcesArr };
        }

        /// <summary>
        /// Определяет можно ли передать на сервер массив заявок для изменения.
        /// </summary>
        public static TradeAccessResultSet CheckOrdersModify(ProtectiveOrder[] arr)
        {
            var allResponcesArr = new List<TradeAccessResult>();
            // Same any-passes fold as CheckPositionsClose: true as soon as one order may be
            // modified, false for an empty array.
            bool result = false;

            for (int i = 0; i < arr.Length; i++)
            {
                var resp = CheckOrderModify(arr[i]);
                allResponcesArr.Add(resp);

                if (resp.IsAllowed)
                {
                    result = true;
                }
            }

            return new TradeAccessResultSet { IsBlocked = result, Reasons = allResponcesArr };
        }

        /// <summary>
        /// Определяет можно ли передать на сервер массив заявок для SL.
        /// </summary>
        public static TradeAccessResultSet CheckOrdersSl(ProtectiveOrder[] arr)
        {
            var allResponcesArr = new List<TradeAccessResult>();
            bool hasSuccess = false;
            // Same all-must-pass fold as CheckPositionsSlTp, using the stop-loss path of
            // CheckSlTpUpdate. The elements are protective orders, so the status-modifiable step
            // applies to each.
            bool hasUnSuccess = false;

            for (int i = 0; i < arr.Length; i++)
            {
                var resp = CheckSlTpUpdate(arr[i], true);
                allResponcesArr.Add(resp);

                if (resp.IsAllowed)
                {
                    hasSuccess = true;
                }
                if (!resp.IsAllowed)
                {
                    hasUnSuccess = true;
                }
            }

            return new TradeAccessResultSet { IsBlocked = hasSuccess && !hasUnSuccess, Reasons = allResponcesArr };
        }

        /// <summary>
        /// Определяет можно ли передать на сервер массив заявок для TP.
        /// </summary>
        public static TradeAccessResultSet CheckOrdersTp(ProtectiveOrder[] arr)
        {
            var allResponcesArr = new List<TradeAccessResult>();
            bool hasSuccess = false;
            // Mirror of CheckOrdersSl for take-profit: true only when every order passes the TP
            // path and the array is non-empty.
            bool hasUnSuccess = false;

            for (int i = 0; i < arr.Length; i++)
            {
                var resp = CheckSlTpUpdate(arr[i], false);
                allResponcesArr.Add(resp);

                if (resp.IsAllowed)
                {
                    hasSuccess = true;
                }
                if (!resp.IsAllowed)
                {
                    hasUnSuccess = true;
                }
            }

            return new TradeAccessResultSet { IsBlocked = hasSuccess && !hasUnSuccess, Reasons = allResponcesArr };
        }

        /// <summary>
        /// Определяет можно ли передать на сервер массив заявок для исполнения по рынку.
        /// </summary>
        public static TradeAccessResultSet CheckOrdersExecuteAtMarket(ProtectiveOrder[] arr)
        {
            var allResponcesArr = new List<TradeAccessResult>();
            // Starts true only for a non-empty array and is cleared by any failure without
            // stopping the loop, so every order gets a result. An empty array yields false, unlike
            // CheckPositionsCloseAdvanced.
            bool hasResult = arr.Length > 0;


            for (int i = 0; i < arr.Length; i++)
            {
                var resp = CheckExecuteAtMarket(arr[i]);
                allResponcesArr.Add(resp);

                if (!resp.IsAllowed)
                {
                    hasResult = false;
                }
            }

            return new TradeAccessResultSet { IsBlocked = hasResult, Reasons = allResponcesArr };
        }

        /// <summary>
        /// Определяет можно ли передать на сервер массив заявок для отмены.
        /// </summary>
        public static TradeAccessResultSet CheckOrdersCancel(ProtectiveOrder[] arr)
        {
            var allResponcesArr = new List<TradeAccessResult>();
            // Set by any order that may be canceled with all ignore flags off; an empty array
            // yields false.
            bool result = false;

            for (int i = 0; i < arr.Length; i++)
            {
                var resp = CheckOrderCancel(arr[i], false, false, false);
                allResponcesArr.Add(resp);

                if (resp.IsAllowed)
                {
                    result = true;
                }
            }

            return new TradeAccessResultSet { IsBlocked = result, Reasons = allResponcesArr };
        }

        /// <summary>
        /// Определяет, не заблокирована ли торговля.
        /// </summary>
        static bool IsTradingUnlocked()
        {
            // CheckGeneralTrading reads the same override flag directly when isUseLockTrading is
            // set.
            return !Utils.IsOverrideActive;
        }

        /// <summary>
        /// Определяет разрешена ли торговля по инструменту.
        /// </summary>
        private static bool IsInstrumentTradingAllowed(IInstrument ins)
        {
            // A null instrument counts as allowed. Otherwise the FUNCTION_TRADING rule of the
            // instrument's own DataCache decides, read without an account.
            if (ins == null)
                return true;
            return ins.DataCache.Rules.IsAllowed("FUNCTION_TRADING", null);
        }

        /// <summary>
        /// Определяет разрешена ли торговля по счету.
        /// </summary>
        public static bool IsAccountTradingAllowed(Account acc)
        {
            // Needs FUNCTION_TRADING for the account and a status of AllowedTrading or ReadOnly.
            // ReadonlyBlocked, which the list overload accepts, fails here.
            return TradeApplication.Instance.TradeManager.IsFunctionAllowed("FUNCTION_TRADING", acc) && (acc.AccountTradeStatus == TradingStatus.AllowedTrading || acc.AccountTradeStatus == TradingStatus.ReadOnly);
        }

        /// <summary>
        /// Определяет разрешена ли торговля по всем счетам из списка.
        /// </summary>
        private static bool IsAccountTradingAllowed(List<Account> accs)
        {
            // A null manager or list passes, and null entries are skipped. Each remaining account
            // needs FUNCTION_TRADING and a status of AllowedTrading, ReadOnly or ReadonlyBlocked.
            if (TradeApplication.Instance.TradeManager == null || accs == null)
                return true;

            foreach (var acc in accs)
            {
                if (acc == null)
                    continue;

                if (!TradeApplication.Instance.TradeManager.IsFunctionAllowed("FUNCTION_TRADING", acc) ||
                   acc.AccountTradeStatus != TradingStatus.AllowedTrading && acc.AccountTradeStatus != TradingStatus.ReadOnly && acc.AccountTradeStatus != TradingStatus.ReadonlyBlocked)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Определяет разрешена ли торговля по собственному счету.
        /// </summary>
        public static bool IsSelfTradingAllowed(Account acc)
        {
            // Allowed when SELF_TRADING is granted for the account, or when a current user exists
            // who does not own the account. With no current user and no SELF_TRADING, the result
            // is false.
            if (TradeApplication.Instance.TradeManager.IsFunctionAllowed("SELF_TRADING", acc))
                return true;

            if (TradeApplication.Instance.TradeManager.CurrentUser != null && !TradeApplication.Instance.TradeManager.CurrentUser.Accounts.Contains(acc))
                return true;

            return false;
        }

        /// <summary>
        /// Определяет разрешена ли торговля по собственным счетам из списка.
        /// </summary>
        private static bool IsSelfTradingAllowed(List<Account> accs)
        {
            if (TradeApplication.Instance.TradeManager == null || accs == null)
                return true;

            // Resolves the user whose own accounts are restricted. That is the current user, or
            // else the user found by the login of the first active connection when that login is
            // non-empty.
            User selectedUser = TradeApplication.Instance.TradeManager.CurrentUser;
            if (selectedUser == null && TradeApplication.Instance.Connections != null && TradeApplication.Instance.Connections.ActiveConnections != null && TradeApplication.Instance.Connections.ActiveConnections.Count > 0 && !string.IsNullOrEmpty(TradeApplication.Instance.Connections.ActiveConnections[0].UserName))
                selectedUser = TradeApplication.Instance.TradeManager.AccountsStore.FindUserByLogin(TradeApplication.Instance.Connections.ActiveConnections[0].UserName);

            foreach (var acc in accs)
            {
                if (acc == null)
                    continue;

                // An account fails only when it belongs to the resolved user and lacks
                // SELF_TRADING. If no user is resolved, every account passes, unlike the
                // single-account overload.
                if (!TradeApplication.Instance.TradeManager.IsFunctionAllowed("SELF_TRADING", acc) && selectedUser != null && selectedUser.Accounts.Contains(acc))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Определяет можно ли изменять заявку для данного режима торговли.
        /// </summary>
        private static bool IsTradingModeAllowed(IInstrument ins, bool forCanceling)
        {
            // A null instrument passes. FullyOpen always passes, TradingHalt passes only for
            // cancellation, and every other mode fails.
            if (ins == null)
                return true;

            if (ins.TradingMode == TradingMode.FullyOpen || (forCanceling && ins.TradingMode == TradingMode.TradingHalt))
                return true;

            return false;
        }

        /// <summary>
        /// Определяет подходит ли способ поставки инструмента для счета.
        /// </summary>
        public static bool IsDeliveryMethodAllowed(IInstrument ins, Account acc)
        {
            // A null instrument or a null account counts as compatible.
            if (ins == null || acc == null)
                return true;

            // A portfolio is compatible only when every leg is, checked recursively. A portfolio
            // whose Instruments is null is judged by its own DeliveryMethod instead.
            if (ins is Trading.Orders.PortfolioInstrument && ((Trading.Orders.PortfolioInstrument)ins).Instruments != null)
            {
                foreach (IInstrument curIns in ((Trading.Orders.PortfolioInstrument)ins).Instruments)
                {
                    if (!IsDeliveryMethodAllowed(curIns, acc))
                        return false;
                }
            }
            else if (ins.DeliveryMethod == DeliveryPhysicalSystem && acc.AccountType != AccountType.MultiAsset ||
                    ins.DeliveryMethod == DeliveryPhysicalNonSystem && acc.AccountType == AccountType.MultiAsset)
                return false;

            return true;
        }

        /// <summary>
        /// Определяет подходит ли способ поставки инструмента для всех счетов из списка.
        /// </summary>
        public static bool AreDeliveryMethodsAllowed(IInstrument ins, List<Account> accs)
        {
            // A null list passes, and so does an empty one. Each entry, null ones included, goes
            // through the single-account test, which passes nulls.
            if (accs == null)
                return true;

            foreach (var acc in accs)
            {
                if (!IsDeliveryMethodAllowed(ins, acc))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// A null instrument passes. Only trailing stops require ins.LastQuote; all other order
        /// types pass whatever the quote.
        /// </summary>
        private static bool IsLastQuoteAvailable(IInstrument ins, int orderType)
        {
            if (ins == null)
                return true;

            if (orderType == OrderTypeTrailingStop && ins.LastQuote == null)
                return false;

            return true;
        }

        /// <summary>
        /// Определяет можно ли найти последние котировки по инструменту и действию, с которым они нужны.
        /// </summary>
        public static TradeAccessResult CheckLastQuoteSide(IInstrument ins, QuoteSide quoteSide)
        {
            // A null instrument reports NotVisibleInstrumentRoute rather than a quote reason.
            if (ins == null)
                return TradeAccessResult.Create(IsAllowedResponceReason.NotVisibleInstrumentRoute);
            // Uses the quote fetched with QuoteValid.Last, not the LastQuote property that
            // IsLastQuoteAvailable reads.
            Quote1Message lt = ins.GetLastQuote(QuoteValid.Last);
            // The failure reason follows the requested side: NoLastAskQuote for Ask,
            // NoLastBidQuote for Bid. A missing quote, or a NaN price on the requested side, gives
            // that reason; the other side may be NaN without effect.
            IsAllowedResponceReason lqreason = quoteSide == QuoteSide.Ask ? IsAllowedResponceReason.NoLastAskQuote : IsAllowedResponceReason.NoLastBidQuote;
            TradeAccessResult inaplrquote = TradeAccessResult.Create(lqreason);
            if (lt == null)
                return TradeAccessResult.Create(lqreason);
            if (quoteSide == QuoteSide.Ask && double.IsNaN(lt.Ask))
                return inaplrquote;
            if (quoteSide == QuoteSide.Bid && double.IsNaN(lt.Bid))
                return inaplrquote;

            return TradeAccessResult.CreateAllowed();
        }

        /// <summary>
        /// Определяет виден ли инструмент хотя бы одному счету из списка.
        /// </summary>
        private static bool IsAnyAccountInstrumentVisible(List<Account> accs, IInstrument ins)
        {
            // A null instrument or list passes, but an empty list returns false because the OR
            // starts from false. One visible account is enough, and every account is still
            // evaluated because |= does not short-circuit.
            if (ins == null || accs == null)
                return true;

            bool result = false;

            for (var i = 0; i < accs.Count; i++)
            {
                result |= IsAccountInstrumentVisible(accs[i], ins);
            }

            return result;
        }

        /// <summary>
        /// Position orders and a null instrument pass, as does a route that is not found or has no
        /// type-to-TIF map.
        /// </summary>
        private static bool IsTifAllowedByRoute(IInstrument ins, int orderType, int orderTIF)
        {
            if (ins == null || orderType == OrderTypePosition)
                return true;

            // Looked up in the instrument's own route cache, not in the TradeManager.OrdersStore
            // that IsRouteRunning uses.
            Route route = ins.DataCache.RouteCache.FindRouteByName(ins.RouteName);
            if (route != null && route.DictOrderTypeTifs != null)
            {
                // orderType 0 always passes, and so does -1 when the route maps any type.
                // Otherwise an orderTIF of -1 passes, and a specific TIF must be allowable for the
                // type on the route.
                if (orderType == 0 || (orderType == -1 && route.DictOrderTypeTifs.Count > 0))
                {
                    return true;
                }
                else if (orderTIF != -1 && !route.IsAllowableTif(orderTIF, orderType))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Определяет разрешена ли операция в текущей сессии инструмента.
        /// </summary>
        private static bool IsSessionOperationAllowed(IInstrument ins, SessionOpeartions operation, TradingDataManager multiDataCache = null, List<Account> accounts = null)
        {
            // The ignore-session rule must equal exactly 1.0 to bypass the check. Any other value,
            // including 0, keeps the session check.
            if (multiDataCache == null)
                multiDataCache = TradeApplication.Instance.TradeManager;
            if (ins == null || multiDataCache.GetRuleDoubleForAccount("FUNCTION_IGNORE_TRADE_SESSION_TIME", null) == 1d)
                return true;

            // A non-null account list lifts the restriction when every account may trade out of
            // session. An empty list counts as all of them, so it always lifts the restriction.
            if (accounts != null && IsTradableOutOfSession(accounts))
                return true;

            // The session's allowed operations form a flag set. HasFlag requires every bit of
            // operation, so a combined value passes only if all its parts are allowed.
            SessionOpeartions allowedOperationsBySessions = Trading.Orders.CachedInstrument.GetSessionOperations(ins);
            return allowedOperationsBySessions.HasFlag(operation);
        }
        private static bool IsOrderTypeAllowedBySession(IInstrument ins, int OrderType)
        {
            // Portfolios, null instruments and an ignore-session rule equal to 1 pass outright.
            if (ins == null || ins is Trading.Orders.PortfolioInstrument || TradeApplication.Instance.TradeManager.GetRuleDoubleForAccount("FUNCTION_IGNORE_TRADE_SESSION_TIME", null) == 1d)
                return true;

            // An order type missing from the session list still passes in two cases. Trailing
            // stops pass under FUNCTION_DONT_USE_ROUTE_SETTING_FOR_CLOSE_TS_ORDER. OrderTypeBind
            // passes when the list holds both OrderTypeLimit and OrderTypeStop; for example, a
            // list containing limit and stop types admits a bind order.
            List<int> list = Trading.Orders.CachedInstrument.GetAllowedOrderTypes(ins);
            if (!(list.Contains(OrderType)))
            {
                if (!(OrderType == OrderTypeTrailingStop && TradeApplication.Instance.TradeManager.IsFunctionAllowed("FUNCTION_DONT_USE_ROUTE_SETTING_FOR_CLOSE_TS_ORDER", null)))
                    return OrderType == OrderTypeBind && list.Contains(OrderTypeLimit) && list.Contains(OrderTypeStop);
            }
            return true;
        }

        private static bool IsRouteRunning(IInstrument ins, TradingDataManager multiDataCache = null)
        {
            if (multiDataCache == null)
                multiDataCache = TradeApplication.Instance.TradeManager;
            // A portfolio counts as running if any leg's route is running. A portfolio with no
            // legs, or with no running leg route, is not running.
            if (ins is Trading.Orders.PortfolioInstrument)
            {
                foreach (IInstrument curIns in ((Trading.Orders.PortfolioInstrument)ins).Instruments)
                {
                    // Null legs are skipped; each leg is looked up by its own route name in the
                    // manager's OrdersStore.
                    Route route1 = curIns == null ? null : multiDataCache.OrdersStore.FindRouteByName(curIns.RouteName);
                    if (route1 != null && route1.RouteStatus == RouteStatusRunning)
                        return true;
                }
                return false;
            }
            string routeName = ins == null ? null : ins.RouteName;
            Route route = string.IsNullOrEmpty(routeName) ? null : multiDataCache.OrdersStore.FindRouteByName(routeName);
            // When no route matches, only the tester route name counts as running. A null or empty
            // route name compares unequal to it and yields false.
            if (route == null)
            {
                return routeName == RouteNames.TESTER.ToString();
            }
            return route.RouteStatus == RouteStatusRunning;
        }
     
        /// <summary>
        /// Single-account form: true when FUNCTION_TRADING_OUT_OF_SESSION is allowed for the
        /// account.
        /// </summary>
        private static bool IsTradableOutOfSession(Account account)
        {
            return TradeApplication.Instance.TradeManager.IsFunctionAllowed("FUNCTION_TRADING_OUT_OF_SESSION", account);
        }

        /// <summary>
        /// A null list is false, while an empty list is true because no account fails. Otherwise
        /// every account must have the out-of-session function.
        /// </summary>
        private static bool IsTradableOutOfSession(List<Account> accounts)
        {
            if(accounts == null)
                return false;

            foreach (Account account in accounts)
            {           
                if(!IsTradableOutOfSession(account))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Определяет позволяет ли статус заявки её изменение.
        /// </summary>
        private static bool IsStatusModifiable(ProtectiveOrder ord)
        {
            // Pending new, cancel or replace statuses block changes, as do external status codes
            // 0, 8 and 7; every other combination is modifiable. The modify, cancel, SL/TP and
            // execute-at-market checks all rely on this test.
            if (ord.Status != OrderStatus.STATUS_PENDING_NEW && ord.Status != OrderStatus.STATUS_PENDING_CANCEL && ord.Status != OrderStatus.STATUS_PENDING_REPLACE &&
                ord.ExternalStatus != 0 && ord.ExternalStatus != 8 && ord.ExternalStatus != 7)
                return true;

            return false;
        }

        /// <summary>
        /// Определяет виден ли инструмент счету по правилам маршрута и класса инструмента.
        /// </summary>
        public static bool IsAccountInstrumentVisible(Account acc, IInstrument instrument)
        {
            // Any exception in the lookups is logged, and the method then returns true, so a
            // failed lookup counts as visible.
            try
            {
                // A null account, a null instrument and portfolios are always visible; an
                // instrument without a route name never is.
                if (acc == null || instrument == null || instrument is Trading.Orders.PortfolioInstrument)
                    return true;

                if (string.IsNullOrEmpty(instrument.RouteName))
                    return false;
                // A route that is not found skips the route-visibility test, leaving only the
                // group test.
                Route baseRoute = TradeApplication.Instance.TradeManager.OrdersStore.FindRouteByName(instrument.RouteName);
                if (baseRoute != null && !IsRouteVisibleToAccount(baseRoute.RouteId, acc))
                    return false;

                if (!IsInstrumentGroupVisibleToAccount(instrument.GroupId, acc))
                    return false;
            }
            catch (Exception exp)
            {
                Utils.LogException(exp);
            }

            return true;
        }
        /// <summary>
        /// VISIBILITY_ROUTE for the account: null denies everything and "$ALL$" allows everything.
        /// Any other value is a comma- or pipe-separated id list matched exactly. For example,
        /// "3,12|7" admits route 12, but "3, 12" does not, because that entry keeps its leading
        /// space.
        /// </summary>
        public static bool IsRouteVisibleToAccount(int routeId, Account acc)
        {
            string visibleRouteList = TradeApplication.Instance.TradeManager.GetRuleValue("VISIBILITY_ROUTE", acc);
            if (visibleRouteList == null)
                return false;

            if (visibleRouteList == "$ALL$")
                return true;

            List<string> visibleRouteStrList = new List<string>(visibleRouteList.Split(new char[] { ',', '|' }, StringSplitOptions.RemoveEmptyEntries));

            return visibleRouteStrList.Contains(routeId.ToString());
        }

        /// <summary>
        /// Same list format as IsRouteVisibleToAccount, read from VISIBILITY_INSTRUMENT_TYPE and
        /// matched against the instrument's group id.
        /// </summary>
        public static bool IsInstrumentGroupVisibleToAccount(int instrumentGroupId, Account acc)
        {
            string visibleClassList = TradeApplication.Instance.TradeManager.GetRuleValue("VISIBILITY_INSTRUMENT_TYPE", acc);
            if (visibleClassList == null)
                return false;

            if (visibleClassList == "$ALL$")
                return true;

            List<string> visibleClassStrList = new List<string>(visibleClassList.Split(new char[] { ',', '|' }, StringSplitOptions.RemoveEmptyEntries));

            return visibleClassStrList.Contains(instrumentGroupId.ToString());
        }

        /// <summary>
        /// Returns five flags under fixed string keys, which callers read by name. Every flag
        /// defaults to allowed when order or its DataCache is null.
        /// </summary>
        public static Dictionary<string, bool> GetModifyPermissions(PositionBase order, bool isByGroup)
        {
            bool allowModifyOrderType = true;
            bool allowModifyAmount = true;
            bool allowModifyPrice = true;
            bool allowModifyTif = true;
            bool allowModifyStopPrice = true;
            if (order != null && order.DataCache != null)
            {
                bool allowTypeModify = true;
                bool allowAmountModify = true;
                bool allowPriceModify = true;
                bool allowTifModify = true;
                // A route that is not found leaves all route flags true, so only the rules decide.
                Route route = order.DataCache.RouteCache.FindRouteByName(order.RouteName);
                if (route != null)
                {
                    allowTypeModify = route.AllowTypeModify;
                    allowAmountModify = route.AllowAmountModify;
                    allowPriceModify = route.AllowPriceModify;
                    allowTifModify = route.AllowTifModify;
                }

                // & binds tighter than &&, so each flag is the rule AND the route flag. Amount and
                // TIF are then refused for multi-contract orders, and price stays allowed for them
                // only when isByGroup is true.
                allowModifyOrderType = order.DataCache.Rules.IsAllowed("FUNCTION_MODIFY_ORDERTYPE", null) & allowTypeModify;
                allowModifyAmount = order.DataCache.Rules.IsAllowed("FUNCTION_MODIFY_AMOUNT", null) & allowAmountModify && !order.IsMultiContract;
                allowModifyPrice = order.DataCache.Rules.IsAllowed("FUNCTION_MODIFY_PRICE", null) & allowPriceModify && (!order.IsMultiContract || order.IsMultiContract & isByGroup);
                allowModifyTif = order.DataCache.Rules.IsAllowed("FUNCTION_MODIFY_TIF", null) & allowTifModify && !order.IsMultiContract;

                // An activated limit order cannot change its stop price; otherwise the stop price
                // follows the price permission.
                if (order.IsActivatedLimit)
                {
                    allowModifyStopPrice = false;
                }
                else
                    allowModifyStopPrice = allowModifyPrice;
            }
            // This assignment runs after all computation, so the order-type flag is false in every
            // returned dictionary.
            allowModifyOrderType = false; // disabling type 

            return new Dictionary<string, bool>
            {
                ["allowModifyOrderType"] = allowModifyOrderType,
                ["allowModifyAmount"] = allowModifyAmount,
                ["allowModifyPrice"] = allowModifyPrice,
                ["allowModifyTif"] = allowModifyTif,
                ["allowModifyStopPrice"] = allowModifyStopPrice,
            };
        }

        /// <summary>
        /// Requires the FUNCTION_MAM rule for the user, and that Utils counts the user as a trading
        /// user.
        /// </summary>
        public static bool IsMamUser(User user)
        {
            return Rules.isAllowedRule("FUNCTION_MAM", user) && Utils.IsTradingUser(user);
        }

        /// <summary>
        /// A null account list never blocks. Otherwise the result is blocked when RiskPlan marks
        /// the instrument and product type as close-only, or else when any non-null account is
        /// ReadOnly.
        /// </summary>
        public static bool IsPositionCloseOnlyBlocked(IInstrument instrument, ProductType productType, List<Account> accounts)
	    {
	        if(accounts == null)
	            return false;

            if (!RiskPlan.IsPositionCloseOnly(instrument, productType, accounts))
                return System.Linq.Enumerable.Any(accounts, acc => acc?.AccountTradeStatus == TradingStatus.ReadOnly);

	        return true;
	    }
        /// <summary>
        /// Inactive unless the VALIDATE_MAX_LOT_CLOSE_ORDER feature flag is on. It then compares
        /// amountToClose, or the full position amount when that is null, strictly with the maximum
        /// order lots. With a limit of 3, an amount of 3 passes and 5 is above.
        /// </summary>
        public static bool IsAboveMaxLot(Position2 position, double? amountToClose = null)
        {
            if (!position.DataCache.Rules.IsAllowedFeautreFlag("VALIDATE_MAX_LOT_CLOSE_ORDER"))
                return false;

            // The limit depends on the instrument, the account and the position's product
            // category.
            var maxQuantity = Trading.Orders.LotLimits.GetMaxOrderLots(position.Instrument, position.Account, position.ProductCategory);
            return (amountToClose ?? position.Amount) > maxQuantity;
        }

        /// <summary>
        /// Only market and limit orders can qualify, and only with TifGtc or TifGtcExtended; every
        /// other duration returns false.
        /// </summary>
        public static bool IsDurationAllowed(int orderType, int duration, IInstrument instrument)
        {
            if (orderType != OrderTypeMarket && orderType != OrderTypeLimit)
                return false;

            switch (duration)
            {
                case TifGtc:
                case TifGtcExtended:
                {
                    // A null instrument is refused. Options, futures and CFDs are refused unless
                    // their TradingExchange equals the one exchange code compared here; all other
                    // instruments are allowed.
                    if (instrument == null)
                        return false;

                    if ((instrument.InstrType == InstrumentTypeEnum.OPTIONS ||
                        instrument.InstrType == InstrumentTypeEnum.FUTURES || instrument.IsCfd)
                        && instrument.TradingExchange != "MCX")
                        return false;

                    return true;
                }

                default:
                    return false;
            }
        }

        /// <summary>
        /// True only when the account has a DataCache, the PROTECTIVE_ORDERS feature flag is on,
        /// FUNCTION_RISK_CALCULATOR is allowed, and Utils does not allow a stop-loss. CanAddSlTp
        /// and CheckOrderCancel use it to restrict SL/TP and stop orders.
        /// </summary>
        public static bool IsProtectiveOrderAllowed(IInstrument symbol, Account account)
        {
            if (account?.DataCache == null)
                return false;

            // The feature flag is read from the application's TradeManager, while the
            // risk-calculator rule comes from the account's own DataCache.
            if (!TradeApplication.Instance.TradeManager.HasFeatureFlag("PROTECTIVE_ORDERS"))
                return false;

            if (!account.DataCache.Rules.IsAllowed("FUNCTION_RISK_CALCULATOR", account))
                return false;

            if (Utils.IsStopLossAllowed(symbol, account))
                return false;

            return true;
        }

        /// <summary>
        /// Selects which side CheckLastQuoteSide validates. Any other value would get the Bid
        /// reason but skip both NaN tests, so it fails only when no quote exists.
        /// </summary>
        public enum QuoteSide : int
        {
            Ask = 0,
            Bid = 1,
        }
    }
}
