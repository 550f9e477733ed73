/*
 * Keeps omnibus account records keyed by id, merges each incoming omnibus message into them and
 * notes whether their currencies differ. Callers can read the records directly, by name or by id,
 * or as freshly built trading accounts. They subscribe to one change notification, which several
 * event and listener names forward to. After a message is applied the notification fires once, and
 * only when the data cache reports it is ready. Reset empties the records and the currency
 * tracking without notifying.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.TalnoNor.Trading.cache;
using App.Alerts;

namespace Accounts
{
    public class AccountOmnibusCache : IAccountStore
    {
        System.Action dataChanged;
        public event System.Action DataChanged
        {
            add
            {
                System.Action tmpHandler = dataChanged, newHandler;
                // Compare-and-swap loop: if another thread changed the delegate between the read
                // and the exchange, the combine is redone on the newer value, so no subscription
                // is lost.
                do
                {
                    newHandler = tmpHandler;
                    System.Action newHandlerCopy = (System.Action)System.Delegate.Combine(newHandler, value);
                    tmpHandler = System.Threading.Interlocked.CompareExchange(ref dataChanged, newHandlerCopy, newHandler);
                } while (tmpHandler != newHandler);
            }
            remove
            {
                System.Action tmpHandler = dataChanged, newHandler;
                do
                {
                    newHandler = tmpHandler;
                    System.Action newHandlerCopy = (System.Action)System.Delegate.Remove(newHandler, value);
                    tmpHandler = System.Threading.Interlocked.CompareExchange(ref dataChanged, newHandlerCopy, newHandler);
                } while (tmpHandler != newHandler);
            }
        }

        private readonly TradeHistory.DataCache2 dataCache;
        private Dictionary<string, AccountInfo> accounts = new Dictionary<string, AccountInfo>();

        /// <summary>
        /// First non-empty currency seen since the last Reset, used as the value HasMixedCurrencies
        /// compares against.
        /// </summary>
        string currency;
        public int Count => accounts.Count;

        bool hasMixedCurrencies = false;
        public bool HasMixedCurrencies { get => hasMixedCurrencies; private set => hasMixedCurrencies = value; }

        public AccountOmnibusCache(TradeHistory.DataCache2 dataCache)
        {
            this.dataCache = dataCache;
        }

        public void Reset()
        {
            accounts.Clear();
            HasMixedCurrencies = false;
            currency = null;
        }

        public void ApplyOmnibus(OmnibusAccountMessage accountOmnibusMessage)
        {
            foreach (var acc in accountOmnibusMessage.data)
            {
                // A removed entry drops its id, and an id that is not held is left as it is.
                if (acc.IsRemoved != null && acc.IsRemoved.Value)
                {
                    accounts.Remove(acc.Id);
                }
                else
                {
                    // A new id stores the incoming object itself. For a known id the fields are
                    // copied onto the existing record, so references callers already hold see the
                    // change. Balances is replaced as a whole rather than merged.
                    if (!accounts.TryGetValue(acc.Id, out var account))
                    {
                        account = acc;
                        accounts[acc.Id] = account;
                    }
                    else
                    {
                        account.Name = acc.Name;
                        account.Description = acc.Description;
                        account.Currency = acc.Currency;
                        account.Balances = acc.Balances;
                    }


                    // Once set, the mixed flag stays true until Reset, even if the differing
                    // account is later removed. Example: USD, USD, EUR sets it on the third
                    // record. An empty first currency leaves the reference unset for the next
                    // record.
                    if (!HasMixedCurrencies)
                    {
                        if (string.IsNullOrEmpty(currency))
                        {
                            currency = account.Currency;
                        }
                        else if (account.Currency != currency)
                        {
                            HasMixedCurrencies = true;
                        }
                    }
                }
            }

            // One notification per message, not per record. Messages applied before the cache is
            // ready change the data silently.
            if (dataCache.IsReady)
            {
                dataChanged?.Invoke();
            }
        }

        public List<Account> GetAccounts()
        {
            // Snapshots the values before converting, then builds a new currency account for every
            // record on every call.
            return new List<AccountInfo>(accounts.Values).Select(x => x.CreateAccount(dataCache)).ToList();
        }

        public AccountInfo FindByName(string name)
        {
            // Returns the first match in dictionary enumeration order, so when names are
            // duplicated, which record wins is not defined.
            return accounts.Values.Where(a => a.Name == name).FirstOrDefault();
        }

        public List<AccountInfo> GetAccountInfos()
        {
            return new List<AccountInfo>(accounts.Values);
        }

        // IAccountStore: the names the account caches read the omnibus list by.
        public int AccountCount => Count;

        public bool HasOmnibusAccounts => Count > 0;

        public AccountInfo GetOmnibusAccount(string omnibusAccountName) => FindByName(omnibusAccountName);

        public List<AccountInfo> GetOmnibusAccounts() => GetAccountInfos();

        /// <summary>
        /// The omnibus account the blotter's selection names: by its name (the account the lookup shows), else by
        /// its id (the "all" selection passes the ids); null when none is known.
        /// </summary>
        public AccountInfo FindOmnibusAccount(string nameOrId)
        {
            // Name takes priority over id, so a record whose name equals another record's id is
            // found by name first.
            if (string.IsNullOrEmpty(nameOrId))
                return null;
            var byName = FindByName(nameOrId);
            if (byName != null)
                return byName;
            accounts.TryGetValue(nameOrId, out var byId);
            return byId;
        }

        // The omnibus blotter's names of the change notification.
        public void AddUpdateListener(System.Action listener) { DataChanged += listener; }

        public void RemoveUpdateListener(System.Action listener) { DataChanged -= listener; }

        public event System.Action AccountsChanged
        {
            add { DataChanged += value; }
            remove { DataChanged -= value; }
        }
    }
}
