/*
 * Fetches chart history through the parent gateway's CmdGetHistory, passing CallbackRequestData so
 * that each request ends in readHistory, which pulls a snapshot from the gateway's data stream,
 * spreads duplicate tick times, sorts and trims the list. RequestHistory issues one or two
 * requests depending on the chart's history type and aggregation, then for types 1001 and 1002
 * merges the two series into one. MidLineProcess may fetch a missing series and hand both to the
 * spread logic. LoadHistory runs all this on a copy of the parameters and copies only the last-bar
 * time back. HandleReloadHistoryId sends a request and waits for its reply through the shared
 * MessageCaches, and DispatchMessage passes two broker message types on to the gateway.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using com.TalnoNor.Trading.cash;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using FieldModel;
using HistoryData;
using HistoryUpdating;
using InstrumentModels;
using Logging;
using Messages3;
using ReloadHistory;
using SpreadHistory;
using LorbeVik.Cache.Instruments;
using TalnoNor.Messages;

namespace App.Messaging
{
    internal partial class HistoryLoader
    {
        /// <summary>
        /// Used only by HandleReloadHistoryId, to wait for the server reply that matches a sent
        /// request.
        /// </summary>
        readonly MessageCaches wrapperManager;

        /// <summary>
        /// Parent is the gateway that every history request, send and callback in this class goes
        /// through.
        /// </summary>
        public HistoryLoader(App.Trading.Gateway.ZaltalixGateway parent, MessageCaches wrapperManager)
        {
            this.Parent = parent;
            this.wrapperManager = wrapperManager;
        }
        #region History.cs

        /// <summary>
        /// Bar charts get an extra pass: the last buffered timestamp is read before the request and
        /// used afterwards to adjust the returned bars.
        /// </summary>
        public List<Charting3.BaseInterval> LoadHistory(HistoryParams historyParams)
        {
            // Stays 1 unless the bar-chart path overwrites it from the buffer.
            int lastTimestamp = 1;
            int periodValue = historyParams.GetChart().GetAggregationValue();
            bool bLast1000BarsHistory = historyParams.GetChart().GetChartType() == ChartDataType.BarChart;

            //History Params
            HistoryParams historyParamsClone = new HistoryParams(historyParams);
            if (bLast1000BarsHistory)
            {
                // Reads from the clone, so the caller's parameters keep their state while the
                // request runs.
                CandleSeries.GetLastTimestampFromBuffer(historyParamsClone, out lastTimestamp);
            }

            List<Charting3.BaseInterval> resultList = RequestHistory(historyParamsClone);
            if (bLast1000BarsHistory)
            {
                // May replace the whole list, so the result of RequestHistory is not returned as
                // is for bar charts.
                resultList = HistoryBars.UpdateHistoryBarsForLast(resultList, lastTimestamp, periodValue, historyParamsClone);
            }

            // The clone is the object the requests actually modified, so its last-bar time is
            // copied back to the caller.
            historyParams.SetLastHistoryBarTime(historyParamsClone.GetCurrentLastHistoryBarTime());

            return resultList;
        }

        /// <summary>
        /// Fills up to two series in a BidAskStructure, lets MidLineProcess complete them,
        /// optionally merges them into ListBar, and returns ListAskBar for type 1000 or ListBar for
        /// any other type.
        /// </summary>
        public List<Charting3.BaseInterval> RequestHistory(HistoryParams historyParams)
        {
            var bidAskStructure = new BidAskStructure();

            // Types 1001 and 1002 with a non-zero aggregation need both series, so two requests
            // are made with request-range values 1 and 1000.
            if (historyParams.GetChart().GetAggregationValue() != 0 && (historyParams.GetChart().HistoryType == 1001 || historyParams.GetChart().HistoryType == 1002))
            {
                var bidHistoryParams = new HistoryParams(historyParams);
                // One parameter copy serves both calls; its range is reset before the second call.
                bidHistoryParams.SetRequestRange(new HistoryRequestRange(historyParams.GetChart().GetAggregationValue(), 1));
                bidAskStructure.ListBar = Parent.CmdGetHistory(bidHistoryParams, CallbackRequestData, CancellationToken.None);

                bidHistoryParams.SetRequestRange(new HistoryRequestRange(historyParams.GetChart().GetAggregationValue(), 1000));
                bidAskStructure.ListAskBar = Parent.CmdGetHistory(bidHistoryParams, CallbackRequestData, CancellationToken.None);
            }
            else
            {
                if (historyParams.GetChart().HistoryType == 1000)
                {
                    // Type 1000 results go into ListAskBar, the list that the final return picks
                    // for that type.
                    bidAskStructure.ListAskBar = Parent.CmdGetHistory(historyParams, CallbackRequestData, CancellationToken.None);
                }
                else
                {
                    bidAskStructure.ListBar = Parent.CmdGetHistory(historyParams, CallbackRequestData, CancellationToken.None);
                }
            }
            // Only fetches a series that is still null, so series already loaded here are not
            // requested again.
            MidLineProcess(historyParams, bidAskStructure);

            if (historyParams.GetChart().HistoryType == 1001 || historyParams.GetChart().HistoryType == 1002)
            {
                List<Charting3.BaseInterval> resultList = new List<Charting3.BaseInterval>();
                int i = 0;
                double[] array = new double[7];

                for (int index = 0; index < bidAskStructure.ListBar.Count; index++)
                {
                    Charting3.BaseInterval bidBar = bidAskStructure.ListBar[index];
                    // With zero aggregation no ask series was requested, so each bid bar becomes
                    // one output bar from its own first two buffer values: for 1001 their average,
                    // otherwise the larger; e.g. 1.2 and 1.4 give 1.3 or 1.4.
                    if (historyParams.GetChart().GetAggregationValue() == 0)
                    {
                        array[0] = bidBar.LeftTicks;
                        array[1] = array[2] = (historyParams.GetChart().HistoryType == 1001) ? bidBar.Buffer[0] / 2 + bidBar.Buffer[1] / 2 : Math.Max(bidBar.Buffer[0], bidBar.Buffer[1]);
                        array[3] = 0;
                        array[4] = array[5] = bidBar.Volume;
                        array[6] = bidBar.Volume;
                        resultList.Add(new Charting3.BaseInterval(array, historyParams.GetChart().GetAggregationValue(), 0));
                        continue; // current bar processing completed
                    }

                    // Merging stops once the ask list is used up; later bid bars are dropped.
                    if (i >= bidAskStructure.ListAskBar.Count)
                        break;

                    Charting3.BaseInterval askBar = bidAskStructure.ListAskBar[i];
                    // Output is made only where the bid bar and the ask bar at i share LeftTicks;
                    // i moves on only after a match, so a bid bar with no equal ask bar yields
                    // nothing.
                    if (bidBar.LeftTicks == askBar.LeftTicks)
                    {
                        array[0] = bidBar.LeftTicks;
                        if (historyParams.GetChart().HistoryType == 1001)
                        {
                            // Type 1001 averages each of the four buffer slots, e.g. bid 1.10 and
                            // ask 1.12 give 1.11.
                            array[1] = bidBar.Buffer[0] / 2 + askBar.Buffer[0] / 2;
                            array[2] = bidBar.Buffer[1] / 2 + askBar.Buffer[1] / 2;
                            array[3] = bidBar.Buffer[2] / 2 + askBar.Buffer[2] / 2;
                            array[4] = bidBar.Buffer[3] / 2 + askBar.Buffer[3] / 2;
                        }
                        else
                        {
                            // Type 1002 keeps the bid's first two slots, the larger third slot and
                            // the smaller fourth slot.
                            array[1] = bidBar.Buffer[0];
                            array[2] = bidBar.Buffer[1];
                            array[3] = Math.Max(bidBar.Buffer[2], askBar.Buffer[2]);
                            array[4] = Math.Min(bidBar.Buffer[3], askBar.Buffer[3]);
                        }
                        array[5] = bidBar.Volume;
                        resultList.Add(new Charting3.BaseInterval(array, historyParams.GetChart().GetAggregationValue(), 0));
                        i++;
                    }
                }
                // The merged list replaces ListBar, which the final return selects for 1001 and
                // 1002.
                bidAskStructure.ListBar = resultList;
            }

            return (historyParams.GetChart().HistoryType == 1000) ? bidAskStructure.ListAskBar : bidAskStructure.ListBar;
        }


        /// <summary>
        /// Runs only for a known instrument whose chart has a non-empty spread plan for it, and not
        /// for history type 4; it then fills any missing series and passes both lists to the spread
        /// logic.
        /// </summary>
        void MidLineProcess(HistoryParams historyParams, BidAskStructure bidAskStructure)
        {
            global::Trading.Orders.IInstrument staticParamsMessage = historyParams.GetInstrument();
            bool isNeedGetMidLine = staticParamsMessage != null
                             && historyParams.GetChart().SpreadPlan != null && historyParams.GetChart().SpreadPlan.IsNotEmptyPlan(staticParamsMessage.InstrumentDescription)
                             && historyParams.GetChart().HistoryType != 4;
            if (isNeedGetMidLine)
            {
                // The plan decides, per instrument and history type, whether missing series must
                // be fetched; without that, the spread logic gets the lists as they are, nulls
                // included.
                var isNeedGetMidLine2 = historyParams.GetChart().SpreadPlan.IsNeedLoadHistoryForSpread(staticParamsMessage.InstrumentDescription, historyParams.GetChart().HistoryType);

                // Same request-range values as in RequestHistory: 1000 for the ask list, 1 for the
                // bid list.
                if (bidAskStructure.ListAskBar == null && isNeedGetMidLine2)
                {
                    var historyParamsAsk = new HistoryParams(historyParams);
                    historyParamsAsk.SetRequestRange(new HistoryRequestRange(historyParams.GetChart().GetAggregationValue(), 1000));
                    bidAskStructure.ListAskBar = Parent.CmdGetHistory(historyParamsAsk, CallbackRequestData, CancellationToken.None);
                }
                if (bidAskStructure.ListBar == null && isNeedGetMidLine2)
                {
                    var HistoryParamsBid = new HistoryParams(historyParams);
                    HistoryParamsBid.SetRequestRange(new HistoryRequestRange(historyParams.GetChart().GetAggregationValue(), 1));
                    bidAskStructure.ListBar = Parent.CmdGetHistory(HistoryParamsBid, CallbackRequestData, CancellationToken.None);
                }

                SpreadSpecLogic.FillInInterfaceArrayUsingQuotesLegs(historyParams, bidAskStructure.ListBar, bidAskStructure.ListAskBar, staticParamsMessage);
            }
        }

        /// <summary>
        /// Every CmdGetHistory call in this class ends here. A request with a time range gets a
        /// very large BarsCount, so the count is not what limits it.
        /// </summary>
        List<Charting3.BaseInterval> CallbackRequestData(HistoryParams historyParams, CancellationToken token)
        {
            if (historyParams.HasTimeRange())
            {
                historyParams.BarsCount = 999999;
            }
            return readHistory(Parent, historyParams);

        }
        #endregion

        #region GetReloadHistoryRequestIDMsg
        /// <summary>
        /// Returns without setting any result if the message is null, the request does not fit the
        /// server's field count, or the server rejects it; if no usable reply arrives, an empty
        /// ReloadHistoryId is set.
        /// </summary>
        public void HandleReloadHistoryId(global::Connections.TradeMessage2 getHistoryReloadIdMsg)
        {
            if (getHistoryReloadIdMsg == null)
                return;

            HistoryParams historyParams = getHistoryReloadIdMsg.GetHistoryParams();
            long orderID = getHistoryReloadIdMsg.OrderId;

            // Converts a copy so the message's own parameters are left unchanged; a null result
            // skips all instrument and period fields.
            TradeRecord hstInfo = convertHistoryParams(new HistoryParams(historyParams));

            HistoricalBarsRequest m = new HistoricalBarsRequest();
            if (!m.IsWithinServerFields(Parent.ServerFieldCount))
                return;

            m.SetSeqNum(orderID);

            if (hstInfo != null)
            {
                InstrumentDescription instrument = hstInfo.Instrument;
                if (instrument != null)
                {
                    // A negative TradableId means the numeric InstrumentId is sent instead; if
                    // that id does not parse as an int, neither id is set.
                    if (Convert.ToInt64(instrument.TradableId) < 0)
                    {
                        int tmpInstrumentId;

                        if (Int32.TryParse(instrument.InstrumentId, out tmpInstrumentId))
                            m.SetInstrumentId(tmpInstrumentId);
                    }
                    else
                        m.SetTradableId(instrument.TradableId);

                    m.SetRouteId(instrument.QuoteRouteId);
                }

                m.SetBarsType((byte)hstInfo.Precision);
                m.SetHistPeriod((short)hstInfo.Quantity);
            }

            // The id read from the request is also stored in it as an int, and is the key used to
            // match the reply.
            long msgId = m.ReadRequestId();
            m.SetRequestId((int)msgId);

            OrderMatcher resultIo = new OrderMatcher();
            // WaitForResponse matches replies to this holder by ReferenceId; ResultMessage is then
            // either a reject, the request echoed back, or something else.
            resultIo.ReferenceId = msgId;

            Parent.Send(m);

            wrapperManager.WaitForResponse(resultIo, 1000, 25);

            var resErrorMsg = resultIo.ResultMessage as BusinessReject;
            if (resErrorMsg != null)
            {
                Utils.LogError("GetReloadHistoryRequestID", "Error from server: " + resErrorMsg.GetComment(), cr.LogLevel.Error);
                return;
            }

            // The reply's SeqNum and StartTime become the reload id and time stored on the
            // original message.
            var resultMsg = resultIo.ResultMessage as HistoricalBarsRequest;
            if (resultMsg == null)
            {
                getHistoryReloadIdMsg.SetGetHistoryIDMsg(new global::Trading.History.ReloadHistoryId());
            }
            else
            {
                getHistoryReloadIdMsg.SetGetHistoryIDMsg(new global::Trading.History.ReloadHistoryId()
                {
                    ReloadId = resultMsg.GetSeqNum(),
                    ReloadTime = resultMsg.GetStartTime()
                });
            }
        }
        #endregion

        #region OnActualUntilTimeMessage
        void OnActualUntilTimeMessage(ActualUntilTimeMessage message)
        {
            HistoryDescription description = message.GetHistoryInfo();
            HistoryParams historyParams = message.GetHistoryParams();

            // Passes the history info, parameters and actual-until time straight to the gateway
            // callback.
            Parent.historyReceived(Parent, description, historyParams, message.GetActualUntilTime());
        }
        #endregion

        #region OnReceiveHistoryBarsArrayMessage
        void OnReceiveHistoryBarsArrayMessage(ReceiveHistoryBarsArrayMessage message)
        {
            global::Trading.Orders.IInstrument instrument = message.GetInstrument();
            var historyInfo = message.GetHistoryInfo();
            HistoryParams historyParams = message.GetHistoryParams();

            // The chart's period and history type are overwritten with the message's values before
            // the gateway sees the parameters.
            historyParams.GetChart().ChangeChartPeriodType(message.GetAggregationValue());
            historyParams.GetChart().HistoryType = message.GetHistoryType();

            Parent.tickReceived(Parent, instrument, historyInfo, historyParams);
        }

        #endregion

        #region DispatchMessage
        /// <summary>
        /// Only the two listed message types are handled; any other type is ignored.
        /// </summary>
        public void DispatchMessage(BrokerResponseWriter message)
        {
            switch (message.GetMessageType())
            {
                case BrokerMessageType.ActualUntilTime:
                    OnActualUntilTimeMessage((ActualUntilTimeMessage)message);
                    return;
                case BrokerMessageType.ReceiveHistoryBarsArray:
                    OnReceiveHistoryBarsArrayMessage((ReceiveHistoryBarsArrayMessage)message);
                    return;
            }
        }
        #endregion

        #region History Process

        /// <summary>
        /// Any exception, or a null, overflowed or invalid result, yields an empty list rather than
        /// null, so callers can always read Count.
        /// </summary>
        List<Charting3.BaseInterval> readHistory(App.Trading.Gateway.ZaltalixGateway stream, HistoryParams historyParams)
        {
            try
            {
                List<Charting3.BaseInterval> list = new List<Charting3.BaseInterval>();

                var dateTimeNow = Utils.ServerUtcTime;

                PositionFilter snapshot = stream.DataStream.GetHistory(convertHistoryParams(historyParams));
                // Logs how long the data-stream call took.
                App.Messaging.TraceLog.Trace("Get list time: " + (Utils.ServerUtcTime - dateTimeNow));

                if (snapshot == null)
                {
                    return new List<Charting3.BaseInterval>();
                }

                // A set IsVisible flag is handled as a server queue overflow: the limit flag is
                // set on the parameters and no bars are returned.
                if (snapshot.IsVisible)
                {
                    historyParams.SetHistoryBarsCountLimitExceeded(true);
                    Utils.LogError("BusinessRejectMessage: Server history queue was overflowed");
                    return new List<Charting3.BaseInterval>();
                }

                // The last-message flag is taken from the snapshot only when the server supplied
                // it.
                if (snapshot.IsConfirmed.HasValue)
                {
                    historyParams.SetLastHistoryMessageTime(snapshot.IsConfirmed.Value);
                }

                if (snapshot.Items != null)
                {
                    list = snapshot.Items;
                }

                // Checked after the snapshot flags are stored, so those flags stay set even when
                // the request is rejected here.
                if (!historyParams.CheckForValidHistoryRequest())
                {
                    return new List<Charting3.BaseInterval>();
                }
                try
                {
                    // For tick data, runs of entries with the same time are spread apart before
                    // sorting. Entries at indices 1, 2 and 3 all at time T: for i = 3, index 2
                    // becomes T+100 and index 1 becomes T+200 ticks; j stops above 0, so the first
                    // entry keeps its time.
                    if (list.Count > 1 && historyParams.GetChart().GetAggregationValue() == 0)
                    {
                        for (int i = list.Count - 1; i >= 0; i--)
                        {
                            if (i != 0)
                            {
                                int j = i - 1;
                                long addTicks = 100;
                                for (; j > 0; j--)
                                {
                                    if (list[j].LeftTicks != list[i].LeftTicks)
                                        break;
                                    // One DateTime tick is 100 nanoseconds, so each step adds 10
                                    // microseconds; a time outside DateTime's range throws and
                                    // lands in the catch below.
                                    list[j].LeftTicks = new DateTime(list[j].LeftTicks + addTicks, DateTimeKind.Utc).Ticks;
                                    addTicks += 100;
                                }
                            }
                        }
                    }

                    App.Messaging.TraceLog.Trace("Start Sort");
                    // Order comes from BaseInterval's own comparison; if sorting throws, the list
                    // is left in its current order and only logged.
                    list.Sort();
                    App.Messaging.TraceLog.Trace("End Sort");
                }
                catch
                {
                    Utils.LogError("Can't sort history");
                }

                App.Messaging.TraceLog.Trace("Start Filter Bars");
                filterBars(list, historyParams);
                App.Messaging.TraceLog.Trace("End Filter Bars");

                // When the last bar is requested, the loaded edge bar's time is written back as
                // the start or end of the range, depending on the load direction.
                if (historyParams.IsLoadHistoryLastBar() && list.Count > 0)
                {
                    if (historyParams.GetDirectionHistory() == HistoryParams.TradeCategory.LoadHistoryForward)
                    {
                        historyParams.StartTimeStampBar = list[0].LeftTicks;
                    }
                    else
                    {
                        historyParams.EndTimeStampBar = list[list.Count - 1].RightTicks;
                    }

                    // Marks that the last bar time, not the last message time, now describes this
                    // result.
                    historyParams.SetLastHistoryMessageTime(false);
                    historyParams.SetLastHistoryBarTime(true);
                }

                return list;
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
                return new List<Charting3.BaseInterval>();
            }
        }
        /// <summary>
        /// Trims the list in place. The overall cap and the bar-count limit remove entries from the
        /// front, the ones that sort first; e.g. 12 bars with BarsCount 10 lose the first 2. A time
        /// range is applied instead of the bar-count limit.
        /// </summary>
        void filterBars(List<Charting3.BaseInterval> data, HistoryParams historyParams)
        {
            // Bar count filter
            if (data.Count > CandleSeries.MAX_BARS_TO_READ && !historyParams.IsToOvernightMode())
            {
                Utils.LogError("MAX_BARS_TO_READ limit reached, removing extra bars");
                data.RemoveRange(0, data.Count - CandleSeries.MAX_BARS_TO_READ);
            }

            // Historical depth filter
            if (historyParams.HasTimeRange())
            {
                // Start timestamp bar filter
                int i = 0;
                // Drops leading bars that end before the range start; a bar that overlaps the
                // start is kept.
                while (i < data.Count && data[i].RightTicks < historyParams.StartTimeStampBar)
                    i++;
                if (i > 0)
                    data.RemoveRange(0, i);

                // Stop timestamp bar filter
                i = data.Count - 1;
                // Walks back from the end past bars that begin after the range end; an empty list
                // gives i = -1 and nothing is removed.
                while (i >= 0 && data[i].LeftTicks > historyParams.EndTimeStampBar)
                    i--;
                if (i < data.Count - 1)
                    data.RemoveRange(i + 1, data.Count - i - 1);
            }
            else if (data.Count > historyParams.BarsCount)
                data.RemoveRange(0, data.Count - historyParams.BarsCount);
        }

        /// <summary>
        /// Returns null for null parameters or when the gateway has no SubscriptionStream;
        /// readHistory then passes that null on to GetHistory.
        /// </summary>
        TradeRecord convertHistoryParams(HistoryParams historyParams)
        {
            if (historyParams == null)
                return null;

            if (Parent.SubscriptionStream == null)
                return null;

            TradeRecord msg = new TradeRecord();

            msg.Instrument = historyParams.GetInstrumentDescription();

            // Null-conditional access leaves Symbol null when the business processor is missing.
            msg.Symbol = Parent?.BusinessProcessor?.OpenedMode;

            msg.FilledQuantity = historyParams.GetChart().GetAggregationValue();

            // The aggregation value is kept as is in FilledQuantity and mapped to its server form
            // in Quantity; the history type is treated the same way in Decimals and Precision.
            msg.Quantity = ChartPeriodTypeCollection.GetServerValue(msg.FilledQuantity);

            msg.Decimals = historyParams.GetChart().HistoryType;
            msg.Precision = InstrumentMessage.GetServerHistoryType(msg.Decimals);

            msg.Note = historyParams.DatelastQuote;
            msg.Comment = historyParams.LoadDataMessageUntilTime;

            // Either a time range or a bar count is sent, never both.
            if (historyParams.HasTimeRange())
            {
                msg.StartedAt = historyParams.StartTimeStampBar;
                msg.EndedAt = historyParams.EndTimeStampBar;
            }
            else
                msg.Priority = historyParams.BarsCount;

            msg.IsClosed = historyParams.IsToOvernightMode();
            msg.Category = historyParams.GetDirectionHistory();

            return msg;
        }
        #endregion
    }
}
