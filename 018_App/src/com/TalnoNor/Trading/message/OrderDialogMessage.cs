/*
 * Serializable message carrying the parameters of an order dialog: ids, bound order, price,
 * comment, order type, close and cancel times, account and product type. The properties are
 * virtual but plain, each storing its private field. CopyMessageTo moves every one of these values
 * into another OrderDialogMessage.
 */
using System;
using com.TalnoNor.Trading.cache;
using CommonLib;



namespace com.TalnoNor.Trading.message
{
    /// <summary>
    /// Message carries the open order dialog params.
    /// </summary>
    [System.Serializable]
    public class OrderDialogMessage : Message
    {
        /// <summary>
        /// A public field with no property wrapper, copied along with the private fields.
        /// </summary>
        public ProductType ProductType;

        /// <summary>
        /// Dialog id for reference.
        /// </summary>
        public virtual int DialogId
        {
            get
            {
                return dialogId;
            }
            set
            {
                this.dialogId = value;
            }
        }

        /// <summary>
        /// Order Server id.
        /// </summary>
        public virtual string OrderId
        {
            get
            {
                return orderId;
            }
            set
            {
                this.orderId = value;
            }
        }

        /// <summary>
        /// Id of the order to bound to, if not null.
        /// </summary>
        public virtual string BoundToOrderId
        {
            get
            {
                return boundToOrderId;
            }
            set
            {
                this.boundToOrderId = value;
            }
        }

        /// <summary>
        /// Execution price.
        /// </summary>
        public virtual double Price
        {
            get
            {
                return price;
            }
            set
            {
                this.price = value;
            }
        }

        /// <summary>
        /// Comments.
        /// </summary>
        public virtual string Comment
        {
            get
            {
                return comment;
            }
            set
            {
                this.comment = value;
            }
        }

        /// <summary>
        /// A plain int; no range is checked.
        /// </summary>
        public virtual int OrderType
        {
            get
            {
                return orderType_Renamed_Field;
            }
            set
            {
                this.orderType_Renamed_Field = value;
            }
        }

        /// <summary>
        /// CloseTime and CancelTime are DateTime values, so they read DateTime.MinValue until set.
        /// </summary>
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

        public virtual System.DateTime CancelTime
        {
            get
            {
                return cancelTime;
            }
            set
            {
                this.cancelTime = value;
            }
        }

        private int dialogId;
        private string orderId;
        private string boundToOrderId;
        private double price;
        private string comment;
        private int orderType_Renamed_Field;
        private System.DateTime closeTime;
        private System.DateTime cancelTime;
        private string FAccount;

        public string Account
        {
            get => this.FAccount;
            set => this.FAccount = value;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public OrderDialogMessage()
            : base()
        {
        }

        /// <summary>
        /// Copies member values.
        /// </summary>
        /// <param name="msg">Copy to this message.</param>
        public override void CopyMessageTo(Message msg)
        {
            // The cast throws InvalidCastException if msg is not an OrderDialogMessage; a null msg
            // passes the cast and throws NullReferenceException on the first assignment.
            OrderDialogMessage copy = (OrderDialogMessage)msg;
            // Fields are written directly rather than through the virtual properties, so setter
            // overrides in a subclass of the target do not run during the copy. No base
            // CopyMessageTo call is made, so only the fields listed here move.
            copy.dialogId = this.dialogId;
            copy.orderId = this.orderId;
            copy.boundToOrderId = this.boundToOrderId;
            copy.price = this.price;
            copy.comment = this.comment;
            copy.orderType_Renamed_Field = this.orderType_Renamed_Field;
            copy.closeTime = this.closeTime;
            copy.cancelTime = this.cancelTime;
            copy.FAccount = this.FAccount;
            copy.ProductType = this.ProductType;
        }
    }
}
