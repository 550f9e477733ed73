/*
 * Serves history loading from two stores: a request database that records which descriptions and
 * ranges were requested, and a file-based binary store holding the bars, with most work delegated
 * to HistoryOperations. InitializeDatabase must run first, because it creates the folder, sets up
 * the request database and opens the binary store. IsReady is true only while both stores report
 * ready. Saving a message writes bars to the binary store and then passes request bookkeeping to
 * the request store.
 */
using System.IO;
using System.Collections.Generic;
using System;
using TradeHistory;
using App.Storage;
using Charting3;
using HistoryLoading;

namespace HistoryCache
{
	internal class BinaryHistoryService : IHistoryLoader
	{
		private const string RequestsDbName = "requests.db";
		public const string BinaryDbFolder = "BinaryDb";
		private string _requestsDbPath;
		private readonly IHistoryStorage _requestStore;
		private readonly IHistoryStorage _binaryStore;

		/// <summary>
		/// The binary store is built from a file storage, a path builder and a repository sharing
		/// that storage, wrapped to fit IHistoryStorage.
		/// </summary>
		public BinaryHistoryService()
		{
			_requestStore = new DbHistoryStore();
			var storageManager2 = new FileStorage();
			var dataStorage2 = new BinPathBuilder(storageManager2);
			var cachingManager2 = new FileHistoryRepository(storageManager2, dataStorage2);
			_binaryStore = new DatabaseStorageAdapter(cachingManager2);
		}

		public HistoryLoadResult LoadHistoryResult(HistoryRequest historyParams)
		{
			return HistoryOperations.LoadHistory(this, _requestStore, _binaryStore, historyParams);
		}


		public string InitializeDatabase(string vendorName, string connectiontype, string connection, string connectionId = "")
		{
			string folderPath = Path.Combine(HistoryDatabase.GetDatabaseFolder(vendorName, connectiontype, connection), BinaryDbFolder);
			if (string.IsNullOrEmpty(folderPath)) {
				return ("History database error");
			}

			if (!Directory.Exists(folderPath)) {
				Directory.CreateDirectory(folderPath);
			}
			// The separator is a literal backslash whatever the platform.
			_requestsDbPath = String.Format("{0}\\{1}", folderPath, RequestsDbName);
			if (!HistoryDatabase.IsDatabaseFileValid(_requestsDbPath)) {
				_requestStore.OpenDatabase(_requestsDbPath);
			} else {
				_requestStore.CreateDatabase(_requestsDbPath);
			}

			// The adapter combines this folder with BinaryDbFolder and marks itself open, which
			// IsReady depends on.
			_binaryStore.CreateDatabase(folderPath);

			return null;
		}

		public bool IsConnected => IsReady;

		public bool IsReady
		{
			get {
				return HistoryOperations.IsProviderReady(_requestStore) && HistoryOperations.IsProviderReady(_binaryStore);
			}
		}

		public void SaveHistory(HistoryRequest historyParams, int descriptionId, string adress = null)
		{
			HistoryOperations.SaveDescription(this, _binaryStore, historyParams, descriptionId, adress);
		}

		public void CloseDatabases()
		{
			// Afterwards IsReady is false, because the binary store's ClearAll clears its open
			// flag.
			_requestStore.ClearAll();
			_binaryStore.ClearAll();
		}

		public List<TimeRange> GetRequestedIntervals(HistoryRequest historyParams)
		{
			return HistoryOperations.GetSavedIntervals(this, _requestStore, historyParams);
		}

		public HistoryDescription GetDescriptionParams(HistoryRequest historyParams)
		{
			return HistoryOperations.CreateRequest(historyParams);
		}

		public long GetLatestTimestamp(HistoryRequest historyParams)
		{
			return HistoryOperations.GetRequestKey(_requestStore, historyParams);
		}

		public void ApplyResult(HistoryRequest historyParams, HistoryLoadResult result)
		{
			throw new NotSupportedException();
		}

		public void ProcessHistoryMessage(InsertHistoryMessage message, HistoryLoadResult resultParams, bool loadAsync, string adress = null)
		{
			message.DescriptionId = GetDescriptionId(message.HistoryParams);
			if (message.HistoryParams.IsReady) {
				SaveHistory(message.HistoryParams, message.DescriptionId, null);
			}

			if (message.Bars.Count > 0) {
				HistoryOperations.DispatchInsert(message, _binaryStore);
			}

			// The request store receives the message with an empty bar list, so bars are written
			// only to the binary store.
			message.Bars = new List<BaseInterval>();
			HistoryOperations.PrepareInsertMessage(message, _requestStore);
		}

		public void ReloadHistory(HistoryRequest historyParams, long reloadID, DateTime fromUpdate)
		{
			GetDescriptionId(historyParams);
			HistoryOperations.UpdateLastReload(_requestStore, historyParams, reloadID, fromUpdate);
		}

		private int GetDescriptionId(HistoryRequest rhp)
		{
			HistoryDescription ms = GetDescriptionParams(rhp);
			// A negative count falls back to the highest id; both lookups go to the request store
			// because the binary store's adapter throws for them.
			int descriptionId = _requestStore.GetCount(ms);
			if (descriptionId < (0)) {
				descriptionId = _requestStore.GetMaxId(ms);
			}
			return descriptionId;
		}
	}
}
