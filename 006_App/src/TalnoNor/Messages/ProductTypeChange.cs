using App.Messaging;
using com.TalnoNor.Trading.cache;

namespace TalnoNor.Messages
{
	// Request message for instrument modification
	// message id = 121
	internal class ProductTypeChange : TradeMessageBase
	{
		/// <summary>
		/// Product id as a 64-bit value.
		/// </summary>
		public long ProductId
		{
			get
			{
				return (long)GetField(fieldIds.ProductId);
			}
			set
			{
				SetField(fieldIds.ProductId, value);
			}
		}

		public ProductType ProductKind
		{
			get
			{
				return (ProductType)GetField(fieldIds.ProductType);
			}
			set
			{
				// The product type goes on the wire as a single byte.
				SetField(fieldIds.ProductType, (byte)value);
			}
		}

		public double Amount
		{
			get { return (double)GetField(fieldIds.Amount); }
			set { SetField(fieldIds.Amount, value); }
		}

		/// <summary>
		/// Code 121 marks this as the instrument modification request.
		/// </summary>
		public ProductTypeChange() { Code = 121; }

		public static void ProcessProductTypeChange(MessageProcessor2 processor, Messages3.ChangeProductTypeMessage message)
		{
			var receive = message;
			// The instrument id arrives as text and is parsed here, so a non-numeric id throws
			// before anything is sent.
			processor.Dispatcher.SendTracked<BusinessReject>(new ProductTypeChange { ProductId = long.Parse(receive.GetInstrumentId()), ProductKind = receive.GetProductType(), Amount = receive.GetAmount()
															    }, message);
			// Any reply other than a BusinessReject yields null here, so a notification is raised
			// only on rejection.
			var relatedMessage = ((Messages3.BrokerResponseWriter)message).GetRelatedMessage() as BusinessReject;

			if (relatedMessage != null)
				BusinessReject.NotifyRejection("general.ProductTypeModificationRejected", relatedMessage);
		}
	}
}
