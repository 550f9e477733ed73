/*
 * Serves cached price history from two stores: a request store that HistoryOperations queries for
 * description ids, requested intervals and reload marks, and a folder-based store whose bars live
 * in history files. InitializeDatabase must run first, because it points both stores at a
 * per-connection folder, and the file store reports ready only after that. Incoming history goes
 * through ProcessHistoryMessage, which resolves a description id, writes the bars to the file
 * store and then passes the message, without its bars, to the request store. Reads go through
 * LoadHistoryResult, which hands both stores to HistoryOperations.LoadHistory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.cash;
using App.MarketHistory;
using Charting3;
using Charting4;
using HistoryLoading;
using TradeHistory;

namespace HistoryStorage
{
    internal class HistoryProvider : IHistoryLoader
    {
        /// <summary>
        /// Full path of the requests file; null until InitializeDatabase runs.
        /// </summary>
        private String databasePath;

        private const string RequestsDbName = "requests.db";

        /// <summary>
        /// Queried for description ids, requested intervals and the latest key, and updated on
        /// reload and after every insert.
        /// </summary>
        private IHistoryStorage requestStore;
        /// <summary>
        /// Bar files only; most of its queries throw NotSupportedException, so it is used just for
        /// loading, saving and descriptions.
        /// </summary>
        private IHistoryStorage fileStore;

        public HistoryProvider()
        {
            requestStore = new DbHistoryStore();
            fileStore = new HistoryDbStore();
        }

        public HistoryLoadResult LoadHistoryResult(HistoryRequest historyParams)
        {
            return HistoryOperations.LoadHistory(this, requestStore, fileStore, historyParams);
        }

        /// <summary>
        /// Returns null on success and an error text otherwise, so callers must check the result; a
        /// FastDB subfolder is created under the vendor and connection folder when it does not
        /// exist yet.
        /// </summary>
        public string InitializeDatabase(string vendorName, string connectiontype, string connection, string connectionId = "")
        {
            var dbPath = Path.Combine(HistoryDatabase.GetDatabaseFolder(vendorName, connectiontype, connection), "FastDB");
            if (string.IsNullOrEmpty(dbPath)) {
                return "History database error";
            }

            if (!Directory.Exists(dbPath)) {
                Directory.CreateDirectory(dbPath);
            }

            // The requests file sits inside the FastDB folder, e.g. <folder>\FastDB\requests.db.
            databasePath = $"{dbPath}\\{RequestsDbName}";

            if (HistoryDatabase.IsDatabaseFileValid(databasePath)) {
                requestStore.CreateDatabase(databasePath);
            } else {
                requestStore.OpenDatabase(databasePath);
            }

            // The file store receives the folder, not the requests file, and builds every history
            // file path from it.
            fileStore.CreateDatabase(dbPath);

            return null;
        }


        public bool IsConnected => IsReady;

        /// <summary>
        /// True only when HistoryOperations.IsProviderReady accepts both stores; the file store's
        /// own IsReady is its open flag, which CreateDatabase sets and ClearAll clears.
        /// </summary>
        public bool IsReady
        {
            get { return HistoryOperations.IsProviderReady(requestStore) && HistoryOperations.IsProviderReady(fileStore); }
        }

        public void SaveHistory(HistoryRequest historyParams, int descriptionId, string adress = null)
        {
            HistoryOperations.SaveDescription(this, fileStore, historyParams, descriptionId, adress);
        }

        /// <summary>
        /// Both stores are reset; the file store forgets its folder and stays not ready until
        /// InitializeDatabase runs again.
        /// </summary>
        public void CloseDatabases()
        {
            requestStore.ClearAll();
            fileStore.ClearAll();
        }

        public List<TimeRange> GetRequestedIntervals(HistoryRequest historyParams)
        {
            return HistoryOperations.GetSavedIntervals(this, requestStore, historyParams);
        }

        public HistoryDescription GetDescriptionParams(HistoryRequest historyParams)
        {
            return HistoryOperations.CreateRequest(historyParams);
        }


        public long GetLatestTimestamp(HistoryRequest historyParams)
        {
            return HistoryOperations.GetRequestKey(requestStore, historyParams);
        }

        /// <summary>
        /// Order matters: the id is resolved before SaveHistory and DispatchInsert use it, and the
        /// bars reach the file store before the message goes on to the request store.
        /// </summary>
        public void ProcessHistoryMessage(InsertHistoryMessage message, HistoryLoadResult resultParams, bool loadAsync, string adress = null)
        {
            message.DescriptionId = ResolveDescriptionId(message.HistoryParams);

            // Only a request marked IsReady stores its description.
            if (message.HistoryParams.IsReady)
            {
                SaveHistory(message.HistoryParams, message.DescriptionId);
            }

            if (message.Bars.Count > 0)
            {
                HistoryOperations.DispatchInsert(message, fileStore);
            }

            // Bars is replaced by a new list, not cleared, so the request store sees no bars while
            // the list the caller passed in keeps its contents.
            message.Bars = new List<BaseInterval>();

            HistoryOperations.PrepareInsertMessage(message, requestStore);
        }

        public void ReloadHistory(HistoryRequest historyParams, long reloadID, DateTime fromUpdate)
        {
            ResolveDescriptionId(historyParams);

            HistoryOperations.UpdateLastReload(requestStore, historyParams, reloadID, fromUpdate);
        }

        public void ApplyResult(HistoryRequest historyParams, HistoryLoadResult result)
        {
        }

        /// <summary>
        /// Asks the request store's GetCount for an id and uses GetMaxId's result for any negative
        /// value; both calls go to requestStore because HistoryDbStore throws NotSupportedException
        /// for them.
        /// </summary>
        private int ResolveDescriptionId(HistoryRequest rhp)
        {
            HistoryDescription descriptionParamsR;
            descriptionParamsR = GetDescriptionParams(rhp);
            int descriptionId = requestStore.GetCount(descriptionParamsR);
            if (descriptionId < 0)
            {
                descriptionId = requestStore.GetMaxId(descriptionParamsR);
            }

            return descriptionId;
        }
    }

    /// <summary>
    /// File-backed store that keeps only a folder and an open flag in memory; every read and write
    /// rebuilds a file path from the request and goes through HistoryFiles, and calls outside
    /// loading, saving and deleting throw NotSupportedException.
    /// </summary>
    internal class HistoryDbStore : IHistoryStorage
    {
        bool isOpen;
        String databaseFolder;

        /// <summary>
        /// Period table passed to PeriodHelper.ResolvePeriod each time a request's period is turned
        /// into the gap used for paths and parsing.
        /// </summary>
        private ChartPeriods titleStore;

        public HistoryDbStore()
        {
            this.isOpen = false;
            this.databaseFolder = "";
            this.titleStore = new ChartPeriods(new int[] { 0, 1, 1440 });
        }

        public bool IsOpen
        {
            get
            {
                return this.isOpen;
            }
        }
        /// <summary>
        /// Only records the folder and marks the store open; no file is touched.
        /// </summary>
        public void CreateDatabase(string databaseName)
        {
            databaseFolder = databaseName;
            isOpen = true;
        }

        /// <summary>
        /// Закрываем базу
        /// </summary>
        public void ClearAll()
        {
            databaseFolder = "";
            isOpen = false;
        }

        /// <summary>
        /// Erases the from–to range from the request's files by saving an empty bar list with a
        /// DeletedRange that covers it.
        /// </summary>
        public void StoreHistory(int descriptionId, long from, long to, HistoryDescription descriptionParams, DbTables table)
        {
            DeleteRangeFiles(descriptionParams.HistoryParams, from, to);
        }

        /// <summary>
        /// Bars, ticks and quotes all come from ReadBars, so all three read the same files for a
        /// given request.
        /// </summary>
        public List<BaseInterval> LoadBars(HistoryRequest historyParams, int descriptionId, List<TimeRange> interval, HistoryDescription descriptionParams, int? limit, HistoryRequest.RequestMode? orderBy)
        {
            return ReadBars(historyParams);
        }

        public List<BaseInterval> LoadTicks(HistoryRequest historyParams, int descriptionId, List<TimeRange> interval, HistoryDescription descriptionParams, int? limit, HistoryRequest.RequestMode? orderBy)
        {
            return ReadBars(historyParams);
        }

        public List<BaseInterval> LoadQuotes(HistoryRequest historyParams, int descriptionId, List<TimeRange> interval, HistoryDescription descriptionParams, int? limit, HistoryRequest.RequestMode? orderBy)
        {
            return ReadBars(historyParams);
        }

        /// <summary>
        /// Writes the message's bars to the request's files with a default DeletedRange, unlike
        /// StoreHistory, which fills one in.
        /// </summary>
        public void MergeAndSaveBars(InsertHistoryMessage insertHistoryMessage, List<BaseInterval> baseIntervals, int descriptionId, List<TimeRange> mergedRequestIntervals, List<TimeRange> intervalsToSave)
        {
            SaveBars(insertHistoryMessage.HistoryParams, baseIntervals);
        }

        public void MergeAndSaveTicks(InsertHistoryMessage insertHistoryMessage, List<BaseInterval> baseIntervals, int descriptionId, List<TimeRange> mergedRequestIntervals, List<TimeRange> intervalsToSave)
        {
            SaveBars(insertHistoryMessage.HistoryParams, baseIntervals);
        }

        public void MergeAndSaveQuotes(InsertHistoryMessage insertHistoryMessage, List<BaseInterval> baseIntervals, int descriptionId, List<TimeRange> mergedRequestIntervals, List<TimeRange> intervalsToSave)
        {
            SaveBars(insertHistoryMessage.HistoryParams, baseIntervals);
        }

        /// <summary>
        /// The file store cannot open an existing database; CreateDatabase is the only way to set
        /// it up.
        /// </summary>
        public void OpenDatabase(string databaseName)
        {
            throw new NotSupportedException();
        }

        public List<BaseInterval> LoadPeriodBars(long from, long to, DbTables table, int descriptionId, int period)
        {
            throw new NotSupportedException();
        }

        public long CountRecords(int descriptionId, DbTables table, long from = -1, long to = -1)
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

        public List<string> GetSymbolNames()
        {
            throw new NotSupportedException();
        }

        public bool IsReady => this.isOpen;

        public List<TimeRange> GetSavedIntervals(int descriptionId)
        {
            throw new NotSupportedException();
        }

        public byte[] GetVolumeTicks(com.TalnoNor.Trading.DbTables tableName, int descriptionId, long from, long to)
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

        public void ClearHistory(int descriptionId, DbTables table)
        {
            throw new NotSupportedException();
        }

        public long GetFirstTimestamp(HistoryDescription descriptionParams)
        {
            throw new NotSupportedException();
        }

        public void DeleteRange(HistoryDescription descriptionParams, long from, DbTables table)
        {
            throw new NotSupportedException();
        }

        public int GetMaxId(HistoryDescription descriptionParams)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Lists the request's files that cover StartTime–EndTime and reads them one of two ways:
        /// Renko requests go newest first, are capped by ChartHost.MaxBarsCount and then
        /// post-processed, while every other kind is parsed file by file into one list.
        /// </summary>
        private List<BaseInterval> ReadBars(HistoryRequest historyParams)
        {
            int gap = GetPeriodGap(historyParams);
            // DisplayOrder is passed on as a second gap; HistoryLoader.LoadHistory sets it to the
            // original period before reading the cache.
            int chartDataGap = historyParams.Options.DisplayOrder;
            List<string> descriptionFiles = HistoryFiles.GetFilesInRange(GetHistoryFilePath(historyParams), historyParams.StartTime, historyParams.EndTime);
            long from = historyParams.StartTicks;
            long to = historyParams.EndTicks;

            // Renko bars (the only local-history kind, HistoryLoader.ShouldUseLocalHistory) are
            // built back from the last bar.
            if (historyParams.Options.ChartDataType == ChartDataType.Renco)
            {
                var boList = new List<HistoryRecord>();

                // For them the files are read from newest to oldest and each batch is put in
                // front, so the list stays in chronological order.
                for (int i = descriptionFiles.Count - 1; i >= 0; i--)
                {
                    string descriptionFile = descriptionFiles[i];
                    string extension = Path.GetExtension(descriptionFile).Replace(".","");
                    List<HistoryRecord> tempList = HistoryFiles.ReadBarsFromFile(descriptionFile, extension, gap);

                    boList.InsertRange(0, tempList);

                    // The cap is checked only after whole files, so the list can pass
                    // MaxBarsCount: with a cap of 1000, 900 records already read and 300 in the
                    // next file, it holds 1200 before trimming.
                    if (boList.Count >= ChartHost.MaxBarsCount)
                        break;
                }

                try
                {
                    boList.Sort();
                }
                catch
                {
                }

                // TrimBars works on the sorted list in place, ConvertBars then builds the result,
                // and the intermediate records are dropped afterwards.
                HistoryFiles.TrimBars(boList, historyParams);

                int historyType = historyParams.Options.HistoryType;
                bool onlyMainSession = historyParams.Options.OnlyMainSession;

                List<BaseInterval> result = HistoryFiles.ConvertBars(boList, gap, historyType, onlyMainSession);

                boList.Clear();

                return result;
            }

            List<BaseInterval> values = new List<BaseInterval>();

            // Other kinds are read oldest file first, and ParseHistoryFile appends into values,
            // given the from and to ticks and the request.
            for (int i = 0; i <= descriptionFiles.Count - 1; i++)
            {
                string descriptionFile = descriptionFiles[i];
                string extension = Path.GetExtension(descriptionFile).Replace(".", "");
                HistoryFiles.ParseHistoryFile(descriptionFile, extension, gap, chartDataGap, from, to, values, historyParams);
            }

            return values;
        }

        private void SaveBars(HistoryRequest historyParams, List<BaseInterval> listBI)
        {
            HistoryFiles.SaveHistoryFiles(this.GetHistoryFilePath(historyParams), listBI, historyParams, new DeletedRange());
        }

        private void DeleteRangeFiles(HistoryRequest historyParams, long from, long to)
        {
            string description = GetHistoryFilePath(historyParams);
            DeletedRange args = new DeletedRange() { StartTicks = from, EndTicks = to };
            HistoryFiles.SaveHistoryFiles(description, new List<BaseInterval>(), historyParams, args);
        }

        /// <summary>
        /// Every read, save and delete derives the same path from the folder, the period gap,
        /// TradableId, RouteId and HistoryType, so requests that agree on these share files.
        /// </summary>
        private string GetHistoryFilePath(HistoryRequest historyParams)
        {
            int gap = GetPeriodGap(historyParams);
            return HistoryFiles.BuildFilePath(databaseFolder, gap, historyParams.TradableId, historyParams.RouteId, historyParams.Options.HistoryType, "", databaseFolder);
        }

        /// <summary>
        /// Resolves Options.Period through the period table and returns only the form value; the
        /// second output is discarded.
        /// </summary>
        private int GetPeriodGap(HistoryRequest historyParams)
        {
            int form = 0;
            int localGap = 0;

            PeriodHelper.ResolvePeriod(historyParams.Options.Period, ref form, ref localGap, titleStore);

            return form;
        }
    }
}
