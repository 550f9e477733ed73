/*
 * Response carrying dividend calendar entries; the list starts empty, and the setter swaps in the
 * caller's own list instance.
 */
using System.Collections.Generic;
using com.TalnoNor.Trading.message;
using CommonLib;
using App.Calendar;


namespace App.Alerts
{
	public class DividendResponseMessage : Message
	{
		private List<DividendCalendarEntry> dividends = new List<DividendCalendarEntry>();
        public List<DividendCalendarEntry> Dividends
        {
            get => this.dividends;
            set => this.dividends = value;
        }		

		public DividendResponseMessage()
		{
			this.Code = CODE_SELVIFEN_DIVIDEND_RESPONSE_MESSAGE;
		}
	}
}
