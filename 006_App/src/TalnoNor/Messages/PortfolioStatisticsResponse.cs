/*
 * Reply type for the portfolio statistics request: it sets code 480 and has no accessors, and the
 * caller reads its data as repeating groups.
 */
using FieldModel;

namespace TalnoNor.Messages {
	class PortfolioStatisticsResponse : TradeMessageBase {
        public PortfolioStatisticsResponse() : this(new FieldSet()) {
		}

		public PortfolioStatisticsResponse(FieldSet fieldSet) : base(fieldSet) {
			this.Code = 480;
		}
	}
}
