/*
 * Wraps the field set in a LoginSession and stores its offset and identifier on the directory as
 * MaxRetries and SessionId, which InstrumentParser.GetServerTimeZone reads.
 */
using com.TalnoNor.Trading.message;
using FieldModel;
using Gateway;
using TalnoNor.Messages;

namespace App.Decoders
{
	class TimeZoneParser : IMessageConverter
    {
		IRouteDirectory parentDecoder;
		public TimeZoneParser(IRouteDirectory parentDecoder)
		{
			this.parentDecoder = parentDecoder;
		}

		public Message[] ConvertFields(FieldSet fieldSet)
		{
			LoginSession dpdMessage = new LoginSession(fieldSet);
			
			parentDecoder.MaxRetries = dpdMessage.GetOffset();
			parentDecoder.SessionId = dpdMessage.GetIdentifier();

			return new Message[] { dpdMessage };
		}

	}
}
