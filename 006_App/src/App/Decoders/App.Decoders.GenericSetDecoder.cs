/*
 * Builds one StatusRequestMessage, letting its constructor read the whole field set, and returns
 * it as the single element of the result array.
 */
namespace App.Decoders
{
	using com.TalnoNor.Trading.message ;
	using FieldModel ;
	using TalnoNor.Messages ;
	using Gateway ;
	
	internal class GenericSetDecoder : IMessageConverter
	{
		private IRouteDirectory routeDirectory;

		public GenericSetDecoder(IRouteDirectory parentDecoder)
		{
			routeDirectory = parentDecoder;
		}
		
		public Message[] ConvertFields(FieldSet fieldSet)
		{
			StatusRequestMessage request = new StatusRequestMessage(fieldSet);
			Message[] array = new Message[1];
			array[0] = request;
			return array;
		}
	}
}
