/*
 * Writes a chart's stored history to a new CSV file in a chosen directory. ExportCashItem checks
 * its inputs and the shared Enabled switch, builds a file name from the instrument, period and
 * source, and writes a header from the settings' field filter. It then hands the rows to
 * ExportTicks for a tick store (period 0). For a bar store it first collects the intervals in the
 * request's time range and hands them to ExportBarIntervals. Both row writers cap output at the
 * request's MaxCount, report progress through the ExportProcessInfo and stop early when Enabled is
 * cleared, while ExportCashItem closes the file in its finally block.
 */
using com.TalnoNor.Trading.util;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using LorbeVik.Cache.Instruments;
using Charting;
using Indicator = Indicators.IScriptItem;
// The series the export walks is the chart's bar store (its bars are BaseInterval), the request
// the chart's history request.
using BarSearch = Charting3.ChartHost;
using BarInterval = Charting3.BaseInterval;
using HistoryRequest = Charting3.HistoryRequest;

namespace App.Charting
{
	/// <summary>
	/// All members are static, and Enabled is the one piece of state that every export call reads.
	/// </summary>
	public class ExportService
	{
		private static bool enabled;

        /// <summary>
        /// Setting it to false makes ExportCashItem report success without creating a file. It also
        /// makes both row loops close the writer and return true before their next row.
        /// </summary>
        public static bool Enabled
		{
			get
			{
				return enabled;
			}
			set
			{
				enabled = value;
			}
		}

		/// <summary>
		/// Casts the argument to an indicator, completes it, then refreshes it with false. Any
		/// exception is swallowed, including the NullReferenceException from a null or
		/// non-indicator argument, so a failure here leaves no trace.
		/// </summary>
		public static void CompleteAndRefresh(object par)
		{
			try
			{
				Indicator indicator = par as Indicator;
				indicator.Complete();
				indicator.Refresh(false);
			}
			catch
			{
			}
		}

		/// <summary>
		/// Returns false with no message when cashItem or historyParams is null. It returns false
		/// with errorMessage set when the directory is missing, no interval falls in the range, or
		/// writing fails.
		/// </summary>
		public static bool ExportCashItem(BarSearch cashItem, HistoryRequest historyParams, ExportDataSettings settings, ExportProcessInfo processInfo, out int countExportBars, ref string errorMessage)
		{
			countExportBars = 0;
			string filePath = "";
			FileStream fileStream = null;
			StreamWriter streamWriter = null;
			bool result;
			try
			{
				if (cashItem == null || historyParams == null)
				{
					result = false;
				}
				else
				{
					// A null processInfo is replaced by a local object, so the progress writes
					// below never hit null; the caller then simply sees no progress.
					if (processInfo == null)
					{
						processInfo = new ExportProcessInfo();
					}

                    if (!ExportService.Enabled)
                    {
                        result = true;
                    }
                    else
                    {
                        // The period's display name from the program's period list (the name the
                        // chart's period selector shows).
                        string periodName = Charting4.ChartPeriods.DefaultPeriods.GetPeriodDisplayName(cashItem.Period);

                        // This ordered column list produces the header written here.
                        // ExportBarIntervals asks for its own list by period and history type,
                        // while ExportTicks asks by period alone.
                        List<ExportField> fieldsFilter = settings.GetFieldsFilter(cashItem.Period, cashItem.HistoryType).ConvertAll(f => (ExportField)f);

                        // A missing directory is reported before any file name is built or any
                        // file is opened.
                        if (!Directory.Exists(settings.DirectoryName))
                        {
                            errorMessage = "Directory: " + settings.DirectoryName + " is not exist!";
                            result = false;
                        }
                        else
                        {
                            // The key selects a localized source label for the file name: the base
                            // key plus the history type's number. For example, HistoryType 2 gives
                            // "chart.screen.msimport.source2", while a tick chart (period 0) of
                            // history type 1 gets "chart.view.sourceTick1".
                            string sourceKey = "chart.screen.msimport.source";

                            if (cashItem.Period == 0 && cashItem.HistoryType == 1)
                            {
                                sourceKey = "chart.view.sourceTick";
                            }

                            sourceKey += cashItem.HistoryType.ToString();

                            // The name is built as instrument, underscore, period name, then the
                            // translated source in parentheses. Slashes and backslashes are
                            // dropped and colons become underscores so they cannot split the path;
                            // for example, a display name "EUR/USD" becomes "EURUSD".
                            string baseName = cashItem.GetInstrument().DisplayName;
                            baseName += "_" + periodName;
                            baseName += "(" + global::Charting.Localization2.Translate(sourceKey) + ")";
                            baseName = baseName.Replace("/", "").Replace("\\", "").Replace(":", "_");

                            string fileName = baseName;
                            // Directory.GetFiles lists only files directly in the directory, so
                            // files in subdirectories never affect the numbering.
                            List<string> files = new List<string>(Directory.GetFiles(settings.DirectoryName));

                            int sameNameCount = 0;

                            // Counts every file whose name contains the base name,
                            // case-insensitively, not just exact matches. With
                            // "EURUSD_1m(Bid).csv" and "EURUSD_1m(Bid)2.csv" present, the count is
                            // 2 and the new file is "EURUSD_1m(Bid)3.csv". If that name is taken (an
                            // earlier file was deleted), the number goes on to the first free one.
                            for (int i = 0; i < files.Count; i++)
                            {
                                if (Path.GetFileName(files[i]).ToLower().Contains(fileName.ToLower()))
                                {
                                    sameNameCount++;
                                }
                            }

                            if (sameNameCount != 0)
                            {
                                fileName = baseName + (sameNameCount + 1).ToString() + ".csv";
                            }
                            else
                            {
                                fileName = baseName + ".csv";
                            }

                            while (File.Exists(settings.DirectoryName + "\\" + fileName))
                            {
                                fileName = baseName + (++sameNameCount + 1).ToString() + ".csv";
                            }

                            // Directory and name are joined with a literal backslash, the same way
                            // the File.Exists checks above build their candidates.
                            filePath = settings.DirectoryName + "\\" + fileName;

                            // FileMode.Create would overwrite an existing file, but the loop above
                            // has already moved past every name that exists.
                            fileStream = new FileStream(filePath, FileMode.Create);
                            streamWriter = new StreamWriter(fileStream);

                            string header = "";

                            for (int j = 0; j < fieldsFilter.Count; j++)
                            {
                                // The export's columns are numbered as the util's ChartDataFields
                                // (0-2 date parts, 3-5 time parts, then the same price and volume
                                // columns), whose names give the header text.
                                header += ExportDataSettings.ChartDataFieldsToString((com.TalnoNor.Trading.util.ChartDataFields)fieldsFilter[j]);

                                header += settings.Separator;
                            }

                            // Each column name is followed by the separator, so the trailing one
                            // is trimmed here. TrimEnd takes characters, so a one-character
                            // separator is trimmed, while a longer one falls back to trimming
                            // commas. For example, two columns named A and B with ";" build "A;B;"
                            // and write "A;B".
                            streamWriter.WriteLine(header.TrimEnd(new char[]
                            {
                            settings.Separator.Length == 1 ? settings.Separator[0] : ','
                            }));

                            bool exported = false;

                            // Status shows the period name, and Item and IsTickData tell whoever
                            // reads the progress object what is being saved before the row writers
                            // set Total and Current.
                            processInfo.Status = "Saving data(" + Charting4.ChartPeriods.DefaultPeriods.GetPeriodDisplayName(cashItem.Period) + ")";

                            processInfo.Item = cashItem;

                            // Tick data (the store of a tick chart, period 0) is written row by row
                            // with the tick columns; bar stores go through their intervals.
                            if (cashItem.Period == 0)
                            {
                                processInfo.IsTickData = true;

                                // The tick path does no range collection here; ExportTicks applies
                                // the request's range itself, row by row.
                                exported = ExportService.ExportTicks(cashItem, streamWriter, processInfo, historyParams, settings);
                            }
                            else
                            {
                                processInfo.IsTickData = false;
                                _ = cashItem.b;

                                List<BarInterval> intervals = new List<BarInterval>();

                                // Walks the store by index and keeps intervals whose LeftTicks
                                // falls in the half-open range from StartTicks up to, but not
                                // including, EndTicks. A bar starting exactly at EndTicks is left
                                // out.
                                for (int k = 0; k < cashItem.Count; k++)
                                {
                                    BarInterval interval = cashItem.b[k];

                                    if (historyParams.HasRange)
                                    {
                                        if (interval.LeftTicks >= historyParams.StartTicks
                                            && interval.LeftTicks < historyParams.EndTicks)
                                        {
                                            intervals.Add(interval);
                                        }
                                    }
                                }

                                // With no matching interval, the export ends with an error naming
                                // the base file name. The finally block still closes the file,
                                // which already holds the header line.
                                if (intervals.Count == 0)
                                {
                                    errorMessage = "Not data - " + baseName;

                                    result = false;

                                    return result;
                                }

                                // Sorts using the intervals' own comparison. ExportBarIntervals
                                // then writes them starting from the end of the list.
                                intervals.Sort();

                                exported = ExportService.ExportBarIntervals(intervals, cashItem, streamWriter, processInfo, historyParams, settings);
                            }

                            result = exported;
                        }
                    }
				}
			}
			catch (IOException)
			{
				// Catches an IOException from the name search, file creation or writing. filePath
				// is still empty if the failure came before the path was built.
				errorMessage = "Error of file loading: file name is " + filePath;

				result = false;
			}
			catch
			{
				// Handles every other failure. cashItem cannot be null here, because a null
				// cashItem returns false before anything can throw.
				errorMessage = "Error of history saving: " + cashItem.GetInstrument() + "(" + Charting4.ChartPeriods.DefaultPeriods.GetPeriodDisplayName(cashItem.Period) + ")";

                result = false;
			}
			finally
			{
				// The writer is closed before its stream; closing the writer flushes the rows it
				// still buffers into the file.
				if (streamWriter != null)
				{
					streamWriter.Close();
				}
				if (fileStream != null)
				{
					fileStream.Close();
				}
			}
			return result;
		}

		/// <summary>
		/// Writes one line per stored row, reading row i's columns through cfi[i, c]. Column 0 is
		/// the time in ticks; for a bar period, columns 1 to 5 are open, close, high, low and
		/// volume. Rows outside the request's range are skipped, and at most MaxCount lines are
		/// written. Returns true on completion, on reaching the cap or on cancellation, and false
		/// on null input or a logged exception.
		/// </summary>
		public static bool ExportTicks(BarSearch cfi, StreamWriter bw, ExportProcessInfo processInfo, HistoryRequest historyParams, ExportDataSettings settings)
		{
            CultureInfo invariantCulture = CultureInfo.InvariantCulture;

            bool result;
			try
			{
                if (cfi == null || bw == null || historyParams == null || settings == null)
                {
                    result = false;
                }
                else
                {
                    if (processInfo == null)
                    {
                        processInfo = new ExportProcessInfo();
                    }

                    // The session's instrument of the bar store's description (its formatting of prices).
                    IInstrument instrument = UserSession.Current.GetInstrumentCache().FindInstrument(cfi.InstrumentDescription);

                    List<ExportField> fieldsFilter = settings.GetFieldsFilter(cfi.Period).ConvertAll(f => (ExportField)f);

                    int exportedCount = 0;

                    // Total is the smaller of the row count and MaxCount, so 5000 rows with
                    // MaxCount 1000 give 1000. Rows outside the range are skipped without
                    // counting, so fewer lines than Total can be written.
                    int maxCount = historyParams.MaxCount;
                    if (cfi.Count <= maxCount)
                    {
                        processInfo.Total = cfi.Count;
                    }
                    else
                    {
                        processInfo.Total = maxCount;
                    }

                    for (int i = 0; i < cfi.Count; i++)
                    {
                        // Checked before every row. Clearing Enabled closes the writer and returns
                        // true, leaving a partial file that the caller's finally block closes
                        // again.
                        if (!ExportService.Enabled)
                        {
                            if (bw != null)
                            {
                                bw.Close();
                            }
                            return true;
                        }
                        if (exportedCount >= maxCount)
                        {
                            result = true;
                            break;
                        }
                        else
                        {
                            long ticks = (long)cfi[i, 0];
                            // Without a range every row passes; with one, both ends are inclusive,
                            // unlike the half-open range ExportCashItem uses for bars.
                            if (!historyParams.HasRange || (ticks >= historyParams.StartTicks && ticks <= historyParams.EndTicks))
                            {
                                DateTime dateTime = new DateTime(ticks);

                                // The stored ticks are converted to local time through the app
                                // settings. Both strings are then formatted with the invariant
                                // culture, so the machine's locale does not change them.
                                dateTime = global::Charting.AppContext.Instance.GetSettings().ToLocalTime(dateTime, UserSession.Current.DCache);

                                string dateText = dateTime.ToString(settings.DateFormat, invariantCulture);
                                // Period 0 uses the settings' tick time format and any other
                                // period uses the bar time format.
                                bool isTick = cfi.Period == 0;

                                string timeText;
                                if (isTick)
                                {
                                    timeText = dateTime.ToString(settings.TickTimeFormat, invariantCulture);
                                }
                                else
                                {
                                    timeText = dateTime.ToString(settings.TimeFormat, invariantCulture);
                                }

                                double open = 0.0;
                                double high = 0.0;
                                double low = 0.0;
                                double close = 0.0;
                                long volume = 0L;
                                // For a tick store open, high, low, close and volume stay 0, so
                                // selecting those fields on a tick export writes zeros.
                                if (cfi.Period != 0)
                                {
                                    open = cfi[i, 1];
                                    high = cfi[i, 3];
                                    low = cfi[i, 4];
                                    close = cfi[i, 2];
                                    volume = (long)cfi[i, 5];
                                }
                                string line = "";
                                // Each field appends its text, and every field except the last is
                                // followed by the separator, so lines have no trailing separator.
                                // A field the switch does not handle still leaves an empty column.
                                for (int j = 0; j < fieldsFilter.Count; j++)
                                {
                                    switch (fieldsFilter[j])
                                    {
                                        case ExportField.Date:
                                        case ExportField.BarDate:
                                        case ExportField.TickDate:
                                            // With date and time in one field, the date column
                                            // holds "D T" and the time column is written empty.
                                            // For example, fields Date and Time with "," give "D
                                            // T,", so the column count still matches the header.
                                            if (settings.DateAndTimeInSameField)
                                            {
                                                line += dateText + " " + timeText;
                                            }

                                            else
                                            {
                                                line += dateText;
                                            }
                                            break;
                                        case ExportField.Time:
                                        case ExportField.BarTime:
                                        case ExportField.TickTime:
                                            if (settings.DateAndTimeInSameField)
                                            {
                                                line += string.Empty;
                                            }
                                            else
                                            {
                                                line += timeText;
                                            }
                                            break;
                                        case ExportField.Open:
                                            // Prices use the instrument's own formatting when it
                                            // was found, otherwise N5 in the current culture.
                                            // Either way, commas are then turned into dots.
                                            if (instrument != null)
                                            {
                                                line += instrument.formatPriceAnyCultural(open).Replace(",", ".");
                                            }

                                            else
                                            {
                                                line += open.ToString("N5").Replace(",", ".");
                                            }
                                            break;
                                        case ExportField.Close:
                                            if (instrument != null)
                                            {
                                                line += instrument.formatPriceAnyCultural(close).Replace(",", ".");
                                            }

                                            else
                                            {
                                                line += close.ToString("N5").Replace(",", ".");
                                            }
                                            break;
                                        case ExportField.Low:
                                            if (instrument != null)
                                            {
                                                line += instrument.formatPriceAnyCultural(low).Replace(",", ".");
                                            }
                                            else
                                            {
                                                line += low.ToString("N5").Replace(",", ".");
                                            }
                                            break;
                                        case ExportField.High:
                                            if (instrument != null)
                                            {
                                                line += instrument.formatPriceAnyCultural(high).Replace(",", ".");
                                            }
                                            else
                                            {
                                                line += high.ToString("N5").Replace(",", ".");
                                            }
                                            break;
                                        case ExportField.Volume:
                                            line += volume.ToString();
                                            break;
                                        // On tick rows the quote columns are read directly. Ask
                                        // comes from column 2, Bid and Last from column 1,
                                        // AskVolume from column 6, and BidVolume and LastVolume
                                        // from column 5.
                                        case ExportField.Ask:
                                            if (instrument != null)
                                            {
                                                line += instrument.formatPriceAnyCultural(cfi[i, 2]).Replace(",", ".");
                                            }
                                            else
                                            {
                                                line += cfi[i, 2].ToString("N5").Replace(",", ".");
                                            }
                                            break;
                                        case ExportField.AskVolume:
                                            line += ((long)cfi[i, 6]).ToString();
                                            break;
                                        case ExportField.Bid:
                                            if (instrument != null)
                                            {
                                                line += instrument.formatPriceAnyCultural(cfi[i, 1]).Replace(",", ".");
                                            }
                                            else
                                            {
                                                line += cfi[i, 1].ToString("N5").Replace(",", ".");
                                            }
                                            break;
                                        case ExportField.BidVolume:
                                            line += ((long)cfi[i, 5]).ToString();
                                            break;
                                        case ExportField.Last:
                                            if (instrument != null)
                                            {
                                                line += instrument.formatPriceAnyCultural(cfi[i, 1]).Replace(",", ".");
                                            }
                                            else
                                            {
                                                line += cfi[i, 1].ToString("N5").Replace(",", ".");
                                            }
                                            break;
                                        case ExportField.LastVolume:
                                            line += ((long)cfi[i, 5]).ToString();
                                            break;
                                    }
                                    if (j != fieldsFilter.Count - 1)
                                    {
                                        line += settings.Separator;
                                    }
                                }
                                bw.WriteLine(line);
                                // Current is the store index of the row just written, not the
                                // number of lines written so far.
                                processInfo.Current = i;
                                exportedCount++;
                            }
                        }
                    }
                    result = true;
                }
			}
			catch (Exception ex)
			{
				// Exceptions are logged and turned into false. The writer is left open for the
				// caller's finally block to close.
				Utils.LogException(ex);

				result = false;
			}

			return result;
		}

		/// <summary>
		/// Writes one line per interval from a prepared list, taking each bar's time from LeftTime
		/// and its prices from Prices (index 0 open, 1 close, 2 high, 3 low). Null entries are
		/// skipped without counting. Return values follow the same rules as ExportTicks.
		/// </summary>
		public static bool ExportBarIntervals(List<BarInterval> listInterval, BarSearch cashItem, StreamWriter bw, ExportProcessInfo processInfo, HistoryRequest historyParams, ExportDataSettings settings)
		{
			bool result;
			try
			{
				if (listInterval == null || cashItem == null || bw == null || historyParams == null || settings == null)
				{
					result = false;
				}
				else
				{
					if (processInfo == null)
					{
						processInfo = new ExportProcessInfo();
					}
					InstrumentDescription instrumentDescription = cashItem.InstrumentDescription;
					IInstrument instrument = UserSession.Current.GetInstrumentCache().FindInstrument(instrumentDescription);
					List<ExportField> fieldsFilter = settings.GetFieldsFilter(cashItem.Period, cashItem.HistoryType).ConvertAll(f => (ExportField)f);
					int exportedCount = 0;

					int maxCount = historyParams.MaxCount;

					if (listInterval.Count <= maxCount)
					{
						processInfo.Total = listInterval.Count;
					}
					else
					{
						processInfo.Total = maxCount;
					}

					// The list is walked from its last entry to its first. When MaxCount is below
					// the list size, the lines written are therefore the list's last MaxCount
					// entries, in reverse order.
					for (int i = listInterval.Count - 1; i >= 0; i--)
					{
						if (!ExportService.Enabled)
						{
							if (bw != null)
							{
								bw.Close();
							}
							return true;
						}

						if (exportedCount >= maxCount)
						{
							result = true;
							break;
						}

						BarInterval interval = listInterval[i];

						if (interval != null)
						{
							DateTime dateTime = interval.LeftTime;
							dateTime = global::Charting.AppContext.Instance.GetSettings().ToLocalTime(dateTime, UserSession.Current.DCache);
							string dateText = dateTime.ToString(settings.DateFormat, CultureInfo.InvariantCulture);
							bool isTick = cashItem.Period == 0;
							string timeText;
							if (isTick)
							{
								timeText = dateTime.ToString(settings.TickTimeFormat, CultureInfo.InvariantCulture);
							}
							else
							{
								timeText = dateTime.ToString(settings.TimeFormat, CultureInfo.InvariantCulture);
							}
							double open = 0.0;
							double high = 0.0;
							double low = 0.0;
							double close = 0.0;
							double volume = 0.0;
							
							// For period 0 the open, high, low, close and volume values stay 0.
							if (cashItem.Period != 0)
							{
								open = interval.Prices[0];
								high = interval.Prices[2];
								low = interval.Prices[3];
								close = interval.Prices[1];
								volume = interval.Volume;
							}
							string line = "";

							for (int j = 0; j < fieldsFilter.Count; j++)
							{
								switch (fieldsFilter[j])
								{
									case ExportField.Date:
									case ExportField.BarDate:
									case ExportField.TickDate:
										if (settings.DateAndTimeInSameField)
										{
											line += dateText + " " + timeText;
										}
										else
										{
											line += dateText;
										}
										break;
									case ExportField.Time:
									case ExportField.BarTime:
									case ExportField.TickTime:
										if (settings.DateAndTimeInSameField)
										{
											line += string.Empty;
										}
										else
										{
											line += timeText;
										}
										break;
									case ExportField.Open:
										if (instrument != null)
										{
											line += instrument.formatPriceAnyCultural(open).Replace(",", ".");
										}
										else
										{
											// Here the N5 fallback for open, high, low and close
											// uses the invariant culture. The Ask, Bid and Last
											// fallbacks below use the current culture.
											line += open.ToString("N5", CultureInfo.InvariantCulture).Replace(",", ".");
										}
										break;
									case ExportField.Close:
										if (instrument != null)
										{
											line += instrument.formatPriceAnyCultural(close).Replace(",", ".");
										}
										else
										{
											line += close.ToString("N5", CultureInfo.InvariantCulture).Replace(",", ".");
										}
										break;
									case ExportField.Low:
										if (instrument != null)
										{
											line += instrument.formatPriceAnyCultural(low).Replace(",", ".");
										}
										else
										{
											line += low.ToString("N5", CultureInfo.InvariantCulture).Replace(",", ".");
										}
										break;
									case ExportField.High:
										if (instrument != null)
										{
											line += instrument.formatPriceAnyCultural(high).Replace(",", ".");
										}
										else
										{
											line += high.ToString("N5", CultureInfo.InvariantCulture).Replace(",", ".");
										}
										break;
									case ExportField.Volume:
										// Volume is a double here, formatted in the current
										// culture, with commas turned into dots.
										line += volume.ToString().Replace(",", ".");
										break;
									// Quote fields on a bar read the bar itself. Ask is Prices[1],
									// Bid and Last are Prices[0], AskVolume is the bar's
									// AskVolume, and BidVolume and LastVolume are its Volume.
									case ExportField.Ask:
										if (instrument != null)
										{
											line += instrument.formatPriceAnyCultural(interval.Prices[1]).Replace(",", ".");
										}
										else
										{
											line += interval.Prices[1].ToString("N5").Replace(",", ".");
										}
										break;
									case ExportField.AskVolume:
										line += interval.AskVolume.ToString();
										break;
									case ExportField.Bid:
										if (instrument != null)
										{
											line += instrument.formatPriceAnyCultural(interval.Prices[0]).Replace(",", ".");
										}
										else
										{
											line += interval.Prices[0].ToString("N5").Replace(",", ".");
										}
										break;
									case ExportField.BidVolume:
										line += interval.Volume.ToString();
										break;
									case ExportField.Last:
										if (instrument != null)
										{
											line += instrument.formatPriceAnyCultural(interval.Prices[0]).Replace(",", ".");
										}
										else
										{
											line += interval.Prices[0].ToString("N5").Replace(",", ".");
										}
										break;
									case ExportField.LastVolume:
										line += interval.Volume.ToString();
										break;
								}
								if (j != fieldsFilter.Count - 1)
								{
									line += settings.Separator;
								}
							}
							bw.WriteLine(line);
							// Current counts up from 0 as i counts down; for example, with 3
							// intervals, i = 2, 1, 0 gives 0, 1, 2.
							processInfo.Current = listInterval.Count - 1 - i;
							exportedCount++;
						}
					}
					result = true;
				}
			}
			catch (Exception ex)
			{
				Utils.LogException(ex);

				result = false;
			}

			return result;
		}
	}
}
