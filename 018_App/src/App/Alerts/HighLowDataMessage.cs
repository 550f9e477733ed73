/*
 * High/low data record kept in public fields.
 */
using System;
using com.TalnoNor.Trading.message;
using TradeHistory;


namespace App.Alerts
{
	public class HighLowDataMessage : Message
	{
		public int kind;
		public DataCache2 bounds;
		public string label;
		public double high;
		public double low;
		public DateTime time;
		public double last;
        /// <summary>
        /// IsFirstKind and IsSecondKind test kind against 1 and 2; any other value, including the
        /// default 0, makes both false.
        /// </summary>
        public bool IsFirstKind() => kind == 1;
        public bool IsSecondKind() => kind == 2;
        public HighLowDataMessage()
		{
			this.Code = CODE_HIGH_LOW_MESSAGE;
		}
	}
}
