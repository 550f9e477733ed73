/*
 * Builds one ProductTypeChange from the field set, taking ProductId from the PositionId field and
 * the kind from a byte cast to ProductType, and returns it alone.
 */
namespace App.Decoders
{
	using com.TalnoNor.Trading.message ;
	using FieldModel ;
	using Messages2 ;
	using TalnoNor.Messages ;
	
	internal class ProductTypeDecoder : IMessageConverter
	{
		public Message[] ConvertFields(FieldSet fieldSet)
		{
			ProtocolFields fields = ProtocolFields.Instance;
			ProductTypeChange change = new ProductTypeChange();
			change.ProductId = fieldSet.GetLong(fields.PositionId);
			change.ProductKind = ((com.TalnoNor.Trading.cache.ProductType)fieldSet.GetByte(fields.ProductType));
			Message[] array = new Message[1];
			array[0] = change;
			return array;
		}
	}
}
