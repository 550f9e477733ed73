/*
 * Holds account templates keyed by Identifier and serves them either as templates or as Account
 * objects built against the shared data cache. ApplyOmnibusMessage fills the set from each
 * message. It removes entries flagged as deleted, adds unseen ones and updates known ones in
 * place. It then raises Changed, but only once the data cache reports it is initialized. Reset
 * empties the set and the loaded state so the next messages start from scratch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.TalnoNor.Trading.cache;

namespace Accounts
{
    public class AccountCache2 : IAccountProvider
    {
        /// <summary>
        /// Subscribing retries Interlocked.CompareExchange until the field still holds the delegate
        /// it read, so handlers added on two threads at once both end up in the list; remove uses
        /// the same loop.
        /// </summary>
        public event Action Changed
        {
            add
            {
                Action current = changed;
                Action original;
                do
                {
                    original = current;
                    Action combined = (Action)Delegate.Combine(original, value);
                    current = System.Threading.Interlocked.CompareExchange(ref changed, combined, original);
                } while (current != original);
            }
            remove
            {
                Action current = changed;
                Action original;
                do
                {
                    original = current;
                    Action combined = (Action)Delegate.Remove(original, value);
                    current = System.Threading.Interlocked.CompareExchange(ref changed, combined, original);
                } while (current != original);
            }
        }

        private Action changed;
        public int AccountCount
        {
            get { return this.accountTemplates.Count; }
        }
        public bool IsLoaded
        {
            get { return this.isLoaded; }
            private set { this.isLoaded = value; }
        }

        private Dictionary<string, AccountTemplate> accountTemplates = new Dictionary<string, AccountTemplate>();
        private readonly hv.DataCache2 dataCache;
        private string firstUserId;
        private bool isLoaded;

        public AccountCache2(hv.DataCache2 dataCache)
        {
            this.dataCache = dataCache;
        }

        /// <summary>
        /// Returns the cache to its starting state, so the next account applied becomes the
        /// reference UserId again; Changed is not raised here.
        /// </summary>
        public void Reset()
        {
            this.accountTemplates.Clear();
            this.IsLoaded = false;
            this.firstUserId = null;
        }
        
        public void ApplyOmnibusMessage(ap.AccountOmnibusMessage accountOmnibusMessage)
        {
            var accounts = accountOmnibusMessage.Accounts;
            foreach (var accountDescription in accounts)
            {
                // A null IsDeleted counts as not deleted, and removing an Identifier that is not
                // held is a no-op.
                if (accountDescription.IsDeleted != null && accountDescription.IsDeleted.Value)
                {
                    this.accountTemplates.Remove(accountDescription.Identifier);
                }
                else
                {
                    AccountTemplate account;
                    if (!this.accountTemplates.TryGetValue(accountDescription.Identifier, out account))
                    {
                        this.accountTemplates[accountDescription.Identifier] = account = accountDescription;
                    }
                    else
                    {
                        // The held template is updated in place, so anyone holding that object
                        // sees the new Name, Description, UserId and Details; its other fields
                        // keep their old values.
                        account.Name = accountDescription.Name;
                        account.Description = accountDescription.Description;
                        account.UserId = accountDescription.UserId;
                        account.Details = accountDescription.Details;
                    }
                    // Until loaded, the first account's UserId is remembered and IsLoaded turns
                    // true at the first account with a different UserId. Example: accounts for
                    // users A, A, B set firstUserId to A on the first and IsLoaded on the third.
                    // If every account shares one UserId, IsLoaded stays false. An empty reference
                    // is replaced by the next account's UserId.
                    if (!this.IsLoaded)
                    {
                        if (string.IsNullOrEmpty(this.firstUserId))
                        {
                            this.firstUserId = account.UserId;
                        }
                        else if (account.UserId != this.firstUserId)
                        {
                            this.IsLoaded = true;
                        }
                    }
                }
            }
            // Changed fires once per message after all its entries are applied, even when nothing
            // changed; while the data cache is not initialized no notification is sent and none is
            // kept for later.
            if (this.dataCache.IsInitialized)
            {
                this.changed?.Invoke();
            }
        }

        public List<Account> GetAccounts()
        {
            return new List<AccountTemplate>(this.accountTemplates.Values).Select(this.ToAccount).ToList();
        }

        /// <summary>
        /// Returns the first template whose Name matches exactly, or null if none does; with
        /// duplicate names, which one is found depends on dictionary enumeration order, which is
        /// not defined.
        /// </summary>
        public AccountTemplate GetOmnibusAccount(string name)
        {
            return (from a in this.accountTemplates.Values
                where a.Name == name
                select a).FirstOrDefault();
        }

        public List<AccountTemplate> GetAccountTemplates()
        {
            return new List<AccountTemplate>(this.accountTemplates.Values);
        }

        private Account ToAccount(AccountTemplate x)
        {
            return x.CreateAccount(this.dataCache);
        }
    }
}
