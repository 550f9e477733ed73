/*
 * Holds a code-121 request whose tradable id, product type and amount are read and written as
 * properties over the message fields.
 */
using App.Messaging;
using com.TalnoNor.Trading.cache;

namespace TalnoNor.Messages
{
	// Request message for instrument modification
	// message id = 121
	internal partial class ProductTypeChange : TradeMessageBase
	{
		public long ProductId
		{
			get
			{
				return (long)GetField(fieldIds.TradableInstrumentId);
			}
			set
			{
				SetField(fieldIds.TradableInstrumentId, value);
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
				// The setter stores the product type as a byte.
				SetField(fieldIds.ProductType, (byte)value);
			}
		}

		public double Amount
		{
			get { return (double)GetField(fieldIds.Amount); }
			set { SetField(fieldIds.Amount, value); }
		}

		public ProductTypeChange() { Code = 121; }

	}
}
