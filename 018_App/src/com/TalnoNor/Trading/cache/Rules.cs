/*
 * Keeps server-sent permission rules and feature flags, and answers whether a rule is allowed or
 * what its value is. Rule messages enter through AddRule and are filed by the kind of property
 * they carry: account, user, user group or global. GetRuleValue resolves a name in a fixed order:
 * local resources, then the account, the user, the user group and its parent groups, and finally
 * the global rules. The first of these to match wins. A rule counts as allowed only when its
 * resolved value is exactly "1". Feature flags are held in a separate map and checked only by
 * IsAllowedFeautreFlag.
 */
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Threading.Tasks;
using Core.Json;
using App.Messages2;
using Charting;
using com.TalnoNor.Trading.util;
using TradeHistory;

namespace com.TalnoNor.Trading.cache
{
    [Serializable]
    public class Rules
    {
        /// <summary>
        /// The cache is excluded from serialization, so a deserialized instance has it as null. The
        /// code below then falls back to TradeApplication or skips work that needs it.
        /// </summary>
        [NonSerialized]
        private DataCache2 dataCache;

        /// <summary>
        /// Each of these three maps is keyed by the id received as the message index, then by rule
        /// name, and holds the rule's value as a string.
        /// </summary>
        private ConcurrentDictionary<string, ConcurrentDictionary<string, string>> rulesByAccount = new ConcurrentDictionary<string, ConcurrentDictionary<string, string>>();
        private ConcurrentDictionary<string, ConcurrentDictionary<string, string>> rulesByUser = new ConcurrentDictionary<string, ConcurrentDictionary<string, string>>();
        private ConcurrentDictionary<string, ConcurrentDictionary<string, string>> rulesByUserGroup = new ConcurrentDictionary<string, ConcurrentDictionary<string, string>>();
        private ConcurrentDictionary<string, string> feautreFlags = new ConcurrentDictionary<string, string>();
        private ConcurrentDictionary<string, string> globalRules = new ConcurrentDictionary<string, string>();

        public Rules(DataCache2 dataCache)
        {
            this.dataCache = dataCache;
        }

        public void Clear()
        {
            rulesByAccount.Clear();
            rulesByUser.Clear();
            rulesByUserGroup.Clear();
            feautreFlags.Clear();
            globalRules.Clear();
        }

        public bool IsAllowed(string ruleName, Account account)
        {
            var value = GetRuleValue(ruleName, account);
            // Any other value, including null for an unknown rule, means not allowed.
            return value == "1";
        }

        public bool IsAllowed(string ruleName)
        {
            return IsAllowed(ruleName, null);
        }

        public bool IsAllowedFeautreFlag(string ruleName)
        {
            // The comparison ignores case, so "True" and "TRUE" also enable the flag.
            if (feautreFlags.TryGetValue(ruleName, out string value) && !string.IsNullOrEmpty(value) && value.ToLower() == "true")
                return true;

            return false;
        }

        public string GetRuleValue(string ruleName, Account account = null)
        {
            // A value produced from local resources overrides every server-sent rule.
            var valueByLocalRes = CheckRuleByResources(ruleName);
            if (valueByLocalRes != null)
                return valueByLocalRes;

            // With no account passed, the selected account is used. If there is still none, only
            // the global rules are consulted.
            var acc = account ?? TradeApplication.Instance.Session.SelectedAccount;

            if (acc == null)
            {
                if (globalRules.TryGetValue(ruleName, out var value))
                    return value;
                {
                    return null;
                }
            }

            if (rulesByAccount.TryGetValue(acc.AccountId, out var ruleFromAccount) && ruleFromAccount.TryGetValue(ruleName, out var ruleValue))
                return ruleValue;

            if (rulesByUser.TryGetValue(acc.UserID, out var ruleFromUser) && ruleFromUser.TryGetValue(ruleName, out var ruleUserValue))
                return ruleUserValue;

            // Walks up the group hierarchy through SuperGroupId. For example, if group 7 has no
            // entry for the rule but its parent 3 does, group 3's value is returned. The loop ends
            // once FindGroup returns null.
            var group = dataCache?.OrderCache.FindGroup(acc.User.GroupId);
            while (group != null)
            {
                if (rulesByUserGroup.TryGetValue(group.GroupId + "", out var ruleFromUserGroup) && ruleFromUserGroup.TryGetValue(ruleName, out var ruleValueFromUserGroup))
                    return ruleValueFromUserGroup;

                group = dataCache.OrderCache.FindGroup(group.SuperGroupId);
            }

            if (globalRules.TryGetValue(ruleName, out var retValue))
                return retValue;

            return null;
        }

        private string CheckRuleByResources(string ruleName)
        {
            // A rule name that is also an English localization key resolves to that key's English
            // text.
            if (Localization2.HasKeyInEnglish(ruleName))
                return Localization2.TranslateIn(ruleName, "en");

            // For the listed feature names, a hidden locale entry forces the value "0", which
            // disables the feature. A visible entry returns null, so normal lookup continues. Any
            // other name returns null.
            switch (ruleName)
            {
                case "FUNCTION_LEVEL3":
                    if (!Localization2.IsHiddenLocale("panel.timeSales.MenuName"))
                        return null;
                    break;
                case "FUNCTION_SCALPER":
                    if (!Localization2.IsHiddenLocale("panel.scalper"))
                        return null;
                    break;
                case "FUNCTION_SUPER_DOM":
                    if (!Localization2.IsHiddenLocale("panel.LadderViewPanel"))
                        return null;
                    break;
                case "FUNCTION_OPTION_TRADER":
                    if (!Localization2.IsHiddenLocale("panel.OptionTrader"))
                        return null;
                    break;
                case "FUNCTION_GRID":
                    if (!Localization2.IsHiddenLocale("ribbon.tools.grid"))
                        return null;
                    break;
                case "FUNCTION_MATRIX":
                    if (!Localization2.IsHiddenLocale("panel.newMatrix"))
                        return null;
                    break;
                case "FUNCTION_AGGRESSOR_BALANCE":
                    if (!Localization2.IsHiddenLocale("panel.aggressorBalancePanel"))
                        return null;
                    break;
                case "FUNCTION_INSTRUMENT_PORTFOLIO":
                    if (!Localization2.IsHiddenLocale("ribbon.tools.instrumentPortfolio"))
                        return null;
                    break;
                case "FUNCTION_SCRIPT_BUILDER":
                    if (!Localization2.IsHiddenLocale("ribbon.tools.algotrader"))
                        return null;
                    break;
                case "FUNCTION_CHART_CLUSTER":
                    if (!Localization2.IsHiddenLocale("chart.timeframeselector.cluster"))
                        return null;
                    break;
                case "FUNCTION_CHART_MARKET_PROFILE":
                    if (!Localization2.IsHiddenLocale("chart.timeframeselector.marketProfile"))
                        return null;
                    break;
                case "FUNCTION_CHART_PRICE_STATISTIC":
                    if (!Localization2.IsHiddenLocale("panel.AllPrice.Name"))
                        return null;
                    break;
                case "FUNCTION_CHART_VOLUME_PROFILE":
                    if (!Localization2.IsHiddenLocale("chart.volumeProfile.Name"))
                        return null;
                    break;
                case "FUNCTION_CHART_BAR_STATISTIC":
                    if (!Localization2.IsHiddenLocale("chart.barStatitics.Name"))
                        return null;
                    break;
                case "FUNCTION_CHART_VOLUME_BARS":
                    if (!Localization2.IsHiddenLocale("chart.mainlayer.volume"))
                        return null;
                    break;
                case "FUNCTION_CHART_TIME_AND_SALES":
                    if (!Localization2.IsHiddenLocale("chart.timeAndSalesBarAnalysis.Name"))
                        return null;
                    break;
                case "FUNCTION_CHART_BAR_PATTERN":
                    if (!Localization2.IsHiddenLocale("chart.barPattern.Name"))
                        return null;
                    break;
                case "FUNCTION_CHART_VWAP":
                    if (!Localization2.IsHiddenLocale("chart.mainlayer.vwap"))
                        return null;
                    break;
                case "FUNCTION_CHART_ORDER_FLOW_SURFACE":
                    if (!Localization2.IsHiddenLocale("property.tickLevel2.ShowMarketData"))
                        return null;
                    break;
                case "FUNCTION_CHART_VOLUME_DOTS":
                    if (!Localization2.IsHiddenLocale("chart.timeframeselector.VolumeDots"))
                        return null;
                    break;
                case "FUNCTION_BINDEDORDERS":
                    if (!Localization2.IsHiddenLocale("AdditionalProperty.FUNCTION_BINDEDORDERS"))
                        return null;
                    break;
                case "FUNCTION_CONSENSUS_ALGORITHM":
                    if (!Localization2.IsHiddenLocale("panel.Algorithm.MarketConsensus"))
                        return null;
                    break;
                default:
                    return null;
            }

            return "0";
        }

        public double? getRuleDoubleValue(string ruleName, Account account)
        {
            string ruleValue = GetRuleValue(ruleName, account);
            if (ruleValue == null)
                return null;
            
            // Parses with the invariant culture, so "1,500.5" reads as 1500.5 whatever the user's
            // locale is.
            double.TryParse(ruleValue, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out var result);
            return result;
        }

        public double? getRuleDoubleValue(string ruleName)
        {
            return getRuleDoubleValue(ruleName, null);
        }
        
        /// <summary>
        /// The value payload is "NAME" or "NAME=VALUE"; without "=", the value defaults to "1"
        /// (allowed). Example: "MAX_QTY=50" gives name MAX_QTY, value "50".
        /// </summary>
        internal void AddRule(PropertyMessage propertyMessage)
        {
            // The message index is the key under which the rule is stored, whether that is an
            // account, a user or a group id. The stored value defaults to "1" unless the payload
            // carries "=".
            string accountId = propertyMessage.index + "";
            string accountValue = "1";
            string ruleName = propertyMessage.value;

            int pos = propertyMessage.value.IndexOf("=");
            if (pos > -1)
            {
                accountValue = propertyMessage.value.Substring(pos + 1, propertyMessage.value.Length - pos - 1);
                ruleName = propertyMessage.value.Substring(0, pos);
            }

            // These names also trigger side effects before the value is stored.
            if (ruleName == "FUNCTION_BASE_CURRENCY")
            {
                if (dataCache != null)
                    dataCache.BaseCurrency = accountValue;
            }
            else if (ruleName == "ALLOW_USE_CERT")
            {
                // The splitter lock is updated through the normal lookup once the new value has
                // been stored below.
            }
            else if (ruleName == "VALUE_RISK_ID")
            {
                // The risk plan is applied on a background task, so AddRule returns before that
                // work finishes.
                Task.Run(() => dataCache?.SetAccountRiskPlan(accountId, accountValue));
            }

            // The property kind selects the map. For example, a UserGroup message with index 12
            // and value "MAX_QTY=50" stores "50" under group "12", rule "MAX_QTY". Kinds other
            // than account, user and user group go to the global rules.
            if (propertyMessage.propertyKind == ErrorCodeB.Account)
            {
                if (!rulesByAccount.TryGetValue(accountId, out var rule))
                    rulesByAccount[accountId] = rule = new ConcurrentDictionary<string, string>();

                rule[ruleName] = accountValue;
            }
            else if (propertyMessage.propertyKind == ErrorCodeB.User)
            {
                if (!rulesByUser.TryGetValue(accountId, out var rule))
                    rulesByUser[accountId] = rule = new ConcurrentDictionary<string, string>();

                rule[ruleName] = accountValue;
            }
            else if (propertyMessage.propertyKind == ErrorCodeB.UserGroup)
            {
                if (!rulesByUserGroup.TryGetValue(accountId, out var rule))
                    rulesByUserGroup[accountId] = rule = new ConcurrentDictionary<string, string>();

                rule[ruleName] = accountValue;
            }
            else
                globalRules[ruleName] = accountValue;

            // This runs after the store so that IsAllowed sees the new value. It resolves against
            // the selected account, falling back to the global rules when no account is selected.
            if (ruleName == "ALLOW_USE_CERT")
                Utils.IsSplitterLocked = IsAllowed("ALLOW_USE_CERT");
        }

        internal void AddFeautreFlag(PropertyMessage propertyMessage)
        {
            // Feature flags are keyed by the message name, and the whole value is stored without
            // splitting on "=".
            var accountId = propertyMessage.name;
            var accountValue = propertyMessage.value;

            feautreFlags[accountId] = accountValue;
        }

        public void AddGlobalRule(string ruleName, string ruleValue)
        {
            globalRules[ruleName] = ruleValue;
        }

        public bool isAllowedForMyUser(string name)
		{
            // Prefers the cache given at construction and otherwise uses the application's current
            // cache. Without either, nothing is allowed.
            var cache = dataCache ?? TradeApplication.Instance.TradeManager.DCache;
            if (cache == null)
                return false;

            var user = cache.LoginInfo.CurrentUser;
            // When the login info has no current user, the user is looked up by login name.
            if (user == null)
                user = cache.AccountCache.FindUserByLogin(cache.LoginInfo.Login);
            return isAllowedForUser(name, user);
        }

        public bool isAllowedForUser(string name, User u)
        {
            if (u == null)
                return false;
            
            // A rule is allowed for a user when at least one of the user's accounts allows it. A
            // user with no accounts gets false.
            for (int i = 0; i < u.Accounts.Count; i++)
            {
                if (IsAllowed(name, u.Accounts[i]))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Static entry point that goes through the application's cache. It checks the given user,
        /// or the logged-in user when null. It returns false when no cache or rule set exists.
        /// </summary>
        public static bool isAllowedRule(string rule, User user)
        {
            var cache = TradeApplication.Instance?.TradeManager?.DCache;
            if (cache == null)
                return false;

            var valueCache = cache.Rules;
            if (valueCache == null)
                return false;

            if (user != null)
            {
                return valueCache.isAllowedForUser(rule, user);
            }
            else
            {
                return valueCache.isAllowedForMyUser(rule);
            }
        }

        public void ApplyAvailableNumbersOfSnapshotRequests(PropertyMessage pm)
        {
            // Works on a clone so the caller's message keeps its value. Rewriting the value as
            // "name=value" (for example name "SNAP", value "5" becomes "SNAP=5") lets AddRule
            // split it back into the rule name and value.
            var rule = pm.Clone();
            rule.value = rule.name + "=" + rule.value;
            AddRule(rule);
        }
    }
}
