/*
 * Serializable message carrying the data of a position close: ids, close order id, close time and
 * price, PnL, commission, venue and routing fields. ClosePrice starts as NaN, so an unset price
 * must be told apart from 0 with double.IsNaN, since NaN never equals itself.
 */
using System;


namespace com.TalnoNor.Trading.message
{
    /// <summary>
    /// Message closes (partially or totally) existing position.
    /// </summary>
    [System.Serializable]
	public class ClosePositionMessage : com.TalnoNor.Trading.message.Message
	{
		public bool OrderWasManual;
		public string TradableId;
		public int RouteId;

		public virtual string Id
		{
			get
			{
				return id;
			}
			set
			{
				this.id = value;
			}
		}

		public virtual string CloseOrderId
		{
			get
			{
				return closeOrderId;
			}
			set
			{
				this.closeOrderId = value;
			}
		}

		public virtual System.DateTime CloseTime
		{
			get
			{
				return closeTime;
			}
			set
			{
				this.closeTime = value;
			}
		}

		public double ClosePrice { get; set; } = double.NaN;
      
        public string ExecutionVenue { get; set; }
		
		private string id;
		private string closeOrderId;
		private System.DateTime closeTime;
		public double Pnl;
		public double Commission;

		/// <summary>
		/// Constructor.
		/// </summary>
		public ClosePositionMessage() : base()
		{
			this.Code = 18;
		}

		/// <summary>
		/// Casts msg to ClosePositionMessage, so any other type throws InvalidCastException. It
		/// copies only the ids, close price, close time, tradable id and route, writing backing
		/// fields directly; the other fields keep the target's values.
		/// </summary>
		public override void CopyMessageTo(com.TalnoNor.Trading.message.Message msg)
		{
			ClosePositionMessage copy = (ClosePositionMessage) msg;			
			copy.id = this.id;
			copy.closeOrderId = this.closeOrderId;
			copy.ClosePrice = this.ClosePrice;
			copy.closeTime = this.closeTime;
            copy.TradableId = this.TradableId;
            copy.RouteId = this.RouteId;
		}
	}
}
