using System;
using System.Collections.Generic;

using com.TalnoNor.Trading.message;
using App.Messaging;
using FieldModel;

namespace TalnoNor.Messages {
    /// <summary>
    /// Asks the server for one kind of portfolio statistics over an optional date range. It is sent
    /// with code 479 and answered by PortfolioStatisticsResponse (code 480).
    /// </summary>
    class PortfolioStatisticsRequest : TradeMessageBase {
        public int PortfolioId {
            get {
                return (int)this.GetField(fieldIds.AccountId);
            }
            set {
                this.SetField(fieldIds.AccountId, value);
            }
        }
        /// <summary>
        /// Stored as a byte on the wire and cast back to the enum when read.
        /// </summary>
        public PortfolioStatisticsType StatisticsType {
            get {
                return (PortfolioStatisticsType)this.GetField(fieldIds.Type);
            }
            set {
                this.SetField(fieldIds.Type, (byte)value);
            }
        }
        /// <summary>
        /// Assigning null leaves any earlier value in place instead of clearing it.
        /// </summary>
        public DateTime? FromDate {
            get {
                return ((DateTime?)this.GetField(fieldIds.StartTime));
            }
            set {
                if(value.HasValue) {
                    this.SetField(fieldIds.StartTime, value.Value);
                }
            }
        }
        /// <summary>
        /// Same rule as FromDate: null never clears a value that is already set.
        /// </summary>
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

        /// <summary>
        /// Does one synchronous, session-less round trip and reports the outcome through message: a
        /// success flag first, then either the parsed data or an error text.
        /// </summary>
        public static void RequestPortfolioStatistics(string address, bool useSSL, Messages3.__n89d749150e1c2f8cf518c743 message) {
            // With no address nothing is sent. Only the failure flag is set, and no error text is
            // written.
            if(string.IsNullOrEmpty(address)) {
                ((Messages3.BrokerResponseWriter)message).__n4c777afcf0a86ac4fdea8d31(false);
                return;
            }

            // int.Parse throws on a non-numeric portfolio id, so that case fails before anything
            // is sent.
            var req = new PortfolioStatisticsRequest() {
                PortfolioId = int.Parse(((Messages3.BrokerResponseWriter)message).__n18ec958686c56c2d1903d28a()),
                StatisticsType = message.__nd5ff2e75e94e959aa0b9185e(),
                FromDate = message.__nafaead1ac6594ddeec883e61(),
                ToDate = message.__n043cf71843c0ed65e3eec780()
            };
            // The request id has to be assigned before sending so the reply can be matched to this
            // request.
            req.AssignRequestId();
            var res = SocketConnector.SendSessionLess(req, address, useSSL);
            // Any other reply type, or null, falls through to the failure path below.
            var accepted = res as PortfolioStatisticsResponse;

            // The success flag is written before the data, so a reader of message sees success
            // even while data is still being built.
            if(accepted != null) {
                ((Messages3.BrokerResponseWriter)message).__n4c777afcf0a86ac4fdea8d31(true);
                object data = null;

                // Each statistics type reads its own group number from the reply: 86, 87, 84, 83
                // or 88. A type not listed here leaves data null, and that null is still handed
                // on.
                switch(message.__nd5ff2e75e94e959aa0b9185e()) {
                    case PortfolioStatisticsType.GENERAL:
                    case PortfolioStatisticsType.DAILY_PL:
                        // Each group 86 entry becomes one point made of its event time and amount.
                        var ticks = accepted.Fields.GetGroups<TimestampedMessage>(86);
                        var charts = new List<Messages3.__n221b65e394e1756b0ad6b294>();

                        foreach(var tick in ticks) {
                            charts.Add(new Messages3.__n221b65e394e1756b0ad6b294(tick.EventTime, tick.Amount));
                        }

                        data = charts;
                        break;
                    case PortfolioStatisticsType.QUOTES_HITS:
                    case PortfolioStatisticsType.PROFIT_FACTOR:
                    case PortfolioStatisticsType.ORDERS_PROFITNESS:
                    case PortfolioStatisticsType.ORDERS_POINTS_PROFITNESS:
                    case PortfolioStatisticsType.ORDERS_QUANTITY_PROFITNESS:
                        // Each group 87 entry becomes one point made of its timestamp and price.
                        var entries = accepted.Fields.GetGroups<QuoteSnapshot>(87);
                        var portEntries = new List<Messages3.__n716b1a75e0b46e97adb9b262>();

                        foreach(var entry in entries){
                            portEntries.Add(new Messages3.__n716b1a75e0b46e97adb9b262(entry.Timestamp, entry.Price));
                        }

                        data = portEntries;
                        break;
                    case PortfolioStatisticsType.QUANTITY_STATISTICS:
                        // Each group 84 entry becomes one entry made of its time, price and
                        // amount.
                        var quantityEntries = accepted.Fields.GetGroups<QuoteUpdate>(84);
                        var details = new List<Messages3.__n4bfc75ec8566b1440ad4b0b0>();

                        foreach(var entry in quantityEntries) {
                            details.Add(new Messages3.__n4bfc75ec8566b1440ad4b0b0(entry.Time, entry.Price, entry.Amount));
                        }

                        data = details;
                        break;
                    case PortfolioStatisticsType.TIME_STATISTICS:
                        // Only the first group 83 is used. If there is none, data stays null even
                        // though success was already reported.
                        var timeStatsReport = accepted.Fields.GetFirstGroup<RankingFields>(83);

                        if(timeStatsReport != null) {
                            // The best group becomes the short entry and the worst group the long
                            // entry, and they are passed to the constructor in that order.
                            var shortEntry = new Messages3.__n4bfc75ec8566b1440ad4b0b0(timeStatsReport.BestGroup.feg, timeStatsReport.BestGroup.fee, timeStatsReport.BestGroup.fef);
                            var longEntry = new Messages3.__n4bfc75ec8566b1440ad4b0b0(timeStatsReport.WorstGroup.feg, timeStatsReport.WorstGroup.fee, timeStatsReport.WorstGroup.fef);
                            data = new Messages3.__n5287b9a593ed420844c71571(timeStatsReport.Summary.fei, timeStatsReport.Summary.fej, shortEntry, longEntry);
                        }

                        break;
                    case PortfolioStatisticsType.ORDERS_PERCENT_STATISTICS:
                    case PortfolioStatisticsType.ORDERS_POINTS_STATISTICS:
                        // Both the percent and the points variants read the same group 88 with
                        // four values per entry.
                        var percentsEntries = accepted.Fields.GetGroups<QuoteDetails>(88);
                        var percentStatsEntries = new List<Messages3.__nff3724a2425c1c41c8839867>();

                        foreach(var entry in percentsEntries) {
                            percentStatsEntries.Add(
                                new Messages3.__nff3724a2425c1c41c8839867(entry.Timestamp, entry.Price, entry.Volume, entry.QuoteRouteId)
                            );
                        }

                        data = percentStatsEntries;
                        break;
                }

                message.__nddbdeac70430dee94532d0cb(data);
                return;
            }

            ((Messages3.BrokerResponseWriter)message).__n4c777afcf0a86ac4fdea8d31(false);
            // A BusinessReject supplies its own comment. Anything else, including no reply at all,
            // is reported as "Timeout".
            var err = res as BusinessReject;

            if(err != null) {
                ((Messages3.BrokerResponseWriter)message).__n146a0da73d7621d7d2d5cfa0(err.GetComment());
                return;
            }
            
            ((Messages3.BrokerResponseWriter)message).__n146a0da73d7621d7d2d5cfa0("Timeout");
        }
    }
}
