/*
 * Wraps one inbox message record in a cache business object and copies its fields into properties
 * that only this class can set. The constructor fixes Key once. It uses the message's zgc value,
 * or a process-wide sequential number when zgc is null or empty. Update reapplies every field and
 * then raises Changed, while construction raises nothing. Instances sort by Timestamp.
 */
using gk;
using hv;
using System;

namespace Trading.Orders
{
    public class InboxMessage : com.TalnoNor.Trading.cache.DataCacheBusinessObject, IComparable
    {
        public event EventHandler Changed;
        private string key;
        public string Key
        {
            get { return key; }

            set { key = value; }
        }

        private DateTime timestamp;

        public DateTime Timestamp
        {
            get { return timestamp; }
            private set { timestamp = value; }
        }

        private string text;

        public string Text
        {
            get { return text; }
            set { text = value; }
        }

        private string category;

        public string Category
        {
            get { return category; }
            private set { category = value; }
        }

        private string pin;

        public string Pin
        {
            get { return pin; }
            private set { pin = value; }
        }

        private string reference;

        public string Reference
        {
            get { return reference; }
            private set { reference = value; }
        }
        private string author;
        public string Author
        {
            get { return author; }
            private set { author = value; }
        }

        private string group;

        public string Group
        {
            get { return group; }
            private set { group = value; }
        }

        private string channel;

        public string Channel
        {
            get { return channel; }
            private set { channel = value; }
        }
        private int? productId;

        public int? ProductId
        {
            get { return productId; }
            private set { productId = value; }
        }

        /// <summary>
        /// Shared across all instances and bumped with Interlocked.Increment, so keys made at once
        /// on different threads still differ: the first blank-keyed message gets "1", the next "2".
        /// </summary>
        private static int keyCounter;

        public InboxMessage(bod mess, DataCache2 dataCache) : base(dataCache)
        {
            if (mess.zgc == null || mess.zgc == "") Key = (System.Threading.Interlocked.Increment(ref keyCounter)).ToString();
            else Key = mess.zgc;

            ApplyMessage(mess);
        }

        public void Update(bod msg)
        {
            ApplyMessage(msg);
            if (Changed != null) Changed(this, EventArgs.Empty);
        }

        private void ApplyMessage(bod msg)
        {
            Text = msg.zge;
            Author = msg.zgi;
            Channel = msg.zgk;
            Pin = msg.zgg;
            Group = msg.zgj;
            Category = msg.zgf;
            Reference = msg.zgh;
            ProductId = msg.zgl;

            // zgd goes to the DateTime(long) constructor, so it is read as a tick count; a value
            // outside the DateTime range throws here.
            Timestamp = new DateTime(msg.zgd);
        }

        /// <summary>
        /// obj must be an InboxMessage; earlier timestamps sort first.
        /// </summary>
        public int CompareTo(object obj) => DateTime.Compare(Timestamp, ((InboxMessage)obj).Timestamp);
    }
}
