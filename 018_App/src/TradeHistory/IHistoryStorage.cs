/*
 * Declares a history database, created or opened by name, that keeps bars, ticks and quotes per
 * description id as time ranges. Each of the three kinds pairs a Load method, which takes the
 * request, the ranges, an optional limit and an order, with a MergeAndSave method, which takes the
 * insert message, the intervals, the merged request ranges and the ranges to save. Other members
 * count, bound, store, clear or delete records per DbTables table.
 */
using Charting3;
using System.Collections.Generic;

namespace TradeHistory
{
	public interface IHistoryStorage
	{
		bool IsReady { get; }
		void CreateDatabase(string databaseName);
		void ClearAll();
		void OpenDatabase(string databaseName);
		int GetCount(HistoryDescription descriptionParams);
		int GetMaxId(HistoryDescription descriptionParams);
		long GetFirstTimestamp(HistoryDescription descriptionParams);
		/// <summary>
		/// Takes only a start timestamp and no end, unlike CountRecords and StoreHistory.
		/// </summary>
		void DeleteRange(HistoryDescription descriptionParams, long from, com.TalnoNor.Trading.DbTables table);
		List<BaseInterval> LoadBars(HistoryRequest historyParams, int descriptionId, List<TimeRange> interval, HistoryDescription descriptionParams, int? limit, HistoryRequest.RequestMode? orderBy);
		void MergeAndSaveBars(InsertHistoryMessage insertHistoryMessage, List<BaseInterval> baseIntervals, int descriptionId, List<TimeRange> mergedRequestIntervals, List<TimeRange> intervalsToSave);
		List<BaseInterval> LoadTicks(HistoryRequest historyParams, int descriptionId, List<TimeRange> interval, HistoryDescription descriptionParams, int? limit, HistoryRequest.RequestMode? orderBy);
		void MergeAndSaveTicks(InsertHistoryMessage insertHistoryMessage, List<BaseInterval> baseIntervals, int descriptionId, List<TimeRange> mergedRequestIntervals, List<TimeRange> intervalsToSave);
		List<BaseInterval> LoadQuotes(HistoryRequest historyParams, int descriptionId, List<TimeRange> interval, HistoryDescription descriptionParams, int? limit, HistoryRequest.RequestMode? orderBy);
		void MergeAndSaveQuotes(InsertHistoryMessage insertHistoryMessage, List<BaseInterval> baseIntervals, int descriptionId, List<TimeRange> mergedRequestIntervals, List<TimeRange> intervalsToSave);
		/// <summary>
		/// Returns the saved ranges of one description id, as the same TimeRange type that the Load
		/// and MergeAndSave calls take.
		/// </summary>
		List<TimeRange> GetSavedIntervals(int descriptionId);
		List<string> GetSymbolNames();
		long CountRecords(int descriptionId, com.TalnoNor.Trading.DbTables table, long from = -1L, long to = -1L);
		long GetMinTimestamp(int descriptionId, com.TalnoNor.Trading.DbTables table);
		long GetMaxTimestamp(int descriptionId, com.TalnoNor.Trading.DbTables table);
		void StoreHistory(int descriptionId, long from, long to, HistoryDescription descriptionParams, com.TalnoNor.Trading.DbTables table);
		List<HistoryDescription> GetDescriptions(string symbol);
		void ClearHistory(int descriptionId, com.TalnoNor.Trading.DbTables table);
		/// <summary>
		/// Unlike LoadBars, takes raw from and to timestamps, a table and an int period instead of
		/// a request and ranges.
		/// </summary>
		List<BaseInterval> LoadPeriodBars(long from, long to, com.TalnoNor.Trading.DbTables table, int descriptionId, int period);
		byte[] GetVolumeTicks(com.TalnoNor.Trading.DbTables tableName, int descriptionId, long from, long to);
		void Flush();
	}
}
