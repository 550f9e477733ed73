/*
 * Describes the outcome of one trading-permission check: whether the action is allowed and, if
 * not, why, with Message turning the reason into localized text. LoadReasonMessages translates the
 * texts for the fixed reasons into static fields that all instances share. A custom reason string
 * is looked up in the current locale each time Message is read. The Create factories log the
 * message of each refusal through TradeAllowance.LogReason, except for the Unknown reason.
 */
namespace TradeHistory
{
    using com.TalnoNor.Trading;

    public partial class TradeAccessResult
    {
        /// <summary>
        /// Set only by the factories: false for both Create overloads and true for CreateAllowed.
        /// </summary>
        public bool IsAllowed;
        /// <summary>
        /// Meaningful only when IsAllowed is false; CreateAllowed leaves it at the enum's default
        /// value.
        /// </summary>
        public IsAllowedResponceReason Reason;
        /// <summary>
        /// Set only by the string overload of Create, where it serves both as a localization key
        /// suffix and as the text shown when no translation exists.
        /// </summary>
        private string customReason;
        /// <summary>
        /// These reason texts start empty and stay empty until LoadReasonMessages runs, so Message
        /// returns an empty string for any fixed reason read before then. After loading, each holds
        /// the translation for the locale that was active at that time.
        /// </summary>
        private static string unknownMessage = string.Empty;
        private static string lockTradingMessage = string.Empty;
        private static string lockTradingByPasswordMessage = string.Empty;
        private static string ruleFunctionTradingMessage = string.Empty;
        private static string ruleClosePositionDisableMessage = string.Empty;
        private static string instrumentTradingModeMessage = string.Empty;
        private static string noLastQuoteMessage = string.Empty;
        private static string noAskPriceMessage = string.Empty;
        private static string noBidPriceMessage = string.Empty;
        private static string orderTypeNotAllowedBySessionMessage = string.Empty;
        private static string routeNotRunningMessage = string.Empty;
        private static string operationNotAllowedBySessionMessage = string.Empty;
        private static string operationNotAllowedByOrderTypeMessage = string.Empty;
        private static string notVisibleInstrumentRouteMessage = string.Empty;
        private static string notAllowedRouteOrderTypeMessage = string.Empty;
        private static string notClosablePositionMessage = string.Empty;
        private static string ruleSlTpNotAllowedMessage = string.Empty;
        private static string executeAtMarketNotAllowedForSlTpMessage = string.Empty;
        private static string notAllowedByOrderStatusMessage = string.Empty;
        private static string notAllowOpenPositionRuleMessage = string.Empty;
        private static string ruleFunctionSelfTradingMessage = string.Empty;
        private static string instrumentForAccountDeliveryMessage = string.Empty;
        private static string wrongTradingPositionTypeMessage = string.Empty;
        private static string ruleOcoMessage = string.Empty;
        private static string ruleTrStopMessage = string.Empty;
        private static string notLoadCacheMessage = string.Empty;
        private static string ruleAdministrationMessage = string.Empty;
        private static string positionsAdminMessage = string.Empty;
        private static string wrongAccountMessage = string.Empty;
        private static string customReasonMessage = string.Empty;
        private static string notSupportedTifMessage = string.Empty;
        private static string executeAtMarketNotAllowedForBindOrdersMessage = string.Empty;
        private static string executeAtMarketNotAllowedOrderTypeMessage = string.Empty;
        private static string notAllowedPositionCloseOnlyMessage = string.Empty;
        private static string notAllowedReceivedByMessage = string.Empty;
        private static string notAllowedCounterpartyMessage = string.Empty;
        private static string notAllowedForTradesMessage = string.Empty;
        private static string notAllowedMoreThanOnePositionMessage = string.Empty;
        private static string notAllowedPendingForExerciseMessage = string.Empty;
        private static string notAllowedCorporateActionPositionsMessage = string.Empty;
        private static string notAllowedNoInstrumentSelectedMessage = string.Empty;
        private static string notAllowedMaxLotHasBeenReachedMessage = string.Empty;
        private static string notAllowedProtectedStopLimitMessage = string.Empty;

        /// <summary>
        /// Always a refusal; calling with no argument gives Unknown, the one reason not logged, so
        /// a caller that wants the refusal logged must name a specific reason.
        /// </summary>
        public static TradeAccessResult Create(IsAllowedResponceReason reason = IsAllowedResponceReason.Unknown)
        {
            TradeAccessResult result = new TradeAccessResult();
            result.IsAllowed = false;
            // Reason is set before the next step reads Message, which depends on it.
            result.Reason = reason;
            if (reason != IsAllowedResponceReason.Unknown)
            {
                // The logged text is the cached translation, so it is empty if LoadReasonMessages
                // has not yet run.
                TradeAllowance.LogReason(result.Message);
            }
            return result;
        }

        public static TradeAccessResult Create(string customLocalizableReason)
        {
            // The initializer sets customReason before LogReason reads Message, so the log
            // receives the resolved custom text.
            TradeAccessResult result = new TradeAccessResult {
                IsAllowed = false,
                Reason = IsAllowedResponceReason.CustomReason,
                customReason = customLocalizableReason
            };
            TradeAllowance.LogReason(result.Message);
            return result;
        }

        /// <summary>
        /// Neither Create nor LogReason is involved here, so allowed results are never logged and
        /// customReason stays null.
        /// </summary>
        public static TradeAccessResult CreateAllowed() => 
            new TradeAccessResult { 
                IsAllowed = true
            };

        /// <summary>
        /// Fixed reasons return their cached translations, which keep the locale of the last
        /// LoadReasonMessages call. The custom reason is resolved at read time, so it follows the
        /// current locale.
        /// </summary>
        public string Message
        {
            get
            {
                if (this.Reason != IsAllowedResponceReason.CustomReason)
                {
                    // One case per reason, each returning its static field. A new enum member
                    // needs a case here, a field and a line in LoadReasonMessages; otherwise its
                    // Message is the empty string returned below.
                    switch (this.Reason)
                    {
                        case IsAllowedResponceReason.Unknown:
                            return unknownMessage;

                        case IsAllowedResponceReason.LockTrading:
                            return lockTradingMessage;

                        case IsAllowedResponceReason.LockTradingByPassword:
                            return lockTradingByPasswordMessage;

                        case IsAllowedResponceReason.RuleFunctionTrading:
                            return ruleFunctionTradingMessage;

                        case IsAllowedResponceReason.RuleClosePositionDisable:
                            return ruleClosePositionDisableMessage;

                        case IsAllowedResponceReason.InstrumentTradingMode:
                            return instrumentTradingModeMessage;

                        case IsAllowedResponceReason.NoLastQuote:
                            return noLastQuoteMessage;

                        case IsAllowedResponceReason.NoAskPrice:
                            return noAskPriceMessage;

                        case IsAllowedResponceReason.NoBidPrice:
                            return noBidPriceMessage;

                        case IsAllowedResponceReason.OrderTypeNotAllowedBySession:
                            return orderTypeNotAllowedBySessionMessage;

                        case IsAllowedResponceReason.RouteNotRunning:
                            return routeNotRunningMessage;

                        case IsAllowedResponceReason.OperationNotAllowedBySession:
                            return operationNotAllowedBySessionMessage;

                        case IsAllowedResponceReason.OperationNotAllowedByOrderType:
                            return operationNotAllowedByOrderTypeMessage;

                        case IsAllowedResponceReason.NotVisibleInstrumentRoute:
                            return notVisibleInstrumentRouteMessage;

                        case IsAllowedResponceReason.NotAllowedRouteOrderType:
                            return notAllowedRouteOrderTypeMessage;

                        case IsAllowedResponceReason.NotClosablePosition:
                            return notClosablePositionMessage;

                        case IsAllowedResponceReason.RuleSlTpNotAllowed:
                            return ruleSlTpNotAllowedMessage;

                        case IsAllowedResponceReason.ExecuteAtMarketNotAllowedForSlTp:
                            return executeAtMarketNotAllowedForSlTpMessage;

                        case IsAllowedResponceReason.NotAllowedByOrderStaus:
                            return notAllowedByOrderStatusMessage;

                        case IsAllowedResponceReason.NotAllowOpenPositionRule:
                            return notAllowOpenPositionRuleMessage;

                        case IsAllowedResponceReason.RuleFunctionSelfTrading:
                            return ruleFunctionSelfTradingMessage;

                        case IsAllowedResponceReason.InstrumentForAccountDelivery:
                            return instrumentForAccountDeliveryMessage;

                        case IsAllowedResponceReason.WrongTraidingPositionType:
                            return wrongTradingPositionTypeMessage;

                        case IsAllowedResponceReason.RuleOCO:
                            return ruleOcoMessage;

                        case IsAllowedResponceReason.RuleTrStop:
                            return ruleTrStopMessage;

                        case IsAllowedResponceReason.NotLoadCache:
                            return notLoadCacheMessage;

                        case IsAllowedResponceReason.RuleAdministration:
                            return ruleAdministrationMessage;

                        case IsAllowedResponceReason.PositionsAdmin:
                            return positionsAdminMessage;

                        case IsAllowedResponceReason.WrongAccount:
                            return wrongAccountMessage;

                        case IsAllowedResponceReason.CustomReason:
                            return customReasonMessage;

                        case IsAllowedResponceReason.NotSupportedTIF:
                            return notSupportedTifMessage;

                        case IsAllowedResponceReason.ExecuteAtMarketNotAllowedForBindOrders:
                            return executeAtMarketNotAllowedForBindOrdersMessage;

                        case IsAllowedResponceReason.ExecuteAtMarketNotAllowedOrderType:
                            return executeAtMarketNotAllowedOrderTypeMessage;

                        case IsAllowedResponceReason.NotAllowedPositionCloseOnly:
                            return notAllowedPositionCloseOnlyMessage;

                        case IsAllowedResponceReason.NotAllowedReceivedBy:
                            return notAllowedReceivedByMessage;

                        case IsAllowedResponceReason.NotAllowedCounterparty:
                            return notAllowedCounterpartyMessage;

                        case IsAllowedResponceReason.NotAllowedForTrades:
                            return notAllowedForTradesMessage;

                        case IsAllowedResponceReason.NotAllowedMoreThanOnePositionAreSelected:
                            return notAllowedMoreThanOnePositionMessage;

                        case IsAllowedResponceReason.NotAllowedPendingForExercise:
                            return notAllowedPendingForExerciseMessage;

                        case IsAllowedResponceReason.NotAllowedCorporateActionPositions:
                            return notAllowedCorporateActionPositionsMessage;

                        case IsAllowedResponceReason.NotAllowedNoInstrumentSelected:
                            return notAllowedNoInstrumentSelectedMessage;

                        case IsAllowedResponceReason.NotAllowedMaxLotHasBeenReached:
                            return notAllowedMaxLotHasBeenReachedMessage;

                        case IsAllowedResponceReason.NotAllowedProtectedStopLimit:
                            return notAllowedProtectedStopLimitMessage;
                    }
                    // Reached for any value not listed, including a numeric value that matches no
                    // member, and returns empty text rather than throwing.
                    return string.Empty;
                }
                // Example: Create("SessionClosed") checks the key
                // IsAllowedResponceReason.SessionClosed. If the current locale has that key, its
                // translation is returned; otherwise the text SessionClosed itself is returned.
                if (Charting.Localization2.HasKeyInCurrentLocale("IsAllowedResponceReason." + this.customReason))
                {
                    return Charting.Localization2.Translate("IsAllowedResponceReason." + this.customReason);
                }
                // A plain sentence passed to Create is therefore shown as written when no key
                // matches it.
                return this.customReason;
            }
        }

        /// <summary>
        /// Must run before Message gives non-empty text for fixed reasons, and again after the
        /// locale changes, since nothing else refreshes these fields; each call overwrites every
        /// one of them.
        /// </summary>
        public static void LoadReasonMessages()
        {
            // Adding an enum value to the string uses its member name, so this key is
            // IsAllowedResponceReason.Unknown. Every key below is built the same way, which ties
            // the localization keys to the exact member spellings.
            unknownMessage = Charting.Localization2.Translate("IsAllowedResponceReason." + IsAllowedResponceReason.Unknown);
            lockTradingMessage = Charting.Localization2.Translate("IsAllowedResponceReason." + IsAllowedResponceReason.LockTrading);
            lockTradingByPasswordMessage = Charting.Localization2.Translate("IsAllowedResponceReason." + IsAllowedResponceReason.LockTradingByPassword);
            ruleFunctionTradingMessage = Charting.Localization2.Translate("IsAllowedResponceReason." + IsAllowedResponceReason.RuleFunctionTrading);
            ruleClosePositionDisableMessage = Charting.Localization2.Translate("IsAllowedResponceReason." + IsAllowedResponceReason.RuleClosePositionDisable);
            instrumentTradingModeMessage = Charting.Localization2.Translate("IsAllowedResponceReason." + IsAllowedResponceReason.InstrumentTradingMode);
            noLastQuoteMessage = Charting.Localization2.Translate("IsAllowedResponceReason." + IsAllowedResponceReason.NoLastQuote);
            noAskPriceMessage = Charting.Localization2.Translate("IsAllowedResponceReason." + IsAllowedResponceReason.NoAskPrice);
            noBidPriceMessage = Charting.Localization2.Translate("IsAllowedResponceReason." + IsAllowedResponceReason.NoBidPrice);
            orderTypeNotAllowedBySessionMessage = Charting.Localization2.Translate("IsAllowedResponceReason." + IsAllowedResponceReason.OrderTypeNotAllowedBySession);
            routeNotRunningMessage = Charting.Localization2.Translate("IsAllowedResponceReason." + IsAllowedResponceReason.RouteNotRunning);
            operationNotAllowedBySessionMessage = Charting.Localization2.Translate("IsAllowedResponceReason." + IsAllowedResponceReason.OperationNotAllowedBySession);
            operationNotAllowedByOrderTypeMessage = Charting.Localization2.Translate("IsAllowedResponceReason." + IsAllowedResponceReason.OperationNotAllowedByOrderType);
            notVisibleInstrumentRouteMessage = Charting.Localization2.Translate("IsAllowedResponceReason." + IsAllowedResponceReason.NotVisibleInstrumentRoute);
            notAllowedRouteOrderTypeMessage = Charting.Localization2.Translate("IsAllowedResponceReason." + IsAllowedResponceReason.NotAllowedRouteOrderType);
            notClosablePositionMessage = Charting.Localization2.Translate("IsAllowedResponceReason." + IsAllowedResponceReason.NotClosablePosition);
            ruleSlTpNotAllowedMessage = Charting.Localization2.Translate("IsAllowedResponceReason." + IsAllowedResponceReason.RuleSlTpNotAllowed);
            executeAtMarketNotAllowedForSlTpMessage = Charting.Localization2.Translate("IsAllowedResponceReason." + IsAllowedResponceReason.ExecuteAtMarketNotAllowedForSlTp);
            // The key carries the member's spelling NotAllowedByOrderStaus, not the field's name;
            // renaming the member changes which translation is looked up.
            notAllowedByOrderStatusMessage = Charting.Localization2.Translate("IsAllowedResponceReason." + IsAllowedResponceReason.NotAllowedByOrderStaus);
            notAllowOpenPositionRuleMessage = Charting.Localization2.Translate("IsAllowedResponceReason." + IsAllowedResponceReason.NotAllowOpenPositionRule);
            ruleFunctionSelfTradingMessage = Charting.Localization2.Translate("IsAllowedResponceReason." + IsAllowedResponceReason.RuleFunctionSelfTrading);
            instrumentForAccountDeliveryMessage = Charting.Localization2.Translate("IsAllowedResponceReason." + IsAllowedResponceReason.InstrumentForAccountDelivery);
            // Likewise, this key uses the member spelling WrongTraidingPositionType.
            wrongTradingPositionTypeMessage = Charting.Localization2.Translate("IsAllowedResponceReason." + IsAllowedResponceReason.WrongTraidingPositionType);
            ruleOcoMessage = Charting.Localization2.Translate("IsAllowedResponceReason." + IsAllowedResponceReason.RuleOCO);
            ruleTrStopMessage = Charting.Localization2.Translate("IsAllowedResponceReason." + IsAllowedResponceReason.RuleTrStop);
            notLoadCacheMessage = Charting.Localization2.Translate("IsAllowedResponceReason." + IsAllowedResponceReason.NotLoadCache);
            ruleAdministrationMessage = Charting.Localization2.Translate("IsAllowedResponceReason." + IsAllowedResponceReason.RuleAdministration);
            positionsAdminMessage = Charting.Localization2.Translate("IsAllowedResponceReason." + IsAllowedResponceReason.PositionsAdmin);
            wrongAccountMessage = Charting.Localization2.Translate("IsAllowedResponceReason." + IsAllowedResponceReason.WrongAccount);
            customReasonMessage = Charting.Localization2.Translate("IsAllowedResponceReason." + IsAllowedResponceReason.CustomReason);
            notSupportedTifMessage = Charting.Localization2.Translate("IsAllowedResponceReason." + IsAllowedResponceReason.NotSupportedTIF);
            executeAtMarketNotAllowedForBindOrdersMessage = Charting.Localization2.Translate("IsAllowedResponceReason." + IsAllowedResponceReason.ExecuteAtMarketNotAllowedForBindOrders);
            executeAtMarketNotAllowedOrderTypeMessage = Charting.Localization2.Translate("IsAllowedResponceReason." + IsAllowedResponceReason.ExecuteAtMarketNotAllowedOrderType);
            notAllowedPositionCloseOnlyMessage = Charting.Localization2.Translate("IsAllowedResponceReason." + IsAllowedResponceReason.NotAllowedPositionCloseOnly);
            notAllowedReceivedByMessage = Charting.Localization2.Translate("IsAllowedResponceReason." + IsAllowedResponceReason.NotAllowedReceivedBy);
            notAllowedCounterpartyMessage = Charting.Localization2.Translate("IsAllowedResponceReason." + IsAllowedResponceReason.NotAllowedCounterparty);
            notAllowedForTradesMessage = Charting.Localization2.Translate("IsAllowedResponceReason." + IsAllowedResponceReason.NotAllowedForTrades);
            // The field name is shorter, but the key uses the full member name
            // NotAllowedMoreThanOnePositionAreSelected.
            notAllowedMoreThanOnePositionMessage = Charting.Localization2.Translate("IsAllowedResponceReason." + IsAllowedResponceReason.NotAllowedMoreThanOnePositionAreSelected);
            notAllowedPendingForExerciseMessage = Charting.Localization2.Translate("IsAllowedResponceReason." + IsAllowedResponceReason.NotAllowedPendingForExercise);
            notAllowedCorporateActionPositionsMessage = Charting.Localization2.Translate("IsAllowedResponceReason." + IsAllowedResponceReason.NotAllowedCorporateActionPositions);
            notAllowedNoInstrumentSelectedMessage = Charting.Localization2.Translate("IsAllowedResponceReason." + IsAllowedResponceReason.NotAllowedNoInstrumentSelected);
            notAllowedMaxLotHasBeenReachedMessage = Charting.Localization2.Translate("IsAllowedResponceReason." + IsAllowedResponceReason.NotAllowedMaxLotHasBeenReached);
            // The assignments follow the order of the cases in Message, so comparing the two lists
            // side by side shows a reason that has one but not the other.
            notAllowedProtectedStopLimitMessage = Charting.Localization2.Translate("IsAllowedResponceReason." + IsAllowedResponceReason.NotAllowedProtectedStopLimit);
        }
    }
}
