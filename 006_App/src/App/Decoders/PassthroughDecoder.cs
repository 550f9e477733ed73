/*
 * Wraps the whole field set in a single ClientVersion message.
 */
using com.TalnoNor.Trading.message;
using FieldModel;

namespace App.Decoders
{
  internal class PassthroughDecoder : IMessageConverter
  {
    public Message[] ConvertFields(FieldSet fieldSet)
    {
      return new Message[1]{ new TalnoNor.Messages.ClientVersion(fieldSet) };
    }
  }
}
