/*
 * Code-437 request for historical bars. Its setters fill the instrument, tradable id, route, bar
 * type, period and request id, and its getters read back a sequence number and a start time.
 */
using System;

using FieldModel;

namespace TalnoNor.Messages {
	class HistoricalBarsRequest : TradeMessageBase {
		#region Methods
		public HistoricalBarsRequest() : this(new FieldSet()) {
		}
		
		public HistoricalBarsRequest(FieldSet fieldSet) : base(fieldSet) {
			this.Code = 437;
		}

        public long GetSeqNum() {
            return (long)this.GetField((fieldIds.LastHistoryChangeSequenceNum));
        }

        public void SetSeqNum(long seqNum) {
            this.SetField((fieldIds.LastHistoryChangeSequenceNum), seqNum);
        }

        /// <summary>
        /// Compares the given maximum with the field id LastHistoryChangeSequenceNum itself, not
        /// with the stored sequence number; it returns true when that id is at most the given
        /// value.
        /// </summary>
        public bool IsWithinServerFields(int maxServerFieldNumer) {
            return maxServerFieldNumer >= fieldIds.LastHistoryChangeSequenceNum;
        }

        /// <summary>
        /// Returns DateTime.MinValue when no start time has been set, rather than casting a missing
        /// value.
        /// </summary>
        public DateTime GetStartTime() {
            if(!Fields.HasField((fieldIds.LastHistoryChangeDate)))
                return DateTime.MinValue;

            return (DateTime)this.GetField((fieldIds.LastHistoryChangeDate));
        }

        public void SetInstrumentId(int instrumentID) {
            this.SetField((fieldIds.InstrumentId), instrumentID);
        }

        /// <summary>
        /// Convert.ToInt64 throws FormatException for non-numeric text and returns 0 for null.
        /// </summary>
        public void SetTradableId(string tradableId) {
            this.SetField((fieldIds.TradableInstrumentId), Convert.ToInt64(tradableId));
        }

        public void SetRouteId(int routeID) {
            this.SetField((fieldIds.RouteId), routeID);
        }

        public void SetBarsType(byte barsType) {
            this.SetField((fieldIds.BarsType), barsType);
        }

        public void SetHistPeriod(short histPeriod) {
            this.SetField((fieldIds.HistoryPerionType), histPeriod);
        }

        public void SetRequestId(int reqID) {
            this.SetField((fieldIds.RequestId), reqID);
        }
		#endregion
    }
}
