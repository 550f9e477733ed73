/*
 * Wraps the whole field set in a SessionNotice and returns it as the only message.
 */
using com.TalnoNor.Trading.message;
using FieldModel;
using TalnoNor.Messages;

namespace App.Decoders
{
	class PassthroughParser : IMessageConverter
    {
		public Message[] ConvertFields(FieldSet fieldSet)
		{
			SessionNotice ad = new SessionNotice(fieldSet);

			return new Message[] { ad };
		}

	}
}
