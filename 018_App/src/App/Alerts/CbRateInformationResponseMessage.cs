/*
 * Response carrying a list of CbRateInfo entries; the list starts empty and is a public field that
 * callers fill directly.
 */
using System.Collections.Generic;
using com.TalnoNor.Trading.message;
using CbRates;


namespace App.Alerts
{
	public class CbRateInformationResponseMessage : Message
	{
		public List<CbRateInfo> Rates = new List<CbRateInfo>();

		public CbRateInformationResponseMessage()
		{
			this.Code = CODE_SELVIFEN_CB_RATE_INFORMATION_RESPONSE;
		}
	}
}
