/*
 * Keeps a copy of a history file's header bytes along with the time and length recorded when they
 * were taken.
 */
using System;

namespace App.MarketHistory
{
    public class CachedChunk {
        public CachedChunk() {
        }

        internal byte[] Content;
        internal long Length;
        internal DateTime Time;

        internal void Store(byte[] content, DateTime time, long length) {
            if (Time == time)
                return;
            
            // Only the first HeaderSize() bytes (23) are copied, so content must be at least that
            // long. A call with an unchanged time keeps the earlier copy and the earlier length.
            Content = new byte[HistorySeries.HeaderSize()];

            for (int i = 0; i < Content.Length; i++)
                Content[i] = content[i];
            
            Time = time;
            Length = length;
        }
    }
}
