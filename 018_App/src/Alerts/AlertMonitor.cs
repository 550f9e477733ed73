/*
 * Watches live quotes and account updates and runs alert actions when a rule's price conditions
 * hold. Resubscribe gathers the distinct instruments and account names from every rule, subscribes
 * to quotes and account Update events, and remembers both lists so Unsubscribe can detach exactly
 * those. Each rule answers ContainsInstrument and HasAccount from watch lists that only
 * GetInstruments and GetAccountNames fill, so Resubscribe must run after rules or their conditions
 * change. A callback then asks IsTriggered, which combines the price conditions with And or Or,
 * and calls Execute, which runs the enabled actions. AlertCondition2 is stored as XML attributes.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using App.Alerts;
using OrderTypes;
using TradeHistory;
using LorbeVik.Cache.Instruments;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.cache;

namespace Alerts
{
    public class AlertMonitor : IQuoteListener
    {
        private TradingDataManager dataManager;

        /// <summary>
        /// Rules are only matched against quotes once Resubscribe has refreshed their watch lists.
        /// </summary>
        public List<AlertRule> rules = new List<AlertRule>();
        /// <summary>
        /// Instruments subscribed by the last Resubscribe, kept so Unsubscribe removes the same
        /// subscriptions with the same flags and source.
        /// </summary>
        private List<InstrumentDescription> subscribedInstruments = new List<InstrumentDescription>();
        private List<string> subscribedAccounts = new List<string>();
        /// <summary>
        /// While true, both callbacks return at once, so no rule is evaluated or executed.
        /// </summary>
        public bool suspended = false;

        public AlertMonitor(TradingDataManager multiCache)
        {
            dataManager = multiCache;
        }

        public void Release()
        {
            Unsubscribe();
            dataManager = null;
        }

        /// <summary>
        /// Sets the flag before detaching, so a callback that arrives during the unsubscribe is
        /// already ignored.
        /// </summary>
        public void Suspend()
        {
            suspended = true;
            Unsubscribe();
        }

        /// <summary>
        /// Clears the flag, then rebuilds every subscription from the current rules.
        /// </summary>
        public void Resume(bool apply)
        {
            suspended = false;
            Resubscribe();
        }

        public AlertRule CreateRule()
        {
            return new AlertRule(dataManager);
        }

        /// <summary>
        /// Builds the distinct instruments and accounts across all rules and subscribes to each
        /// once. Calling GetInstruments and GetAccountNames here also refreshes each rule's watch
        /// lists. Two rules on the same instrument produce a single subscription.
        /// </summary>
        public void Resubscribe()
        {
            List<InstrumentDescription> insNames = new List<InstrumentDescription>();
            List<string> accNames;

            for (int q = 0; q < rules.Count; q++)
            {
                List<InstrumentDescription> curInsNames = rules[q].GetInstruments();

                for (int i = 0; i < curInsNames.Count; i++)
                {
                    // Contains removes duplicates by the list's equality test on
                    // InstrumentDescription.
                    if (!insNames.Contains(curInsNames[i])) insNames.Add(curInsNames[i]);
                }
            }

            for (int q = 0; q < insNames.Count; q++)
            {
                dataManager.SubscribeListener(insNames[q], this, SubscriptionFlags.Quote3, SubscriptionSource.Void);
            }

            subscribedInstruments = insNames;

            accNames = new List<string>();
            for (int q = 0; q < rules.Count; q++)
            {
                List<string> curAccNames = rules[q].GetAccountNames();

                for (int i = 0; i < curAccNames.Count; i++)
                {
                    if (!accNames.Contains(curAccNames[i])) accNames.Add(curAccNames[i]);
                }
            }

            for (int q = 0; q < accNames.Count; q++)
            {
                // Names that resolve to no account are skipped but still stored, so Unsubscribe
                // looks them up again later.
                Account acc = dataManager.AccountsStore.GetAccount(accNames[q]);
                if (acc != null)
                    acc.Update += OnAccountUpdate;
            }
            subscribedAccounts = accNames;
        }

        /// <summary>
        /// The remembered lists are not cleared, so a later Resubscribe replaces them.
        /// </summary>
        public void Unsubscribe()
        {
            for (int i = 0; i < subscribedInstruments.Count; i++)
            {
                dataManager.UnsubscribeListener(subscribedInstruments[i], this, SubscriptionFlags.Quote3, SubscriptionSource.Void);
            }
            for (int q = 0; q < subscribedAccounts.Count; q++)
            {
                Account acc = dataManager.AccountsStore.GetAccount(subscribedAccounts[q]);
                if (acc != null)
                    acc.Update -= OnAccountUpdate;
            }
        }

        /// <summary>
        /// The sender is cast to Account, and its ToString() result is matched against each rule's
        /// cached account names.
        /// </summary>
        private void OnAccountUpdate(object sender, EventArgs e)
        {
            if (suspended) return;
            for (int i = 0; i < rules.Count; i++)
            {
                if (rules[i].HasAccount(((Account)sender).ToString()) && rules[i].IsTriggered())
                    rules[i].Execute();
            }
        }

        /// <summary>
        /// A rule matches when one of its watched instruments has the same TradableId and
        /// QuoteRouteId as the quote.
        /// </summary>
        public void newQuote(QuoteMessage message)
        {
            if (suspended) return;
            for (int i = 0; i < rules.Count; i++)
            {
                if (rules[i].ContainsInstrument(message.TradableId, message.QuoteRouteId) && rules[i].IsTriggered())
                    rules[i].Execute();
            }
        }
    }

    /// <summary>
    /// Holds the conditions and actions of one alert. It evaluates them against the last quotes in
    /// the portfolio store and disables itself after a run in OneTime mode.
    /// </summary>
    public class AlertRule : Alert, IAlertItem, ICloneable
    {
        private TradingDataManager dataManager;

        private string name = "";
        public string Name3 { get { return name; } set { name = value; } }

        private bool enabled = true;
        public bool Enabled3 { get { return enabled; } set { enabled = value; } }

        private AlertStateA combination = AlertStateA.And;
        public AlertStateA Combination { get { return combination; } set { combination = value; } }


        private AlertSource triggerMode = AlertSource.OneTime;
        public AlertSource TriggerMode { get { return triggerMode; } set { triggerMode = value; } }

        public List<AlertCondition2> conditions = new List<AlertCondition2>();
        public List<AlertCondition2> Conditions { get { return conditions; } set { conditions = value; } }

        public List<IAlertAction> actions = new List<IAlertAction>();
        public List<IAlertAction> Actions { get { return actions; } set { actions = value; } }

        /// <summary>
        /// Filled only by GetInstruments and GetAccountNames. Until one of them runs,
        /// ContainsInstrument and HasAccount return false.
        /// </summary>
        private List<InstrumentDescription> watchedInstruments = new List<InstrumentDescription>();
        private List<string> watchedAccounts = new List<string>();


        public List<System.Xml.XmlElement> xmlElements = new List<System.Xml.XmlElement>();

        public AlertRule(TradingDataManager multiCache)
        {
            dataManager = multiCache;
        }

        /// <summary>
        /// Sets conditions to null, so IsTriggered, GetInstruments and Clone must not be called on
        /// this rule afterwards.
        /// </summary>
        public void Release()
        {
            if (conditions != null)
            {
                conditions.Clear();
                conditions = null;
            }
            dataManager = null;
        }

        /// <summary>
        /// Returns false when the rule is disabled or no action is enabled. Otherwise the result
        /// starts at true for And and false for Or, and each instrument condition is folded in. For
        /// example, with And, Bid &gt; 100 and Ask &lt; 105, a bid of 101 keeps it true and an ask
        /// of 106 makes it false and stops the loop. Account conditions are skipped, so an And rule
        /// with only account conditions returns true and an Or rule returns false.
        /// </summary>
        public bool IsTriggered()
        {
            if (!enabled || actions.Count == 0) return false;

            bool _onceEnabled = false;
            for (int i = 0; i < actions.Count; i++)
                if (actions[i].Enabled) { _onceEnabled = true; break; }

            if (!_onceEnabled) return false;

            bool ret = combination == AlertStateA.And;

            for (int i = 0; i < conditions.Count; i++)
            {
                bool condition = false;
                double lastPrice = 0;
                double val = conditions[i].Price;
                if (conditions[i].IsAccount)
                    continue;
                else
                {
                    IInstrument inst = dataManager.PortfolioStore.GetInstrument(conditions[i].Instrument);

                    // Under And, a missing instrument or quote fails the whole rule immediately.
                    // Under Or, that condition is simply skipped.
                    if ((inst == null || inst.LastQuote == null) && combination == AlertStateA.And)
                    {
                        ret = false;
                        break;
                    }

                    if (inst != null)
                    {
                        // An instrument with no quote yet, or not found in the store, counts as
                        // false.
                        if (inst.LastQuote == null) condition = false;
                        else
                        {
                            // Only Bid and Ask set a price. Any other PriceType compares against
                            // 0.
                            switch (conditions[i].PriceType)
                            {
                                case AlertStateB.Bid:
                                    lastPrice = inst.LastQuote.BidSpread(inst);
                                    break;
                                case AlertStateB.Ask:
                                    lastPrice = inst.LastQuote.AskSpread(inst);
                                    break;
                            }
                            // Equal and NotEqual compare the doubles exactly, with no tolerance.
                            switch (conditions[i].Comparison)
                            {
                                case ComparisonOperator.Equal:
                                    condition = lastPrice == val;
                                    break;
                                case ComparisonOperator.NotEqual:
                                    condition = lastPrice != val;
                                    break;
                                case ComparisonOperator.Greater:
                                    condition = lastPrice > val;
                                    break;
                                case ComparisonOperator.GreaterEqual:
                                    condition = lastPrice >= val;
                                    break;
                                case ComparisonOperator.Less:
                                    condition = lastPrice < val;
                                    break;
                                case ComparisonOperator.LessEqual:
                                    condition = lastPrice <= val;
                                    break;
                            }
                            if (combination == AlertStateA.And) ret &= condition;
                            else ret |= condition;

                            // Short-circuits once the outcome is fixed: the first false under And,
                            // or the first true under Or.
                            if ((combination == AlertStateA.And && !ret) || (combination == AlertStateA.Or && ret))
                                break;
                        }
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Locks the actions list while it runs. After a OneTime rule runs, enabled is false, so
        /// its next IsTriggered returns false before any condition is checked.
        /// </summary>
        public void Execute()
        {
            lock (actions)
            {
                for (int i = 0; i < actions.Count; i++)
                {
                    if (actions[i].Enabled)
                        actions[i].Run();
                }
                if (TriggerMode == AlertSource.OneTime) Enabled3 = false;
            }
        }

        /// <summary>
        /// Returns the distinct instruments of the non-account conditions and caches them as the
        /// list ContainsInstrument searches.
        /// </summary>
        public List<InstrumentDescription> GetInstruments()
        {
            List<InstrumentDescription> ret = new List<InstrumentDescription>();

            for (int i = 0; i < conditions.Count; i++)
            {
                if (!conditions[i].IsAccount && !ret.Contains(conditions[i].Instrument))
                    ret.Add(conditions[i].Instrument);
            }

            watchedInstruments = ret;

            return ret;
        }

        public List<string> GetAccountNames()
        {
            List<string> ret = new List<string>();

            for (int i = 0; i < conditions.Count; i++)
            {
                if (conditions[i].IsAccount && !ret.Contains(conditions[i].AccountName))
                    ret.Add(conditions[i].AccountName);
            }

            watchedAccounts = ret;

            return ret;
        }

        /// <summary>
        /// Uses only TradableId and QuoteRouteId, not full InstrumentDescription equality.
        /// </summary>
        public bool ContainsInstrument(string tradableId, int quoteRouteId)
        {
            return watchedInstruments.Count((InstrumentDescription x) => x.TradableId == tradableId && x.QuoteRouteId == quoteRouteId) != 0;
        }

        public bool HasAccount(string accountName)
        {
            return watchedAccounts.Contains(accountName);
        }

        #region IAlertItem Members


        /// <summary>
        /// Both interface setters go through the public properties, so either way writes the same
        /// fields.
        /// </summary>
        bool IAlertItem.Enabled { get { return enabled; } set { Enabled3 = value; } }

        string IAlertItem.Name { get { return name; } set { Name3 = value; } }

        #endregion

        #region ICloneable Members

        /// <summary>
        /// Conditions are copied field by field;
        /// actions are cloned with the new rule as owner.
        /// </summary>
        public object Clone()
        {
            // The watch lists and xmlElements are not copied, so the clone matches no quote or
            // account until GetInstruments and GetAccountNames run on it.
            AlertRule ret = new AlertRule(dataManager);
            ret.name = name;
            ret.enabled = enabled;
            ret.Combination = combination;
            ret.TriggerMode = triggerMode;
            for (int i = 0; i < conditions.Count; i++)
            {
                AlertCondition2 newItem = new AlertCondition2(conditions[i].Instrument, conditions[i].PriceType, conditions[i].Price, conditions[i].Comparison);
                newItem.IsAccount = conditions[i].IsAccount;
                newItem.AccountName = conditions[i].AccountName;
                newItem.AccountAlarmType = conditions[i].AccountAlarmType;
                ret.conditions.Add(newItem);
            }
            for (int i = 0; i < actions.Count; i++)
                ret.actions.Add((IAlertAction)actions[i].Clone(ret));

            return ret;
        }

        #endregion
    }

    /// <summary>
    /// A single price or account condition. IsAccount decides whether AlertRule reads Instrument,
    /// PriceType, Price and Comparison, or AccountName.
    /// </summary>
    public class AlertCondition2
    {
        public string AccountName;
        public InstrumentDescription Instrument;
        public AlertStateB PriceType = AlertStateB.Ask;
        public double Price = 0;
        public ComparisonOperator Comparison = ComparisonOperator.Greater;
        public AlertTrigger AccountAlarmType;
        public bool IsAccount = false;

        public AlertCondition2() { }

        public AlertCondition2(InstrumentDescription insName, AlertStateB priceType, double price, ComparisonOperator ConditionType) : this()
        {
            Instrument = insName;
            PriceType = priceType;
            Price = price;
            Comparison = ConditionType;
        }

        /// <summary>
        /// Enums are written as their integer values and read back with int.Parse and a cast.
        /// </summary>
        public virtual System.Xml.XmlElement Xml
        {
            get
            {
                // The element is created from Charting.AppContext.Document, so that document must
                // exist before the getter is used.
                System.Xml.XmlElement term = Charting.AppContext.Document.CreateElement("Condition");
                term.SetAttribute("InstrumentName", Instrument.Serialize());
                term.SetAttribute("PriceType", ((int)PriceType).ToString());
                // Price is formatted with the current culture and parsed back the same way, so
                // both sides depend on the culture in use.
                term.SetAttribute("Price", Price.ToString());
                term.SetAttribute("ConditionType", ((int)Comparison).ToString());
                term.SetAttribute("AlarmAccountType", ((int)AccountAlarmType).ToString());
                term.SetAttribute("IsAccount", IsAccount.ToString());
                return term;
            }
            set
            {
                // InstrumentName, PriceType and ConditionType are required. A missing one makes
                // Attributes return null, and reading Value then throws.
                Instrument = NumberFormatter.DeserializeInstrument(value.Attributes["InstrumentName"].Value);
                PriceType = (AlertStateB)int.Parse(value.Attributes["PriceType"].Value);
                // If Price fails to parse, the previous value is kept, which is 0 on a new
                // condition.
                try
                {
                    Price = double.Parse(value.Attributes["Price"].Value);
                }
                catch { }
                Comparison = (ComparisonOperator)int.Parse(value.Attributes["ConditionType"].Value);
                // Both attributes are optional and share one try, so a bad IsAccount value also
                // skips reading AlarmAccountType.
                try
                {
                    if (value.Attributes["IsAccount"] != null) IsAccount = bool.Parse(value.Attributes["IsAccount"].Value);
                    if (value.Attributes["AlarmAccountType"] != null) AccountAlarmType = (AlertTrigger)int.Parse(value.Attributes["AlarmAccountType"].Value);
                }
                catch { }
            }
        }
    }
}
