using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Text;
using System.Data.SQLite;
using com.TalnoNor.Trading.util;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.message;
using Charting;
using Charting3;


namespace TradeHistory
{
    /// <summary>
    /// Every time value stored in a time, from or to column is a DateTime tick count. Inserts store
    /// LeftTime.Ticks, and open bounds use DateTime.MinValue.Ticks and DateTime.MaxValue.Ticks.
    /// </summary>
    public class DbHistoryStore : IHistoryStorage
    {
        private const int DB_VERSION = 7;
        /// <summary>
        /// The one connection all methods use. It is null until a database is opened and null again
        /// after ClearAll. Most query methods use it without checking its state, so CreateDatabase
        /// or OpenDatabase must have run first.
        /// </summary>
        private SQLiteConnection connection;
        /// <summary>
        /// True while CreateDatabase or OpenDatabase is opening and preparing the file. ClearAll
        /// polls IsNotLoading so it does not close the connection in the middle of that work.
        /// </summary>
        private bool loading = false;
        /// <summary>
        /// Number of columns written per TICK row. createTickInsertCommand adds this many
        /// placeholders per row and MergeAndSaveTicks fills eight parameters per tick, so all three
        /// must stay equal.
        /// </summary>
        private const int TICK_FIELDS_COUNT = 8;
        /// <summary>
        /// True only when a connection exists and is open. When this is false, GetSavedIntervals
        /// returns an empty list instead of querying.
        /// </summary>
        public bool IsReady
        {
            get
            {
                return connection != null && connection.State == System.Data.ConnectionState.Open;
            }
        }

        /// <summary>
        /// Opens the given file and upgrades its schema to DB_VERSION. It creates no tables itself;
        /// OpenDatabase does that for a new file.
        /// </summary>
        public void CreateDatabase(string databaseName)
        {
            try
            {
                loading = true;
                // An open connection is closed and disposed first, so the field never leaves an
                // open connection behind. A connection in any other state is simply replaced.
                if (connection != null && connection.State == System.Data.ConnectionState.Open)
                {
                    connection.Close();
                    connection.Dispose();
                    connection = null;
                }
                // Backslashes in the path become the platform separator, so a path written with
                // backslashes also resolves where the separator is a forward slash.
                connection = new SQLiteConnection(string.Format("Data Source={0}", databaseName.Replace('\\', System.IO.Path.DirectorySeparatorChar)), true);
                connection.Open();
                // This runs before loading is cleared, so ClearAll keeps waiting until any ALTER
                // TABLE steps have finished.
                UpgradeSchema();
                loading = false;
            }
            catch (Exception e)
            {
                // The log entry adds the database name and the location the SQLite assembly was
                // loaded from. The exception is then thrown again to the caller.
                Utils.Log("DataBase Error", new object[]{@"SQLiteDbProvider::Connect::" + e.Message + " DataBaseName: " + databaseName + "AssemblyLocation: " + typeof(SQLiteConnection).Assembly.Location});
                throw e;
            }
        }

        /// <summary>
        /// Closes and releases the connection and clears the provider's connection pools. It does
        /// nothing when no connection is held.
        /// </summary>
        public void ClearAll()
        {
            if (this.connection != null)
            {
                // Waits through ThreadRunner.PollUntil until IsNotLoading returns true, so a
                // database still being opened is not closed under CreateDatabase or OpenDatabase.
                ThreadRunner.PollUntil(50, 200, new ConditionCheck(IsNotLoading));

                // The null-conditional calls keep these lines from throwing if the field became
                // null during the wait.
                this.connection?.Close();
                this.connection?.Dispose();
                this.connection = null;
                // Releases any pooled connections the SQLite provider still keeps after the close.
                SQLiteConnection.ClearAllPools();
            }
        }

        /// <summary>
        /// Creates a new database file, builds every table and index at the current schema, and
        /// stamps user_version with DB_VERSION. A later CreateDatabase on this file therefore finds
        /// no upgrade to run.
        /// </summary>
        public void OpenDatabase(string databaseName)
        {
            #region body
            loading = true;

            // CreateFile makes the empty database file before the connection opens it.
            SQLiteConnection.CreateFile(databaseName);
            connection = new SQLiteConnection(string.Format("Data Source={0};", databaseName.Replace('\\', System.IO.Path.DirectorySeparatorChar)), true);
            connection.Open();
            #region Table BAR
            // The CREATE statements must list every column that GetUpdDict adds. A new file is
            // stamped with DB_VERSION directly and never receives those ALTER TABLE steps.
            using (SQLiteCommand command = new SQLiteCommand(@"CREATE TABLE 'BAR' ('id' INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL , 'open' DOUBLE,  'high' DOUBLE,  'low' DOUBLE,  'close' DOUBLE,  'description_id' INTEGER,  'time' BIGINT, 'volume' DOUBLE,  'ticks' BIGINT,  'open_interest' INTEGER,  'aggressor_flag' INTEGER,  'day_bar_real_time' BIGINT,  'session_id' INTEGER,  'sub_id' INTEGER,  'sub_id_date' BIGINT);", connection))
            {
                command.ExecuteNonQuery();
            }

            // Each data table gets an index on description_id then time. This matches the
            // description_id plus time-range filter used by the Load, Count, Min/Max and delete
            // queries.
            using (SQLiteCommand command = new SQLiteCommand(@"CREATE INDEX 'BAR_DESC_INDEX' ON 'BAR'('description_id', 'time')", connection))
            {
                command.ExecuteNonQuery();
            }
            #endregion Table BAR

            #region Table TICK
            // Besides id, TICK has eight columns: bid, ask, description_id, time, volume,
            // open_interest, session_id and sub_id. createTickInsertCommand writes them all except
            // time in the same order, with time between volume and open_interest, matching
            // TICK_FIELDS_COUNT.
            using (SQLiteCommand command = new SQLiteCommand(@"CREATE TABLE 'TICK' ('id' INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL , 'bid' DOUBLE,  'ask' DOUBLE,  'description_id' INTEGER,  'time' BIGINT, 'volume' DOUBLE,  'open_interest' INTEGER,  'session_id' INTEGER,  'sub_id' INTEGER);", connection))
            {
                command.ExecuteNonQuery();
            }

            using (SQLiteCommand command = new SQLiteCommand(@"CREATE INDEX 'TICK_DESC_INDEX' ON 'TICK'('description_id', 'time')", connection))
            {
                command.ExecuteNonQuery();
            }
            #endregion Table TICK

            #region Table TRADE
            // TRADE keeps the last price of each trade. buyer_seller holds the source id taken
            // from the trade's Brokers value, or nothing when Brokers is unset.
            using (SQLiteCommand command = new SQLiteCommand(@"CREATE TABLE 'TRADE' ('id' INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL , 'last' DOUBLE,  'description_id' INTEGER,  'time' BIGINT, 'volume' DOUBLE,  'open_interest' INTEGER,  'aggressor_flag' INTEGER,  'buyer_seller' INTEGER,  'session_id' INTEGER,  'sub_id' INTEGER);", connection))
            {
                command.ExecuteNonQuery();
            }

            using (SQLiteCommand command = new SQLiteCommand(@"CREATE INDEX 'TRADE_DESC_INDEX' ON 'TRADE' ('description_id', 'time')", connection))
            {
                command.ExecuteNonQuery();
            }
            #endregion Table TRADE

            #region Table DESCRIPTION
            // Each symbol, period and type combination gets its id here, and every other table
            // stores that id as description_id. history_reload_id stays empty until DeleteRange
            // sets it.
            using (SQLiteCommand command = new SQLiteCommand(@"CREATE TABLE 'DESCRIPTION' ('id' INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL , 'symbol' VARCHAR(100),  'period' INTEGER,  'type' INTEGER,  'history_reload_id' BIGINT);", connection))
            {
                command.ExecuteNonQuery();
            }
            #endregion Table DESCRIPTION

            #region Table REQUEST
            // Each row is one stored time range for a description id, with from and to both
            // inclusive. The MergeAndSave methods and DeleteRange delete and rewrite these rows as
            // a whole.
            using (SQLiteCommand command = new SQLiteCommand(@"CREATE TABLE 'REQUEST' ('id' INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL , 'from' BIGINT,  'to' BIGINT,  'description_id' INTEGER);", connection))
            {
                command.ExecuteNonQuery();
            }

            using (SQLiteCommand command = new SQLiteCommand(@"CREATE INDEX 'REQUEST_DESC_INDEX' ON 'REQUEST' ('description_id')", connection))
            {
                command.ExecuteNonQuery();
            }
            #endregion Table REQUEST
            // Stamping the version last marks the freshly built schema as complete.
            UpdateDbVersion();
            loading = false;
            #endregion
        }

        /// <summary>
        /// Reads user_version and, when it is below DB_VERSION, applies the column additions of
        /// each later version in order. For example, a file at version 4 gets step 5 (BAR.ticks),
        /// step 6 (session_id on three tables) and step 7 (the sub_id columns), and is then stamped
        /// 7. A failing ALTER TABLE, such as one for a column that already exists, is logged and
        /// the loop moves on. The version is written after the loop whatever happened.
        /// </summary>
        public void UpgradeSchema()
        {
            using (SQLiteCommand command = new SQLiteCommand(@"PRAGMA user_version", connection))
            {
                // A file never stamped reports 0, so it runs through every step from 1.
                var version = (long)command.ExecuteScalar();
                if (version < DB_VERSION)
                {
                    var UpdDict = GetUpdDict();
                    for (int i = (int)version + 1; i <= DB_VERSION; i++)
                    {
                        // Versions with no GetUpdDict entry are skipped.
                        if (UpdDict.ContainsKey(i))
                        {
                            var commands = UpdDict[i];
                            for (int j = 0; j < commands.Count; j++)
                            {
                                try
                                {
                                    using (SQLiteCommand command2 = new SQLiteCommand(
                                        string.Format("ALTER TABLE {0} ADD {1} {2}", commands[j].TableName, commands[j].ColumnName, commands[j].ColumnType),
                                        connection))
                                    {
                                        command2.ExecuteNonQuery();
                                    }
                                }
                                catch (Exception e)
                                {
                                    Utils.LogException(e, "Can't update SQLIte table");
                                }
                            }
                        }
                    }
                    // DB_VERSION is written once, after all steps, rather than after each step.
                    UpdateDbVersion();
                }
            }
        }
        /// <summary>
        /// Maps each schema version to the columns it adds. UpgradeSchema turns each entry into
        /// ALTER TABLE table ADD column type. New entries go at the end with the next number,
        /// because a file's user_version tells which entries it already has.
        /// </summary>
        private Dictionary<int, List<ColumnDescriptor>> GetUpdDict()
        {
            return new Dictionary<int, List<ColumnDescriptor>>() {
                {1,    new List<ColumnDescriptor>{
                            new ColumnDescriptor("BAR","open_interest", "INTEGER"),
                            new ColumnDescriptor("BAR","aggressor_flag", "INTEGER"),
                            new ColumnDescriptor("TICK","open_interest", "INTEGER"),
                            new ColumnDescriptor("TRADE","open_interest", "INTEGER"),
                            new ColumnDescriptor("TRADE","aggressor_flag", "INTEGER")
                        } },
                {2,    new List<ColumnDescriptor>{
                            new ColumnDescriptor("TRADE","buyer_seller", "INTEGER")
                        } },
                //DB_VERSION = 3
                {3,    new List<ColumnDescriptor>{
                            new ColumnDescriptor("BAR","day_bar_real_time", "BIGINT")
                        } },
                //DB_VERSION = 4
                {4,    new List<ColumnDescriptor>{
                            new ColumnDescriptor("DESCRIPTION","history_reload_id", "BIGINT")
                        } },
                //DB_VERSION = 5
                {5,    new List<ColumnDescriptor>{
                            new ColumnDescriptor("BAR","ticks", "BIGINT")
                        } },
                //DB_VERSION = 6
                {6,    new List<ColumnDescriptor>{
                            new ColumnDescriptor("BAR","session_id", "INTEGER"),
                            new ColumnDescriptor("TICK","session_id", "INTEGER"),
                            new ColumnDescriptor("TRADE","session_id", "INTEGER")
                        } },
                //DB_VERSION = 7
                {7,    new List<ColumnDescriptor>{
                            new ColumnDescriptor("BAR","sub_id", "INTEGER"),
                            new ColumnDescriptor("BAR","sub_id_date", "BIGINT"),
                            new ColumnDescriptor("TICK","sub_id", "INTEGER"),
                            new ColumnDescriptor("TRADE","sub_id", "INTEGER")
                        } }
            };
        }
        /// <summary>
        /// Writes DB_VERSION itself, not a step number, so callers run it only after all steps are
        /// applied or all tables are built.
        /// </summary>
        private void UpdateDbVersion()
        {
            using (SQLiteCommand command = new SQLiteCommand(string.Format(@"PRAGMA user_version = {0}", DB_VERSION), connection))
            {
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Returns the DESCRIPTION id for the symbol, period and price type, not a count, or -1
        /// when no row matches. The symbol is bound as a parameter, while period and type are
        /// integers formatted into the SQL. With several matching rows, ExecuteScalar returns the
        /// id from whichever row the query yields first.
        /// </summary>
        public int GetCount(HistoryDescription descriptionParams)
        {
            using (SQLiteCommand command = new SQLiteCommand(
                string.Format("SELECT [id] FROM [DESCRIPTION] WHERE [symbol] = @symbol AND [period] = {0} AND [type] = {1}", 
                descriptionParams.Period, descriptionParams.PriceType),
                connection))
            {
                command.Parameters.AddWithValue("@symbol", descriptionParams.Symbol);
                var id = command.ExecuteScalar();
                // ExecuteScalar gives null when no row matches, and the type test turns that into
                // -1. SQLite integers come back as Int64 and are narrowed to int.
                if (id is Int64)
                {
                    return (int)(Int64)id;
                }
                return -1;
            }
        }

        /// <summary>
        /// Inserts a new DESCRIPTION row for the symbol, period and type and returns its id by
        /// looking it up through GetCount. history_reload_id stays NULL, so GetFirstTimestamp gives
        /// -1 for this row until DeleteRange sets it. No existing row is checked for; if one
        /// exists, the returned id is whichever matching row the lookup yields first.
        /// </summary>
        public int GetMaxId(HistoryDescription descriptionParams)
        {
            // The placeholders are unnamed ?, so the three parameters bind in the order they are
            // added, not by their names.
            using (SQLiteCommand command = new SQLiteCommand(@"INSERT INTO [DESCRIPTION] ([symbol], [period], [type]) VALUES(?, ?, ?)", connection))
            {
                command.Parameters.AddWithValue("symbol", descriptionParams.Symbol);
                command.Parameters.AddWithValue("period", descriptionParams.Period);
                command.Parameters.AddWithValue("type", descriptionParams.PriceType);
                command.ExecuteNonQuery();
                return GetCount(descriptionParams);
            }
        }

        /// <summary>
        /// Reads history_reload_id for the description that matches symbol, period and type. It
        /// returns -1 when no row matches or the column is NULL.
        /// </summary>
        public long GetFirstTimestamp(HistoryDescription descriptionParams)
        {
            using (SQLiteCommand command = new SQLiteCommand(
                string.Format("SELECT [history_reload_id] FROM [DESCRIPTION] WHERE [symbol] = @symbol AND [period] = {0} AND [type] = {1}",
                descriptionParams.Period, descriptionParams.PriceType),
                connection))
            {
                command.Parameters.AddWithValue("@symbol", descriptionParams.Symbol);
                var id = command.ExecuteScalar();
                if (id is Int64)
                {
                    return (int)(Int64)id;
                }
                return -1;
            }
        }

        /// <summary>
        /// Drops stored data from time from onward for one description. It trims the REQUEST ranges
        /// to end before from, records descriptionParams.Offset in history_reload_id, then deletes
        /// the data rows through StoreHistory. A negative Offset returns with no change. Any
        /// exception is logged and swallowed, so callers get no error signal.
        /// </summary>
        public void DeleteRange(HistoryDescription descriptionParams, long from, DbTables table)
        {
            try
            {
                if (descriptionParams.Offset < 0)
                {
                    return;
                }
                // The ranges are rebuilt in memory first. With saved ranges [100, 200] and [300,
                // 400] and from = 350, the first stays whole because it ends before 350, and the
                // second becomes [300, 349].
                List<TimeRange> intervals = GetSavedIntervals(descriptionParams.DescriptionId);
                List<TimeRange> resIntervals = new List<TimeRange>();
                for (int i = 0; i < intervals.Count; i++)
                {
                    TimeRange interval = intervals[i];
                    if (interval.To.Ticks < from)
                    {
                        resIntervals.Add(interval);
                    }
                    else
                    {
                        // A range that ends at or after from is kept only if it starts before
                        // from, and it is cut to end at from - 1. With from = 300, the range [300,
                        // 400] is dropped completely.
                        if (@from > interval.From.Ticks)
                        {  
                            if (   interval.From.Ticks < @from
                                && @from <= interval.To.Ticks)
                            {
                                resIntervals.Add(new TimeRange(interval.From.Ticks,@from - 1));
                            }
                        }
                    }
                }
                // The reload id update and the REQUEST rewrite share one transaction, so both land
                // or neither does. The data delete after it runs outside the transaction.
                using (SQLiteTransaction tran = connection.BeginTransaction())
                {
                    //SQL 1 - обновляем 
                    using (SQLiteCommand command = new SQLiteCommand(
                        string.Format("UPDATE [DESCRIPTION] SET [history_reload_id] = '{0}' WHERE [id] = '{1}'",
                                     descriptionParams.Offset,
                                     descriptionParams.DescriptionId), 
                        connection) { Transaction = tran })
                    {
                        command.ExecuteNonQuery();
                    }
                    // All REQUEST rows for the id are deleted, then the trimmed list is written
                    // back.
                    RemoveIntervals(descriptionParams.DescriptionId, tran);
                    AppendIntervals(descriptionParams.DescriptionId, resIntervals, tran);
                    tran.Commit();
                }
                // With DateTime.MaxValue.Ticks as the end, StoreHistory deletes every row of the
                // chosen table from `from` up to one period before the largest tick value.
                StoreHistory(descriptionParams.DescriptionId, from, DateTime.MaxValue.Ticks, descriptionParams, table);
            }
            catch (Exception ex)
            {
                Utils.Log("DbProvider::UpdateHistoryReloadId", new object[] { "Exception: " + ex.Message });
            }

        }

        /// <summary>
        /// Reads BAR rows of one description id for each given time range, both ends inclusive, and
        /// appends the bars of all ranges into one list in range order. ORDER BY is added only when
        /// a limit is also given. The limit applies to each range's query, so three ranges with
        /// limit 100 can return up to 300 bars.
        /// </summary>
        public List<BaseInterval> LoadBars(HistoryRequest historyParams, int descriptionId, List<TimeRange> interval, HistoryDescription descriptionParams, int? limit, HistoryRequest.RequestMode? orderBy)
        {
            List<BaseInterval> res = new List<BaseInterval>();
            string strLimit = limit.HasValue ? string.Format(" LIMIT {0}", limit.Value) : "";
            string order =   limit.HasValue && orderBy.HasValue 
                           ? string.Format(" ORDER BY [time] {0}", orderBy.Value == HistoryRequest.RequestMode.Asc ? "ASC" : "DESC")
                           : "";
            for (int i = 0; i < interval.Count; i++)
            {
                using (SQLiteCommand command = new SQLiteCommand(
                string.Format("SELECT [time],[open],[close],[high],[low],[volume],[ticks],[open_interest],[aggressor_flag],[day_bar_real_time],[session_id],[sub_id],[sub_id_date] FROM [BAR] WHERE [description_id] = {0} AND [time] >= {1} AND [time] <= {2}",
                descriptionId, interval[i].FromTicks, interval[i].ToTicks) + order + strLimit,
                connection))
                {
                    using (SQLiteDataReader reader = command.ExecuteReader())
                    {
                        // Slot layout used for bars: 0 time, 1 open, 2 close, 3 high, 4 low, 5
                        // volume, 6 tick count.
                        double[] prms = new double[7];
                        foreach (DbDataRecord bar in reader)
                        {
                            prms[0] = (Int64)bar["time"];
                            prms[1] = (double)bar["open"];
                            prms[2] = (double)bar["close"];
                            prms[3] = (double)bar["high"];
                            prms[4] = (double)bar["low"];
                            // Columns added by later schema versions are NULL in rows written
                            // before the upgrade, so each one has a fallback. Volume becomes NaN,
                            // open_interest 0, aggressor_flag NotSet, day_bar_real_time null
                            // and sub_id_date 0. Session and LastQuoteId keep the BaseInterval
                            // defaults.
                            prms[5] = reader.IsDBNull(5) ? double.NaN : (double)bar["volume"];
                            if (!reader.IsDBNull(6))
                            {
                                prms[6] = (Int64)bar["ticks"];
                            }

                            BaseInterval barItem = new BaseInterval(prms, descriptionParams.Period, 0);
                            // The open_interest column maps to SequenceNumber, the same field
                            // MergeAndSaveBars writes to it.
                            barItem.SequenceNumber = reader.IsDBNull(7) ? 0 : (int)(Int64)bar["open_interest"];
                            barItem.AgressorFlag = reader.IsDBNull(8) ? Quote3Message.AgressorFlagType.NotSet : (Quote3Message.AgressorFlagType)(int)(long)bar["aggressor_flag"];
                            // The day_bar_real_time column maps to ExtraTicks, which
                            // MergeAndSaveBars writes back to the same column.
                            barItem.ExtraTicks = reader.IsDBNull(9) ? null : (long)bar["day_bar_real_time"];
                            if (!reader.IsDBNull(10))
                            {
                                // session_id holds the byte value of the MainTypes enum, so the
                                // Int64 is narrowed through byte before the cast.
                                barItem.Session = (MainTypes)(byte)(Int64)bar["session_id"];
                            }

                            if (!reader.IsDBNull(11))
                            {
                                // sub_id maps to LastQuoteId, and sub_id_date to LastQuoteIdDate,
                                // matching the parameters in MergeAndSaveBars.
                                barItem.LastQuoteId = (int)(Int64)bar["sub_id"];
                            }

                            barItem.LastQuoteIdDate = reader.IsDBNull(12) ? 0 : (Int64)bar["sub_id_date"];
                            res.Add(barItem);
                        }
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Writes the bars whose start time falls in any of intervalsToSave, then replaces the
        /// description's REQUEST ranges with mergedRequestIntervals, all in one transaction so data
        /// and coverage commit together. A null bar list returns before the transaction and leaves
        /// REQUEST as it is. A null or empty intervalsToSave inserts nothing but still rewrites
        /// REQUEST. Bars are not checked against stored rows, so the same bar saved twice gives two
        /// rows.
        /// </summary>
        public void MergeAndSaveBars(InsertHistoryMessage insertHistoryMessage, 
                               List<BaseInterval> baseIntervals, 
                               int descriptionId,
                               List<TimeRange> mergedRequestIntervals,
                               List<TimeRange> intervalsToSave)
        {
            if (baseIntervals == null) return;

            using (SQLiteTransaction tran = connection.BeginTransaction())
            {
                using (SQLiteCommand command = new SQLiteCommand(
                    @"INSERT INTO [BAR] ([open], [high], [low], [close], [description_id], [time], [volume], [ticks], [open_interest], [aggressor_flag], [day_bar_real_time], [session_id],[sub_id],[sub_id_date]) VALUES (?,?,?,?,?,?,?,?,?,?,?,?,?,?)",
                    connection,
                    tran))
                {

                    // Fourteen positional parameters, one per column in the INSERT list. The
                    // single command is reused for every bar by overwriting the values.
                    for (int i = 0; i < 14; i++)
                    {
                        command.Parameters.Add(new SQLiteParameter());
                    }

                    command.Transaction = tran;
                    if (intervalsToSave != null && intervalsToSave.Count > 0)
                    {
                        for (int i = 0; i < baseIntervals.Count; i++)
                        {
                            var bi = baseIntervals[i];
                            // Only bars whose LeftTicks lies inside a range to save are written;
                            // the others are skipped.
                            if (Isaved(bi, intervalsToSave))
                            {
                                // Values is read as open, close, high, low in indexes 0 to 3,
                                // while the column list is open, high, low, close. That is why the
                                // indexes go 0, 2, 3, 1 for parameters 0 to 3.
                                command.Parameters[0].Value = bi.Values[0];

                                command.Parameters[1].Value = bi.Values[2];

                                command.Parameters[2].Value = bi.Values[3];

                                command.Parameters[3].Value = bi.Values[1];

                                command.Parameters[4].Value = descriptionId;

                                // The time column gets LeftTime ticks, the value the Load methods
                                // filter and order by.
                                command.Parameters[5].Value = bi.LeftTime.Ticks;

                                command.Parameters[6].Value = bi.Volume;

                                command.Parameters[7].Value = bi.TickCount;

                                command.Parameters[8].Value = bi.SequenceNumber;

                                command.Parameters[9].Value = (int)bi.AgressorFlag;

                                command.Parameters[10].Value = bi.ExtraTicks;

                                // Session goes through byte to int, matching the byte narrowing
                                // used when LoadBars reads it back.
                                command.Parameters[11].Value = (int)(byte)bi.Session;

                                command.Parameters[12].Value = bi.LastQuoteId;

                                command.Parameters[13].Value = bi.LastQuoteIdDate;
                                command.ExecuteNonQuery();
                            }
                        }
                    }
                    

                    //SQL2 - Удаляем то, что ранее запрашивали
                    RemoveIntervals(descriptionId, tran);
                    //SQL3 - Добавляем и объедняем запрашиваемые диапазоны
                    AppendIntervals(descriptionId, mergedRequestIntervals, tran);
                    // The inserts and the new REQUEST list become visible only when this commit
                    // runs. An exception before it leaves the using block, which disposes the
                    // transaction and rolls everything back.
                    tran.Commit();
                }
            }
        }

        /// <summary>
        /// Reads TICK rows per range in the form MergeAndSaveTicks stores them. Each tick is built
        /// as time, bid, ask, two zeros and volume, with both borders set to the tick's own time.
        /// Ordering and limit follow the same per-range rule as LoadBars.
        /// </summary>
        public List<BaseInterval> LoadTicks(HistoryRequest historyParams, int descriptionId, List<TimeRange> interval, HistoryDescription descriptionParams, int? limit, HistoryRequest.RequestMode? orderBy)
        {
            List<BaseInterval> res = new List<BaseInterval>();
            string strLimit = limit.HasValue ? string.Format(" LIMIT {0}", limit.Value) : "";
            string order =   limit.HasValue && orderBy.HasValue
                           ? string.Format(" ORDER BY [time] {0}", orderBy.Value == HistoryRequest.RequestMode.Asc ? "ASC" : "DESC")
                           : "";
            for (int i = 0; i < interval.Count; i++)
            {
                using (SQLiteCommand command = new SQLiteCommand(
                string.Format("SELECT [time],[bid],[ask],[volume],[open_interest],[session_id],[sub_id] FROM [TICK] WHERE [description_id] = {0} AND [time] >= {1} AND [time] <= {2}",
                descriptionId, interval[i].FromTicks, interval[i].ToTicks) + order + strLimit,
                connection))
                {
                    using (SQLiteDataReader reader = command.ExecuteReader())
                    {
                        foreach (DbDataRecord reader_tick in reader)
                        {
                            long dateTimeTicks = (Int64)reader_tick["time"];
                            BaseInterval tick = new BaseInterval(new double[] {
                                dateTimeTicks,
                                (double)reader_tick["bid"],
                                (double)reader_tick["ask"],
                                0, 0, 
                                (double)reader_tick["volume"] }, 
                                descriptionParams.Period, 0);
                            // Sets both the left and right border to the tick time.
                            tick.SetBorders( dateTimeTicks, dateTimeTicks );

                            // A NULL open_interest becomes 0. NULL session_id and sub_id leave the
                            // defaults.
                            tick.SequenceNumber = reader.IsDBNull(4) ? 0 : (int)(Int64)reader_tick["open_interest"];
                            if (!reader.IsDBNull(5))
                            {
                                tick.Session = (MainTypes)(byte)(Int64)reader_tick["session_id"];
                            }

                            if (!reader.IsDBNull(6))
                            {
                                tick.LastQuoteId = (int)(Int64)reader_tick["sub_id"];
                            }
                            res.Add(tick);
                        }
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Inserts the ticks whose start falls in intervalsToSave using multi-row INSERT statements
        /// of up to ten rows each. It then rewrites REQUEST as MergeAndSaveBars does, all in one
        /// transaction.
        /// </summary>
        public void MergeAndSaveTicks(InsertHistoryMessage insertHistoryMessage, 
                                List<BaseInterval> baseIntervals,                   
                                int descriptionId,
                                List<TimeRange> mergedRequestIntervals,
                                List<TimeRange> intervalsToSave)
        {
            if (baseIntervals == null) return;

            using (SQLiteTransaction tran = connection.BeginTransaction())
            {
                if (intervalsToSave != null && intervalsToSave.Count > 0)
                {
                    // The batch command holds ten rows, which is 80 parameters, and x is the next
                    // parameter to fill.
                    SQLiteCommand command = createTickInsertCommand(10);
                    command.Transaction = tran;
                    int x = 0;
                    for (int i = 0; i < baseIntervals.Count; i++)
                    {
                        BaseInterval bi = baseIntervals[i];
                        // A full batch runs only when another tick arrives, before that tick is
                        // looked at, so the last batch is always left for the step after the loop.
                        // With 23 ticks to save, the batch runs when the 11th and the 21st tick
                        // are reached, and x ends at 24.
                        if (x == command.Parameters.Count)
                        {
                            command.ExecuteNonQuery();
                            x = 0;
                        }
                        

                        if (Isaved(bi, intervalsToSave))
                        {
                            // Eight values per tick in the column order of
                            // createTickInsertCommand: bid from Values[0], ask from Values[1],
                            // then id, volume, time, open interest, session and sub id.
                            command.Parameters[x++].Value = bi.Values[0];

                            command.Parameters[x++].Value = bi.Values[1];

                            command.Parameters[x++].Value = descriptionId;

                            command.Parameters[x++].Value = bi.Volume;

                            command.Parameters[x++].Value = bi.LeftTime.Ticks;

                            command.Parameters[x++].Value = bi.SequenceNumber;

                            command.Parameters[x++].Value = (int)(byte)bi.Session;

                            command.Parameters[x++].Value = bi.LastQuoteId;
                        }
                    }
                    // The remaining x values fill x / 8 rows, so a command of that many rows is
                    // built and the values are copied over in order. In the 23-tick case this is a
                    // three-row insert. When the last batch is exactly full, x is 80 and a fresh
                    // ten-row command is used.
                    if (x > 0)
                    {
                        SQLiteCommand commad2 = command;
                        command = createTickInsertCommand(x / TICK_FIELDS_COUNT);
                        command.Transaction = tran;
                        for (int i = 0; i < command.Parameters.Count; i++)
                        {
                            command.Parameters[i].Value = commad2.Parameters[i].Value;
                        }
                        command.ExecuteNonQuery();
                    }
                }

                // REQUEST is rewritten even when no tick was inserted.
                RemoveIntervals(descriptionId, tran);
                //SQL3 - Добавляем и объедняем запрашиваемые диапазоны
                AppendIntervals(descriptionId, mergedRequestIntervals, tran);
                tran.Commit();
            }
        }

        /// <summary>
        /// Builds one INSERT into TICK with rowByComand groups of eight ? placeholders and adds the
        /// same number of empty parameters. For 3 rows the SQL has three comma-separated groups and
        /// the command has 24 parameters. The trailing comma is removed, so at least one row is
        /// needed; callers here pass 10 or a positive x / 8. No transaction is set here; callers
        /// assign it.
        /// </summary>
        private SQLiteCommand createTickInsertCommand(int rowByComand)
        {
            StringBuilder sql = new StringBuilder(
                @"INSERT INTO [TICK] ([bid], [ask], [description_id], [volume], [time], [open_interest], [session_id], [sub_id]) VALUES ");
            for (int i = 0; i < rowByComand; i++)
            {
                sql.Append(@"(?,?,?,?,?,?,?,?),");
            }
            sql.Remove(sql.Length - 1, 1);
            SQLiteCommand command = new SQLiteCommand(sql.ToString(), connection);

            for (int i = 0; i < rowByComand * TICK_FIELDS_COUNT; i++)
            {
                command.Parameters.Add(new SQLiteParameter());
            }
            return command;
        }

        /// <summary>
        /// Reads TRADE rows per range. Each trade is built with last in both price slots, two zeros
        /// and volume, and both borders set to the trade time. buyer_seller, session_id and sub_id
        /// are applied only when not NULL, while open_interest and aggressor_flag are cast
        /// directly.
        /// </summary>
        public List<BaseInterval> LoadQuotes(HistoryRequest historyParams, int descriptionId, List<TimeRange> interval, HistoryDescription descriptionParams, int? limit, HistoryRequest.RequestMode? orderBy)
        {
            List<BaseInterval> res = new List<BaseInterval>();
            string strLimit = limit.HasValue ? string.Format(" LIMIT {0}", limit.Value) : "";
            string order =   limit.HasValue && orderBy.HasValue
                           ? string.Format(" ORDER BY [time] {0}", orderBy.Value == HistoryRequest.RequestMode.Asc ? "ASC" : "DESC")
                           : "";
            Int64 dateTimeTicks;
            double price;
            double volume;
            int period = descriptionParams.Period;
            double[] prms;
            object buyerSeller = null;
            // DBNull.Value is one shared instance, so comparing the buyer_seller value to it by
            // reference detects a NULL column.
            DBNull dbnull = DBNull.Value;
            for (int i = 0; i < interval.Count; i++)
            {
                using (SQLiteCommand command = new SQLiteCommand(
                string.Format("SELECT [time],[last],[volume],[open_interest],[aggressor_flag],[buyer_seller],[session_id],[sub_id] FROM [TRADE] WHERE [description_id] = {0} AND [time] >= {1} AND [time] <= {2}",
                descriptionId, interval[i].FromTicks, interval[i].ToTicks) + order + strLimit,
                connection))
                {
                    using (SQLiteDataReader reader = command.ExecuteReader())
                    {
                        foreach (DbDataRecord trade in reader)
                        {
                            dateTimeTicks = (Int64)trade["time"];
                            price = (double)trade["last"];
                            volume = (double)trade["volume"];
                            buyerSeller = trade["buyer_seller"];
                            prms = new double[]{
                                dateTimeTicks,
                                price,
                                price,
                                0, 0,
                                volume };
                            BaseInterval t = new BaseInterval(prms, period, 0);
                            t.LeftTicks = t.RightTicks = dateTimeTicks;
                            t.SequenceNumber = (int)(Int64)trade["open_interest"];
                            t.AgressorFlag = (Quote3Message.AgressorFlagType)(int)(Int64)trade["aggressor_flag"];
                            if (buyerSeller != dbnull)
                            {
                                // A stored buyer_seller id is wrapped back into a PackedFieldId
                                // for Brokers.
                                t.Brokers = new PackedFieldId((int)(Int64)buyerSeller);
                            }
                            if (!reader.IsDBNull(6))
                            {
                                t.Session = (MainTypes)(byte)(Int64)trade["session_id"];
                            }

                            if (!reader.IsDBNull(7))
                            {
                                t.LastQuoteId = (int)(Int64)trade["sub_id"];
                            }

                            res.Add(t);
                        }
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Inserts the trades whose start falls in intervalsToSave with one nine-parameter command
        /// reused for every row. It then rewrites REQUEST, all in one transaction as
        /// MergeAndSaveBars does.
        /// </summary>
        public void MergeAndSaveQuotes(InsertHistoryMessage insertHistoryMessage, 
                                 List<BaseInterval> baseIntervals, 
                                 int descriptionId,
                                 List<TimeRange> mergedRequestIntervals,
                                 List<TimeRange> intervalsToSave)
        {
            if (baseIntervals == null) return;

            SQLiteCommand command = new SQLiteCommand(
@"INSERT INTO [TRADE] ([last], [description_id], [time], [volume], [open_interest], [aggressor_flag], [buyer_seller], [session_id], [sub_id] ) VALUES (?,?,?,?,?,?,?,?,?)",
                    connection);
            for (int i = 0; i < 9; i++)
            {
                command.Parameters.Add(new SQLiteParameter());
            }

            using (SQLiteTransaction tran = connection.BeginTransaction())
            {
                if (intervalsToSave != null && intervalsToSave.Count > 0)
                {
                    command.Transaction = tran;
                    foreach (BaseInterval bi in baseIntervals)
                    {
                        if (Isaved(bi, intervalsToSave))
                        {
                            command.Parameters[0].Value = bi.Values[0];

                            command.Parameters[1].Value = descriptionId;

                            command.Parameters[2].Value = bi.LeftTime.Ticks;

                            command.Parameters[3].Value = bi.Volume;

                            command.Parameters[4].Value = bi.SequenceNumber;

                            command.Parameters[5].Value = (int)bi.AgressorFlag;

                            // A trade without Brokers passes null for buyer_seller. LoadQuotes and
                            // LoadPeriodBars set Brokers only when that column is not NULL.
                            command.Parameters[6].Value = bi.Brokers.HasValue ? bi.Brokers.Value.GetSourceId() : null;

                            command.Parameters[7].Value = (int)(byte)bi.Session;

                            command.Parameters[8].Value = bi.LastQuoteId;
                            command.ExecuteNonQuery();
                        }
                    }
                }

                RemoveIntervals(descriptionId, tran);
                //SQL3 - Добавляем и объедняем запрашиваемые диапазоны
                AppendIntervals(descriptionId, mergedRequestIntervals, tran);
                tran.Commit();
            }
        }

        
        /// <summary>
        /// Returns every REQUEST range stored for the description id as TimeRange values, in no
        /// fixed order because the query has no ORDER BY. When the connection is not open, it
        /// returns an empty list.
        /// </summary>
        public List<TimeRange> GetSavedIntervals(int descriptionId)
        {
            List<TimeRange> res = new List<TimeRange>();
            if (!IsReady)
            {
                return res;
            }

            using (SQLiteCommand command = new SQLiteCommand(
                string.Format("SELECT * FROM [REQUEST] WHERE [description_id] = {0}",
                descriptionId),
                connection))
            {
                using (SQLiteDataReader reader = command.ExecuteReader())
                {
                    foreach (DbDataRecord request in reader)
                    {

                        res.Add( new TimeRange( (Int64)request["from"],
                                                          (Int64)request["to"] ) );
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Writes one REQUEST row per range inside the given transaction. Ranges are stored as
        /// given, without merging or checking for overlaps.
        /// </summary>
        private void AppendIntervals(int descriptionId, List<TimeRange> interval, SQLiteTransaction transaction)
        {
            for (int i = 0; i < interval.Count; i++)
            {
                SQLiteCommand command = new SQLiteCommand(@"INSERT INTO [REQUEST] ([from], [to], [description_id]) VALUES(?, ?, ?)", connection);
                command.Parameters.AddWithValue("from", interval[i].FromTicks);
                command.Parameters.AddWithValue("to", interval[i].ToTicks);
                command.Parameters.AddWithValue("description_id", descriptionId);
                command.Transaction = transaction;
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Deletes every REQUEST row of the id, so the caller's later AppendIntervals defines the
        /// whole coverage list.
        /// </summary>
        private void RemoveIntervals(int descriptionId, SQLiteTransaction transaction)
        {
            using (SQLiteCommand command = new SQLiteCommand(string.Format("DELETE FROM [REQUEST] WHERE [description_id] = {0}", descriptionId), connection) { Transaction = transaction })
            {
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Lists each distinct symbol in DESCRIPTION once, however many periods and types it has.
        /// </summary>
        public List<string> GetSymbolNames()
        {
            List<string> res = new List<string>();
            using (SQLiteCommand command = new SQLiteCommand(
                @"SELECT DISTINCT [symbol] FROM [DESCRIPTION]", connection))
            {
                using (SQLiteDataReader reader = command.ExecuteReader())
                {
                    foreach (DbDataRecord request in reader)
                    {
                        res.Add((string)request["symbol"]);
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Counts rows of the given table for a description id. A value of -1 for from or to means
        /// no bound on that side, and both bounds are inclusive. The table name comes from the
        /// enum's ToString, so enum member names must match the table names.
        /// </summary>
        public long CountRecords(int descriptionId, DbTables table, long from = -1, long to = -1)
        {
            string sql = String.Format("SELECT COUNT (*) FROM {0}  WHERE description_id = {1}",
                                    table.ToString(), descriptionId);
            if (from != -1)
            {
                sql += string.Format(" AND [time] >= {0}", from);
            }
            if (to != -1)
            {
                sql += string.Format(" AND [time] <= {0}", to);
            }
            using (SQLiteCommand command = new SQLiteCommand(sql, connection))
            {
                object res = command.ExecuteScalar();
                if (res is long) return (Int64)res;
                return 0;
            }
        }

        /// <summary>
        /// MIN over no rows yields NULL, which fails the long test, so an empty set returns
        /// DateTime.MaxValue.Ticks. GetMaxTimestamp returns MinValue ticks in that case, so for an
        /// empty set the minimum is greater than the maximum.
        /// </summary>
        public long GetMinTimestamp(int descriptionId, DbTables table)
        {
            string sql = String.Format("SELECT MIN ([time]) FROM [{0}] WHERE description_id = {1}",
                                     table.ToString(), descriptionId);
            using (SQLiteCommand command = new SQLiteCommand(sql, connection))
            {
                object res = command.ExecuteScalar();
                if (res is long) return (Int64)res;
                return DateTime.MaxValue.Ticks;
            }
        }

        /// <summary>
        /// Returns DateTime.MinValue.Ticks when no row matches.
        /// </summary>
        public long GetMaxTimestamp(int descriptionId, DbTables table)
        {
            string sql = String.Format("SELECT MAX ([time]) FROM [{0}] WHERE description_id = {1}",
                                    table.ToString(), descriptionId);
            using (SQLiteCommand command = new SQLiteCommand(sql, connection))
            {
                object res = command.ExecuteScalar();
                if (res is long) return (Int64)res;
                return DateTime.MinValue.Ticks;
            }
        }

        /// <summary>
        /// Deletes rows of the chosen table for a description id with time from `from` up to `to`
        /// minus one period's ticks, both inclusive; it writes nothing. If GetPeriodTicks gives
        /// 600, then from = 1000 and to = 5000 delete times 1000 through 4400, and a row at 4500
        /// stays. Any exception is swallowed without logging.
        /// </summary>
        public void StoreHistory(int descriptionId, long from, long to, HistoryDescription descriptionParams, DbTables table)
        {
            try
            {
                using (
                 SQLiteCommand command = new SQLiteCommand(string.Format(@"DELETE FROM [{0}] WHERE [description_id] = {1} AND [time] >= {2} AND [time] <= {3} ",
                     table.ToString(), descriptionId, from, to - BaseInterval.GetPeriodTicks(descriptionParams.Period)),
                     connection))
                {
                    command.ExecuteNonQuery();
                }
            }
            catch { }
        }

        /// <summary>
        /// Builds one HistoryDescription per DESCRIPTION row of the symbol, with its period, price
        /// type and id.
        /// </summary>
        public List<HistoryDescription> GetDescriptions(string symbol)
        {
            List<HistoryDescription> res = new List<HistoryDescription>();
            using (SQLiteCommand command = new SQLiteCommand(
                "SELECT [id],[period],[type] FROM [DESCRIPTION] WHERE [symbol] = @symbol ",
                connection))
            {
                command.Parameters.AddWithValue("@symbol", symbol);
                using (SQLiteDataReader reader = command.ExecuteReader())
                {
                    foreach (DbDataRecord descriptions in reader)
                    {
                        HistoryDescription request = new HistoryDescription();
                        request.Symbol = symbol;
                        request.Period = (int)(Int64)descriptions["period"];
                        request.PriceType = (int)(Int64)descriptions["type"];
                        request.DescriptionId = (int)(Int64)descriptions["id"];

                        res.Add(request);
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Removes a description: its REQUEST ranges, its DESCRIPTION row and its rows in the given
        /// table. The three deletes run without a transaction, so a failure partway keeps the
        /// earlier ones. Rows of this id in the other data tables are not touched.
        /// </summary>
        public void ClearHistory(int descriptionId, DbTables table)
        {
            using (SQLiteCommand command = new SQLiteCommand(
                string.Format("DELETE FROM [REQUEST] WHERE [description_id] = {0}", descriptionId),
                connection))
            {
                command.ExecuteNonQuery();
            }
            using (SQLiteCommand command = new SQLiteCommand(
                string.Format("DELETE FROM [DESCRIPTION] WHERE [id] = {0}", descriptionId),
                connection))
            {
                command.ExecuteNonQuery();
            }
            using (SQLiteCommand command = new SQLiteCommand(
                string.Format(@"DELETE FROM [{0}] WHERE [description_id] = {1}", table.ToString(), descriptionId),
                connection))
            {
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Runs VACUUM, which rebuilds the database file and returns the space freed by deletes.
        /// SQLite refuses it while a transaction is open on the connection.
        /// </summary>
        public void Flush()
        {
            using (var command = connection.CreateCommand())
            {
                command.CommandText = "vacuum;";
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Reads rows of one table for a description id between from and to inclusive, sorted by
        /// time, and builds BaseIntervals with the given period. It sets fewer fields than the Load
        /// methods. A table value other than TICK, TRADE or BAR leaves the list empty.
        /// </summary>
        public List<BaseInterval> LoadPeriodBars(long from, long to, DbTables table, int descriptionId, int period)
        {
            var res = new List<BaseInterval>();
            switch (table)
            {
                case DbTables.TICK:
                    {
                        using (SQLiteCommand command = new SQLiteCommand(
                            string.Format("SELECT [time], [bid], [ask], [volume] FROM [TICK] WHERE [description_id] = {0} AND [time] >= {1} AND [time] <= {2} ORDER BY [time]",
                            descriptionId, from, to),
                            connection))
                        {
                            using (SQLiteDataReader reader = command.ExecuteReader())
                            {
                                foreach (DbDataRecord tick in reader)
                                {
                                    // A fresh six-slot array per tick: time, bid, ask, two unused
                                    // zeros and volume.
                                    var prms = new double[6];
                                    prms[0] = (Int64)tick["time"];
                                    prms[1] = (double)tick["bid"];
                                    prms[2] = (double)tick["ask"];
                                    prms[5] = (double)tick["volume"];
                                    res.Add(new BaseInterval(prms, period, 0));
                                }
                            }
                        }
                    }
                    break;
                case DbTables.TRADE:
                    {
                        using (SQLiteCommand command = new SQLiteCommand(
                            string.Format("SELECT [time],[last], [volume], [open_interest],[aggressor_flag],[buyer_seller] FROM [TRADE] WHERE [description_id] = {0} AND [time] >= {1} AND [time] <= {2} ORDER BY [time]",
                            descriptionId, from, to),
                            connection))
                        {
                            using (SQLiteDataReader reader = command.ExecuteReader())
                            {
                                foreach (DbDataRecord trade in reader)
                                {
                                    var hm = new BaseInterval(new double[] {
                                        (Int64)trade["time"],
                                        (double)trade["last"],
                                        (double)trade["last"],
                                        0, 0,
                                        (double)trade["volume"] },
                                        period, 0);
                                    // The TRADE branch reads open_interest, aggressor_flag and
                                    // buyer_seller by position, following the SELECT order from
                                    // index 3 to 5.
                                    hm.SequenceNumber = reader.IsDBNull(3) ? 0 : (int)(Int64)trade["open_interest"];
                                    // A NULL aggressor_flag becomes NotSet and a NULL
                                    // open_interest becomes 0, as in LoadBars.
                                    hm.AgressorFlag = reader.IsDBNull(4) ? Quote3Message.AgressorFlagType.NotSet : (Quote3Message.AgressorFlagType)(int)(Int64)trade["aggressor_flag"];

                                    if (!reader.IsDBNull(5))
                                    {
                                        hm.Brokers = new PackedFieldId((int)(Int64)trade["buyer_seller"]);
                                    }
                                    res.Add(hm);
                                }
                            }
                        }
                    }
                    break;
                case DbTables.BAR:
                    {
                        using (SQLiteCommand command = new SQLiteCommand(
                            string.Format("SELECT [time], [open],[close],[high],[low],[volume],[ticks] FROM [BAR] WHERE [description_id] = {0} AND [time] >= {1} AND [time] <= {2} ORDER BY [time]",
                            descriptionId, from, to),
                            connection))
                        {
                            using (SQLiteDataReader reader = command.ExecuteReader())
                            {
                                foreach (DbDataRecord bar in reader)
                                {
                                    var prms = new double[7];
                                    prms[0] = (Int64)bar["time"];
                                    // GetDouble reads by column position, which follows the SELECT
                                    // order: 1 open, 2 close, 3 high, 4 low, 5 volume.
                                    prms[1] = bar.GetDouble(1);
                                    prms[2] = bar.GetDouble(2);
                                    prms[3] = bar.GetDouble(3);
                                    prms[4] = bar.GetDouble(4);
                                    prms[5] = bar.GetDouble(5);
                                    if (!reader.IsDBNull(6))
                                    {
                                        prms[6] = (Int64)bar["ticks"];
                                    }
                                    res.Add(new BaseInterval(prms, period, 0));
                                }
                            }
                        }
                    }
                    break;
            }
            return res;
        }

        /// <summary>
        /// Returns the time of every matching row as consecutive 8-byte Int64 values written with
        /// ByteCodec.WriteInt64, sorted by time. The array is sized from CountRecords first, so 3
        /// rows give a 24-byte array. A bound of -1 goes to CountRecords as it is, which skips that
        /// bound, and then becomes MinValue or MaxValue ticks for the select, which covers the same
        /// rows.
        /// </summary>
        public byte[] GetVolumeTicks(DbTables tableName, int descriptionId, long from, long to)
        {
            long count = CountRecords(descriptionId, tableName, from, to);
            if (from == -1)
            {
                from = DateTime.MinValue.Ticks;
            }
            if (to == -1)
            {
                to = DateTime.MaxValue.Ticks;
            }
            byte[] ticks = new byte[count * 8];
            using (SQLiteCommand command = new SQLiteCommand(
                    string.Format("SELECT [time] FROM [{0}] WHERE [description_id] = {1}  AND [time] >= {2} AND [time] <= {3} ORDER BY [time]",
                    tableName, descriptionId, from, to),
                    connection))
            {
                using (SQLiteDataReader reader = command.ExecuteReader())
                {
                    // curByte is passed by ref, so the write position carries from one row to the
                    // next.
                    int curByte = 0;
                    foreach (DbDataRecord ndxs in reader)
                    {
                        ByteCodec.WriteInt64(ticks, ref curByte, (Int64)ndxs["time"]);
                    }
                }
            }
            return ticks;
        }

        /// <summary>
        /// True when the interval's LeftTicks lies in any range, both ends inclusive. For ranges
        /// [100, 200] and [300, 400], the values 200 and 300 match and 250 does not.
        /// </summary>
        private bool Isaved(BaseInterval bi, List<TimeRange> intervalsToSave)
        {
            for (int i = 0; i < intervalsToSave.Count; i++)
            {
                if (bi.LeftTicks >= intervalsToSave[i].FromTicks && bi.LeftTicks <= intervalsToSave[i].ToTicks)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Condition that ClearAll polls before it closes the connection.
        /// </summary>
        private bool IsNotLoading()
        {
            return !loading;
        }
    }
}
