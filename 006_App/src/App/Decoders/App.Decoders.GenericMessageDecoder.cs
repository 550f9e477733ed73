/*
 * Turns a field set into one NewsListResponse, which reads the fields in its own constructor, and
 * returns it as a one-element array.
 */
namespace App.Decoders
{
	using com.TalnoNor.Trading.message ;
	using FieldModel ;
	using TalnoNor.Messages ;
	
	internal class GenericMessageDecoder : IMessageConverter
	{
		public Message[] ConvertFields(FieldSet fieldSet)
		{
			NewsListResponse response = new NewsListResponse(fieldSet);
			Message[] array = new Message[1];
			array[0] = response;
			return array;
		}
	}
}
