/*
 * Turns a packed tick history buffer in the BinaryHistoryCodec layout into Renko bricks, appending
 * to and updating the interval list carried by the request. Records between From and To are read
 * in order, and each price is tested against an upper and a lower line; every crossing closes a
 * brick and shifts both lines by one brick. The newest brick stays open and is reshaped by prices
 * that cross nothing, and a later call resumes from it. When the original period differs from the
 * base period, prices are first aggregated into intervals.
 */
using App.Quotes.Serialization;
using HistoryRequests;
using Charting3;
using System;
using System.Collections.Generic;

namespace HistoryBuilders
{
	/// <summary>
	/// Inherits the codec for its field-size constants, PriceScales and GetRecordSize, which it
	/// uses to read the same record layout.
	/// </summary>
	internal class RenkoBarBuilder : BinaryHistoryCodec, BarParser
	{
		List<Charting3.BaseInterval> BarParser.Search(HistoryRequestParams parameters)
		{
			return BuildRenkoBars(parameters);
		}

		public List<Charting3.BaseInterval> BuildRenkoBars(HistoryRequestParams parameters)
		{
			byte[] bytes = parameters.Bytes;
			int basePeriod = parameters.BasePeriod;
			int originalPeriod = parameters.OriginalPeriod;
			long from = parameters.From;
			long to = parameters.To;
			List<Charting3.BaseInterval> listBI = parameters.Intervals;
			Charting3.HistoryRequest historyParams = parameters.HistoryParams;

			// HistoryType also picks the price: 1 takes the bid from quote records and other
			// values take the ask, and 4 makes aggregation use Quote3Message instead of
			// Quote1Message.
			int divider = historyParams.Options.HistoryType;
			var point = historyParams.Instrument;
			long delta = (100);
			double pointSize = 0.00001;
			var renkoParams = new Charting3.RenkoSettings(historyParams.Options.AdditionalKey);

			if (point == null) {
				// Without an instrument the point size comes from the buffer's precision byte,
				// e.g. 4 digits gives 0.0001; zero keeps the 0.00001 default.
				int pointDigits = bytes[22];
				if (pointDigits > (0)) {
					pointSize = 1d / Math.Pow(10d, pointDigits);
				}
			} else {
				pointSize = point.PointSize;
			}

			// Brick height in price units, e.g. BrickSize 10 with a 0.0001 point gives 0.0010.
			double renkoSize = renkoParams.BrickSize * pointSize;
			double priceReversalAdvanced = 0;
			double priceCorrectionAdvanced = 0;

			if (renkoParams.Style == (com.TalnoNor.Trading.cash.RenkoStyle.AdvancedClassic)
				|| renkoParams.Style == (com.TalnoNor.Trading.cash.RenkoStyle.AdvancedHighLow)) {
				// In points, each amount is the brick size minus the given percentage of it,
				// rounded half away from zero: BrickSize 10 with Inversion 30 gives 10 - 3 = 7.
				// The thresholds subtract this from a full brick, so a reversal then triggers 3
				// points beyond the line.
				priceReversalAdvanced = (double)(renkoParams.BrickSize - Math.Round((decimal)(renkoParams.Inversion / 100d * renkoParams.BrickSize), MidpointRounding.AwayFromZero));
				priceCorrectionAdvanced = (double)(renkoParams.BrickSize - Math.Round((decimal)(renkoParams.Extension / 100d * renkoParams.BrickSize), MidpointRounding.AwayFromZero));

				// A zero percentage leaves the full brick size, which would put the threshold on
				// the line itself; it is cut to one point less so at least one point of movement
				// is needed, except for a one-point brick.
				if (priceReversalAdvanced == (renkoParams.BrickSize)) {
					priceReversalAdvanced = renkoParams.BrickSize > (1) ? renkoParams.BrickSize - (1) : renkoParams.BrickSize;
				}
				if (priceCorrectionAdvanced == (renkoParams.BrickSize)) {
					priceCorrectionAdvanced = renkoParams.BrickSize > (1) ? renkoParams.BrickSize - (1) : renkoParams.BrickSize;
				}

				priceReversalAdvanced *= pointSize;
				priceCorrectionAdvanced *= pointSize;
			} else {
				priceReversalAdvanced = priceCorrectionAdvanced = (0);
			}

			bool resetByExtremums = renkoParams.NewBoxOnBreak;
			bool handlePriceGaps = renkoParams.ShowWicks;

			double fact;
			double maxPrice = (0);
			double minPrice = double.MaxValue;
			double resultMinPrice;
			double resultMaxPrice;
			double upperThreshold;
			double lowerThreshold;

			Charting3.RenkoBar bi = null;
			Charting3.RenkoBar lastBi = null;
			double upLine = (0);
			double downLine = (0);
			TrendDirection type = TrendDirection.None;
			TrendDirection prevType = TrendDirection.None;

			// When resuming, an open last brick becomes lastBi to be reshaped, and the closed
			// brick before it supplies the lines and the trend; with only an open brick, the lines
			// come from it and no trend is set.
			if (listBI.Count > (0)) {
				bi = (Charting3.RenkoBar)listBI[listBI.Count - (1)];
				if (!bi.IsClosed) {
					lastBi = bi;
					bi = listBI.Count > (1) ? (Charting3.RenkoBar)(listBI[listBI.Count - (2)]) : null;
				}
				if (bi != null) {
					double p1 = bi.Values[1];
					double p0 = bi.Values[0];
					upLine = (p1 > p0 ? p1 : p0);
					downLine = (p1 < p0 ? p1 : p0);
					prevType = p0 < p1 ? TrendDirection.Up : TrendDirection.Down;
				}
				if (lastBi != null && bi == null) {
					double p1 = lastBi.Values[1];
					double p0 = lastBi.Values[0];
					upLine = (p1 > p0 ? p1 : p0);
					downLine = (p1 < p0 ? p1 : p0);
					prevType = TrendDirection.None;
				}
			}

			double[] buffRow = new double[6];  // массив для записи цен в historyStorage
			buffRow[5] = 0d;
			double realValue = 0;
			// Count of trade ticks and sum of their sizes since the last brick change; both move
			// onto the brick when a line changes.
			long completeTresholds = 0;

			bool isNative = (originalPeriod == basePeriod);
			Charting3.BaseInterval prevBI = null;

			com.TalnoNor.Trading.message.Quote1Message quote1 = null;
			com.TalnoNor.Trading.message.Quote3Message quote3 = null;
			if (!isNative) {
				prevBI = new Charting3.BaseInterval();
				if (divider != (4)) {
					quote1 = new com.TalnoNor.Trading.message.Quote1Message();
				} else {
					quote3 = new com.TalnoNor.Trading.message.Quote3Message();
				}
			}

			try {
				// Same header as the codec: trade flag at 21, precision at 22, records from 23.
				int offset = (21);

				bool isTrade = bytes[offset++] == (1);
				int precision = bytes[offset++];
				double arb = BinaryHistoryCodec.PriceScales[precision];

				for (int i = offset; i < bytes.Length; ) {
					long ticks = System.BitConverter.ToInt64(bytes, i);
					i = (i + (BinaryHistoryCodec.TimestampSize));

					// Out-of-range records are skipped together with their payload, as in the codec
					// reader.
					if (ticks < 624511296000000000L || ticks > 662380416000000000L) {
						i = (i + ((App.MarketHistory.IBarCodec)this).GetRecordSize(basePeriod, isTrade ? (1) : (0)) - (BinaryHistoryCodec.TimestampSize));
						continue;
					}

					// Tick records before From are skipped by their payload size: 29 - 8 = 21 for
					// trades and 28 - 8 = 20 for quotes.
					if (ticks < from) {
						if (basePeriod == (0)) {
							if (isTrade) {
								i = (i + (21));
							} else {
								i = (i + (20));
							}
						}
					} else {
						// The scan ends at the first record after To instead of skipping it.
						if (ticks > to) {
							break;
						}

						double price;
						double size;

						if (basePeriod == (0)) {
							if (isTrade) {
								price = System.BitConverter.ToInt32(bytes, i) / arb;
								i = (i + (BinaryHistoryCodec.IntSize));
								size = System.BitConverter.ToInt64(bytes, i);
								i = (i + (BinaryHistoryCodec.TimestampSize));

								byte direction = bytes[i++];

								int sourceId = System.BitConverter.ToInt32(bytes, i);
								i = (i + 4);

								int trades = System.BitConverter.ToInt32(bytes, i);
								i = (i + 4);
							} else {
								double bidPrice = System.BitConverter.ToInt32(bytes, i) / arb;
								i = (i + (BinaryHistoryCodec.IntSize));
								double askPrice = System.BitConverter.ToInt32(bytes, i) / arb;
								i = (i + (BinaryHistoryCodec.IntSize));
								// The quote record's size field is skipped, so size stays zero.
								size = 0;
								i = (i + (BinaryHistoryCodec.TimestampSize));

								int volume3 = System.BitConverter.ToInt32(bytes, i);
								i = (i + (BinaryHistoryCodec.IntSize));

								price = divider == (1) ? bidPrice : askPrice;
							}
						} else {
							// Only tick input is turned into bricks; with a bar base period the
							// list is returned unchanged.
							return listBI;
						}

						if (price >= (0)) {
							if (historyParams.Progress != null) {
								historyParams.Progress.ProcessedTicks = historyParams.Progress.ProcessedTicks + (1);
								// Progress is the share of the requested span already covered,
								// counting from StartTicks up to EndTicks.
								historyParams.Progress.ProcessedHistoryPercent = (100 - (int)(100L * (historyParams.EndTicks - ticks) / (historyParams.EndTicks - historyParams.StartTicks)));
							}

							if (prevBI != null) {
								if (prevBI.LeftTicks == (0)) {
									prevBI.LeftTicks = prevBI.RightTicks = ticks;
								}

								if (divider != (4)) {
									quote1.Ask = quote1.Bid = price;
									quote1.AskSize = quote1.BidSize = size;
									quote1.cTime = new DateTime(ticks);
								} else {
									quote3.Price = price;
									quote3.Size = size;
									quote3.cTime = new DateTime(ticks);
								}

								// A result of zero or less means the aggregated interval is still
								// open, so nothing reaches the bricks yet. Otherwise the completed
								// interval's close, volume and end time replace the current tick,
								// and a fresh interval is seeded with the quote that completed the
								// old one.
								if ((divider != (4) ? prevBI.AddMessage(quote1, divider, originalPeriod, null) : prevBI.AddMessage(quote3, divider, originalPeriod, null)) <= (0)) {
									continue;
								}

								price = prevBI.Values[1];
								size = prevBI.Volume;
								ticks = prevBI.RightTicks;
								prevBI = new Charting3.BaseInterval();

								if (divider == (4)) prevBI.AddMessage(quote3, divider, originalPeriod, null);
								else prevBI.AddMessage(quote1, divider, originalPeriod, null);
							}

							bool lineChanged = false;

							if (listBI.Count == (0)) {
								// первая заявка, генерим первый кирпич
								upLine = downLine = price;

								buffRow[0] = ticks;
								buffRow[1] = price;
								buffRow[2] = price;
								buffRow[3] = price;
								buffRow[4] = price;
								lastBi = new Charting3.RenkoBar(buffRow, (basePeriod == (0)) ? -1
									: basePeriod,
									(0));
								lastBi.IsClosed = (false);
								lastBi.SetBorders(ticks, ticks + delta);  // отметка о полноте кирпича диапазоном таймкалбэков для поддержки сетки
								listBI.Add(lastBi);
							} else {
								// One price can cross several lines; each pass emits one brick and
								// moves the lines, and the loop exits only through the no-crossing
								// branch. With no advanced offsets, a 0.0010 brick and both lines
								// at 1.0000, a price of 1.0025 gives up bricks to 1.0010 and
								// 1.0020, then an open brick from 1.0020 to 1.0025.
								while (true) {
									if (prevType == TrendDirection.Down) {
										// Thresholds are computed in decimal so sums of
										// point-sized steps compare with the price without binary
										// rounding drift. After a down brick the upper threshold
										// uses the reversal amount and the lower one the extension
										// amount, and the reverse after an up brick.
										upperThreshold = (double)((decimal)(upLine) + ((decimal)(renkoSize) - (decimal)(priceReversalAdvanced)));
										lowerThreshold = (double)((decimal)(downLine) - ((decimal)(renkoSize) - (decimal)(priceCorrectionAdvanced)));
									} else if (prevType == TrendDirection.Up) {
										upperThreshold = (double)((decimal)(upLine) + ((decimal)(renkoSize) - (decimal)(priceCorrectionAdvanced)));
										lowerThreshold = (double)((decimal)(downLine) - ((decimal)(renkoSize) - (decimal)(priceReversalAdvanced)));
									} else {
										upperThreshold = (double)((decimal)(upLine) + (decimal)(renkoSize));
										lowerThreshold = (double)((decimal)(downLine) - (decimal)(renkoSize));
									}

									// NewBoxOnBreak makes the crossing strict, so a price exactly
									// on the threshold does not yet form a brick.
									if (resetByExtremums ? price > upperThreshold : price >= upperThreshold) {
										type = TrendDirection.Up;
									} else if (resetByExtremums ? price < lowerThreshold : price <= lowerThreshold) {
										type = TrendDirection.Down;
									} else {
										type = TrendDirection.None;
									}

									// A change of direction shifts the brick by the reversal
									// amount and a continuation by the extension amount; both are
									// zero outside the advanced styles.
									if (prevType == TrendDirection.Down && type == TrendDirection.Up || prevType == TrendDirection.Up && type == TrendDirection.Down) {
										fact = priceReversalAdvanced;
									} else {
										fact = priceCorrectionAdvanced;
									}

									maxPrice = maxPrice > price ? maxPrice : price;
									minPrice = minPrice < price ? minPrice : price;

									if (type == TrendDirection.Up) {
										// бычий тренд
										// рисуем диагональ на покупку
										downLine = (double)((decimal)(upLine) - (decimal)(fact));
										upLine = (double)((decimal)(upLine) + (decimal)(renkoSize) - (decimal)(fact));

										resultMinPrice = handlePriceGaps && minPrice < downLine ? minPrice : downLine;

										// An existing open brick is closed in place as this brick
										// instead of adding a new entry.
										if (lastBi != null) {
											bi = lastBi;
											bi.Values[0] = downLine;
											bi.Values[1] = upLine;
											bi.Values[2] = upLine;
											bi.Values[3] = resultMinPrice;
											bi.IsClosed = true;
											lastBi = null;
										} else {
											buffRow[0] = ticks;
											buffRow[1] = downLine;
											buffRow[2] = upLine;
											buffRow[3] = upLine;
											buffRow[4] = resultMinPrice;
											bi = new Charting3.RenkoBar(buffRow, (basePeriod == (0)) ? -1
											: basePeriod,
											(0));
											listBI.Add(bi);
											bi.LeftTicks = ticks;
											bi.RightTicks = (ticks + delta);
										}

										if (ticks > bi.RightTicks) {
											bi.RightTicks = ticks;
										}

										lineChanged = (true);
									} else if (type == TrendDirection.Down) {
										// медвежий тренд
										// рисуем диагональ на продажу
										upLine = (double)((decimal)(downLine) + (decimal)(fact));
										downLine = (double)((decimal)(downLine) + (decimal)(fact) - (decimal)(renkoSize));

										resultMaxPrice = handlePriceGaps && maxPrice > upLine ? maxPrice : upLine;

										if (lastBi != null) {
											bi = lastBi;
											bi.Values[0] = upLine;
											bi.Values[1] = downLine;
											bi.Values[2] = resultMaxPrice;
											bi.Values[3] = downLine;
											bi.IsClosed = true;
											lastBi = null;
										} else {
											buffRow[0] = ticks;
											buffRow[1] = upLine;
											buffRow[2] = downLine;
											buffRow[3] = resultMaxPrice;
											buffRow[4] = downLine;
											bi = new Charting3.RenkoBar(buffRow, (basePeriod == (0)) ? -1
											: basePeriod,
											(0));

											listBI.Add(bi);
											bi.LeftTicks = ticks;
											bi.RightTicks = (ticks + delta);
										}

										if (ticks > bi.RightTicks) {
											bi.RightTicks = ticks;
										}

										lineChanged = (true);
									} else  // горизонтальная линия
									  {
										if (price <= upLine && price >= downLine) {
											// линии нет, оставляем только тени
											buffRow[0] = ticks;
											buffRow[1] = price;
											buffRow[2] = price;
											buffRow[3] = price;
											buffRow[4] = price;
										} else if (price > upLine) {
											// верхняя горизонталь
											buffRow[0] = ticks;
											buffRow[1] = upLine;
											buffRow[2] = price;
											buffRow[3] = price;
											buffRow[4] = upLine;
										} else {
											// нижняя горизонталь
											buffRow[0] = ticks;
											buffRow[1] = downLine;
											buffRow[2] = price;
											buffRow[3] = downLine;
											buffRow[4] = price;
										}

										if (lastBi == null) {
											lastBi = new Charting3.RenkoBar(buffRow, (basePeriod == (0)) ? -1
											: basePeriod,
											(0));
											lastBi.IsClosed = (false);
											listBI.Add(lastBi);
										} else {
											lastBi.Values[0] = buffRow[1];
											lastBi.Values[1] = buffRow[2];
											lastBi.Values[2] = buffRow[3];
											lastBi.Values[3] = buffRow[4];
										}

										if (ticks > lastBi.RightTicks) {
											lastBi.RightTicks = ticks;
										}
										break;
									}

									// Extremes restart for the next brick, and ticks step by 100
									// so bricks made from one price keep distinct, increasing
									// times.
									maxPrice = 0;
									minPrice = double.MaxValue;
									prevType = type;
									ticks = ticks + delta;
								}
							}

							if (isTrade) {
								completeTresholds++;
								realValue = realValue + size;
								// When one tick produces several bricks, only the last one
								// receives the accumulated count and volume.
								if (lineChanged) {
									bi.TickCount = completeTresholds;
									bi.Volume = bi.Volume + realValue;
									completeTresholds = 0;
									realValue = 0;
								}
							}
						}
					}
				}
			} catch (Exception) {
				throw;
			}

			return listBI;
		}

		/// <summary>
		/// Direction of the last brick, where None means no trend has been set or no line was
		/// crossed.
		/// </summary>
		private enum TrendDirection : int
		{
			None = 0,
			Up = 1,
			Down = 2,
		}
	}
}
