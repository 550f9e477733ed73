/*
 * Contract of a history store keyed by HistoryRequest. It covers opening and closing databases,
 * reading the latest timestamp, the description, the requested time ranges and a load result,
 * reloading from a given time, applying a result, and saving or processing incoming history
 * messages.
 */
using System;
using System.Collections.Generic;

namespace HistoryLoading
{
    public interface IHistoryLoader
    {
        /// <summary>
        /// connectionId defaults to an empty string, so a caller that omits it passes "" rather
        /// than null.
        /// </summary>
        string InitializeDatabase(string vendorName, string connectiontype, string connection, string connectionId = "");
        void CloseDatabases();
        bool IsConnected { get; }
        long GetLatestTimestamp(Charting3.HistoryRequest historyParams);
        void ReloadHistory(Charting3.HistoryRequest historyParams, long reloadID, DateTime fromUpdate);
        void ProcessHistoryMessage(TradeHistory.InsertHistoryMessage message, TradeHistory.HistoryLoadResult resultParams, bool loadAsync, string adress = null);
        void SaveHistory(Charting3.HistoryRequest historyParams, int descriptionId, string adress = null);
        TradeHistory.HistoryDescription GetDescriptionParams(Charting3.HistoryRequest historyParams);
        List<TradeHistory.TimeRange> GetRequestedIntervals(Charting3.HistoryRequest historyParams);
        TradeHistory.HistoryLoadResult LoadHistoryResult(Charting3.HistoryRequest historyParams);
        void ApplyResult(Charting3.HistoryRequest historyParams, TradeHistory.HistoryLoadResult result);
    }
}
