/*
 * Keeps one AccountOperationRecord per Isin from incoming position messages and reports each
 * change to subscribers. Update either reloads the stored record in place or creates and stores a
 * new one. It then raises ItemChanged with the data cache given at construction and the record.
 * Clear empties the map without raising anything.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace OrderTypes
{
    internal class MessageItemCache
    {
        /// <summary>
        /// Subscription is lock-free: the combined delegate is swapped in with CompareExchange, and
        /// the loop retries if another thread changed the handler in between.
        /// </summary>
        public event AccountOperationHandler ItemChanged
        {
            add
            {
                AccountOperationHandler handler = this.itemChanged;
                AccountOperationHandler handler2;
                do
                {
                    handler2 = handler;
                    AccountOperationHandler handler3 = (AccountOperationHandler)Delegate.Combine(handler2, value);
                    handler = System.Threading.Interlocked.CompareExchange<AccountOperationHandler>(ref this.itemChanged, handler3, handler2);
                }
                while (handler != handler2);
            }
            remove
            {
                AccountOperationHandler handler = this.itemChanged;
                AccountOperationHandler handler2;
                do
                {
                    handler2 = handler;
                    AccountOperationHandler handler3 = (AccountOperationHandler)Delegate.Remove(handler2, value);
                    handler = System.Threading.Interlocked.CompareExchange<AccountOperationHandler>(ref this.itemChanged, handler3, handler2);
                }
                while (handler != handler2);
            }
        }

        public  ConcurrentDictionary<string, AccountOperationRecord> Items
        {
            get
            {
                return this.items;
            }
        }

        public  MessageItemCache(TradeHistory.DataCache2 dataCache)
        {
            this.dataCache = dataCache;
        }

        public  void Update(App.Alerts.PositionMessage2 message)
        {
            // A null message is ignored and raises nothing.
            if (message == null)
            {
                return;
            }
            AccountOperationRecord record;
            if (this.Items.TryGetValue(message.Isin, out record))
            {
                record.Load(message);
            }
            else
            {
                record = new AccountOperationRecord(message);
                this.Items[message.Isin] = record;
            }
            // Copying the handler to a local keeps a concurrent unsubscribe from leaving a null
            // delegate between the check and the call.
            AccountOperationHandler handler = this.itemChanged;
            if (handler == null)
            {
                return;
            }
            handler(this.dataCache, record);
        }

        public  void Clear()
        {
            this.Items.Clear();
        }

        private TradeHistory.DataCache2 dataCache;

        private AccountOperationHandler itemChanged;

        private readonly ConcurrentDictionary<string, AccountOperationRecord> items = new ConcurrentDictionary<string, AccountOperationRecord>();
    }
}
