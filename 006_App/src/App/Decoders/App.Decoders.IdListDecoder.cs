/*
 * Reads the message-id field as an array of longs into the Counters of one IdListMessage and
 * returns that message as the only element of the array.
 */
namespace App.Decoders
{
	using com.TalnoNor.Trading.message ;
	using FieldModel ;
	using Messages2 ;
	using IdListMessage = App.Alerts.BmCounterMessage ;
	
	internal class IdListDecoder : IMessageConverter
	{
		public Message[] ConvertFields(FieldSet fieldSet)
		{
			ProtocolFields fields = ProtocolFields.Instance;
			IdListMessage message = new IdListMessage();
			message.Counters = fieldSet.GetValueAs<long[]>(fields.FieldMessageIds);
			Message[] array = new Message[1];
			array[0] = message;
			return array;
		}
	}
}
