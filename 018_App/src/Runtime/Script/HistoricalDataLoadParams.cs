/*
 * Carries one storage-type setting for loading historical data; the parameterless constructor
 * leaves StorageType at its enum default.
 */
using System.Reflection;

namespace Runtime.Script
{
    [Obfuscation(ApplyToMembers = true, Exclude = true)]
    internal class HistoricalDataLoadParams
    {
        public HistoricalDataStorageType StorageType;

        public HistoricalDataLoadParams()
        {
        }

        public HistoricalDataLoadParams(HistoricalDataStorageType storageType)
        {
            this.StorageType = storageType;
        }
    }
}
