/*
 * Adapts an IQuoteStorage to the IHistoryStorage interface that BinaryHistoryService uses for its
 * binary store. Only creation, closing, storing, loading and saving are passed on; every other
 * member throws NotSupportedException, so callers must not use this store for counts, ids,
 * descriptions or timestamp queries. The open flag is kept locally: CreateDatabase sets it,
 * ClearAll clears it, and IsReady reflects it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using com.TalnoNor.Trading;
using TradeHistory;
using App.Storage;
using Charting3;

namespace HistoryCache
{
	internal class DatabaseStorageAdapter : IHistoryStorage
	{
		private bool _isOpen;
		private readonly IQuoteStorage _quoteStorage;

		public DatabaseStorageAdapter(IQuoteStorage storageManager)
		{
			_quoteStorage = storageManager;
		}

		public bool IsReady => IsOpen;

		public bool IsOpen
		{
			get {
				return _isOpen;
			}
		}

		public void CreateDatabase(string databaseName)
		{
			// Nothing is opened on disk here; only the storage path is set before the store counts
			// as ready.
			_quoteStorage.StoragePath = Path.Combine(databaseName, BinaryHistoryService.BinaryDbFolder);
			_isOpen = true;
		}

		public void ClearAll()
		{
			_isOpen = false;
		}

		public void StoreHistory(int descriptionId, long from, long to, HistoryDescription descriptionParams, DbTables table)
		{
			// Only the request parameters are passed on; the id, range, description and table are
			// not used.
			_quoteStorage.Initialize(descriptionParams.HistoryParams);
		}

		public List<BaseInterval> LoadBars(HistoryRequest historyParams, int descriptionId, List<TimeRange> interval, HistoryDescription descriptionParams, int? limit, HistoryRequest.RequestMode? orderBy)
		{
			// Bars, ticks and quotes all load through the same call, and the description id and
			// time ranges are ignored, so the request parameters alone select the data.
			return _quoteStorage.LoadQuotes(historyParams, limit, orderBy);
		}

		public List<BaseInterval> LoadTicks(HistoryRequest historyParams, int descriptionId, List<TimeRange> interval, HistoryDescription descriptionParams, int? limit, HistoryRequest.RequestMode? orderBy)
		{
			return _quoteStorage.LoadQuotes(historyParams, limit, orderBy);
		}

		public List<BaseInterval> LoadQuotes(HistoryRequest historyParams, int descriptionId, List<TimeRange> interval, HistoryDescription descriptionParams, int? limit, HistoryRequest.RequestMode? orderBy)
		{
			return _quoteStorage.LoadQuotes(historyParams, limit, orderBy);
		}

		public void MergeAndSaveBars(InsertHistoryMessage insertHistoryMessage, List<BaseInterval> baseIntervals, int descriptionId, List<TimeRange> mergedRequestIntervals, List<TimeRange> intervalsToSave)
		{
			// All three save methods hand the intervals and request parameters to SaveQuotes, and
			// the merge ranges are not used.
			_quoteStorage.SaveQuotes(baseIntervals, insertHistoryMessage.HistoryParams);
		}

		public void MergeAndSaveTicks(InsertHistoryMessage insertHistoryMessage, List<BaseInterval> baseIntervals, int descriptionId, List<TimeRange> mergedRequestIntervals, List<TimeRange> intervalsToSave)
		{
			_quoteStorage.SaveQuotes(baseIntervals, insertHistoryMessage.HistoryParams);
		}

		public void MergeAndSaveQuotes(InsertHistoryMessage insertHistoryMessage, List<BaseInterval> baseIntervals, int descriptionId, List<TimeRange> mergedRequestIntervals, List<TimeRange> intervalsToSave)
		{
			_quoteStorage.SaveQuotes(baseIntervals, insertHistoryMessage.HistoryParams);
		}

		public void OpenDatabase(string databaseName)
		{
			// BinaryHistoryService only calls CreateDatabase on this store, never OpenDatabase.
			throw new NotSupportedException();
		}

		public List<BaseInterval> LoadPeriodBars(long from, long to, DbTables table, int descriptionId, int period)
		{
			throw new NotSupportedException();
		}

		public long CountRecords(int descriptionId, DbTables table, long from = -1L, long to = -1L)
		{
			throw new NotSupportedException();
		}

		public List<HistoryDescription> GetDescriptions(string symbol)
		{
			throw new NotSupportedException();
		}

		public void Flush()
		{
			throw new NotSupportedException();
		}

		public int GetCount(HistoryDescription descriptionParams)
		{
			throw new NotSupportedException();
		}

		public List<TimeRange> GetSavedIntervals(int descriptionId)
		{
			throw new NotSupportedException();
		}

		public List<string> GetSymbolNames()
		{
			throw new NotSupportedException();
		}

		public long GetMinTimestamp(int descriptionId, DbTables table)
		{
			throw new NotSupportedException();
		}

		public long GetMaxTimestamp(int descriptionId, DbTables table)
		{
			throw new NotSupportedException();
		}

		public byte[] GetVolumeTicks(DbTables tableName, int descriptionId, long from, long to)
		{
			throw new NotSupportedException();
		}

		public void ClearHistory(int descriptionId, DbTables table)
		{
			throw new NotSupportedException();
		}

		public long GetFirstTimestamp(HistoryDescription descriptionParams)
		{
			throw new NotSupportedException();
		}

		public int GetMaxId(HistoryDescription descriptionParams)
		{
			throw new NotSupportedException();
		}

		public void DeleteRange(HistoryDescription descriptionParams, long from, DbTables table)
		{
			throw new NotSupportedException();
		}
	}
}
