/*
 * Presents several HistoryLoader instances as one continuous series of price bars, with the
 * loaders laid end to end. Running totals of each loader's CacheCount map a global index to a
 * loader. Only one loader's bars are held in _cache at a time, and an index outside that range
 * loads its block on demand. When a loader returns a different number of bars than it reported,
 * the block bounds are corrected and HistoryChanged is raised.
 */
using System;
using System.Collections.Generic;

using Charting3;
using App.MarketHistory;
using com.TalnoNor.Trading.message;

namespace History
{
    public class CompositeHistory : IHistoryReader, IDisposable
    {
        private int _historyType;
        private bool _onlyMainSession;
        private HistoryLoader[] _loaders;
        private int _totalCount;
        /// <summary>
        /// Despite the name, each entry is the exclusive end index of its block. For counts 3, 0
        /// and 5 it holds [3, 3, 8], and _totalCount is 8.
        /// </summary>
        private int[] _blockStart;
        private int _cacheStart;
        private int _cacheCount;
        private List<PriceBar> _cache;

        public CompositeHistory(HistoryLoader[] loaders, int historyType, bool onlyMainSession)
        {
            _cache = new List<PriceBar>();
            _loaders = loaders;


            _historyType = historyType;
            _onlyMainSession = onlyMainSession;
            CalculateBlocks();
        }

        private void CalculateBlocks()
        {
            _blockStart = new int[_loaders.Length];
            _totalCount = 0;

            for (int i = 0; i < _blockStart.Length; i++)
            {
                _totalCount += _loaders[i].CacheCount;
                _blockStart[i] = _totalCount;
            }
        }

        /// <summary>
        /// Returns the first non-empty block whose end lies past the index. With [3, 3, 8], index 4
        /// maps to block 2.
        /// </summary>
        private int FindBlock(int index)
        {
            for (int i = 0; i < _blockStart.Length; i++)
            {
                if (index < _blockStart[i] && _loaders[i].CacheCount > 0)
                    return i;
            }
            return -1;
        }

        bool LoadBlock(int index)
        {
            int x = FindBlock(index);

            if (x < 0 || x >= _loaders.Length) return false;

            // A block starts where the previous one ends. In the example above, block 2 starts at
            // 3.
            int blockStart = x - 1 < 0 ? 0 : _blockStart[x - 1];

            HistoryLoader ld = _loaders[x];

            lock (_cache)
            {
                int block_expectedCount = ld.CacheCount;
                _cache = ld.GetHistory(_historyType, _onlyMainSession);

                _cacheStart = blockStart;
                _cacheCount = _cache.Count;

                AdjustBlocks(block_expectedCount, x);

                // After AdjustBlocks, an empty block's end equals its start, so the retry's
                // FindBlock passes over it to the next block.
                if (_cacheCount == 0 && x < _blockStart.Length - 1) return LoadBlock(index);
            }

            return true;
        }

        /// <summary>
        /// If the loader returned more bars than it reported, the extra bars are dropped. If it
        /// returned fewer, this block's end and every later end move down by the difference. For
        /// example, 4 bars instead of 5 turns [3, 3, 8] into [3, 3, 7], and the total becomes 7.
        /// </summary>
        private void AdjustBlocks(int expectedCount, int currentBlock)
        {
            if (expectedCount != _cacheCount)
            {
                if (expectedCount < _cacheCount)
                {
                    _cache.RemoveRange(expectedCount, _cacheCount - expectedCount);
                    _cacheCount = expectedCount;
                }
                else
                {
                    int diff = expectedCount - _cacheCount;

                    for (int j = currentBlock; j < _blockStart.Length; j++)
                    {
                        _blockStart[j] -= diff;
                    }
                    _totalCount -= diff;
                }

                OnHistoryChanged();
            }
        }

        /// <summary>
        /// An index past the total, or one that no block can load, returns the shared _empty bar
        /// instead of throwing.
        /// </summary>
        PriceBar GetBar(int index)
        {
            int localIndex = index - _cacheStart;

            if (localIndex < 0 || localIndex >= _cacheCount)
            {
                if (index >= _totalCount) return _empty;
                if (!LoadBlock(index)) return _empty;
                localIndex = index - _cacheStart;
            }

            // If the loaded block still does not reach the index, the last cached bar is returned.
            if (localIndex >= _cacheCount)
            {
                if (_cacheCount > 0) localIndex = _cacheCount - 1;
                else return _empty;
            }

            try
            {
                return _cache[localIndex];
            }
            catch
            {
                return _empty;
            }
        }

        /// <summary>
        /// A shared placeholder bar returned for every index that cannot be served.
        /// </summary>
        private static PriceBar _empty = new PriceBar(new DateTime(2050, 1, 1), 1, 0, false);

        public long GetLeftTime(int index)
        {
            return GetBar(index).LeftTicks;
        }

        /// <summary>
        /// Prices is read as open at 0, close at 1, high at 2 and low at 3.
        /// </summary>
        public double GetOpenPrice(int index)
        {
            return GetBar(index).Prices[0];
        }

        public double GetHighPrice(int index)
        {
            return GetBar(index).Prices[2];
        }

        public double GetLowPrice(int index)
        {
            return GetBar(index).Prices[3];
        }
            

        public double GetClosePrice(int index)
        {
            PriceBar t = GetBar(index);
            // For history type 4, a bar with fewer than four prices has only its first price read
            // as the close.
            if (t.Prices.Length < 4 && _historyType == 4)
                return t.Prices[0];
            return t.Prices[1];
        }

        public double GetVolume(int index)
        {
            return GetBar(index).Volume;
        }

        public double GetVolumeAsk(int index)
        {
            return GetBar(index).AskVolume;
        }

        /// <summary>
        /// Can shrink after a load triggers AdjustBlocks.
        /// </summary>
        public long GetLength()
        {
            return _totalCount;
        }

        public event Action<IHistoryReader> HistoryChanged;

        protected void OnHistoryChanged()
        {
            if (HistoryChanged != null) HistoryChanged(this);
        }

        /// <summary>
        /// The methods below ignore the index and always return fixed values.
        /// </summary>
        public Quote3Message.AgressorFlagType GetAggressorFlag(int index)
        {
            return Quote3Message.AgressorFlagType.NotSet;
        }

        public int GetOpenInterest(int index)
        {
            return 0;
        }

        public PackedFieldId? GetBrokers(int index)
        {
            return null;
        }

        public void Dispose()
        {
            _cache.Clear();
            _loaders = null;
        }
    }
}
