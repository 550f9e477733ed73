/*
 * Collects error and event records in a locked in-memory queue and writes them as serialized lines
 * to the errors file in the logs folder. It can later read that file back, merge repeated records
 * and send them to the vendor stream in one message. Critical errors skip the queue and are
 * written at once, while other records wait for Flush. itemsLock guards the queue and fileLock
 * guards the file. Flush takes them in that order, and no path takes fileLock first and then
 * itemsLock.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using App.Messages;
using Charting;
using com.TalnoNor.Trading.commons.ErrorHandler;
using com.TalnoNor.Trading.commons.messages;
using com.TalnoNor.Trading.util;
using TradeHistory;
using Connections;
using ErrorEntry = Trading.Versioning.MessageBody;
using ClientInformationType = App.Messages.ContentRequestKind;

namespace ErrorLogging
{
    internal static class ErrorLogger
    {
        private static readonly object fileLock = new object();

        private static readonly List<ErrorEntry> pendingItems = new List<ErrorEntry>();

        private static readonly object itemsLock = new object();

        private const int MaxMessageSize = 500000;

        private const long MaxFileSize = 25000000L;

        internal static void LogEventAction(string action, string description = null)
        {
            EventActionErrorItem item = new EventActionErrorItem(action, description);
            lock (itemsLock)
            {
                pendingItems.Add(item);
            }
        }

        /// <summary>
        /// A critical error is saved right away as a one-item batch, so it reaches the file even if
        /// Flush never runs. It is not merged with queued duplicates.
        /// </summary>
        internal static void LogError(bool isCritical, Exception ex, string userComment = null)
        {
            ErrorItem item = new ErrorItem(isCritical, ex, userComment);
            if (isCritical)
            {
                SaveToFile(new List<ErrorEntry> { item });
                return;
            }

            lock (itemsLock)
            {
                pendingItems.Add(item);
            }
        }

        /// <summary>
        /// The queue is cleared only when the write succeeds, so after a failed write the records
        /// are tried again on the next Flush. Sending starts after itemsLock is released and reads
        /// only the file, so records still queued are not sent.
        /// </summary>
        internal static void Flush(bool sendToServer)
        {
            lock (itemsLock)
            {
                if (pendingItems.Count > 0 && SaveToFile(MergeDuplicates(pendingItems)))
                {
                    pendingItems.Clear();
                }
            }

            if (sendToServer)
            {
                SendToServer();
            }
        }

        /// <summary>
        /// A line containing StackTrace is read as an error record and any other line as an event
        /// record. Lines whose parse returns null are dropped, and null or empty input gives an
        /// empty list.
        /// </summary>
        internal static List<ErrorEntry> ParseLogLines(List<string> lines)
        {
            if (lines == null || lines.Count < 1) return new List<ErrorEntry>();
            List<ErrorEntry> result = new List<ErrorEntry>();
            foreach (string line in lines)
            {
                ErrorEntry item;
                if (line.Contains("StackTrace"))
                {
                    item = ErrorItem.DeserializeFromString(line);
                }
                else
                {
                    item = EventActionErrorItem.DeserializeFromString(line);
                }

                if (item != null) result.Add(item);
            }

            return result;
        }

        /// <summary>
        /// A missing file gives an empty list. A read failure is swallowed and leaves lines null,
        /// which ParseLogLines also turns into an empty list.
        /// </summary>
        private static List<ErrorEntry> ReadLogFile()
        {
            List<string> lines = null;
            lock (fileLock)
            {
                try
                {
                    if (!File.Exists(AppConfig.ErrorsFilePath)) return new List<ErrorEntry>();
                    lines = File.ReadAllLines(AppConfig.ErrorsFilePath).ToList();
                }
                catch { }
            }

            return ParseLogLines(lines);
        }

        /// <summary>
        /// Keeps the first of each group of equal records, matched through Contains and IndexOf and
        /// so by the entries' Equals. For each later equal record it adds one to the kept record's
        /// Number and keeps the later Date. For equal records dated 1, 3 and 2, the kept one gains
        /// 2 on its Number and ends with date 3. The kept objects are the input objects, changed in
        /// place.
        /// </summary>
        private static List<ErrorEntry> MergeDuplicates(List<ErrorEntry> items)
        {
            List<ErrorEntry> result = new List<ErrorEntry>();
            if (items == null) return result;
            foreach (ErrorEntry item in items)
            {
                if (result.Contains(item))
                {
                    ErrorEntry current = result[result.IndexOf(item)];
                    current.Number++;
                    current.Date = item.Date > current.Date ? item.Date : current.Date;
                }
                else result.Add(item);
            }

            return result;
        }

        /// <summary>
        /// Returns false on null or empty input and on any exception during the write, which it
        /// traces instead of throwing. Each record's Serialize(true) output becomes one line,
        /// appended when the file already exists.
        /// </summary>
        private static bool SaveToFile(List<ErrorEntry> items)
        {
            if (items == null || items.Count < 1) return false;

            List<string> lines = items.Select(item => item.Serialize(true)).ToList();

            bool result = false;
            lock (fileLock)
            {
                try
                {
                    if (!Directory.Exists(AppConfig.AppDataLogsFolder))
                        Directory.CreateDirectory(AppConfig.AppDataLogsFolder);

                    if (File.Exists(AppConfig.ErrorsFilePath))
                        File.AppendAllLines(AppConfig.ErrorsFilePath, lines);
                    else File.WriteAllLines(AppConfig.ErrorsFilePath, lines);
                    result = true;
                }
                catch { Utils.WriteTrace("Error while saving error log"); }
            }

            return result;
        }

        /// <summary>
        /// Holds fileLock for the whole read, send, delete and rewrite, so no save can add a line
        /// in between that would then be deleted. The nested locks in ReadLogFile and below are
        /// re-entered by the same thread.
        /// </summary>
        private static void SendToServer()
        {
            lock (fileLock)
            {
                List<ErrorEntry> items = ReadLogFile();
                if (items == null || items.Count < 1) return;
                items = MergeDuplicates(items);

                List<InformationMessageContent> contentList = new List<InformationMessageContent>();
                int sizeCounter = 0;
                List<ErrorEntry> itemInPostponedFile = new List<ErrorEntry>();
                foreach (ErrorEntry item in items)
                {
                    // The size estimate keeps a running total of the entries being sent, and an entry
                    // that would take it past the limit is postponed. For example, 300000 characters
                    // counts as 600000, which is not under 500000, so that entry is postponed.
                    int itemSize = item.Serialize(false).Length * 2; // 2 bytes per symbol
                    if (sizeCounter + itemSize < 500000)
                    {
                        sizeCounter = sizeCounter + itemSize;
                        InformationMessageContent content = CreateContent(item);
                        contentList.Add(content);
                    }
                    else itemInPostponedFile.Add(item);
                }

                // On success the file is deleted and only the postponed records are written back.
                // On failure the file is left as it is for the next attempt.
                if (SendMessage(contentList))
                {
                    lock (fileLock)
                    {
                        // remove file of sent items
                        try { File.Delete(AppConfig.ErrorsFilePath); }
                        catch { }
                    }

                    if (itemInPostponedFile.Count > 0)
                    {
                        SaveToFile(itemInPostponedFile);
                    }
                }
                else Utils.WriteTrace("Send errors to server failed");
            }
        }

        /// <summary>
        /// Returns false only when the send call throws. The contents travel inside an information
        /// message tagged ClientInformationType._ErrorStracceEvent.
        /// </summary>
        private static bool SendMessage(List<InformationMessageContent> contentList)
        {
            ConfigMessage message = new ConfigMessage
            {
                Config = new InformationMessage(ClientInformationType._ErrorStracceEvent) { Contents = contentList }
            };

            try
            {
                TradeApplication.Instance.TradeManager.DCache?.VendorStream?.SendMessageToVendor(message);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Copies the record's code, header and version into the content and embeds the record
        /// itself as the body.
        /// </summary>
        private static InformationMessageContent CreateContent(ErrorEntry errorItem)
        {
            return new InformationMessageContent
            {
                code = errorItem.Code,
                header = errorItem.Header,
                version = errorItem.Version,
                msgBody = errorItem
            };
        }
    }
}
