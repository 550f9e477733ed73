/*
 * Cross-rates plan message: identity fields, a cross-rate array and a list of CrossRatePlanEntry
 * items.
 */
using System.Collections.Generic;
using com.TalnoNor.Trading.message;
using CommonLib;
using OrderTypes;


namespace App.Alerts
{
	public class CrossRatesPlanMessage : Message
	{
		public long PlanId;
		public string PlanName;
		public string Description;
		public int Tier;
		public int Kind;
		public CrossRate[] CrossRates;
		public List<CrossRatePlanEntry> Plans;

		public CrossRatesPlanMessage()
		{
			this.Code = CODE_CROSSRATES_PLAN_MESSAGE;
			// Both collections start empty, not null; the array has a fixed length, so adding
			// rates means assigning a new array.
			this.Plans = new List<CrossRatePlanEntry>();
			this.CrossRates = new CrossRate[]{};
		}
	}
}
