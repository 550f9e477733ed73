/*
 * Works out which parts of a requested time span are already stored and which still have to be
 * fetched, and routes reads and writes to a quote, tick or bar store by period and type code.
 * LoadHistory is the main path: it resolves a description id, optionally records the request,
 * splits the span with MergeIntervals and then reads stored items. PrepareInsertMessage runs the
 * same split on the insert side before DispatchInsert writes. Period 0 with type 4, period 0, and
 * any other period choose the three branches, and GetDbTable, DispatchInsert and LoadResultItems
 * each apply the same test.
 */
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.util;
using System;
using System.Collections.Generic;

namespace TradeHistory
{
	internal static class HistoryOperations
	{
		/// <summary>
		/// Records the request's StartTicks to EndTicks span under descriptionId, in the table
		/// GetDbTable picks for the loader's description.
		/// </summary>
		public static void SaveDescription(HistoryLoading.IHistoryLoader historyCache, IHistoryStorage dbProvider, Charting3.HistoryRequest historyParams, int descriptionId, string adress = null)
		{
			HistoryDescription dbInterval = historyCache.GetDescriptionParams(historyParams);
			dbProvider.StoreHistory(descriptionId, historyParams.StartTicks, historyParams.EndTicks, dbInterval, GetDbTable(dbInterval.Period, dbInterval.PriceType));
		}

		/// <summary>
		/// Returns an empty list when the loader is disconnected, when no description matches
		/// (negative count), or when any call throws.
		/// </summary>
		public static List<TimeRange> GetSavedIntervals(HistoryLoading.IHistoryLoader historyCache, IHistoryStorage dbProvider, Charting3.HistoryRequest historyParams)
		{
			if (!historyCache.IsConnected)
			{
				return new List<TimeRange>();
			}

			try
			{
				HistoryDescription dbInterval = historyCache.GetDescriptionParams(historyParams);
				int descriptionID = dbProvider.GetCount(dbInterval);

				if (descriptionID < 0)
				{
					return new List<TimeRange>();
				}
				var intervals = dbProvider.GetSavedIntervals(descriptionID);
				intervals.Sort();

				return intervals;

			}
			catch
			{
				return new List<TimeRange>();
			}
		}

		/// <summary>
		/// Builds the storage key from the request alone, with no loader call. For example,
		/// TradableId "A" and RouteId "B" give Symbol "A:B", while an empty RouteId leaves just
		/// "A".
		/// </summary>
		public static HistoryDescription CreateRequest(Charting3.HistoryRequest historyParams)
		{
			HistoryDescription dbInterval = new HistoryDescription();

			dbInterval.Symbol = historyParams.TradableId;
			if (!string.IsNullOrEmpty(historyParams.RouteId))
			{
				dbInterval.Symbol += ":" + historyParams.RouteId;
			}
			dbInterval.Period = historyParams.Options.Period;
			dbInterval.PriceType = historyParams.Options.HistoryType;
			dbInterval.HistoryParams = historyParams;

			return dbInterval;
		}

		public static long GetRequestKey(IHistoryStorage dbProvider, Charting3.HistoryRequest historyParams)
		{
			var dbInterval = CreateRequest(historyParams);

			return dbProvider.GetFirstTimestamp(dbInterval);
		}

		/// <summary>
		/// Fills the message's Ranges and Gaps from the stored intervals before the write. When
		/// IsTicksLoaded is set, the whole request span is also added as a gap.
		/// </summary>
		public static void PrepareInsertMessage(InsertHistoryMessage insertHistoryMessage, IHistoryStorage provider)
		{
			MergeIntervals(provider.GetSavedIntervals(insertHistoryMessage.DescriptionId), insertHistoryMessage.HistoryParams.StartTicks, insertHistoryMessage.HistoryParams.EndTicks, out insertHistoryMessage.Ranges, out insertHistoryMessage.Gaps);

			if (insertHistoryMessage.HistoryParams.IsTicksLoaded)
			{
				insertHistoryMessage.Gaps.Add(new TimeRange(insertHistoryMessage.HistoryParams.StartTicks, insertHistoryMessage.HistoryParams.EndTicks));
			}

			DispatchInsert(insertHistoryMessage, provider);
		}

		/// <summary>
		/// Looks up the description id with Offset set to reloadID, then deletes stored data from
		/// fromUpdate onward.
		/// </summary>
		public static void UpdateLastReload(IHistoryStorage dbProvider, Charting3.HistoryRequest historyParams, long reloadID, DateTime fromUpdate)
		{
			HistoryDescription dbInterval = CreateRequest(historyParams);
			dbInterval.Offset = reloadID;
			dbInterval.DescriptionId = dbProvider.GetCount(dbInterval);

			dbProvider.DeleteRange(dbInterval, fromUpdate.Ticks, GetDbTable(dbInterval.Period, dbInterval.PriceType));
		}

		public static bool IsProviderReady(IHistoryStorage dbProvider)
		{
			return dbProvider != null && dbProvider.IsReady;
		}

		/// <summary>
		/// Any exception is logged and the partly filled result is returned, so callers get an
		/// empty or partial result instead of an exception.
		/// </summary>
		public static HistoryLoadResult LoadHistory(HistoryLoading.IHistoryLoader historyCache, IHistoryStorage dbInfoProvider, IHistoryStorage dbDataProvider, Charting3.HistoryRequest historyParams)
		{
			HistoryLoadResult result = new HistoryLoadResult(); ;

			if (!historyCache.IsConnected)
			{
				return result;
			}

			try
			{
				HistoryDescription dbInterval = CreateRequest(historyParams);
				int descriptionID = dbInfoProvider.GetCount(dbInterval);

				// With no stored description, an already loaded request returns at once. Otherwise
				// the id comes from GetMaxId.
				if (descriptionID < 0)
				{
					if (historyParams.IsLoaded)
					{
						return result;
					}
					else
					{
						descriptionID = dbInfoProvider.GetMaxId(dbInterval);
					}
				}

				if (historyParams.IsReady)
				{
					SaveDescription(historyCache, dbDataProvider, historyParams, descriptionID);
				}

				List<TimeRange> savedIntervals = dbInfoProvider.GetSavedIntervals(descriptionID);

				// After this call, savedIntervals holds only the stored parts inside the request,
				// clipped to it, and these become result.Gaps. Each missing piece becomes a copy
				// of the request narrowed to that piece.
				MergeIntervals(savedIntervals, historyParams.StartTicks, historyParams.EndTicks, out result.Ranges, out List<TimeRange> intervalsToLoad);

				for (int i = 0; i < intervalsToLoad.Count; i++)
				{
					Charting3.HistoryRequest newHistoryParams = new Charting3.HistoryRequest(historyParams);
					newHistoryParams.StartTicks = intervalsToLoad[i].FromTicks;
					newHistoryParams.EndTicks = intervalsToLoad[i].ToTicks;

					result.HistoryParams.Add(newHistoryParams);
				}

				result.Gaps = savedIntervals;
				result.UpdatedRanges = intervalsToLoad;
				result.Description = dbInterval;
				result.DescriptionId = descriptionID;

				LoadResultItems(dbDataProvider, historyParams, result);
			}
			catch (Exception e)
			{
				Utils.LogException(e);
			}

			return result;
		}

		public static DbTables GetDbTable(int period, int historyType)
		{
			if (period == 0 && historyType == 4)
			{
				return DbTables.TRADE;
			}

			if (period == 0)
			{
				return DbTables.TICK;
			}

			return DbTables.BAR;
		}

		public static void DispatchInsert(InsertHistoryMessage insertHistoryMessage, IHistoryStorage provider)
		{
			if (insertHistoryMessage == null)
			{
				return;
			}
			if (insertHistoryMessage.Period == 0 && insertHistoryMessage.SourceId == 4)
			{
				provider.MergeAndSaveQuotes(insertHistoryMessage, insertHistoryMessage.Bars, insertHistoryMessage.DescriptionId, insertHistoryMessage.Ranges, insertHistoryMessage.Gaps);
				return;
			}
			if (insertHistoryMessage.Period == 0)
			{
				provider.MergeAndSaveTicks(insertHistoryMessage, insertHistoryMessage.Bars, insertHistoryMessage.DescriptionId, insertHistoryMessage.Ranges, insertHistoryMessage.Gaps);
				return;
			}
			provider.MergeAndSaveBars(insertHistoryMessage, insertHistoryMessage.Bars, insertHistoryMessage.DescriptionId, insertHistoryMessage.Ranges, insertHistoryMessage.Gaps);
		}

		/// <summary>
		/// Sorts and edits savedIntervals in place, clipping the TimeRange objects themselves, so
		/// callers see the change. Worked example: from=10, to=50, with saved ranges [0,5], [8,20],
		/// [30,40] and [50,60]. [0,5] lies outside the request, so it is copied to the merged list
		/// and removed. [8,20] sets minCurrent=8 and is clipped to [10,20]. [30,40] leaves the gap
		/// [20,30]. [50,60] starts exactly at `to`, so maxCurrent becomes 60 and it is removed. The
		/// tail gap [40,50] follows, and the merged list ends with [8,60].
		/// </summary>
		public static void MergeIntervals(List<TimeRange> savedIntervals, long from, long to, out List<TimeRange> mergedRequestIntervals, out List<TimeRange> intervalsToLoad)
		{
			List<TimeRange> deadIntervals = new List<TimeRange>();
			mergedRequestIntervals = new List<TimeRange>();
			intervalsToLoad = new List<TimeRange>();

			savedIntervals.Sort();
			long minCurrent = from;
			long maxCurrent = to;
			long current = from;
			for (int i = 0; i < savedIntervals.Count; i++)
			{
				// This test runs before the outside-range test. Without it, a range starting
				// exactly at `to` would be kept apart instead of stretching the merged span.
				if (to == savedIntervals[i].FromTicks)
				{
					maxCurrent = savedIntervals[i].ToTicks;
					deadIntervals.Add(savedIntervals[i]);
				}
				else if (savedIntervals[i].ToTicks < from || savedIntervals[i].FromTicks > to)
				{
					mergedRequestIntervals.Add(new TimeRange(savedIntervals[i].FromTicks, savedIntervals[i].ToTicks));
					deadIntervals.Add(savedIntervals[i]);
				}
				else
				{
					// A range ending exactly at `from` lands here too. It joins the span through
					// minCurrent without creating a gap.
					if (savedIntervals[i].FromTicks < current)
					{
						minCurrent = savedIntervals[i].FromTicks;
						savedIntervals[i].FromTicks = current;
					}

					if (savedIntervals[i].ToTicks > to)
					{
						maxCurrent = savedIntervals[i].ToTicks;
						savedIntervals[i].ToTicks = to;
					}

					if (savedIntervals[i].FromTicks > current)
					{
						intervalsToLoad.Add(new TimeRange(current, savedIntervals[i].FromTicks));
					}

					current = savedIntervals[i].ToTicks;
				}
			}

			if (current < to)
			{
				intervalsToLoad.Add(new TimeRange(current, to));
			}

			// The combined span always comes last, after any outside ranges in sorted order.
			mergedRequestIntervals.Add(new TimeRange(minCurrent, maxCurrent));

			foreach (var interval in deadIntervals)
			{
                savedIntervals.Remove(interval);
			}
		}

		/// <summary>
		/// Reads stored items only when the request is not ready and auto-update is on. In every
		/// other case Bars is an empty list, never null.
		/// </summary>
		public static void LoadResultItems(IHistoryStorage dbProvider, Charting3.HistoryRequest historyParams, HistoryLoadResult result)
		{
			if (!historyParams.IsReady && historyParams.AutoUpdate)
			{
				int descriptionId = result.DescriptionId;
				// These are the clipped stored intervals that LoadHistory left in Gaps, so only
				// data already stored inside the request is read.
				List<TimeRange> savedIntervals = result.Gaps;
				HistoryDescription dbInterval = result.Description;

				if (historyParams.Options.Period == 0 && historyParams.Options.HistoryType == 4)
				{
					result.Bars = dbProvider.LoadQuotes(historyParams, descriptionId, savedIntervals, dbInterval, historyParams.Limit, historyParams.Mode);
				}
				else if (historyParams.Options.Period == 0)
				{
					result.Bars = dbProvider.LoadTicks(historyParams, descriptionId, savedIntervals, dbInterval, historyParams.Limit, historyParams.Mode);
				}
				else
				{
					result.Bars = dbProvider.LoadBars(historyParams, descriptionId, savedIntervals, dbInterval, historyParams.Limit, historyParams.Mode);
				}
			}
			else
			{
				result.Bars = new List<Charting3.BaseInterval>();
			}
		}
	}
}
