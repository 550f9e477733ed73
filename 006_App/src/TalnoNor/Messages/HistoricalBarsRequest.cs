using System;

using FieldModel;

namespace TalnoNor.Messages {
	/// <summary>
	/// Requests historical bars with code 437.
	/// </summary>
	class HistoricalBarsRequest : TradeMessageBase {
		#region Methods
		public HistoricalBarsRequest() : this(new FieldSet()) {
		}
		
		public HistoricalBarsRequest(FieldSet fieldSet) : base(fieldSet) {
			this.Code = 437;
		}

        public long GetSeqNum() {
            return (long)this.GetField((fieldIds.dgr));
        }

        public void SetSeqNum(long seqNum) {
            this.SetField((fieldIds.dgr), seqNum);
        }

        /// <summary>
        /// True only when the server knows field ids up to the sequence-number field. Callers can
        /// use it before sending that field.
        /// </summary>
        public bool IsWithinServerFields(int maxServerFieldNumer) {
            return maxServerFieldNumer >= fieldIds.dgr;
        }

        /// <summary>
        /// A missing start time is returned as DateTime.MinValue rather than throwing.
        /// </summary>
        public DateTime GetStartTime() {
            if(!Fields.HasField((fieldIds.dgc)))
                return DateTime.MinValue;

            return (DateTime)this.GetField((fieldIds.dgc));
        }

        public void SetInstrumentId(int instrumentID) {
            this.SetField((fieldIds.cjd), instrumentID);
        }

        /// <summary>
        /// Takes the id as text and stores it as a long. Convert.ToInt64 throws on non-numeric text
        /// and returns 0 for null.
        /// </summary>
        public void SetTradableId(string tradableId) {
            this.SetField((fieldIds.dhl), Convert.ToInt64(tradableId));
        }

        public void SetRouteId(int routeID) {
            this.SetField((fieldIds.cll), routeID);
        }

        public void SetBarsType(byte barsType) {
            this.SetField((fieldIds.cjh), barsType);
        }

        public void SetHistPeriod(short histPeriod) {
            this.SetField((fieldIds.cub), histPeriod);
        }

        public void SetRequestId(int reqID) {
            this.SetField((fieldIds.cix), reqID);
        }
		#endregion
    }
}
