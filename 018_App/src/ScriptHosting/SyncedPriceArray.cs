using System;
using Runtime.Script;
using Runtime.Shared;
using Bytecode;

namespace ScriptHosting
{
    // Array that copies values from the underlying price series before each read.
    // The synchronized data length is updated when new values appear.
    internal class SyncedPriceArray : ScriptArray
    {
        private Vector<double> prices; // Underlying data provider
        internal int syncedCount; // Data length at the last synchronization
        internal SyncedPriceArray(Vector<double> prices, ScriptDataTypes dataType, int[] sizes) : base(dataType, sizes)
        {
            this.prices = prices;
        }

        public override object this[int index] {
            get
            {
                UpdateDataLength();
                return base[index]; 
            }
            set
            {
                base[index] = value;
            }
        }

        /// <summary>
        /// Copies only the indexes below the growth since the last sync. For example, a count going
        /// from 100 to 103 copies indexes 0 to 2, which assumes index 0 is the newest value.
        /// </summary>
        private void UpdateDataLength()
        {
            int cnt = GetCount()[0]; 
            int i = 0;
            while ((i < cnt - syncedCount))
                base[i] = prices[i++];
            // If the count shrinks, the loop does not run and syncedCount simply takes the lower
            // value.
            syncedCount = cnt;
        }
    }
}
