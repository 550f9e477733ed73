/*
 * Serves chart bar history from a temporary file of 8-byte records plus a small block cache. The
 * constructor writes the raw bars from CacheStore to the file and takes the bar count from the
 * file size. Each accessor maps its index to a 1000-record block. A missing block is built from
 * the first and last tick values of its records, by asking the database for the bars between them,
 * and at most ten blocks are kept. Dispose closes and deletes the file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using com.TalnoNor.Trading.message;
using App.MarketHistory;
using Charting3;

namespace TradeHistory
{
	public class TempFileHistory : IBarHistory, IDisposable
	{
		private string tempFilePath;
		
		private int length;
		
		private FileStream stream;
		
		private HistoryDatabase database;
		
		private int blockSize = 1000;
		
		private int recordSize = 8;
		
		private Dictionary<int, HistoryBlock> blocks = new Dictionary<int, HistoryBlock>();
		
		private readonly object syncRoot = new object();
		
		private long accessCounter;
		
		private HistoryRequest request;
		
		private Action<IBarHistory> historyChanged;
		
		public TempFileHistory(HistoryRequest historyRequest)
		{
			// GetTempFileName creates an empty file, which is deleted and then rewritten with the
			// raw bar bytes.
			tempFilePath = Path.GetTempFileName();
			database = ConnectionManager.CacheStore;
			try
			{
				if (File.Exists(tempFilePath))
				{
					File.Delete(tempFilePath);
				}
			}
			catch
			{
			}
			byte[] array = database.GetRawBars(historyRequest);
			File.WriteAllBytes(tempFilePath, array);
			stream = File.Open(tempFilePath, FileMode.Open, FileAccess.Read, FileShare.Read);
			request = historyRequest;
			FileInfo fileInfo = new FileInfo(tempFilePath);
			// Records are 8 bytes each, so a 24000-byte file gives 3000 bars.
			length = (int)fileInfo.Length / recordSize;
			OnHistoryChanged();
		}
		
		public long GetLeftTime(int index)
		{
			return GetInterval(index).LeftTicks;
		}
		
		public double GetOpenPrice(int index)
		{
			// Values holds open, close, high and low at indexes 0 to 3, in that order.
			return GetInterval(index).Values[0];
		}
		
		public double GetHighPrice(int index)
		{
			return GetInterval(index).Values[2];
		}
		
		public double GetLowPrice(int index)
		{
			return GetInterval(index).Values[3];
		}
		
		public double GetClosePrice(int index)
		{
			return GetInterval(index).Values[1];
		}
		
		public double GetVolume(int index)
		{
			return GetInterval(index).Volume;
		}
		
		public double GetVolumeAsk(int index)
		{
			return GetInterval(index).AskVolume;
		}
		
		public long GetLength()
		{
			return length;
		}
		
		public event Action<IBarHistory> HistoryChanged
		{
			add
			{
				Action<IBarHistory> action = historyChanged;
				Action<IBarHistory> action2;
				do
				{
					action2 = action;
					Action<IBarHistory> value2 = (Action<IBarHistory>)Delegate.Combine(action2, value);
					action = Interlocked.CompareExchange(ref historyChanged, value2, action2);
				}
				while (action != action2);
			}
			remove
			{
				Action<IBarHistory> action = historyChanged;
				Action<IBarHistory> action2;
				do
				{
					action2 = action;
					Action<IBarHistory> value2 = (Action<IBarHistory>)Delegate.Remove(action2, value);
					action = Interlocked.CompareExchange(ref historyChanged, value2, action2);
				}
				while (action != action2);
			}
		}
		
		private void OnHistoryChanged()
		{
			if (historyChanged != null)
			{
				historyChanged(this);
			}
		}
		
		public Quote3Message.AgressorFlagType GetAggressorFlag(int index)
		{
			return GetInterval(index).AgressorFlag;
		}
		
		public int GetOpenInterest(int index)
		{
			return GetInterval(index).SequenceNumber;
		}

		public PackedFieldId? GetBrokers(int index)
		{
			return GetInterval(index).Brokers;
		}
		
		public void Dispose()
		{
			// After this the stream is null, so any later read that needs a block load throws.
			blocks = new Dictionary<int, HistoryBlock>();
			if (stream != null)
			{
				stream.Close();
				stream.Dispose();
				stream = null;
			}
			try
			{
				if (File.Exists(tempFilePath))
				{
					File.Delete(tempFilePath);
				}
			}
			catch
			{
			}
		}
		
		private HistoryBlock LoadBlock(int index)
		{
			// Byte offset of the block's first record; block 2 starts at 2 * 1000 * 8 = 16000.
			long num = (long)index * blockSize * recordSize;
			byte[] array = new byte[recordSize * blockSize];
			stream.Seek(num, SeekOrigin.Begin);
			stream.Read(array, 0, recordSize * blockSize);
			// Offset of the block's last record within the buffer: 7992 for a full block, or the
			// remaining bytes minus 8 for the final block. For a 20000-byte file read at block 2,
			// that is 3992.
			int num2 = ((num + recordSize * blockSize < stream.Length) ? (recordSize * blockSize) : ((int)(stream.Length - num))) - recordSize;
			long barStartTicks = BitConverter.ToInt64(array, 0);
			long barFinishTicks = BitConverter.ToInt64(array, num2);
			// The bars must line up one-to-one with the block's records, since GetInterval picks
			// them by position.
			BaseInterval[] baseIntervals = database.GetBars(barStartTicks, barFinishTicks, request).ToArray();
			// Trimming before inserting keeps the cache at ten blocks at most.
			HistoryBlock.TrimBuffers(blocks);
			HistoryBlock block = new HistoryBlock(new List<BaseInterval>(baseIntervals), index);
			blocks[index] = block;
			return block;
		}
		
		private BaseInterval GetInterval(int index)
		{
			// The lock guards the shared block dictionary, block loading and the access counter.
			lock (syncRoot)
			{
				// Index 2345 lands in block 2 at position 345.
				int num = index / blockSize;
				HistoryBlock value = null;
				if (!blocks.TryGetValue(num, out value))
				{
					value = LoadBlock(num);
				}
				// The rising counter stamps each access, which gives TrimBuffers its
				// least-recently-used order.
				long num2 = accessCounter++;
				value.LastAccess = num2;
				int index2 = index - num * blockSize;
				return value.Intervals[index2];
			}
		}
	}
}
