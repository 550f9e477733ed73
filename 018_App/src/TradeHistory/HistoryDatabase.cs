/*
 * Keeps one history store per connection in a folder named from the vendor, connection type and
 * cleaned address, and routes all reads and writes through HistoryOperations and the
 * IHistoryStorage created in the constructor. InitializeDatabase must run first: it closes any
 * previous store, builds a fresh InsertHistoryProcessor and opens or creates the database file.
 * Incoming bars travel as InsertHistoryMessage objects, which ProcessHistoryMessage either queues
 * on that processor's background EventQueue or inserts at once, and both paths end in
 * InsertMessage. Most multi-step reads and writes take the shared syncRoot lock, and the small
 * data classes below carry requests, results and time ranges between these calls.
 */
namespace TradeHistory {
	using System;
	using System.Collections.Generic;
	using System.Data.SQLite;
	using System.IO;

	using com.TalnoNor.Trading;
	using com.TalnoNor.Trading.cache;
	using com.TalnoNor.Trading.util;

	using Connections;

	public class HistoryDatabase : HistoryLoading.IHistoryLoader {
		/// <summary>
		/// The single storage object serves as both reader and writer; LoadHistoryResult passes it
		/// twice to HistoryOperations.LoadHistory.
		/// </summary>
		private IHistoryStorage storage;

		public bool IsConnected {
			get {
				return HistoryOperations.IsProviderReady(this.storage);
			}
		}

		public const string DatabaseFileName = "history.db";

		private string databasePath = "";

		/// <summary>
		/// Null until InitializeDatabase runs; each call disposes the old processor and makes a new
		/// one, and CloseDatabases disposes it and sets it back to null.
		/// </summary>
		private InsertHistoryProcessor processor;

		/// <summary>
		/// CorrectHistory holds this lock and then calls LoadHistoryResult, which takes it again;
		/// this works because C# lock (Monitor) is reentrant on the same thread.
		/// </summary>
		private object syncRoot = new object();

		public string ConnectionId = "";

		public HistoryDatabase() {
			this.storage = new DbHistoryStore();
		}

		/// <summary>
		/// With only one list given, every bar in it gets the plan, with 1 passed for a bid list
		/// and 1000 for an ask list. With both lists, bid bars are paired with ask bars, and this
		/// only happens when Options.Plan is non-null.
		/// </summary>
		public static void AdjustBaseIntervals(Charting3.HistoryRequest historyParams, System.Collections.Generic.List<Charting3.BaseInterval> bidBaseIntervals, System.Collections.Generic.List<Charting3.BaseInterval> askBaseIntervals, IInstrument instr) {
			if (instr == null) {
				return;
			}

			if (bidBaseIntervals == null && askBaseIntervals == null) {
				return;
			}

			com.TalnoNor.Trading.cache.SpreadPlan spreadPlan = historyParams.Options.Plan;
			int period = historyParams.Options.Period;
			if (bidBaseIntervals == null || askBaseIntervals == null) {
				System.Collections.Generic.List<Charting3.BaseInterval> single = bidBaseIntervals ?? askBaseIntervals;
				int value = bidBaseIntervals != null ? 1 : 1000;
				for (int i = 0; i < single.Count; i++) {
					single[i].ApplyPlan(spreadPlan, instr, period, value, null);
				}
			} else {
				// Ask bars are matched to bid bars by LeftTicks while walking both lists forward.
				// Ask bars that start before the bid bar are skipped; a bid bar with no ask at the
				// same start is left unchanged.
				int indexForAsk = 0;
				if (historyParams.Options.Plan != null) {
					for (int i = 0; i < bidBaseIntervals.Count; i++) {
						Charting3.BaseInterval interval = bidBaseIntervals[i];
						// Worked example: bid LeftTicks 10, 20, 30 and ask 10, 25, 30. Bid 10
						// pairs with ask 10 and indexForAsk becomes 1. Bid 20 finds ask 25, which
						// is not earlier, so nothing is skipped and no pair is made. Bid 30 skips
						// ask 25 and pairs with ask 30.
						while (interval != null && askBaseIntervals.Count > indexForAsk && askBaseIntervals[indexForAsk] != null && askBaseIntervals[indexForAsk].LeftTicks < interval.LeftTicks) {
							indexForAsk++;
						}

						Charting3.BaseInterval intervalAsk = askBaseIntervals.Count > indexForAsk ? askBaseIntervals[indexForAsk] : null;
						if (interval != null && intervalAsk != null && interval.LeftTicks == intervalAsk.LeftTicks) {
							interval.ApplyPlan(spreadPlan, instr, period, 1, intervalAsk);
							// Advancing past a matched ask keeps it from pairing with a later bid
							// bar.
							indexForAsk++;
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns null on success or an error text; any exception is reported through
		/// Utils.HandleUnhandledExceptions and turned into that text, not rethrown.
		/// </summary>
		public string InitializeDatabase(string vendorName, string connectiontype, string connection, string connectionId = "") {
			try {
				if (this.IsConnected) {
					this.CloseDatabases();
				}

				if (this.processor != null) {
					this.processor.Dispose();
					this.processor = null;
				}

				this.ConnectionId = connectionId;
				this.processor = new InsertHistoryProcessor();
				this.processor.Owner = this;
				this.processor.Provider = this.storage;
				// Example: DataPath "D:\Data\" is trimmed to "D:\Data", and vendor "V", type "T"
				// and a cleaned address "a,b" give "D:\Data\V_T(a,b)". Without an application
				// instance the root is "C:".
				string path = string.Format("{0}\\{1}_{2}({3})", TradeApplication.Instance != null ? TradeApplication.Instance.DataPath.TrimEnd('\\') : "C:", vendorName, connectiontype, CleanName(WebSocketUrl.FormatAddress(connection, default(System.Nullable<System.Boolean>))));
				if (string.IsNullOrEmpty(path)) {
					return "History database error";
				}

				if (!Directory.Exists(path)) {
					Directory.CreateDirectory(path);
				}

				// The file name matches DatabaseFileName; the folder was created just above, so
				// only the file may be absent.
				this.databasePath = string.Format("{0}\\{1}", path, "history.db");
				if (IsDatabaseFileValid(this.databasePath)) {
					this.storage.CreateDatabase(this.databasePath);
				} else {
					this.storage.OpenDatabase(this.databasePath);
				}

				return null;
			} catch (System.Exception e) {
				Utils.HandleUnhandledExceptions(e);
				return "History database error: " + e.Message;
			}
		}

		/// <summary>
		/// Builds the same folder string as InitializeDatabase, but does not create it.
		/// </summary>
		public static string GetDatabaseFolder(string vendorName, string connectiontype, string connection) {
			return string.Format("{0}\\{1}_{2}({3})", TradeApplication.Instance != null ? TradeApplication.Instance.DataPath.TrimEnd('\\') : "C:", vendorName, connectiontype, CleanName(WebSocketUrl.FormatAddress(connection, default(System.Nullable<System.Boolean>))));
		}

		public void CloseDatabases() {
			if (this.processor != null) {
				this.processor.Dispose();
				this.processor = null;
			}

			this.storage.ClearAll();
		}

		public System.Collections.Generic.List<TimeRange> GetRequestedIntervals(Charting3.HistoryRequest historyParams) {
			lock (this.syncRoot) {
				return HistoryOperations.GetSavedIntervals(this, this.storage, historyParams);
			}
		}

		public HistoryLoadResult LoadHistoryResult(Charting3.HistoryRequest historyParams) {
			lock (this.syncRoot) {
				return HistoryOperations.LoadHistory(this, this.storage, this.storage, historyParams);
			}
		}

		public void ApplyResult(Charting3.HistoryRequest historyParams, HistoryLoadResult result) {
			lock (this.syncRoot) {
				HistoryOperations.LoadResultItems(this.storage, historyParams, result);
			}
		}

		/// <summary>
		/// The message's DescriptionId is always overwritten from resultParams before routing. The
		/// queue is used only when loadAsync is set and a processor exists; otherwise the insert
		/// runs on the caller's thread. Errors are reported and swallowed.
		/// </summary>
		public void ProcessHistoryMessage(InsertHistoryMessage message, HistoryLoadResult resultParams, bool loadAsync, string adress = null) {
			try {
				message.DescriptionId = resultParams.DescriptionId;
				if (loadAsync && this.processor != null) {
					this.processor.Push(message);
				} else {
					this.InsertMessage(message, this.storage);
				}
			} catch (System.Exception ex) {
				Utils.HandleUnhandledExceptions(ex);
			}
		}

		public void InsertMessage(InsertHistoryMessage insertHistoryMessage, IHistoryStorage provider) {
			HistoryOperations.PrepareInsertMessage(insertHistoryMessage, provider);
		}

		/// <summary>
		/// Loads the result only for its DescriptionId, then saves the description and sends the
		/// correction bars through ConnectionManager.CacheStore with loadAsync false, so the insert
		/// is synchronous. The request is copied before IsTicksLoaded is set, which leaves hp
		/// unchanged.
		/// </summary>
		public void CorrectHistory(Charting3.HistoryRequest hp, System.Collections.Generic.List<Charting3.BaseInterval> correctData) {
			lock (this.syncRoot) {
				HistoryLoadResult resultParams = this.LoadHistoryResult(hp);
				ConnectionManager.CacheStore.SaveHistory(hp, resultParams.DescriptionId, null);
				InsertHistoryMessage resultRealTime = new InsertHistoryMessage();
				resultRealTime.Bars = correctData;
				resultRealTime.SourceId = hp.Options.HistoryType;
				resultRealTime.Period = hp.Options.Period;
				resultRealTime.HistoryParams = new Charting3.HistoryRequest(hp);
				resultRealTime.HistoryParams.IsTicksLoaded = true;
				ConnectionManager.CacheStore.ProcessHistoryMessage(resultRealTime, resultParams, false, null);
			}
		}

		/// <summary>
		/// Clears, for each stored description of the symbol, the table chosen by its period and
		/// price type; Flush runs only if at least one description was found.
		/// </summary>
		public void ClearSymbolHistory(string symbol, string adress = null) {
			try {
				System.Collections.Generic.List<HistoryDescription> result = this.storage.GetDescriptions(symbol);
				for (int i = 0; i < result.Count; i++) {
					this.storage.ClearHistory(result[i].DescriptionId, HistoryOperations.GetDbTable(result[i].Period, result[i].PriceType));
				}

				if (result.Count > 0) {
					this.storage.Flush();
				}
			} catch (System.Exception e) {
				Utils.HandleUnhandledExceptions(e);
			}
		}

		public void ClearPeriodHistory(string symbol, int period, string adress = null) {
			try {
				System.Collections.Generic.List<HistoryDescription> result = this.storage.GetDescriptions(symbol);
				for (int i = 0; i < result.Count; i++) {
					if (result[i].Period == period) {
						// Covers the whole long range, from long.MinValue to long.MaxValue, in the
						// price-type-1 table; period 0 also covers the price-type-4 table.
						this.storage.StoreHistory(result[i].DescriptionId, -9223372036854775808, 9223372036854775807, result[i], HistoryOperations.GetDbTable(period, 1));
						if (period == 0) {
							this.storage.StoreHistory(result[i].DescriptionId, -9223372036854775808, 9223372036854775807, result[i], HistoryOperations.GetDbTable(period, 4));
						}
					}
				}
			} catch (System.Exception e) {
				Utils.HandleUnhandledExceptions(e);
			}
		}

		public void SaveHistory(Charting3.HistoryRequest historyParams, int descriptionId, string adress = null) {
			lock (this.syncRoot) {
				HistoryOperations.SaveDescription(this, this.storage, historyParams, descriptionId, adress);
			}
		}

		/// <summary>
		/// Any storage exception yields an empty list instead of an error.
		/// </summary>
		public System.Collections.Generic.List<string> GetSymbols(string adress = null) {
			System.Collections.Generic.List<string> result = new System.Collections.Generic.List<string>();
			try {
				result = this.storage.GetSymbolNames();
			} catch {
			}

			return result;
		}

		/// <summary>
		/// Fills the catalog only when a matching description exists (GetCount returns -1
		/// otherwise) and the computed dates fall between the years 1970 and 2500. Every failure
		/// returns silently and leaves info unchanged.
		/// </summary>
		public void FillInfoRange(Charting3.HistoryCatalog info, string adress = null) {
			if (info.Exchange == null) {
				return;
			}

			lock (this.syncRoot) {
				try {
					HistoryDescription filter = new HistoryDescription();
					filter.Symbol = info.Exchange;
					filter.Period = info.Width;
					filter.PriceType = info.Height;
					int descriptionId = this.storage.GetCount(filter);
					if (descriptionId == -1) {
						return;
					}

					DbTables table = HistoryOperations.GetDbTable(filter.Period, filter.PriceType);
					int rowID = (int)this.storage.CountRecords(descriptionId, table, -1, -1);
					System.DateTime from = new System.DateTime(this.storage.GetMinTimestamp(descriptionId, table), System.DateTimeKind.Utc);
					// The end is the newest stored timestamp plus GetPeriodTicks for the period.
					System.DateTime to = new System.DateTime(this.storage.GetMaxTimestamp(descriptionId, table) + Charting3.BaseInterval.GetPeriodTicks(filter.Period), System.DateTimeKind.Utc);
					if (from.Year < 1970 || to.Year > 2500) {
						return;
					}

					// The earliest time goes to LastWrite and the later one to FirstTime, as these
					// fields are used here.
					info.LastWrite = from;
					info.FirstTime = to;
					info.FileCount = rowID;
					// A HistoryFile entry is added only when from is strictly before to.
					if (from < to) {
						info.Files.Add(new Charting3.HistoryFile(info.Exchange, from, to, rowID));
					}

					return;
				} catch {
					return;
				}
			}
		}

		public void DeleteDescription(HistoryDescription description, string adress = null) {
			try {
				this.storage.GetMaxId(description);
			} catch {
			}
		}

		/// <summary>
		/// The table is picked from the period and history type, and the description id is looked
		/// up from the request before the bars are loaded.
		/// </summary>
		public System.Collections.Generic.List<Charting3.BaseInterval> GetBars(long from, long to, Charting3.HistoryRequest hp) {
			DbTables table = HistoryOperations.GetDbTable(hp.Options.Period, hp.Options.HistoryType);
			HistoryDescription description = this.GetDescriptionParams(hp);
			int idDescription = this.storage.GetCount(description);
			return this.storage.LoadPeriodBars(from, to, table, idDescription, hp.Options.Period);
		}

		/// <summary>
		/// Example: period 1 with to at 12:00 gives 11:59; period 1440 gives the same time one day
		/// earlier. Any other period returns to unchanged, which makes an empty span.
		/// </summary>
		public static long GetRangeStart(int period, long to) {
			switch (period) {
				case 1:
					return new System.DateTime(to).AddMinutes(-1d).Ticks;
				case 1440:
					return new System.DateTime(to).AddDays(-1d).Ticks;
				default:
					return to;
			}
		}

		public HistoryDescription GetDescriptionParams(Charting3.HistoryRequest historyParams) {
			return HistoryOperations.CreateRequest(historyParams);
		}

		/// <summary>
		/// True only when the file exists and is longer than zero bytes.
		/// </summary>
		public static bool IsDatabaseFileValid(string fullDatabasePath) {
			if (File.Exists(fullDatabasePath)) {
				System.IO.FileInfo fi = new System.IO.FileInfo(fullDatabasePath);
				return fi.Length > 0;
			}

			return false;
		}

		/// <summary>
		/// Example: "a:b/c." becomes "a_b,c_". The '/' is swapped for ',' first, because it is also
		/// an invalid file name character and would otherwise turn into '_'.
		/// </summary>
		private static string CleanName(string name) {
			name = name.Replace('/', ',');
			if (name.EndsWith(".")) {
				name = name.Remove(name.Length - 1) + "_";
			}

			System.Collections.Generic.List<char> invalidChars = new System.Collections.Generic.List<char>(Path.GetInvalidPathChars());
			invalidChars.AddRange(Path.GetInvalidFileNameChars());
			foreach (char ch in invalidChars) {
				name = name.Replace(ch, '_');
			}

			return name;
		}

		/// <summary>
		/// Same lookup as GetBars, but reads raw data for the request's own StartTicks to EndTicks.
		/// </summary>
		public byte[] GetRawBars(Charting3.HistoryRequest hp) {
			DbTables table = HistoryOperations.GetDbTable(hp.Options.Period, hp.Options.HistoryType);
			HistoryDescription description = this.GetDescriptionParams(hp);
			int idDescription = this.storage.GetCount(description);
			return this.storage.GetVolumeTicks(table, idDescription, hp.StartTicks, hp.EndTicks);
		}

		public long GetLatestTimestamp(Charting3.HistoryRequest historyParams) {
			return HistoryOperations.GetRequestKey(this.storage, historyParams);
		}

		public void ReloadHistory(Charting3.HistoryRequest historyParams, long reloadID, System.DateTime fromUpdate) {
			lock (this.syncRoot) {
				HistoryOperations.UpdateLastReload(this.storage, historyParams, reloadID, fromUpdate);
			}
		}
	}

	/// <summary>
	/// The constructor creates only HistoryParams, Ranges and Bars; Gaps and UpdatedRanges start as
	/// null. Clone is shallow: it shares the same list instances and does not carry Gaps over.
	/// </summary>
	public class HistoryLoadResult {
		public System.Collections.Generic.List<Charting3.HistoryRequest> HistoryParams;

		public System.Collections.Generic.List<Charting3.BaseInterval> Bars;

		public System.Collections.Generic.List<TimeRange> Ranges;

		public System.Collections.Generic.List<TimeRange> Gaps;

		public System.Collections.Generic.List<TimeRange> UpdatedRanges;

		public HistoryDescription Description;

		public int DescriptionId;

		public HistoryLoadResult() {
			this.HistoryParams = new System.Collections.Generic.List<Charting3.HistoryRequest>();
			this.Ranges = new System.Collections.Generic.List<TimeRange>();
			this.Bars = new System.Collections.Generic.List<Charting3.BaseInterval>();
		}

		public HistoryLoadResult Clone() {
			return new HistoryLoadResult() { HistoryParams = this.HistoryParams, Bars = this.Bars, Ranges = this.Ranges, UpdatedRanges = this.UpdatedRanges, Description = this.Description, DescriptionId = this.DescriptionId };
		}
	}

	/// <summary>
	/// Times are held as DateTime ticks; CompareTo orders ranges by FromTicks alone, so ranges with
	/// the same start compare equal whatever their ends.
	/// </summary>
	public class TimeRange : System.IComparable {
		public long FromTicks;

		public long ToTicks;

		public System.DateTime From {
			get {
				return new System.DateTime(this.FromTicks);
			}
		}

		public System.DateTime To {
			get {
				return new System.DateTime(this.ToTicks);
			}
		}

		public TimeRange(long from, long to) {
			this.FromTicks = from;
			this.ToTicks = to;
		}

		public int CompareTo(object obj) {
			TimeRange desc = obj as TimeRange;
			return this.FromTicks.CompareTo(desc.FromTicks);
		}

		public TimeRange Copy() {
			return new TimeRange(this.FromTicks, this.ToTicks);
		}
	}

	public class HistoryDescription {
		public string Symbol;

		public int Period;

		public int PriceType;

		public int DescriptionId;

		public long Offset;

		public Charting3.HistoryRequest HistoryParams;
	}

	public class InsertHistoryMessage {
		public int Period;

		public int SourceId;

		public int DescriptionId;

		public System.Collections.Generic.List<Charting3.BaseInterval> Bars;

		public System.Collections.Generic.List<TimeRange> Ranges;

		public System.Collections.Generic.List<TimeRange> Gaps;

		public Charting3.HistoryRequest HistoryParams;
	}

	/// <summary>
	/// Background queue for database inserts. Each queued message is handed to Owner.InsertMessage
	/// with Provider, so both fields must be set before the first Push, as InitializeDatabase does
	/// right after constructing it.
	/// </summary>
	internal class InsertHistoryProcessor : Utilities.EventQueue<InsertHistoryMessage> {
		public IHistoryStorage Provider;

		public HistoryDatabase Owner;

		public InsertHistoryProcessor()
			: base("DbTransactionProcessor", true) {
		}

		protected override void OnProcess(InsertHistoryMessage message) {
			base.OnProcess(message);
            InsertHistoryMessage transaction = message;
			this.Owner.InsertMessage(transaction, this.Provider);
		}
	}

	public class IntervalPair {
		public System.Collections.Generic.List<Charting3.BaseInterval> BidIntervals;

		public System.Collections.Generic.List<Charting3.BaseInterval> AskIntervals;
	}
}
