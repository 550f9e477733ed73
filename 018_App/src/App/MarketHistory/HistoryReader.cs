/*
 * Gives read-only, index-based access to a history file as bars or ticks, loading it in chunks of
 * 100 records. Every getter takes the lock and maps the index to a chunk. It loads that chunk from
 * the stream when it is not the one held, then returns a value from the in-memory ChunkBuffer. A
 * static registry groups readers by their catalog's Symbol, so CloseReadersFor and OpenReadersFor
 * can release and reacquire the file for every reader of it. After Close, getters return zero
 * until Open runs again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using App.Quotes.Serialization;
using Charting3;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;

namespace App.MarketHistory {
    public class HistoryReader : IBarHistory, IDisposable {
        private FileStream stream;
        /// <summary>
        /// In LoadChunk, type 4 decodes one part per record and other types decode two. In
        /// GetBarValue, type 1000 reads the secondary part and every other type reads the primary
        /// part.
        /// </summary>
        private int historyType;
        internal readonly HistoryCatalog header;
        private int headerSize;
        private int recordSize;
        private int partSize;
        /// <summary>
        /// Two buffers are allocated, and bufferIndex selects the one that the getters and
        /// LoadChunk work on.
        /// </summary>
        private ChunkBuffer[] buffers;
        private int bufferIndex;
        private byte[] timeBuffer;
        private const int ChunkSize = 100;
        private double[] priceBuffer;
        private byte[] partBuffer;
        private readonly object syncRoot = new object();
        /// <summary>
        /// A value of -1 means no chunk is held yet, so the first read always triggers LoadChunk.
        /// </summary>
        private int loadedChunk = -1;
        private bool closed = false;

        public HistoryReader(string fileName, int historyType) {
            this.historyType = historyType;
            // The catalog is built from the file's directory. The path that is then opened and
            // used as the registry key is the catalog's Symbol.
            header = new HistoryCatalog(Path.GetDirectoryName(fileName));
            Open();

            // Registration happens even if Open logged an exception, so the reader can still be
            // reached later through OpenReadersFor.
            Register(this);
        }

        private void Initialize() {
            // The catalog is refreshed first because the record size below depends on its Depth,
            // Width and Version.
            HistoryFiles.RefreshFolderInfo(this.header);
            this.headerSize = HistorySeries.HeaderSize();
            // GetRecordSize receives Depth as the format version, Width as the period and Version
            // as the trade flag.
            this.recordSize = HistoryRecord.GetRecordSize(this.header.Depth, this.header.Width, this.header.Version);
            // Trade history (type 4) uses the whole record as one part; other types split it into
            // two equal halves.
            this.partSize = ((this.historyType == 4) ? this.recordSize : (this.recordSize / 2));
            this.partBuffer = new byte[this.partSize];
            this.timeBuffer = new byte[8];
            this.priceBuffer = new double[5];
            // Initialize runs again on every Open, so the sizes and buffers are rebuilt to match
            // the refreshed catalog.
            this.buffers = new ChunkBuffer[2];
            this.buffers[0] = new ChunkBuffer(100, 5);
            this.buffers[1] = new ChunkBuffer(100, 5);
        }

        /// <summary>
        /// Returns the record time in milliseconds, which LoadChunk stores in the Volumes array.
        /// For example, index 250 maps to chunk 2, slot 50.
        /// </summary>
        public long GetLeftTime(int index) {
            if (closed) {
                return 0L;
            }
            long result;
            lock (this.syncRoot) {
                ChunkBuffer buffer = this.buffers[this.bufferIndex];
                int num = index / 100;
                if (num != this.loadedChunk) {
                    this.LoadChunk(num);
                }
                int num2 = index - num * 100;
                result = buffer.Volumes[num2];
            }
            return result;
        }

        private void LoadChunk(int index) {
            ChunkBuffer buffer = this.buffers[this.bufferIndex];
            buffer.ChunkIndex = index;
            // This is the file offset of the chunk's first record: the header plus the chunk index
            // times 100 records. With a recordSize of 40, chunk 2 starts at 23 + 2*100*40 = 8023.
            // The unsigned multiply keeps large chunk indexes from overflowing int.
            long position = this.headerSize + (long)((ulong)index * 100UL * (ulong)((long)this.recordSize));
            byte[] array = new byte[this.recordSize * 100];
            this.stream.Seek(position, SeekOrigin.Begin);
            this.stream.Read(array, 0, this.recordSize * 100);
            // num is the running byte offset into the chunk. Each Read*Record call advances it
            // past the part it decodes.
            int num = 0;
            // Width 0 means tick data, decoded with ReadShortRecord; bar data uses
            // ReadPriceRecord. In both cases, type 4 fills only PrimaryPrices, while other types
            // also fill SecondaryPrices from the second part.
            if (this.header.Width == 0) {
                if (this.historyType == 4) {
                    for (int i = 0; i < 100; i++) {
                        // Each record begins with an 8-byte Int64 time, which Utils.tomilliseconds
                        // converts before it is stored in Volumes.
                        double num2 = BitConverter.ToInt64(array, num);
                        num += 8;
                        buffer.Volumes[i] = Utils.tomilliseconds((long)num2);
                        QuoteCodecV1.ReadShortRecord(array, this.header.Offset, ref num, buffer.PrimaryPrices[i]);
                    }
                } else {
                    for (int j = 0; j < 100; j++) {
                        double num3 = BitConverter.ToInt64(array, num);
                        num += 8;
                        buffer.Volumes[j] = Utils.tomilliseconds((long)num3);
                        QuoteCodecV1.ReadShortRecord(array, this.header.Offset, ref num, buffer.PrimaryPrices[j]);
                        QuoteCodecV1.ReadShortRecord(array, this.header.Offset, ref num, buffer.SecondaryPrices[j]);
                    }
                }
            } else if (this.historyType == 4) {
                for (int k = 0; k < 100; k++) {
                    double num4 = BitConverter.ToInt64(array, num);
                    num += 8;
                    buffer.Volumes[k] = Utils.tomilliseconds((long)num4);
                    QuoteCodecV1.ReadPriceRecord(array, this.header.Offset, ref num, buffer.PrimaryPrices[k]);
                }
            } else {
                for (int l = 0; l < 100; l++) {
                    double num5 = BitConverter.ToInt64(array, num);
                    num += 8;
                    buffer.Volumes[l] = Utils.tomilliseconds((long)num5);
                    QuoteCodecV1.ReadPriceRecord(array, this.header.Offset, ref num, buffer.PrimaryPrices[l]);
                    QuoteCodecV1.ReadPriceRecord(array, this.header.Offset, ref num, buffer.SecondaryPrices[l]);
                }
            }
            // The chunk index is recorded last, so later reads within the same chunk skip the disk
            // access.
            this.loadedChunk = index;
        }

        /// <summary>
        /// priceOffset follows the callers: 0 open, 1 high, 2 low, 3 close, 4 volume. Type 1000
        /// reads the secondary part and every other type reads the primary part.
        /// </summary>
        private double GetBarValue(int index, int priceOffset) {
            if (closed) {
                return 0.0;
            }
            double result;
            lock (this.syncRoot) {
                ChunkBuffer buffer = this.buffers[this.bufferIndex];
                int num = index / 100;
                if (num != this.loadedChunk) {
                    this.LoadChunk(num);
                }
                int num2 = index - num * 100;
                if (this.historyType == 1000) {
                    result = buffer.SecondaryPrices[num2][priceOffset];
                } else {
                    result = buffer.PrimaryPrices[num2][priceOffset];
                }
            }
            return result;
        }

        /// <summary>
        /// Ticks keep the price in column 0 and the size in column 1 of each part. Ask values come
        /// from the secondary part and all others from the primary part, so AskSize reads
        /// SecondaryPrices[slot][1].
        /// </summary>
        private double GetTickValue(int index, PriceOffset priceOffset) {
            if (closed) {
                return 0.0;
            }
            double result;
            lock (this.syncRoot) {
                ChunkBuffer buffer = this.buffers[this.bufferIndex];
                int num = index / 100;
                if (num != this.loadedChunk) {
                    this.LoadChunk(num);
                }
                int num2 = 0;
                if (priceOffset == PriceOffset.Size || priceOffset == PriceOffset.AskSize) {
                    num2 = 1;
                }
                int num3 = index - num * 100;
                if (priceOffset == PriceOffset.AskPrice || priceOffset == PriceOffset.AskSize) {
                    result = buffer.SecondaryPrices[num3][num2];
                } else {
                    result = buffer.PrimaryPrices[num3][num2];
                }
            }
            return result;
        }

        /// <summary>
        /// Bars return their stored open. Ticks have a single price, which is returned as the open
        /// as well.
        /// </summary>
        public double GetOpenPrice(int index) {
            if (this.header.Width != 0) {
                return this.GetBarValue(index, 0);
            }
            return this.GetTickValue(index, PriceOffset.Price);
        }

        /// <summary>
        /// High and low always read bar columns 1 and 2, whatever the Width.
        /// </summary>
        public double GetHighPrice(int index) {
            return this.GetBarValue(index, 1);
        }

        public double GetLowPrice(int index) {
            return this.GetBarValue(index, 2);
        }

        /// <summary>
        /// For ticks, trade history (type 4) closes at the tick price and other types close at the
        /// ask price.
        /// </summary>
        public double GetClosePrice(int index) {
            if (this.header.Width == 0) {
                if (this.historyType == 4) {
                    return this.GetTickValue(index, PriceOffset.Price);
                }
                return this.GetTickValue(index, PriceOffset.AskPrice);
            } else {
                return this.GetBarValue(index, 3);
            }
        }

        public double GetVolume(int index) {
            if (this.header.Width == 0) {
                return this.GetTickValue(index, PriceOffset.Size);
            }
            return this.GetBarValue(index, 4);
        }

        /// <summary>
        /// For bars, GetVolume and GetVolumeAsk both return the same column 4 value.
        /// </summary>
        public double GetVolumeAsk(int index) {
            if (this.header.Width == 0) {
                return this.GetTickValue(index, PriceOffset.AskSize);
            }
            return this.GetBarValue(index, 4);
        }

        /// <summary>
        /// The record count comes from the catalog's FileCount, not from the stream length.
        /// </summary>
        public long GetLength() {
            return this.header.FileCount;
        }

        public event Action<IBarHistory> HistoryChanged;

        private void OnHistoryChanged() {
            if (HistoryChanged != null) {
                HistoryChanged(this);
            }
        }

        /// <summary>
        /// This format stores none of these fields, so fixed defaults are returned for every index.
        /// </summary>
        public Quote3Message.AgressorFlagType GetAggressorFlag(int index) {
            return Quote3Message.AgressorFlagType.NotSet;
        }

        public int GetOpenInterest(int index) {
            return 0;
        }

        public PackedFieldId? GetBrokers(int index) {
            return null;
        }

        /// <summary>
        /// The reader is unregistered before it is closed, so OpenReadersFor can no longer reopen
        /// it. Any exception from either step is discarded.
        /// </summary>
        public void Dispose() {
            try {
                Unregister(this);
                Close();
            } catch (Exception) {
            }
        }

        private void Open() {
            try {
                Initialize();
                // FileShare.Read lets other readers open the same file while write access by
                // others is refused.
                this.stream = File.Open(header.Symbol, FileMode.Open, FileAccess.Read, FileShare.Read);
                this.closed = false;
                // When Open runs from the constructor, no handler can be attached yet. Subscribers
                // therefore only hear about reopens done through OpenReadersFor. Any failure in
                // this method is logged, not rethrown.
                OnHistoryChanged();

            } catch (Exception ex) {
                Utils.LogException(ex);
            }
        }

        private void Close() {
            try {
                stream.Close();
            } catch (Exception ex) {
                Utils.LogException(ex);
            }

            // The reader is marked closed even when closing the stream failed, so the getters
            // return zero instead of touching the stream.
            this.closed = true;
        }

        private static void Register(HistoryReader reader) {
            string symbol = reader.header.Symbol;
            List<HistoryReader> list;
            if (!readers.TryGetValue(symbol, out list)) {
                list = new List<HistoryReader>();
                readers[symbol] = list;
            }
            // Duplicates are ignored, so registering the same reader twice leaves a single entry.
            if (!list.Contains(reader)) {
                list.Add(reader);
            }
        }

        private static bool Unregister(HistoryReader reader) {
            string symbol = reader.header.Symbol;
            List<HistoryReader> list;
            if (!readers.TryGetValue(symbol, out list)) {
                return false;
            }
            if (list.Contains(reader)) {
                // The symbol's list stays in the dictionary even after it becomes empty.
                list.Remove(reader);
                return true;
            }
            return false;
        }

        public static bool CloseReadersFor(string fileName) {
            try {
                // The key is the full path with doubled backslashes collapsed, so only readers
                // whose Symbol equals that exact string are found. The method returns false when
                // none are registered or an exception was logged. A true result means each
                // registered reader had Close called.
                string key = Path.GetFullPath(fileName).Replace("\\\\", "\\");
                List<HistoryReader> list;
                if (!readers.TryGetValue(key, out list)) {
                    return false;
                }
                for (int i = 0; i < list.Count; i++) {
                    list[i].Close();
                }
                return true;
            } catch (Exception ex) {
                Utils.LogException(ex);
                return false;
            }
        }

        public static bool OpenReadersFor(string fileName) {
            try {
                string key = Path.GetFullPath(fileName).Replace("\\\\", "\\");
                List<HistoryReader> list;
                if (!readers.TryGetValue(key, out list)) {
                    return false;
                }
                for (int i = 0; i < list.Count; i++) {
                    // Open runs Initialize again, so each reader refreshes its catalog and record
                    // size before reopening the file.
                    list[i].Open();
                }
                return true;
            } catch (Exception ex) {
                Utils.LogException(ex);
                return false;
            }
        }

        private static Dictionary<string, List<HistoryReader>> readers = new Dictionary<string, List<HistoryReader>>();
    }

    /// <summary>
    /// Holds one decoded chunk. For each record it keeps a time (in Volumes) and two rows of
    /// cacheLength values, a primary row and a secondary row.
    /// </summary>
    internal class ChunkBuffer {
        public double[][] PrimaryPrices;
        public double[][] SecondaryPrices;
        public long[] Volumes;
        /// <summary>
        /// LoadChunk sets ChunkIndex, but whether a reload is needed is decided by the reader's own
        /// loadedChunk.
        /// </summary>
        public int ChunkIndex = -1;

        public ChunkBuffer(int bufferSize, int cacheLength) {
            this.PrimaryPrices = new double[bufferSize][];
            this.SecondaryPrices = new double[bufferSize][];
            this.Volumes = new long[bufferSize];
            for (int i = 0; i < bufferSize; i++) {
                this.PrimaryPrices[i] = new double[cacheLength];
                this.SecondaryPrices[i] = new double[cacheLength];
            }
        }
    }
}
