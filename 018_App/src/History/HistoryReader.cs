/*
 * Reads a delimited text export file one line at a time and exposes the current line's fields as
 * bar, trade or quote values through IBarHistory. The constructor maps each value to a column
 * index from the settings' field order, then reads the first and last lines to get FirstTime and
 * LastTime. If the file runs newest-first, it switches to backward reading so lines come out in
 * ascending time. ReadNextLine fills a byte buffer from the stream, collects bytes up to a
 * newline, decodes and splits them into fields, and the Get accessors then read from those fields.
 * ResetPosition must run before the first read because it sets the Position, bufferStart and
 * bufferEnd state that both read directions share.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using App.MarketHistory;
using Charting;
using Charting3;

namespace History
{
    public class HistoryReader : IBarHistory, IDisposable
    {
        /// <summary>
        /// Size of each chunk read from the stream; both read directions index the buffer as
        /// Position minus bufferStart.
        /// </summary>
        private const int BufferSize = 10000;
        public FileStream DataStream;
        /// <summary>
        /// Holds one line's raw bytes. It starts at 500 and doubles when full, so a 1200-byte line
        /// grows it 500, 1000, 2000.
        /// </summary>
        byte[] lineBuffer = new byte[500];
        /// <summary>
        /// Byte offset where forward reading starts. It stays 0 unless the first line has no
        /// parseable time, as with a header row.
        /// </summary>
        long startOffset;
        public bool EndReached;
        int openColumn;
        int closeColumn;
        int highColumn;
        int lowColumn;
        int dateColumn;
        int volumeColumn;
        int volumeAskColumn;
        int timeColumn;
        NumberFormatInfo numberFormat;
        ExportDataSettings exportSettings;
        String[] fields;
        byte[] buffer;
        long bufferEnd;
        public long Length;
        long bufferStart;
        public long Position;
        string currentLine;
        /// <summary>
        /// True means ReadNextLine walks from the end of the file toward the start.
        /// </summary>
        bool reversed;
        public bool IsReversed {
            get { return reversed; }
        }
        public long FirstTime;
        public long LastTime;

        internal HistoryReader(ExportDataSettings settings)
        {
            buffer = new byte[BufferSize];
            exportSettings = settings;
            try
            {
                // FileShare.ReadWrite lets the file stay open for reading while another process
                // keeps writing to it.
                DataStream = File.Open(settings.FileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            }
            catch (Exception ex)
            {
                Utils.aaqm(ex);
                throw;
            }
            var mode = ExportDataSettings.GetDisplayMode(settings.Period, settings.SourceType);
            if (mode == ViewMode.Bars)
            {
                // IndexOf gives -1 for a field the settings do not list, and GetField then returns
                // null, so that value reads as 0. Columns not set by a mode keep their default of
                // 0.
                openColumn = settings.FieldsOrder.IndexOf(ErrorCode.Open);
                closeColumn = settings.FieldsOrder.IndexOf(ErrorCode.Close);
                highColumn = settings.FieldsOrder.IndexOf(ErrorCode.High);
                lowColumn = settings.FieldsOrder.IndexOf(ErrorCode.Low);
                dateColumn = settings.FieldsOrder.IndexOf(ErrorCode.Date);
                volumeColumn = settings.FieldsOrder.IndexOf(ErrorCode.Volume);
                timeColumn = settings.FieldsOrder.IndexOf(ErrorCode.Time);
            }
            else if (mode == ViewMode.TradesAndQuotes)
            {
                openColumn = settings.FieldsOrder.IndexOf(ErrorCode.TradeOpenPrice);
                closeColumn = settings.FieldsOrder.IndexOf(ErrorCode.TradePrice);
                volumeColumn = settings.FieldsOrder.IndexOf(ErrorCode.TradeVolume);
                volumeAskColumn = settings.FieldsOrder.IndexOf(ErrorCode.TradeDirection);
                dateColumn = settings.FieldsOrder.IndexOf(ErrorCode.TradeTimestamp);
                timeColumn = settings.FieldsOrder.IndexOf(ErrorCode.TradeExchange);
            }
            else if (mode == ViewMode.OnlyQuotes)
            {
                openColumn = closeColumn = settings.FieldsOrder.IndexOf(ErrorCode.QuotePrice);
                volumeColumn = settings.FieldsOrder.IndexOf(ErrorCode.QuoteSize);
                dateColumn = settings.FieldsOrder.IndexOf(ErrorCode.QuoteTimestamp);
                timeColumn = settings.FieldsOrder.IndexOf(ErrorCode.QuoteSide);
            }

            // Fixes the decimal separator to a dot, since GetDouble first rewrites the configured
            // separator to a dot.
            numberFormat = new NumberFormatInfo();
            numberFormat.NumberDecimalSeparator = ".";
            Length = DataStream.Length;
            reversed = false;
            ResetPosition();
            ReadNextLine();
            // If the first line's time does not parse, it is treated as a header. startOffset
            // moves past it so every later ResetPosition skips it.
            FirstTime = GetLeftTime(0);
            if (FirstTime == 0)
            {
                startOffset = this.Position;
                ReadNextLine();
                FirstTime = GetLeftTime(0);
            }

            // Reads from the end. If the file ends with a newline, the first backward read returns
            // only that newline, so the time is 0 and one more line is read.
            reversed = true;
            ResetPosition();
            ReadNextLine();
            LastTime = GetLeftTime(0);
            if (LastTime == 0)
            {
                ReadNextLine();
                LastTime = GetLeftTime(0);
            }

            // Newest-first files are read backward, so callers get ascending times either way.
            reversed = FirstTime > LastTime;
            ResetPosition();
        }

        /// <summary>
        /// Closing errors are swallowed so that disposal never throws.
        /// </summary>
        public void Dispose()
        {
            try
            {
                if (DataStream != null)
                {
                    DataStream.Close();
                    DataStream.Dispose();
                }
            }
            catch {
            }
        }

        /// <summary>
        /// Returns null for a negative or out-of-range column, such as a field missing from the
        /// current line.
        /// </summary>
        string GetField(int number)
        {
            if (number >= 0 && number < fields.Length)
                return fields[number];

            return null;
        }

        /// <summary>
        /// Empty, missing or unparseable values give 0. With a separator of ",", the text "1,25"
        /// becomes "1.25" and parses to 1.25.
        /// </summary>
        double GetDouble(int columnNumber)
        {
            var valueString = GetField(columnNumber);

            double result;

            if (string.IsNullOrEmpty(valueString) || !Double.TryParse(valueString.Replace(exportSettings.Separator, "."),
                    System.Globalization.NumberStyles.Any, numberFormat, out result))
            {
                return 0;
            }

            return result;     
        }

        /// <summary>
        /// The index argument is ignored; every accessor reads the current line. When a separate
        /// time column exists, its TimeSpan, e.g. "09:30:00.250", replaces the date's time of day
        /// before the whole value is parsed.
        /// </summary>
        public long GetLeftTime(int index)
        {
            var time = GetField(dateColumn);
            if (timeColumn != -1)
            {
                var milliseconds = GetField(timeColumn);
                DateTime date;
                TimeSpan ms;
                if (DateTime.TryParse(time, out date) && TimeSpan.TryParse(milliseconds, out ms))
                {
                    date = date.Date + ms;
                    time = date.ToString();
                }
            }
            return ParseTimestamp(time);
        }

        /// <summary>
        /// Returns 0 when parsing fails, which the constructor uses to detect a header or an empty
        /// line. Otherwise the value is turned to UTC, shifted by timeZone hours and returned as
        /// ticks.
        /// </summary>
        private long ParseTimestamp(string timestamp)
        {
            DateTime date;
            if (string.IsNullOrEmpty(timestamp) || !exportSettings.ParseDateTimeFormat(timestamp, out date))
            {
                return 0;
            }
            date = date.ToUniversalTime();
            date = date.AddHours(exportSettings.timeZone);
            return date.Ticks;
        }

        /// <summary>
        /// The price accessors add OffsetData to the parsed value, so a missing price comes back as
        /// OffsetData rather than 0.
        /// </summary>
        public double GetOpenPrice(int index)
        {
            return GetDouble(openColumn) + exportSettings.OffsetData;
        }

        public double GetHighPrice(int index)
        {
            return GetDouble(highColumn) + exportSettings.OffsetData;
        }

        public double GetLowPrice(int index)
        {
            return GetDouble(lowColumn) + exportSettings.OffsetData;
        }

        public double GetClosePrice(int index)
        {
            return GetDouble(closeColumn) + exportSettings.OffsetData;
        }

        public double GetVolume(int index)
        {
            return GetDouble(volumeColumn);
        }

        public double GetVolumeAsk(int index)
        {
            return GetDouble(volumeAskColumn);
        }

        public long GetLength()
        {
            return 0L;
        }

        private Action<IBarHistory> historyChanged;
        /// <summary>
        /// Add and remove use a compare-exchange loop. If another thread changes the delegate
        /// between the read and the exchange, the combine or remove is retried on the new value.
        /// </summary>
        public event Action<IBarHistory> HistoryChanged
        {
            add
            {
                var oldValue = this.historyChanged;
                Action<IBarHistory> action2;
                do
                {
                    action2 = oldValue;
                    Action<IBarHistory> value2 = (Action<IBarHistory>)Delegate.Combine(action2, value);
                    oldValue = System.Threading.Interlocked.CompareExchange(ref this.historyChanged, value2, action2);
                }
                while (oldValue != action2);
            }
            remove
            {
                var oldValue = this.historyChanged;
                Action<IBarHistory> action2;
                do
                {
                    action2 = oldValue;
                    Action<IBarHistory> value2 = (Action<IBarHistory>)Delegate.Remove(action2, value);
                    oldValue = System.Threading.Interlocked.CompareExchange(ref this.historyChanged, value2, action2);
                }
                while (oldValue != action2);
            }
        }

        public Quote3Message.AgressorFlagType GetAggressorFlag(int index)
        {
            return Quote3Message.AgressorFlagType.NotSet;
        }

        public int GetOpenInterest(int index)
        {
            return 0;
        }

        public PackedFieldId? GetBrokers(int index)
        {
            return default(PackedFieldId?);
        }

        /// <summary>
        /// Forward reading collects bytes up to and including the newline. Example: with
        /// startOffset 0, the first ReadForward sets bufferEnd 10000 and bufferStart 0. When
        /// Position reaches 10000, the next chunk gives bufferEnd 20000 and bufferStart 10000.
        /// </summary>
        public void ReadNextLine()
        {
            if (reversed)
            {
                ReadPreviousLine();
                return;
            }

            // A null buffer marks a fresh ResetPosition, so the first chunk is loaded here.
            if (buffer == null)
            {
                buffer = new byte[BufferSize];
                ReadForward();
            }

            var byteCount = 0;
            byte mybyte;
            do
            {
                mybyte = buffer[Position - bufferStart];
                Position++;

                if (byteCount == lineBuffer.Length)
                {
                    Array.Resize(ref lineBuffer, lineBuffer.Length * 2);
                }
                lineBuffer[byteCount] = mybyte;
                byteCount++;

                // At end of file the loop stops before any newline check, so a last line without a
                // trailing newline is still parsed.
                if (Position >= Length)
                {
                    EndReached = true;
                    break;
                }

                if (Position == bufferEnd)
                {
                    ReadForward();
                }

            } while (mybyte != 0xa);

            currentLine = Encoding.UTF8.GetString(lineBuffer, 0, byteCount);
            // Strips surrounding quotes and whitespace, including the newline, before ParseData
            // splits the line into fields.
            currentLine = currentLine.TrimStart(new[] { '"' }).TrimEnd(new[] { '"' }).Trim();
            fields = exportSettings.ParseData(currentLine);
        }

        /// <summary>
        /// Walks backward by reading the byte just before Position. The bytes arrive in reverse
        /// order and are flipped after the loop.
        /// </summary>
        void ReadPreviousLine()
        {
            if (buffer == null)
            {
                buffer = new byte[BufferSize];
                ReadBackward();
            }

            var byteCount = 0;
            byte mybyte;
            do
            {
                mybyte = buffer[Position - bufferStart - 1];
                Position--;
                if (byteCount == lineBuffer.Length)
                {
                    Array.Resize(ref lineBuffer, lineBuffer.Length * 2);
                }
                lineBuffer[byteCount] = mybyte;
                byteCount++;

                // Reaching offset 0 ends the read and sets EndReached.
                if (Position <= 0)
                {
                    EndReached = true;
                    break;
                }
                if (Position == bufferEnd)
                {
                    ReadBackward();
                }
            } while (mybyte != 0xa);

            // Restores the line's bytes to file order before decoding.
            Array.Reverse(lineBuffer, 0, byteCount);
            currentLine = Encoding.UTF8.GetString(lineBuffer, 0, byteCount);
            currentLine = currentLine.TrimStart(new[] { '"' }).TrimEnd(new[] { '"' }).Trim();
            fields = exportSettings.ParseData(currentLine);
        }

        void ReadForward()
        {
            // Stream reads continue from where the last one ended, so bufferEnd accumulates the
            // bytes actually read.
            bufferEnd += DataStream.Read(buffer, 0, BufferSize);
            bufferStart = Position;
        }

        /// <summary>
        /// Moves the window one chunk toward the file start, clamped at 0. For a 25000-byte file,
        /// the first call loads bytes 15000 to 24999 and sets bufferStart to 15000.
        /// </summary>
        void ReadBackward()
        {
            bufferEnd -= BufferSize;
            if (bufferEnd < 0)
            {
                bufferEnd = 0;
            }
            DataStream.Seek(bufferEnd, SeekOrigin.Begin);
            DataStream.Read(buffer, 0, BufferSize);
            bufferStart = bufferEnd;
        }

        /// <summary>
        /// Clears EndReached and drops the buffer, so the next ReadNextLine reloads a chunk from
        /// the chosen end: the file end when reversed, otherwise startOffset.
        /// </summary>
        public void ResetPosition()
        {
            EndReached = false;
            buffer = null;
            if (reversed)
            {
                DataStream.Seek(0, SeekOrigin.End);
                bufferEnd = Length;
                bufferStart = Length;
                Position = Length;
                return;
            }

            DataStream.Seek(startOffset, SeekOrigin.Begin);
            bufferEnd = startOffset;
            bufferStart = startOffset;
            Position = startOffset;
        }
    }
}
