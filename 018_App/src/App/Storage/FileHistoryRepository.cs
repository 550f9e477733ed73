/*
 * Keeps history intervals in per-period binary files and reads them back for a request's time
 * range. IFileNaming turns the request into folder and file names, IFileSystem moves the bytes,
 * and HistorySerializer converts between bytes and intervals. The serializer is picked by the
 * file's first byte when reading and is fixed at version 1 when writing. SaveQuotes splits
 * incoming quotes into one group per file and merges each group into its file, LoadQuotes reads
 * the listed files in time order and trims the result to a limit, and Initialize cuts the
 * request's range out of files that already exist. BasePath is stored in the naming object, so
 * both share one root folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Charting3;
using HistorySerialization;

namespace App.Storage
{
    class FileHistoryRepository : IQuoteStorage
    {
        public const int DefaultReaderVersion = 1;

        /// <summary>
        /// These are the same period codes the path builder uses, so the grouping here matches the
        /// file each quote is named into.
        /// </summary>
        private const int HourlyFilePeriod = 0;
        private const int DailyFilePeriod = 1;

        private readonly IFileSystem fileStorage;
        private readonly IFileNaming pathGenerator;


        public FileHistoryRepository(
            IFileSystem storage,
            IFileNaming pathGenerator
        )
        {
            this.fileStorage = storage;
            this.pathGenerator = pathGenerator;
        }

        string IQuoteStorage.StoragePath
        {
            get { return BasePath; }
            set { BasePath = value; }
        }

        public string BasePath
        {
            get { return pathGenerator.FolderName; }
            set { pathGenerator.FolderName = value; }
        }

        /// <summary>
        /// Each existing file for the request is cleaned on its own parallel task, and the call
        /// returns after all of them finish.
        /// </summary>
        public void Initialize(HistoryRequest rhp)
        {
            Parallel.ForEach(pathGenerator.GetBackupNames(rhp), file =>
            {
                ClearFileByHistoryParam(file, rhp);
            });
        }

        /// <summary>
        /// With no limit, every file is read in parallel, and AsOrdered keeps the results in file
        /// order, which is time order. With a limit, files are read one by one, and reading stops
        /// once the result holds more than the limit.
        /// </summary>
        public List<BaseInterval> LoadQuotes(HistoryRequest rhp, int? limit, HistoryRequest.RequestMode? orderBy)
        {
            var pathList = pathGenerator.GetBackupNames(rhp);
            List<BaseInterval> result = new List<BaseInterval>();

            if (limit.HasValue)
            {
                // Backward mode reads the newest file first, and prepending each file's data keeps
                // the whole result in ascending time.
                if (orderBy.HasValue && orderBy.Value == HistoryRequest.RequestMode.Backward)
                {
                    pathList.Reverse();
                }

                foreach (var file in pathList)
                {
                    if (orderBy.HasValue && orderBy.Value != HistoryRequest.RequestMode.Forward)
                    {
                        result.InsertRange(0, GetFileData(file, rhp, rhp.StartTicks, rhp.EndTicks));
                    }
                    else
                    {
                        result.AddRange(GetFileData(file, rhp, rhp.StartTicks, rhp.EndTicks));
                    }
                    if (result.Count > limit.Value)
                    {
                        break;
                    }
                }

                // Trim example: a limit of 100 and two files of 60 give 120. Forward or no mode
                // keeps the first 100; any other mode keeps the last 100, the ones nearest the end
                // of the range.
                if (result.Count > limit.Value)
                {
                    if (orderBy.HasValue && orderBy.Value != HistoryRequest.RequestMode.Forward)
                    {
                        result = result.GetRange(result.Count - limit.Value, limit.Value);
                    }
                    else
                    {
                        result = result.GetRange(0, limit.Value);
                    }
                }

                return result;
            }
            else
            {
                return
                    pathList
                    .AsParallel()
                    .AsOrdered()
                    .SelectMany(x => GetFileData(x, rhp, rhp.StartTicks, rhp.EndTicks))
                    .ToList();
            }
        }

        public void SaveQuotes(List<BaseInterval> quotes, HistoryRequest rhp)
        {
            int period = rhp.Options.Period;

            List<List<BaseInterval>> historyParts = new List<List<BaseInterval>>();

            var serializer = HistorySerializer.GetSerializer(DefaultReaderVersion, period, rhp.Options.HistoryType);

            var historyFolder = pathGenerator.GetPath(rhp);

            // An empty list writes nothing; a single quote skips the grouping loop.
            if (quotes.Count == 0)
                return;

            if (quotes.Count == 1)
            {
                WriteToFile(quotes, serializer, historyFolder, rhp);
                return;
            }

            // Grouping compares each quote only with the one before it, so the input must be in
            // time order. On a change of bucket the finished group is copied before temp is
            // reused. Hourly quotes at 10:05, 10:40 and 11:02 make the groups [10:05, 10:40] and
            // [11:02].
            BaseInterval prev = quotes[0];
            List<BaseInterval> temp = new List<BaseInterval> { prev };

            for (int i = 1; i < quotes.Count; i++)
            {
                BaseInterval current = quotes[i];
                DateTime dt1 = current.LeftTime;
                DateTime dt2 = prev.LeftTime;
                bool isSameHour = false;

                if (period == HourlyFilePeriod)
                {
                    if (dt1.Hour == dt2.Hour && dt1.Day == dt2.Day && dt1.Month == dt2.Month && dt1.Year == dt2.Year)
                        isSameHour = true;
                }
                else if (period == DailyFilePeriod)
                {
                    if (dt1.Day == dt2.Day && dt1.Month == dt2.Month && dt1.Year == dt2.Year)
                        isSameHour = true;
                }
                else
                {
                    if (dt1.Month == dt2.Month && dt1.Year == dt2.Year)
                        isSameHour = true;
                }

                if (isSameHour)
                {
                    temp.Add(current);
                }
                else
                {
                    historyParts.Add(new List<BaseInterval>(temp));
                    temp.Clear();
                    temp.Add(current);
                }
                prev = current;
            }
            // The last open group is added after the loop; temp always holds at least one quote at
            // this point.
            if (temp.Count > 0)
                historyParts.Add(new List<BaseInterval>(temp));

            // Each group goes to a different file as long as the input is sorted, and the groups
            // are written in parallel.
            Parallel.ForEach(historyParts, hp => { WriteToFile(hp, serializer, historyFolder, rhp); });
        }

        /// <summary>
        /// Reads the whole file, then drops quotes whose start lies in the half-open range
        /// [StartTicks, EndTicks). An empty file is left as it is.
        /// </summary>
        private void ClearFileByHistoryParam(string file, HistoryRequest rhp)
        {
            var quotes = GetFileData(file, rhp, long.MinValue, long.MaxValue);
            var left = rhp.StartTicks;
            var right = rhp.EndTicks;

            if (quotes.Count == 0)
                return;

            // If the first and last quotes both fall in the range, the file is deleted instead of
            // rewritten; this check relies on the file being sorted.
            if (left <= quotes[0].LeftTicks && quotes[quotes.Count - 1].LeftTicks < right)
            {
                fileStorage.DeleteFile(file);
                return;
            }

            // Walking backwards keeps the indexes of the quotes not yet checked valid while
            // RemoveAt shifts the tail.
            for (int i = quotes.Count - 1; i >= 0; i--)
            {
                var quote = quotes[i];
                if (left <= quote.LeftTicks && quote.LeftTicks < right )
                {
                    quotes.RemoveAt(i);
                }
            }

            // The rewritten file always uses version 1, whatever version it was read with.
            var serializer = HistorySerializer.GetSerializer(DefaultReaderVersion, rhp.Options.Period, rhp.Options.HistoryType);
            fileStorage.WriteBytes(file, serializer.Serialize(quotes));
        }

        /// <summary>
        /// Writes quotes to existing file or create new one
        /// </summary>
        /// <param name="history">New history</param>
        /// <param name="serializer">File reader</param>
        /// <param name="historyFolder">Root folder for history files</param>
        /// <param name="rhp">Request params</param>
        private void WriteToFile(List<BaseInterval> history, HistorySerializer serializer, string historyFolder, HistoryRequest rhp)
        {
            int period = rhp.Options.Period;

            // The file is named from the first quote, so every quote in the group must belong to
            // that quote's hour, day or month.
            DateTime first = history[0].LeftTime;

            string filename = Path.Combine(
                historyFolder,
                pathGenerator.GetFileName(first, period)
            );

            string directory = Path.GetDirectoryName(filename);
            // The folder is created through System.IO directly, not through the IFileSystem.
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }


            if (fileStorage.FileExists(filename))
            {
                UpdateFile(filename, rhp, history, serializer);
                return;
            }

            fileStorage.WriteBytes(filename, serializer.Serialize(history));
        }

        /// <summary>
        /// Merge old quotes with new ones in 1 file
        /// </summary>
        /// <param name="file">Old file</param>
        /// <param name="rhp">Request params</param>
        /// <param name="newHistory">New quotes</param>
        /// <param name="serializer">Reader object</param>
        private void UpdateFile(string file, HistoryRequest rhp, List<BaseInterval> newHistory, HistorySerializer serializer)
        {
            var history = GetFileData(file, rhp, long.MinValue, long.MaxValue);

            // When the new quotes start after the file's last quote, they are appended as they
            // are. Otherwise the lists are combined, sorted and deduplicated using BaseInterval's
            // own ordering and equality.
            if (newHistory[0].LeftTime > history[history.Count - 1].LeftTime)
            {
                history.AddRange(newHistory);
            }
            else
            {
                history.AddRange(newHistory);
                history.Sort();
                history = history.Distinct().ToList();
            }

            fileStorage.WriteBytes(file, serializer.Serialize(history));
        }

        /// <summary>
        /// Returns quotes from file (or empty list)
        /// </summary>
        /// <param name="fileName">File to read</param>
        private List<BaseInterval> GetFileData(string fileName, HistoryRequest rhp, long from, long to)
        {
            // The first byte of every file is the version written by Serialize, and it chooses the
            // reader. The from and to values are passed on as an inclusive filter on LeftTicks.
            var bytes = fileStorage.ReadBytes(fileName);

            var reader = HistorySerializer.GetSerializer(bytes[0], rhp.Options.Period, rhp.Options.HistoryType);

            return reader.Deserialize(bytes, rhp.Options.Period, from, to);
        }
    }
}
