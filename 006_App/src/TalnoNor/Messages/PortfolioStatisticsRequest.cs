/*
 * Code-479 request for one portfolio's statistics of a chosen type over an optional date range,
 * sent without a session. RequestPortfolioStatistics fills the request from a Connections request,
 * sends it to the given address and writes the outcome back into that same object. On success it
 * sets IsLast to true and builds a Payload from the response's repeating groups. On a reject or
 * when there is no usable response, it sets IsLast to false and puts an error text in azpe.
 */
using System;
using System.Collections.Generic;

using com.TalnoNor.Trading.message;
using App.Messaging;
using FieldModel;

namespace TalnoNor.Messages {
    class PortfolioStatisticsRequest : TradeMessageBase {
        /// <summary>
        /// PortfolioId is stored under the AccountId field.
        /// </summary>
        public int PortfolioId {
            get {
                return (int)this.GetField(fieldIds.AccountId);
            }
            set {
                this.SetField(fieldIds.AccountId, value);
            }
        }
        /// <summary>
        /// The type is written as a byte but read by unboxing straight to PortfolioStatisticsType,
        /// which works only if that enum's underlying type is byte.
        /// </summary>
        public PortfolioStatisticsType StatisticsType {
            get {
                return (PortfolioStatisticsType)this.GetField(fieldIds.Type);
            }
            set {
                this.SetField(fieldIds.Type, (byte)value);
            }
        }
        public DateTime? FromDate {
            get {
                return ((DateTime?)this.GetField(fieldIds.StartTime));
            }
            // A null date leaves the field unset rather than clearing it, so assigning null after
            // a date keeps the earlier date.
            set {
                if(value.HasValue) {
                    this.SetField(fieldIds.StartTime, value.Value);
                }
            }
        }
        public DateTime? ToDate {
            get {
                return ((DateTime?)this.GetField(fieldIds.EndTime));
            }
            set {
                if(value.HasValue) {
                    this.SetField(fieldIds.EndTime, value.Value);
                }
            }
        }

        public PortfolioStatisticsRequest() : this(new FieldSet()) {
        }

        public PortfolioStatisticsRequest(FieldSet fieldSet) : base(fieldSet) {
            this.Code = 479;
        }

        public static void RequestPortfolioStatistics(string address, bool useSSL, global::Connections.PortfolioStatisticsRequest message) {
            // With no address nothing is sent: IsLast is set to false and azpe is left untouched.
            if(string.IsNullOrEmpty(address)) {
                message.IsLast = false;
                return;
            }

            // int.Parse throws on a non-numeric account id before the request is built.
            var req = new PortfolioStatisticsRequest() {
                PortfolioId = int.Parse(message.AccountId),
                StatisticsType = message.StatisticsType,
                FromDate = message.StartTime,
                ToDate = message.EndTime
            };
            // A fresh request id is assigned before sending. The result is cast with as, so
            // anything other than a PortfolioStatisticsResponse falls through to the error branch
            // below.
            req.AssignRequestId();
            var res = SocketConnector.SendSessionLess(req, address, useSSL);
            var accepted = res as PortfolioStatisticsResponse;

            if(accepted != null) {
                message.IsLast = true;
                // data stays null for any type not listed in the switch, so Payload is then null
                // while IsLast is true.
                object data = null;

                switch(message.StatisticsType) {
                    case PortfolioStatisticsType.PortfolioGrowth:
                    case PortfolioStatisticsType.InvestedAmount:
                        // Growth and invested amount read group 86 as time and amount points.
                        var ticks = accepted.Fields.GetGroups<TimestampedMessage>(86);
                        var charts = new List<global::Connections.AmountResult>();

                        foreach(var tick in ticks) {
                            charts.Add(new global::Connections.AmountResult(tick.EventTime, tick.Amount));
                        }

                        data = charts;
                        break;
                    case PortfolioStatisticsType.DailyPortfolioReturn:
                    case PortfolioStatisticsType.MonthlyPortfolioReturn:
                    case PortfolioStatisticsType.DailyCashReturn:
                    case PortfolioStatisticsType.MonthlyCashReturn:
                    case PortfolioStatisticsType.Drawdowns:
                    case PortfolioStatisticsType.MaxDrawdown:
                        // The six return and drawdown types share group 87 as time and percent
                        // points.
                        var entries = accepted.Fields.GetGroups<QuoteSnapshot>(87);
                        var portEntries = new List<global::Connections.PercentResult>();

                        foreach(var entry in entries){
                            portEntries.Add(new global::Connections.PercentResult(entry.Timestamp, entry.Price));
                        }

                        // The drawdowns panel takes its series as balance series points (day, drawdown in percent).
                        data = message.StatisticsType == PortfolioStatisticsType.Drawdowns
                            ? (object)portEntries.ConvertAll(x => new App.PortfolioDrawDowns.BalanceSeriesResult(x.Date, x.Percent)) : portEntries;
                        break;
                    case PortfolioStatisticsType.MonthlyBestWorstInstrumentReturn:
                    case PortfolioStatisticsType.MonthlyBestWorstCashReturn:
                        // Best and worst returns read group 84, with each entry giving a time, a
                        // price and an amount.
                        var quantityEntries = accepted.Fields.GetGroups<QuoteUpdate>(84);
                        var details = new List<global::Connections.BestWorstResult>();

                        foreach(var entry in quantityEntries) {
                            details.Add(new global::Connections.BestWorstResult(entry.Time, entry.Price, entry.Amount));
                        }

                        data = details;
                        break;
                    case PortfolioStatisticsType.MonthlyStatistics:
                        // Monthly statistics read only the first group 83 entry. Its best and
                        // worst subgroups become the two BestWorstResult values and its summary
                        // supplies the totals; if the group is absent, data stays null.
                        var timeStatsReport = accepted.Fields.GetFirstGroup<RankingFields>(83);

                        if(timeStatsReport != null) {
                            var shortEntry = new global::Connections.BestWorstResult(timeStatsReport.BestGroup.Time, timeStatsReport.BestGroup.Price, timeStatsReport.BestGroup.Amount);
                            var longEntry = new global::Connections.BestWorstResult(timeStatsReport.WorstGroup.Time, timeStatsReport.WorstGroup.Price, timeStatsReport.WorstGroup.Amount);
                            data = new global::Connections.ResultSummary(timeStatsReport.Summary.Price, timeStatsReport.Summary.Amount, shortEntry, longEntry);
                        }

                        break;
                    case PortfolioStatisticsType.DailyInstrumentReturn:
                    case PortfolioStatisticsType.MonthlyInstrumentReturn:
                        // The daily and the monthly instrument returns read the same group 88 with
                        // four values per entry.
                        var percentsEntries = accepted.Fields.GetGroups<QuoteDetails>(88);
                        var percentStatsEntries = new List<global::Connections.TradableRouteResult>();

                        foreach(var entry in percentsEntries) {
                            percentStatsEntries.Add(
                                new global::Connections.TradableRouteResult(entry.Timestamp, entry.Price, entry.Volume, entry.QuoteRouteId)
                            );
                        }

                        data = percentStatsEntries;
                        break;
                }

                // Payload is set and the method returns here, so the error handling below runs
                // only when the response was not accepted.
                message.Payload = data;
                return;
            }

            message.IsLast = false;
            // A BusinessReject supplies its comment as the error text. Any other outcome,
            // including no response, is reported as "Timeout".
            var err = res as BusinessReject;

            if(err != null) {
                message.azpe = err.GetComment();
                return;
            }
            
            message.azpe = "Timeout";
        }
    }
}
