/*
 * Wraps the field set in one MarginRequest, which reads it in its constructor, and returns it
 * alone in an array.
 */
namespace App.Decoders
{
	using com.TalnoNor.Trading.message ;
	using FieldModel ;
	using TalnoNor.Messages ;
	
	internal class SimpleMessageDecoder : IMessageConverter
	{
		public Message[] ConvertFields(FieldSet fieldSet)
		{
			MarginRequest request = new MarginRequest(fieldSet);
			Message[] array = new Message[1];
			array[0] = request;
			return array;
		}
	}
}
