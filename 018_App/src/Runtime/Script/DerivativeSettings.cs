/*
 * Mutable holder for a derivative's delivery status, its contract dates and a continuous flag. It
 * is filled either from an InstrDateSettings object or from separate values, and both constructors
 * are internal, so only code in this assembly creates it. After construction every value can be
 * replaced through its public property. The integer status is cast straight to DeliveryStatuses,
 * and an enum cast keeps any integer, including one with no named member.
 */
using System;
using com.TalnoNor.Trading.cache;

namespace Runtime.Script
{
	[System.Reflection.Obfuscation(ApplyToMembers = true, Exclude = true)]
  public class DerivativeSettings
  {
		private DeliveryStatuses deliveryStatus;
		private DateTime contractMonthDate;
	  private DateTime lastTradeDate;
		private DateTime settlementDate;
		private DateTime noticeDate;
		private DateTime firstTradeDate;
		private DateTime autoCloseDate;
		private bool isContinuous;

		public DeliveryStatuses DeliveryStatus { get => deliveryStatus; set => deliveryStatus = value; }
		public DateTime ContractMonthDate { get => contractMonthDate; set => contractMonthDate = value; }
	  public DateTime LastTradeDate { get => lastTradeDate; set => lastTradeDate = value; }
		public DateTime SettlementDate { get => settlementDate; set => settlementDate = value; }
		public DateTime NoticeDate { get => noticeDate; set => noticeDate = value; }
		public DateTime FirstTradeDate { get => firstTradeDate; set => firstTradeDate = value; }
		/// <summary>
		/// CloseOutDedline reads and writes the autoCloseDate field, which both constructors fill
		/// from an auto-close date value.
		/// </summary>
		public DateTime CloseOutDedline { get => autoCloseDate; set => autoCloseDate = value; }
		public bool IsContinuous { get => isContinuous; set => isContinuous = value; }

		internal DerivativeSettings(InstrDateSettings settings) {
			deliveryStatus = (DeliveryStatuses)settings.DeliveryStatus;
			contractMonthDate = settings.ContractMonthDate;
			lastTradeDate = settings.LastTradeDate;
			settlementDate = settings.SettlementDate;
			noticeDate = settings.NoticeDate;
			firstTradeDate = settings.FirstTradeDate;
			autoCloseDate = settings.AutoCloseDate;
			// The source member is spelled IsContinious and lands in isContinuous.
			isContinuous = settings.IsContinious;
		} 

		/// <summary>
		/// Arguments map one to one onto the fields in the same order as the first constructor,
		/// with status taking the place of the DeliveryStatus cast.
		/// </summary>
		internal DerivativeSettings(int status, DateTime contractMonth, DateTime lastTradeDate, DateTime settlementDate, DateTime noticeDate,
			DateTime firstTradeDate, DateTime autoCloseDate, bool isContinious){
			deliveryStatus = (DeliveryStatuses)status;
		  contractMonthDate = contractMonth;
		  this.lastTradeDate = lastTradeDate;
		  this.settlementDate = settlementDate;
		  this.noticeDate = noticeDate;
		  this.firstTradeDate = firstTradeDate;
		  this.autoCloseDate = autoCloseDate;
		  isContinuous = isContinious;
	  }
  }
}
