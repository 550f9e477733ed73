/*
 * Commission plan message: plan identity and currency, fee, rate, tier, limit, tax and status
 * fields, plus two lists, the commission steps and the revenue entries. planType starts as
 * Standard and the numeric fields start at zero.
 */
using System.Collections.Generic;
using Trading.CommissionSettings;
using com.TalnoNor.Trading.cache.Comissions.ComissionItems;
using com.TalnoNor.Trading.message;


namespace App.Alerts
{
	public class CommissionPlanMessage : Message
	{
		public CommissionPlanType planType = CommissionPlanType.Standard;
		public int planId;
		public string planName;
		public string currency;
		public double baseFee;
		public int tier;

		public CommissionLevel minimum;
		public CommissionLevel maximum;
		public double rate;
		public double fixedFee;

		public double minAmount;
		public double maxAmount;
		public double discount;
		public double surcharge;
		public double tax;
		public double threshold;
		public int priority;
		public int period;
		public int version;
		public int status;

		private List<CommissionRow> steps;
		private List<RevenueCommissionEntryItem> revenueEntries;

		/// <summary>
		/// The constructor allocates both lists, so Steps and RevenueEntries are empty rather than
		/// null until a setter replaces them.
		/// </summary>
		public CommissionPlanMessage()
		{
			this.Code = CODE_COMMISSION_PLAN_MESSAGE;
			this.steps = new List<CommissionRow>();
			this.revenueEntries = new List<RevenueCommissionEntryItem>();
		}

		public List<CommissionRow> Steps
		{
			get => this.steps;
			set => this.steps = value;
		}

		public List<RevenueCommissionEntryItem> RevenueEntries
		{
			get => this.revenueEntries;
			set => this.revenueEntries = value;
		}
	}
}
