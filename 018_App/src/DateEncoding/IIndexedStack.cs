/*
 * Contract of an indexable object stack; IndexerName fixes the indexer's metadata name as Item.
 */
using System.Runtime.CompilerServices;

namespace DateEncoding
{
    internal interface IIndexedStack
    {
        int Count { get; }

        [IndexerName("Item")]
        object this[int index] { get; set; }

        void Push(object value);
        object Pop();
        int Capacity { get; }
        void Reset();
    }
}
