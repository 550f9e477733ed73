/*
 * Maps a history request to files on disk: a folder built from route, tradable, history type and
 * period under BasePath, with one .bin file per hour, day or month inside it. GetFileNames walks
 * the request's time range in period steps and lists relative file names in time order. GetPath
 * gives the folder, and GetBackupNames joins the two and keeps only the files that the injected
 * IFileSystem reports as existing. BasePath has to be set before any path is built, since every
 * folder starts from it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Charting3;

namespace App.Storage
{
    internal class BinPathBuilder : IFileNaming
    {
        /// <summary>
        /// Period 0 gives one file per hour and 1 gives one per day; any other period value falls
        /// through to one file per month.
        /// </summary>
        private const int HourlyFilePeriod = 0;
        private const int DailyFilePeriod = 1;

        private const string fileExtension = "bin";
        private readonly IFileSystem fileStorage;

        public BinPathBuilder(IFileSystem storage)
        {
            fileStorage = storage;
        }

        public string BasePath
        {
            get; set;
        }

        /// <summary>
        /// The interface's FolderName is only another name for BasePath, so setting either one
        /// changes both.
        /// </summary>
        string IFileNaming.FolderName
        {
            get { return BasePath; }
            set { BasePath = value; }
        }

        public string GetPath(HistoryRequest rhp)
        {
            return Path.Combine(BasePath, GetRelativeFolder(rhp));
        }

        /// <summary>
        /// Steps from StartTime by one period until the step reaches EndTime and names each step's
        /// file; the list is empty when StartTime is not before EndTime.
        /// </summary>
        public List<string> GetFileNames(HistoryRequest rhp)
        {
            int period = rhp.Options.Period;
            List<string> result = new List<string>();
            DateTime loadFrom = rhp.StartTime;
            DateTime loadTo = rhp.EndTime;

            DateTime temp = loadFrom;
            DateTime prevTemp = loadFrom;

            while (temp < loadTo)
            {
                prevTemp = temp;
                result.Add(GetFileName(temp, period));

                if (period == HourlyFilePeriod)
                {
                    temp = temp.AddHours(1);
                }
                else if (period == DailyFilePeriod)
                {
                    temp = temp.AddDays(1);
                }
                else
                {
                    temp = temp.AddMonths(1);
                }
            }

            // One tick before EndTime is the last instant the half-open range covers. When
            // StartTime is not on a period boundary, the steps can pass over the last file: hourly
            // from 10:30 to 12:15 visits 10:30 and 11:30 and stops at 12:30, and the edge at
            // 12:14:59.9999999 adds the file for hour 12.
            DateTime edge = new DateTime(loadTo.Ticks - 1, DateTimeKind.Utc);
            // The month comparison is not tied to a period, so it also fires for hourly and daily
            // steps; the Contains check keeps a name that is already listed from being added
            // twice.
            if (loadFrom < loadTo && ((period == HourlyFilePeriod && prevTemp.Hour != edge.Hour) ||
                (period == DailyFilePeriod && prevTemp.Day != edge.Day) || prevTemp.Month != edge.Month))
            {
                string edgeFile = GetFileName(edge, period);
                if (!result.Contains(edgeFile))
                {
                    result.Add(edgeFile);
                }
            }

            return result;
        }

        /// <summary>
        /// Builds a relative path from unpadded numbers, so in the hourly layout hour 5 on day 7 of
        /// month 3 gives year/3/7/5.bin. ChangeExtension appends the extension because the last
        /// part has no dot.
        /// </summary>
        public string GetFileName(DateTime dt, int period)
        {
            string filePath;

            if (period == HourlyFilePeriod)
            {
                filePath = Path.Combine(
                    dt.Year.ToString(CultureInfo.InvariantCulture),
                    dt.Month.ToString(CultureInfo.InvariantCulture),
                    dt.Day.ToString(CultureInfo.InvariantCulture),
                    dt.Hour.ToString(CultureInfo.InvariantCulture));
            }
            else if (period == DailyFilePeriod)
            {
                filePath = Path.Combine(
                    dt.Year.ToString(CultureInfo.InvariantCulture),
                    dt.Month.ToString(CultureInfo.InvariantCulture),
                    dt.Day.ToString(CultureInfo.InvariantCulture));
            }
            else
            {
                filePath = Path.Combine(
                    dt.Year.ToString(CultureInfo.InvariantCulture),
                    dt.Month.ToString(CultureInfo.InvariantCulture));
            }

            return Path.ChangeExtension(filePath, fileExtension);
        }

        /// <summary>
        /// Returns full paths in the same time order as GetFileNames and leaves out files that do
        /// not exist yet.
        /// </summary>
        public List<string> GetBackupNames(HistoryRequest rhp)
        {
            string folder = GetPath(rhp);
            List<string> result = new List<string>();
            foreach (string name in GetFileNames(rhp))
            {
                string fullPath = Path.Combine(folder, name);
                if (fileStorage.FileExists(fullPath))
                {
                    result.Add(fullPath);
                }
            }
            return result;
        }

        /// <summary>
        /// The folder layout is RouteId/TradableId/HistoryType/Period, with every number written in
        /// invariant culture.
        /// </summary>
        private string GetRelativeFolder(HistoryRequest rhp)
        {
            return Path.Combine(rhp.RouteId.ToString(CultureInfo.InvariantCulture), rhp.TradableId,
                rhp.Options.HistoryType.ToString(CultureInfo.InvariantCulture), rhp.Options.Period.ToString(CultureInfo.InvariantCulture));
        }
    }
}
