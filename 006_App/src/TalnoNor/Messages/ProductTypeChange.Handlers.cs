using App.Messaging;
using com.TalnoNor.Trading.cache;

namespace TalnoNor.Messages
{
    internal partial class ProductTypeChange
    {
		public static void ProcessProductTypeChange(MessageProcessor2 processor, Messages3.ChangeProductTypeMessage message)
		{
			var receive = message;
			// The instrument id arrives as text and is parsed here, so a non-numeric id throws
			// before anything is sent.
			processor.OrderCache.SendAndGetSingle<BusinessReject>(new ProductTypeChange { ProductId = long.Parse(receive.GetInstrumentId()), ProductKind = receive.GetProductType(), Amount = receive.GetAmount()
															    }, message);
			// Any reply other than a BusinessReject yields null here, so a notification is raised
			// only on rejection.
			var relatedMessage = ((Messages3.BrokerResponseWriter)message).GetRelatedMessage() as BusinessReject;

			if (relatedMessage != null)
				BusinessReject.NotifyRejection("general.ProductTypeModificationRejected", relatedMessage);
		}
    }
}
