/*
 * Stores and loads market history as files in a folder tree keyed by address, instrument, route,
 * period and quote or trade data, each file holding a 23-byte header followed by fixed-size
 * records. Reading goes through ReadFileInfo, which parses the header into a HistoryCatalog and
 * caches the bytes per path, and through ParseHistoryFile or ReadBarsFromFile, which hand the
 * whole file to a parser or codec chosen by HistoryFormatFactory. SaveHistoryFiles merges new bars
 * into the files whose time spans overlap a request, splits the rest into new chunk series with
 * SplitIntoChunks, and rewrites only files whose serialized bytes hash differently from what was
 * read. Access to a path is coordinated through LockFile and UnlockFile, used in pairs, and the
 * write step of SaveHistoryFiles also runs under one shared lock. ConvertBars and TrimBars turn
 * decoded records into chart bars and cut them to a count or time range.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Bytecode;
using Charting;
using Charting3;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using Connections;
using HistoryRequests;
using OrderTypes;
using TradeHistory;

namespace App.MarketHistory
{
// The history kinds of a file (chart's ChartElements namespace would hide them otherwise).
using ChartElements = Charting3.ChartElements;

public static class HistoryFiles
{
    /// <summary>
    /// Bars per new chunk series for bar periods; SplitIntoChunks multiplies it by 10 for tick data
    /// (period 0), so 4000 becomes 40000, and treats a twentieth of the chunk size as the smallest
    /// remainder that gets its own series.
    /// </summary>
    public static int ChunkSize = 4000;

    public static readonly string CustomFolderName = "CUSTOM";

    /// <summary>
    /// File bytes and data length per full path, reused by ReadFileInfo while the file's last write
    /// time equals the stored Time; entries are never removed in this class.
    /// </summary>
    private static Dictionary<string, CachedChunk> ChunkCache = new Dictionary<string, CachedChunk>();

    /// <summary>
    /// Maps a file path to the thread that holds it; LockFile adds or takes over entries and
    /// UnlockFile removes them, making changes while holding the monitor on the dictionary itself.
    /// </summary>
    public static Dictionary<string, Thread> FileLocks = new Dictionary<string, Thread>();

    /// <summary>
    /// Serializes the delete, serialize and write step of SaveHistoryFiles across threads,
    /// separately from the per-path FileLocks.
    /// </summary>
    private static object WriteLock = new object();

    /// <summary>
    /// Builds root\address\instrument\route\period\TRADES-or-QUOTES\filename. The root is DataPath
    /// with trailing backslashes trimmed, or C: when no TradeApplication exists; a
    /// customHistoryFolder replaces both root and address. A null route yields an empty segment, so
    /// the path holds two backslashes in a row there. Service 4 selects TRADES and any other value
    /// QUOTES.
    /// </summary>
    public static string BuildFilePath(string address, int period, string instrument, string route, int service, string filename, string customHistoryFolder = null)
    {
        string text = "";
        // Period is in minutes: 0 gives tic, 5 gives 5min, 240 gives 4hour, 10080 gives 7day, and
        // 525960 or more keeps the raw number. Hours and days use integer division, so 90 gives
        // 1hour just as 60 does.
        if (period == 0)
        {
            text = "tic";
        }
        else if (period > 0 && period < 60)
        {
            text = $"{period}min";
        }
        else if (period < 1440)
        {
            text = $"{period / 60}hour";
        }
        else if (period < 525960)
        {
            text = $"{period / 1440}day";
        }
        else
        {
            text = $"{period}";
        }
        // The address is normalized by WebSocketUrl.FormatAddress and SanitizeName only under the
        // default data root; empty and CUSTOM addresses are kept as they are, and with a custom
        // folder the address is not used at all.
        if (!string.IsNullOrEmpty(address) && address != CustomFolderName && string.IsNullOrEmpty(customHistoryFolder))
        {
            address = SanitizeName(WebSocketUrl.FormatAddress(address, null));
        }

        string text2;
        if (string.IsNullOrEmpty(customHistoryFolder))
        {
            if (TradeApplication.Instance == null)
            {
                text2 = $@"C:\{address}\{SanitizeName(instrument)}\{((route != null) ? SanitizeName(route) : "")}\{text}\{((service == 4) ? "TRADES" : "QUOTES")}\{filename}";
            }
            else
            {
                text2 = $@"{TradeApplication.Instance.DataPath.TrimEnd('\\')}\{address}\{SanitizeName(instrument)}\{((route != null) ? SanitizeName(route) : "")}\{text}\{((service == 4) ? "TRADES" : "QUOTES")}\{filename}";
            }
        }
        else
        {
            text2 = $@"{customHistoryFolder}\{SanitizeName(instrument)}\{((route != null) ? SanitizeName(route) : "")}\{text}\{((service == 4) ? "TRADES" : "QUOTES")}\{filename}";
        }
        return text2;
    }

    /// <summary>
    /// Turns a name into one path segment: slashes become commas, a trailing dot becomes an
    /// underscore, and every character listed by Path.GetInvalidPathChars or
    /// Path.GetInvalidFileNameChars becomes an underscore, so EUR/USD. becomes EUR,USD_. A null
    /// name throws NullReferenceException.
    /// </summary>
    private static string SanitizeName(string name)
    {
        name = name.Replace('/', ',');
        // Windows drops trailing dots from folder names, so replacing the dot keeps the segment as
        // written.
        if (name.EndsWith("."))
        {
            name = name.Remove(name.Length - 1) + "_";
        }

        List<char> list = new List<char>(Path.GetInvalidPathChars());
        list.AddRange(Path.GetInvalidFileNameChars());
        foreach (char oldChar in list)
        {
            name = name.Replace(oldChar, '_');
        }

        return name;
    }

    /// <summary>
    /// Returns the files that overlap the range, in sorted order, followed by the files rejected
    /// for overlapping a neighbour; callers that must tell them apart use the overload with the out
    /// parameter.
    /// </summary>
    public static List<string> GetFilesInRange(string dir, DateTime from, DateTime to)
    {
        List<string> brokenFiles;
        List<string> list = GetFilesInRange(dir, from, to, out brokenFiles);
        list.AddRange(brokenFiles);
        return list;
    }

    /// <summary>
    /// Reads the header of each file in dir into its own HistoryCatalog and keeps files whose span,
    /// from the start time in LastWrite to the end time in FirstTime, touches [from, to]
    /// inclusively. A file covering 10:00 to 11:00 is kept for 10:30 to 12:00 and dropped for 11:01
    /// to 12:00. Any exception is swallowed and the list built so far is returned, which is empty
    /// if it happens before the final loop.
    /// </summary>
    public static List<string> GetFilesInRange(string dir, DateTime from, DateTime to, out List<string> brokenFiles)
    {
        List<string> list = new List<string>();
        List<string> list2 = new List<string>();
        brokenFiles = new List<string>();

        // Holds every readable file, in range or not, so overlap between neighbours is judged
        // across the whole folder.
        List<HistoryCatalog> list3 = new List<HistoryCatalog>();
        try
        {
            if (!Directory.Exists(dir))
            {
                // A missing folder yields an empty list, and brokenFiles stays empty too.
                return list2;
            }

            Dictionary<HistoryCatalog, string> dictionary = new Dictionary<HistoryCatalog, string>();
            string[] files = Directory.GetFiles(dir);
            foreach (string text in files)
            {
                HistoryCatalog catalog = new HistoryCatalog(dir);
                // Sentinels so ReadFileInfo's min and max updates take the file's own times:
                // LastWrite keeps the earliest start and FirstTime the latest end.
                catalog.LastWrite = DateTime.MaxValue;
                catalog.FirstTime = DateTime.MinValue;
                catalog.Kind = ChartElements.Headers;
                catalog.Depth = HistoryFormatFactory.LatestVersion;
                if (ReadFileInfo(text, catalog))
                {
                    list3.Add(catalog);
                    if (to >= catalog.LastWrite && from <= catalog.FirstTime)
                    {
                        dictionary[catalog] = text;
                        list2.Add(text);
                    }
                }
            }

            // The order comes from HistoryCatalog's own comparison and also fixes the order of the
            // returned paths.
            list3.Sort();
            for (int j = 1; j < list3.Count; j++)
            {
                HistoryCatalog previous = list3[j - 1];
                HistoryCatalog current = list3[j];
                // A catalog starting before the previous catalog ends is treated as broken: it
                // leaves the list, its path (stored in Symbol by ReadFileInfo) moves to
                // brokenFiles, and j steps back so the next catalog is compared with the same kept
                // predecessor. Spans that only touch are allowed.
                if (!(previous.FirstTime <= current.LastWrite))
                {
                    list3.Remove(current);
                    string text2 = current.Symbol;
                    list2.Remove(text2);
                    brokenFiles.Add(text2);
                    j--;
                }
            }

            // Emits kept catalogs in sorted order and only those that matched the range, so broken
            // files never appear here.
            for (int k = 0; k < list3.Count; k++)
            {
                if (dictionary.ContainsKey(list3[k]))
                {
                    list.Add(dictionary[list3[k]]);
                }
            }
        }
        catch (Exception)
        {
        }

        return list;
    }

    /// <summary>
    /// Parses one file's header into info and adds the file to it, so calls for several files
    /// accumulate totals in one catalog. The layout is a 4-byte Depth, two 8-byte times (start,
    /// end), a Width byte, a Version byte and an Offset byte, 23 bytes in all, followed by records
    /// of HistoryRecord.GetRecordSize bytes. Returns false for a missing, empty, unreadable or
    /// out-of-range file, and info may already have been changed when that happens.
    /// </summary>
    public static bool ReadFileInfo(string fullName, HistoryCatalog info, bool readFullcontent, out byte[] bytes)
    {
        bytes = new byte[0];
        try
        {
            info.Symbol = fullName;
            long dataLength = 0L;
            if (!File.Exists(fullName))
            {
                return false;
            }

            DateTime? value;
            // When the write time can't be read the value stays null, so this call neither uses
            // nor fills the cache.
            value = null;
            try
            {
                value = File.GetLastWriteTime(fullName);
            }
            catch
            {
            }

            // A cache hit needs the same path and an unchanged last write time; the bytes and
            // length of the earlier read are then reused without opening the file.
            if (ChunkCache.TryGetValue(fullName, out CachedChunk value2) && value.HasValue && value2.Time == value.GetValueOrDefault())
            {
                bytes = value2.Content;
                dataLength = value2.Length;
            }
            else if (!ReadFileContent(fullName, readFullcontent, info.Kind, ref bytes, ref dataLength))
            {
                return false;
            }
            else if (value.HasValue)
            {
                // A fresh read is cached only when its write time is known.
                ChunkCache[fullName] = value2 = new CachedChunk();
                value2.Store(bytes, value.Value, dataLength);
            }

            FileInfo fileInfo = new FileInfo(fullName);
            // TotalBytes counts the size before the empty check, so an empty file adds 0 and is
            // then rejected.
            info.TotalBytes += fileInfo.Length;
            if (fileInfo.Length == 0L)
            {
                return false;
            }

            // -1 is the marker ReadFileContent sets for .pfq files, whose data length is then the
            // size on disk; .zip files report the length given by ScriptUtilities.
            if (dataLength == -1L)
            {
                dataLength = fileInfo.Length;
            }

            int num = 0;
            info.Depth = BitConverter.ToInt32(bytes, num);
            num += 4;
            // The stored longs pass through Utils.tomilliseconds and the result is used as
            // DateTime ticks; the first is the file's start and the second its end.
            DateTime dateTime = new DateTime(Utils.tomilliseconds(BitConverter.ToInt64(bytes, num)));
            num += 8;
            DateTime dateTime2 = new DateTime(Utils.tomilliseconds(BitConverter.ToInt64(bytes, num)));
            num += 8;
            // A start before 1970 or an end after 2500 marks the header as invalid.
            if (dateTime.Year < 1970 || dateTime2.Year > 2500)
            {
                return false;
            }

            if (dateTime < info.LastWrite)
            {
                info.LastWrite = dateTime;
            }

            if (dateTime2 > info.FirstTime)
            {
                info.FirstTime = dateTime2;
            }

            info.Width = PeriodHelper.NormalizePeriod(bytes[num++]);
            info.Version = bytes[num++];
            int num2 = HistoryRecord.GetRecordSize(info.Depth, info.Width, info.Version);
            // The record count is (dataLength - 23) / recordSize, since num is 22 here and the
            // Offset byte still follows. For example 423 bytes with 40-byte records give (423 -
            // 23) / 40 = 10; a partial trailing record is dropped by integer division.
            int num3 = (int)((dataLength - (num + 1)) / num2);
            info.FileCount += num3;
            info.Offset = bytes[num++];
            info.Files.Add(new HistoryFile(fullName, dateTime, dateTime2, num3));
        }

        catch (Exception ex)
        {
            // A buffer shorter than the header makes BitConverter or the byte index throw; that
            // and any I/O error are logged and reported as false.
            Utils.LogException(ex);
            return false;
        }

        return true;
    }

    /// <summary>
    /// Header-only read; the bytes are discarded.
    /// </summary>
    public static bool ReadFileInfo(string fullName, HistoryCatalog info)
    {
        return ReadFileInfo(fullName, info, false, out var _);
    }

    /// <summary>
    /// Loads the bytes ReadFileInfo parses, under the per-path lock. For .pfq it reads the whole
    /// file or HistorySeries.HeaderSize() bytes and sets dataLength to -1 so the caller uses the
    /// file size. For .zip it reads the whole content or only the first block through
    /// ScriptUtilities, and falls back to the whole content when the block read gives no length and
    /// flag includes FullContent. Other extensions, empty content or an exception return false, and
    /// the finally block unlocks on every path, early returns included.
    /// </summary>
    private static bool ReadFileContent(string fullName, bool readFullcontent, ChartElements flag, ref byte[] bytes, ref long dataLength)
    {
        string text = Path.GetExtension(fullName).Replace(".", "");
        try
        {
            LockFile(fullName);
            // The extension comparison is case-sensitive, so PFQ or ZIP files are rejected.
            if (text == "pfq")
            {
                if (readFullcontent)
                {
                    bytes = File.ReadAllBytes(fullName);
                }
                else
                {
                    bytes = new byte[HistorySeries.HeaderSize()];
                    FileStream fileStream = File.OpenRead(fullName);
                    fileStream.Read(bytes, 0, bytes.Length);
                    fileStream.Close();
                }
                dataLength = -1L;
            }
            else
            {
                if (!(text == "zip"))
                {
                    return false;
                }

                if (readFullcontent)
                {
                    bytes = ScriptUtilities.ReadFileBytes(fullName);
                    dataLength = bytes.Length;
                    if (dataLength == 0L)
                    {
                        return false;
                    }
                }
                else
                {
                    bytes = ScriptUtilities.ReadFileBlocks(fullName, 1, out dataLength);
                    if (bytes.Length == 0)
                    {
                        return false;
                    }
                    if (dataLength <= 0L && (flag & ChartElements.FullContent) == ChartElements.FullContent)
                    {
                        bytes = ScriptUtilities.ReadFileBytes(fullName);
                        dataLength = bytes.Length;
                    }
                }
            }
            return true;
        }

        catch (Exception ex)
        {
            Utils.LogException(ex);
            return false;
        }

        finally
        {
            UnlockFile(fullName);
        }
    }

    /// <summary>
    /// Claims a path for the current thread. A thread that already owns the path returns at once;
    /// claims are not counted, so the first UnlockFile for the path clears it however many times
    /// the owner called LockFile. Another thread's claim is waited out by polling every 50 ms for
    /// up to 5000 ms, about 100 polls, after which the entry is set to the current thread whether
    /// or not it was released.
    /// </summary>
    public static void LockFile(string filename)
    {
        // Monitor.Enter is used instead of lock so the monitor can be released on either branch
        // before waiting or returning.
        Monitor.Enter(FileLocks);
        if (FileLocks.TryGetValue(filename, out var value))
        {
            Monitor.Exit(FileLocks);
            if (value == Thread.CurrentThread)
            {
                return;
            }

            int num = 5000;
            int num2 = 0;
            while (FileLocks.ContainsKey(filename) && num2 < num)
            {
                Thread.Sleep(50);
                num2 += 50;
            }

            lock (FileLocks)
            {
                FileLocks[filename] = Thread.CurrentThread;
            }
        }
        else
        {
            FileLocks.Add(filename, Thread.CurrentThread);
            Monitor.Exit(FileLocks);
        }
    }

    /// <summary>
    /// Removes the entry whatever thread owns it; removing a path that is not held does nothing.
    /// </summary>
    public static void UnlockFile(string filename)
    {
        lock (FileLocks)
        {
            FileLocks.Remove(filename);
        }
    }

    /// <summary>
    /// Reads the whole file and gives it to the BarParser that HistoryFormatFactory picks from the
    /// file bytes and the requested ChartDataType; the parser receives list, both periods and the
    /// from and to bounds through HistoryRequestParams. Types other than pfq and zip, or bytes with
    /// no parser, leave list untouched. Any exception is logged as a FormatException naming the
    /// file.
    /// </summary>
    internal static void ParseHistoryFile(string fullName, string type, int basePeriod, int originalPeriod, long from, long to, List<BaseInterval> list, HistoryRequest historyParams)
    {
        try
        {
            int liveQuotesRequestCode = 0;
            LockFile(fullName);
            if (type == "pfq")
            {
                byte[] array = File.ReadAllBytes(fullName);
                BarParser parser = HistoryFormatFactory.GetChartSeries(array, historyParams.Options.ChartDataType);
                if (parser != null)
                {
                    parser.Search(new HistoryRequestParams(array, basePeriod, originalPeriod, liveQuotesRequestCode, from, to, list, historyParams));
                }
            }
            else if (type == "zip")
            {
                var array2 = ScriptUtilities.ReadFileBytes(fullName);
                BarParser parser2 = HistoryFormatFactory.GetChartSeries(array2, historyParams.Options.ChartDataType);
                if (parser2 != null)
                {
                    parser2.Search(new HistoryRequestParams(array2, basePeriod, originalPeriod, liveQuotesRequestCode, from, to, list, historyParams));
                }
            }
        }
        catch (Exception)
        {
            // The logged path is shortened to ..\ plus the part after DataPath; if that fails, for
            // instance with no TradeApplication, the full path is logged.
            string text = fullName;
            try
            {
                text = "..\\" + fullName.Substring(TradeApplication.Instance.DataPath.Length);
            }

            catch
            {
            }
            Utils.LogException(new FormatException("History WrongFormatException occured in \"" + text + "\""));
        }
        finally
        {
            UnlockFile(fullName);
        }
    }

    /// <summary>
    /// Merges data into the history files under dir that overlap the request: loads each
    /// overlapping file with its bytes, hands it the bars of data inside its span, turns bars
    /// outside every file into new chunk series, adds empty series for broken files, then writes
    /// each series whose bytes changed, deletes files left with no records and skips the rest. Bars
    /// are removed from data as they are assigned. Returns false only when an overlapping file is
    /// 2,000,000,000 bytes or more, before anything is written.
    /// </summary>
    internal static bool SaveHistoryFiles(string dir, List<BaseInterval> data, HistoryRequest historyParams, DeletedRange rangeToDelete)
    {
        int adjustingPeriod = historyParams.Options.Period;
        int historyType = historyParams.Options.HistoryType;
        List<string> brokenFiles;
        List<string> list = GetFilesInRange(dir, new DateTime(historyParams.StartTicks), new DateTime(historyParams.EndTicks), out brokenFiles);
        List<HistorySeries> list2 = new List<HistorySeries>();
        foreach (string item in list)
        {
            // Failures reading the size are ignored and the file is loaded anyway.
            try
            {
                FileInfo fileInfo = new FileInfo(item);
                if (fileInfo.Length >= 2000000000)
                {
                    return false;
                }
            }
            catch
            {
            }

            HistoryCatalog catalog = new HistoryCatalog(dir);
            catalog.Depth = HistoryFormatFactory.LatestVersion;
            catalog.LastWrite = DateTime.MaxValue;
            catalog.FirstTime = DateTime.MinValue;
            // The whole file is loaded so its bytes can be hashed later and compared with the
            // rewritten output.
            ReadFileInfo(item, catalog, readFullcontent: true, out var bytes);
            HistorySeries series = new HistorySeries(historyType, adjustingPeriod);
            series.Header = catalog;
            series.Label = item;
            series.Payload = bytes;
            series.DeletedRange = rangeToDelete;
            list2.Add(series);
        }

        // Sorting by start lets each file take its bars in time order.
        list2.Sort(HistorySeries.CompareByStart);
        // The loop walks a copy because SplitIntoChunks adds series to list2 inside it;
        // enumerating list2 itself would throw InvalidOperationException.
        HistorySeries[] array = new HistorySeries[list2.Count];
        list2.CopyTo(array);
        HistorySeries[] array2 = array;
        foreach (HistorySeries existing in array2)
        {
            if (data.Count == 0)
            {
                break;
            }

            HistoryCatalog header = existing.Header;
            // Positions in data for the file's start (LastWrite) and end (FirstTime) come from
            // ChartHost.IndexOf; -1 falls back to the first bar for the start and the last bar for
            // the end.
            int num = ChartHost.IndexOf(data, header.LastWrite.Ticks, 0, data.Count - 1, false);
            if (num == -1)
            {
                num = 0;
            }

            int num2 = ChartHost.IndexOf(data, header.FirstTime.Ticks, 0, data.Count - 1, false);
            if (num2 == -1)
            {
                num2 = data.Count - 1;
            }

            for (int j = num; j <= num2; j++)
            {
                BaseInterval item2 = data[j];
                existing.Bars.Add(item2);
            }

            // Bars handed to the file leave data, so later files and the chunk step see only
            // unassigned bars.
            data.RemoveRange(num, num2 - num + 1);
            // When bars remain before this file's span (num above 0) they become chunk series now,
            // from index 0 up to num, or to the end of data when fewer bars remain.
            if (num <= 0)
            {
                continue;
            }

            if (num < data.Count)
            {
                SplitIntoChunks(data, list2, 0, num, historyType, adjustingPeriod);
            }
            else
            {
                SplitIntoChunks(data, list2, 0, data.Count - 1, historyType, adjustingPeriod);
            }
        }

        // Bars no existing file claimed become new chunk series.
        if (data.Count > 0)
        {
            SplitIntoChunks(data, list2, 0, data.Count - 1, historyType, adjustingPeriod);
        }

        // Broken files not already loaded get an empty series with a placeholder header, so the
        // write loop reloads their records and handles them like any other existing file.
        for (int k = 0; k < brokenFiles.Count; k++)
        {
            string text = brokenFiles[k];
            bool flag = false;
            for (int l = 0; l < list2.Count; l++)
            {
                if (list2[l].Label == text)
                {
                    flag = true;
                    break;
                }
            }

            if (!flag)
            {
                HistorySeries missing = new HistorySeries(historyType, adjustingPeriod);
                missing.Label = text;
                missing.Header = new HistoryCatalog("");
                missing.Header.Depth = HistoryFormatFactory.LatestVersion;
                list2.Add(missing);
            }
        }

        for (int m = 0; m < list2.Count; m++)
        {
            HistorySeries current = list2[m];
            // A null header marks a series with no file yet, since loaded and broken series had
            // Header set above. It gets a new header, a file name from its start and an empty
            // Comment, which never equals a 32-character digest, so it is written whenever it has
            // records.
            if (current.Header == null)
            {
                HistoryCatalog newHeader = current.CreateHeader(dir);
                newHeader.Depth = HistoryFormatFactory.LatestVersion;
                newHeader.Offset = 0;
                // Offset is the largest decimal count among the first value of the first 20 bars,
                // raised to the instrument's precision when that is higher; bars at 1.2345 and
                // 1.23456 with precision 5 give 5.
                for (int n = 0; n < Math.Min(current.Bars.Count, 20); n++)
                {
                    int num3 = InstrumentSettings.CountDecimals(current.Bars[n].Values[0]);
                    if (num3 > newHeader.Offset)
                    {
                        newHeader.Offset = num3;
                    }
                }
                IInstrument instrument = historyParams.Instrument;
                if (instrument != null)
                {
                    int precision = instrument.getPrecision();
                    if (precision > newHeader.Offset)
                    {
                        newHeader.Offset = precision;
                    }
                }

                current.Header = newHeader;
                // The file name is the start time passed through Utils.toTicks with a .pfq
                // extension, inside dir.
                current.Label = Path.Combine(dir, Utils.toTicks(current.Header.LastWrite.Ticks) + ".pfq");
                current.Comment = "";
            }
            else
            {
                string extension = Path.GetExtension(current.Label);
                string extension2 = extension.Replace(".", "");
                // Existing files get their current records decoded from disk and a digest of the
                // bytes read earlier, used below to skip writes that would not change the file.
                current.Records = ReadBarsFromFile(current.Label, extension2, adjustingPeriod);
                current.Comment = ComputeHash3(current.Payload);
            }

            string directoryName = Path.GetDirectoryName(current.Label);
            if (!Directory.Exists(directoryName))
            {
                Directory.CreateDirectory(directoryName);
            }

            current.Normalize();
            lock (WriteLock)
            {
                // A series with no records after Normalize has its file deleted; delete errors are
                // ignored.
                if (current.Records.Count == 0)
                {
                    try
                    {
                        if (File.Exists(current.Label))
                        {
                            File.Delete(current.Label);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
                else
                {
                    byte[] array3 = current.Serialize();
                    // Identical bytes mean the file would not change, so nothing is written.
                    if (current.Comment == ComputeHash3(array3))
                    {
                        continue;
                    }
                    string text2 = current.Label;
                    LockFile(text2);
                    // A .zip series is written as a .pfq file beside the zip under the same name,
                    // while the lock is held on the zip path.
                    if (Path.GetExtension(text2) == ".zip")
                    {
                        ScriptUtilities.WriteFileBytes(Path.ChangeExtension(text2, ".pfq"), array3);
                    }
                    else
                    {
                        // HistoryReader's readers for the path are closed around the overwrite and
                        // reopened afterwards.
                        HistoryReader.CloseReadersFor(text2);
                        File.WriteAllBytes(text2, array3);
                        HistoryReader.OpenReadersFor(text2);
                    }

                    UnlockFile(text2);
                }
            }
            current.Dispose();
        }
        list2.Clear();
        return true;
    }

    /// <summary>
    /// Decodes every record of a .pfq or .zip file with the IBarCodec that HistoryFormatFactory
    /// picks from the file bytes. Returns an empty list for other types, unknown formats or any
    /// exception, which is logged as a FormatException with the path shortened as in
    /// ParseHistoryFile.
    /// </summary>
    public static List<HistoryRecord> ReadBarsFromFile(string fullName, string type, int basePeriod)
    {
        List<HistoryRecord> result = new List<HistoryRecord>();
        try
        {
            int liveQuotesRequestCode = 0;
            LockFile(fullName);
            if (type == "pfq")
            {
                byte[] array = File.ReadAllBytes(fullName);
                IBarCodec codec = HistoryFormatFactory.GetFormat(array);
                if (codec != null)
                {
                    result = codec.Decode(array, basePeriod, liveQuotesRequestCode);
                }
            }
            else if (type == "zip")
            {
                byte[] array2 = ScriptUtilities.ReadFileBytes(fullName);
                IBarCodec codec2 = HistoryFormatFactory.GetFormat(array2);
                if (codec2 != null)
                {
                    result = codec2.Decode(array2, basePeriod, liveQuotesRequestCode);
                }
            }
        }
        catch (Exception)
        {
            string text = fullName;
            try
            {
                text = "..\\" + fullName.Substring(TradeApplication.Instance.DataPath.Length);
            }
            catch
            {
            }
            Utils.LogException(new FormatException("History WrongFormatException occured in \"" + text + "\""));
        }
        finally
        {
            UnlockFile(fullName);
        }
        return result;
    }

    /// <summary>
    /// Moves bars of data from startIndex to endIndex inclusive into new series appended to items,
    /// chunkSize bars at a time. A remainder spanning fewer than chunkSize / 20 index steps (200
    /// for bars, 2000 for ticks) joins the last series in items instead, unless items is empty. end
    /// and endIndex are counted from index 0 of data, as every caller here passes startIndex 0.
    /// Exceptions are logged and the bars not yet moved stay in data.
    /// </summary>
    public static void SplitIntoChunks(List<BaseInterval> data, List<HistorySeries> items, int startIndex, int endIndex, int historyType, int period)
    {
        try
        {
            int chunkSize = period == 0 ? ChunkSize * 10 : ChunkSize;
            while (endIndex - startIndex >= 0)
            {
                // For 10000 bars (endIndex 9999) and chunkSize 4000: 4000 bars, endIndex 5999;
                // 4000 bars, endIndex 1999; 2000 bars, endIndex -1 and the loop ends. For 4100
                // bars the first series takes 4000 and the 100 left (endIndex 99, below 200) join
                // it.
                if (endIndex - startIndex >= chunkSize / 20 || items.Count == 0)
                {
                    HistorySeries series = new HistorySeries(historyType, period);
                    int end = Math.Min(endIndex + 1, chunkSize);
                    for (int i = startIndex; i < end; i++)
                    {
                        if (data.Count > i)
                        {
                            series.Bars.Add(data[i]);
                        }
                    }
                    items.Add(series);
                    data.RemoveRange(startIndex, end - startIndex);
                    endIndex -= end;
                }
                else
                {
                    HistorySeries last = items[items.Count - 1];
                    for (int i = startIndex; i <= endIndex; i++)
                    {
                        if (data.Count > i)
                        {
                            last.Bars.Add(data[i]);
                        }
                    }
                    data.RemoveRange(startIndex, endIndex - startIndex + 1);
                    return;
                }
            }
        }
        catch (Exception ex)
        {
            Utils.LogException(ex);
        }
    }

    /// <summary>
    /// Lowercase hex MD5 digest of 32 characters; returns an empty string when hashing throws, as
    /// for a null array.
    /// </summary>
    public static string ComputeHash3(byte[] input)
    {
        try
        {
            byte[] hash = MD5.Create().ComputeHash(input);
            StringBuilder builder = new StringBuilder();
            for (int i = 0; i < hash.Length; i++)
            {
                builder.Append(hash[i].ToString("x2"));
            }
            return builder.ToString();
        }
        catch (Exception)
        {
            return "";
        }
    }

    /// <summary>
    /// Digest of a file's bytes read under the per-path lock; an empty string when the file is
    /// missing or can't be read.
    /// </summary>
    public static string ComputeHash2(string fileName)
    {
        if (!File.Exists(fileName))
        {
            return "";
        }

        byte[] content = null;
        try
        {
            LockFile(fileName);
            content = File.ReadAllBytes(fileName);
        }
        catch (Exception)
        {
            return "";
        }
        finally
        {
            UnlockFile(fileName);
        }
        return ComputeHash3(content);
    }

    /// <summary>
    /// Rebuilds folder statistics in info from the .zip and .pfq files in FolderPath, matching
    /// extensions case-sensitively. With Kind CountOnly only Level is set to the file count.
    /// Otherwise each file's header is added through ReadFileInfo, so FileCount becomes the sum of
    /// record counts, TotalBytes the sum of sizes, LastWrite the earliest start and FirstTime the
    /// latest end, and Level counts every file found, including any that failed to parse.
    /// </summary>
    public static void RefreshFolderInfo(HistoryCatalog info)
    {
        info.FileCount = 0;
        info.TotalBytes = 0L;
        info.LastWrite = DateTime.MaxValue;
        info.FirstTime = DateTime.MinValue;
        string folder = info.FolderPath;
        // A missing folder leaves the reset values in place and Level unchanged.
        if (!Directory.Exists(folder))
        {
            return;
        }

        try
        {
            string[] files = Directory.GetFiles(folder)
                .Where(filename => Path.GetExtension(filename) == ".zip" || Path.GetExtension(filename) == ".pfq")
                .ToArray();
            if (info.Kind == ChartElements.CountOnly)
            {
                info.Level = files.Length;
                return;
            }

            for (int i = 0; i < files.Length; i++)
            {
                ReadFileInfo(files[i], info);
            }
            info.Files.Sort(new HistoryFileComparer());
            info.Level = files.Length;
        }
        catch (Exception ex)
        {
            Utils.LogException(ex);
        }
    }

    /// <summary>
    /// The range trim scans inward from each end and stops at the first record inside the range, so
    /// out-of-range records in the middle are kept.
    /// </summary>
    public static void TrimBars(List<HistoryRecord> data, HistoryRequest historyParams)
    {
        // Keeps only the newest ChartHost.MaxBarsCount records, except for spread requests.
        if (data.Count > ChartHost.MaxBarsCount && !historyParams.IsSpread)
        {
            Utils.Log("MAX_BARS_TO_READ limit reached, removing extra bars");
            data.RemoveRange(0, data.Count - ChartHost.MaxBarsCount);
        }

        // With a range, leading records before StartTicks and trailing records after EndTicks are
        // removed; both bounds are inclusive.
        if (historyParams.HasRange)
        {
            DateTime from = new DateTime(historyParams.StartTicks);
            DateTime to = new DateTime(historyParams.EndTicks);
            int index = 0;
            while (index < data.Count && data[index].Time < from)
            {
                index++;
            }
            if (index > 0)
            {
                data.RemoveRange(0, index);
            }

            index = data.Count - 1;
            while (index >= 0 && data[index].Time > to)
            {
                index--;
            }
            if (index < data.Count - 1)
            {
                data.RemoveRange(index + 1, data.Count - index - 1);
            }
        }
        else if (data.Count > historyParams.Priority)
        {
            data.RemoveRange(0, data.Count - historyParams.Priority);
        }
    }

    /// <summary>
    /// Turns each HistoryRecord into a seven-value bar: time ticks in [0], prices and sizes chosen
    /// by period and service, and a count or volume in [6]. For bars, services 0 and 1 read bid
    /// rows and 1000 ask rows; for ticks, 1 and 1000 both give bid and ask. 4 reads trades, 1001
    /// averages bid and ask, and 1002 takes the wider of the two; an unlisted service leaves those
    /// slots at zero. Only bars passing IsValidBar are returned.
    /// </summary>
    public static List<BaseInterval> ConvertBars(List<HistoryRecord> list, int period, int service, bool onlyMainSession)
    {
        List<BaseInterval> result = new List<BaseInterval>();
        int index = 0;
        DateTime minTime = DateTime.MinValue;
        DateTime maxTime = DateTime.MaxValue;
        for (int i = 0; i < list.Count; i++)
        {
            HistoryRecord record = list[i];
            // The bounds are the DateTime extremes, so only records at exactly MinValue or
            // MaxValue are skipped.
            if (record.Time <= minTime || record.Time >= maxTime)
            {
                continue;
            }

            double[] values = new double[7];
            // Tick layout: [1] and [2] prices, [3] zero, [4] and [5] sizes, with negative quote
            // sizes clamped to zero, and [6] set to 1. For service 1001 a bid of 1.2000 and an ask
            // of 1.2002 give 1.2001 in both price slots.
            if (period == 0)
            {
                switch (service)
                {
                    case 1:
                    case 1000:
                        values[0] = record.Time.Ticks;
                        values[1] = record.BidTick.Price;
                        values[2] = record.AskTick.Price;
                        values[3] = 0d;
                        values[4] = record.AskTick.Size > 0d ? record.AskTick.Size : 0d;
                        values[5] = record.BidTick.Size > 0d ? record.BidTick.Size : 0d;
                        break;
                    case 4:
                        values[0] = record.Time.Ticks;
                        values[1] = record.TradeTick.Price;
                        values[2] = record.TradeTick.Price;
                        values[3] = 0d;
                        values[4] = 0d;
                        values[5] = record.TradeTick.Size;
                        break;
                    case 1001:
                    {
                        double midSize = record.AskTick.Size / 2d + record.BidTick.Size / 2d;
                        values[0] = record.Time.Ticks;
                        values[1] = values[2] = record.BidTick.Price / 2d + record.AskTick.Price / 2d;
                        values[3] = 0d;
                        values[4] = values[5] = midSize > 0d ? midSize : 0d;
                        break;
                    }
                    case 1002:
                        values[0] = record.Time.Ticks;
                        values[1] = values[2] = Math.Max(record.BidTick.Price, record.AskTick.Price);
                        values[3] = 0d;
                        values[4] = values[5] = record.BidTick.Size > 0d ? record.BidTick.Size : 0d;
                        break;
                }
                values[6] = 1d;
            }
            else if (period == 1 || (period == 1440 && onlyMainSession))
            {
                double volume = record.Ticks > 0L ? record.Ticks : 0L;
                switch (service)
                {
                    case 0:
                    case 1:
                        values[0] = record.Time.Ticks;
                        values[1] = record.BidRow.Open;
                        values[2] = record.BidRow.Close;
                        values[3] = record.BidRow.High;
                        values[4] = record.BidRow.Low;
                        values[5] = volume;
                        break;
                    case 1000:
                        values[0] = record.Time.Ticks;
                        values[1] = record.AskRow.Open;
                        values[2] = record.AskRow.Close;
                        values[3] = record.AskRow.High;
                        values[4] = record.AskRow.Low;
                        values[5] = volume;
                        break;
                    case 4:
                        values[0] = record.Time.Ticks;
                        values[1] = record.TradeRow.Open;
                        values[2] = record.TradeRow.Close;
                        values[3] = record.TradeRow.High;
                        values[4] = record.TradeRow.Low;
                        values[5] = record.Volume;
                        break;
                    case 1001:
                        values[0] = record.Time.Ticks;
                        values[1] = record.BidRow.Open / 2d + record.AskRow.Open / 2d;
                        values[2] = record.BidRow.Close / 2d + record.AskRow.Close / 2d;
                        values[3] = record.BidRow.High / 2d + record.AskRow.High / 2d;
                        values[4] = record.BidRow.Low / 2d + record.AskRow.Low / 2d;
                        values[5] = volume;
                        break;
                    // 1002 keeps the bid open and close but takes the higher high and the lower
                    // low of the two sides.
                    case 1002:
                        values[0] = record.Time.Ticks;
                        values[1] = record.BidRow.Open;
                        values[2] = record.BidRow.Close;
                        values[3] = Math.Max(record.BidRow.High, record.AskRow.High);
                        values[4] = Math.Min(record.BidRow.Low, record.AskRow.Low);
                        values[5] = volume;
                        break;
                }
                values[6] = volume;
            }
            else
            {
                double volume = record.AskTicks + record.Ticks + record.TradeTicks;
                volume = volume > 0d ? volume : 0d;
                switch (service)
                {
                    case 0:
                    case 1:
                        values[0] = record.Time.Ticks;
                        values[1] = record.BidRowTotal.Open;
                        values[2] = record.BidRowTotal.Close;
                        values[3] = record.BidRowTotal.High;
                        values[4] = record.BidRowTotal.Low;
                        values[5] = volume;
                        break;
                    case 1000:
                        values[0] = record.Time.Ticks;
                        values[1] = record.AskRowTotal.Open;
                        values[2] = record.AskRowTotal.Close;
                        values[3] = record.AskRowTotal.High;
                        values[4] = record.AskRowTotal.Low;
                        values[5] = volume;
                        break;
                    case 4:
                        values[0] = record.Time.Ticks;
                        values[1] = record.TradeRowTotal.Open;
                        values[2] = record.TradeRowTotal.Close;
                        values[3] = record.TradeRowTotal.High;
                        values[4] = record.TradeRowTotal.Low;
                        values[5] = record.AskVolume + record.Volume + record.TradeVolume;
                        break;
                    case 1001:
                        values[0] = record.Time.Ticks;
                        values[1] = record.BidRowTotal.Open / 2d + record.AskRowTotal.Open / 2d;
                        values[2] = record.BidRowTotal.Close / 2d + record.AskRowTotal.Close / 2d;
                        values[3] = record.BidRowTotal.High / 2d + record.AskRowTotal.High / 2d;
                        values[4] = record.BidRowTotal.Low / 2d + record.AskRowTotal.Low / 2d;
                        values[5] = volume;
                        break;
                    case 1002:
                        values[0] = record.Time.Ticks;
                        values[1] = record.BidRowTotal.Open;
                        values[2] = record.BidRowTotal.Close;
                        values[3] = Math.Max(record.BidRowTotal.High, record.AskRowTotal.High);
                        values[4] = Math.Min(record.BidRowTotal.Low, record.AskRowTotal.Low);
                        values[5] = volume;
                        break;
                }
                values[6] = volume;
            }

            BaseInterval bar;
            // Tick data becomes a QuoteBar, everything else a plain BaseInterval.
            if (period == 0)
            {
                bar = new QuoteBar(record.Time.Ticks, values, period, index);
            }
            else
            {
                bar = new BaseInterval(record.Time.Ticks, values, period, index);
            }
            bar.Session = record.GetMainType();
            bar.Separated = record.IsSeparated();
            if (record.TradeTick != null)
            {
                // A trade tick keeps its aggressor side in its status byte and its buyer and
                // seller brokers with it.
                bar.AgressorFlag = (Quote3Message.AgressorFlagType)record.TradeTick.Status;
                bar.Brokers = record.TradeTick.Broker;
            }
            else
            {
                bar.AgressorFlag = Quote3Message.AgressorFlagType.None;
            }
            if (bar.IsValidBar)
            {
                result.Add(bar);
            }
        }
        return result;
    }
}
}
